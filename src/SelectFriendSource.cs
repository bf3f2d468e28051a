/// <summary>
/// Which button opened the friend selection, for analytics.
/// </summary>
public enum SelectFriendSource
{
    Unknown,
    StartLevelWindowBig,
    StartLevelWindowSmall,
    WinLevelWindowBig,
    WinLevelWindowSmall
}
