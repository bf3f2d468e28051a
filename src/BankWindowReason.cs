/// <summary>
/// Why the bank was opened.
/// </summary>
public enum BankWindowReason
{
    OpenStore,
    Season
}
