/// <summary>
/// The choice made in the end-moves window: cancel, bought moves or seconds (with a bonus), or the
/// free option.
/// </summary>
public class EndMovesWindowResut
{
    public EndMovesWindowResutType Type;
    public int Quantity;
    public AdditionalMovesController.AdditionalBonus AdditionalBonus;
}
