namespace LevelLoading
{
    /// <summary>
    /// A season of the level data as SeasonsDatabase lists it. The levels themselves are read one
    /// at a time from Resources/Levels (LevelFieldData.Load), so it carries nothing of its own.
    /// </summary>
    [System.Serializable]
    public class Season
    {
    }
}
