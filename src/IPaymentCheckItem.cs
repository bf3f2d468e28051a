/// <summary>
/// A purchase as the receipt check sees it.
/// </summary>
public interface IPaymentCheckItem
{
    string GetPackageName();
    string GetProductId();
    string GetToken();
    string GetOrderId();
    float GetPrice();
}
