/// <summary>
/// Outcome of a receipt check. The number is sent to analytics (value6), so keep the order.
/// </summary>
public enum PaymentCheckResultCode
{
    Success,
    ItemNotValid,
    PurchaseStateError,
    ConsumptionStateError,
    ErrorsFromServer,
    HttpError,
    Timeout
}
