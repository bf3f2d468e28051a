/// <summary>
/// Mode of the level window's social panel; the value is the index of its layout.
/// </summary>
public enum LevelWindowSocialMode
{
    Offline,
    Invite,
    Online
}
