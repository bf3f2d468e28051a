/// <summary>
/// The player's furthest playable level, and the conches collected in each season.
/// </summary>
public class OpenedLevelData
{
    public int OpenedLevel;
    public int OpenedSeason;
    public int[] Conches = new int[Constants.MAX_SEASON_COUNT];

    /// <summary>
    /// Set when every opened level is passed and the next season waits to be unlocked.
    /// </summary>
    public bool PaywallReady;
}
