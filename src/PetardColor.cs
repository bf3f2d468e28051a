/// <summary>
/// Petard colour, in the order of the fish item types (PetardController maps ItemType - 1 to it).
/// </summary>
public enum PetardColor
{
    Red,
    Green,
    Blue,
    Yellow,
    Purple,
    Orange,
    White
}
