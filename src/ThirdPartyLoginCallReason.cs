/// <summary>
/// Whether a social network was signed in to or out of.
/// </summary>
public enum ThirdPartyLoginCallReason
{
    Login,
    Logout
}
