/// <summary>
/// How the signed-in social user relates to the one stored before.
/// </summary>
public enum UserChangeType
{
    FirstConnect,
    SameRefresh,
    SameLogout,
    Another
}
