/// <summary>
/// Kind of choice held in EndMovesWindowResut: cancelled, bought, or the free option.
/// </summary>
public enum EndMovesWindowResutType
{
    Canceled,
    Purchase,
    Free
}
