/// <summary>
/// Where the sea-urchin defuse purchase stands.
/// </summary>
public enum EchinusLogicStatus
{
    WaitPurhcase,
    PurchaseSuccess,
    PurchaseFailed
}
