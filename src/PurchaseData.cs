/// <summary>
/// A finished purchase handed from the shop controller to PaymentController and its windows.
/// </summary>
public class PurchaseData
{
    public ShopTypes Type;
    public string Sku;
    public string Token;
    public string TransactionID;
    /// <summary>
    /// True once the receipt check answered; CheckResult then holds its answer.
    /// </summary>
    public bool Checked;
    public IPaymentCheckResult CheckResult;
}
