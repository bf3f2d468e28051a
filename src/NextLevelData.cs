/// <summary>
/// The level after a given one: in the same season, or the first of the next opened season.
/// </summary>
public class NextLevelData
{
    public int NextLevel;
    public int NextSeason;
    public bool IsLastSeason;
}
