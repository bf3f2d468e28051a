/// <summary>
/// Why a level is played again, for the start analytics.
/// </summary>
public enum FieldReplayReason
{
    FromMap,
    MovesEnd,
    TimeEnd
}
