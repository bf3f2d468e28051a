/// <summary>
/// The answer of a receipt check for one item.
/// </summary>
public interface IPaymentCheckResult
{
    PaymentCheckResultCode GetCode();
    IPaymentCheckItem GetItem();
    string GetResponceString();
}
