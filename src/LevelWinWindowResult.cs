/// <summary>
/// How the level-win (or bonus-context) window was left.
/// </summary>
public enum LevelWinWindowResult
{
    Close,
    Next,
    AnotherMode
}
