/// <summary>
/// Which game server ServerConfig points at.
/// </summary>
public enum ServerType
{
    Release,
    Test,
    Dev
}
