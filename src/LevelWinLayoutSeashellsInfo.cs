/// <summary>
/// Carries the seashell count and the score that the seashell win layout displays.
/// </summary>
public class LevelWinLayoutSeashellsInfo : LevelWinLayoutBaseInfo
{
    public int seashells;
    public int score;
}
