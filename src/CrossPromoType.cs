/// <summary>
/// The other games the cross promotion advertises.
/// </summary>
public enum CrossPromoType
{
    FunnyFarm,
    Goodies
}
