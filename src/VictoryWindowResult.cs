/// <summary>
/// How the old victory window was left.
/// </summary>
public enum VictoryWindowResult
{
    Close,
    Next,
    Replay,
    AnoterMode
}
