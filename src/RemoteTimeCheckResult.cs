/// <summary>
/// Outcome of a network time check.
/// </summary>
public enum RemoteTimeCheckResult
{
    Success,
    Failed,
    Timeout,
    InternetDisabled
}
