/// <summary>
/// A level address: season, level and variant. Season -1 means none.
/// </summary>
public class LevelData
{
    public int season = -1;
    public int level = -1;
    public LevelType type = LevelType.Normal;

    public LevelData()
    {
    }

    public LevelData(int season, int level, LevelType type)
    {
        this.season = season;
        this.level = level;
        this.type = type;
    }
}
