/// <summary>
/// Result of the default check, used where no receipt server serves the platform: the purchase is
/// taken as it is.
/// </summary>
public class DefaultPaymentCheckResult : IPaymentCheckResult
{
    private readonly IPaymentCheckItem _item;

    public DefaultPaymentCheckResult(IPaymentCheckItem item)
    {
        _item = item;
    }

    public PaymentCheckResultCode GetCode()
    {
        return PaymentCheckResultCode.Success;
    }

    public IPaymentCheckItem GetItem()
    {
        return _item;
    }

    public string GetResponceString()
    {
        return string.Empty;
    }
}
