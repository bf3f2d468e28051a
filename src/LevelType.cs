/// <summary>
/// Level variant: the normal level, its jar and time versions, and the conch-gated bonus levels.
/// </summary>
public enum LevelType
{
    Normal,
    Jar,
    Time,
    Bonus
}
