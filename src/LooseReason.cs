/// <summary>
/// Why a level was lost: its moves or its time ran out.
/// </summary>
public enum LooseReason
{
    EndMoves,
    EndTime
}
