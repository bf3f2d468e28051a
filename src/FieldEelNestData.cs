/// <summary>
/// An eel nest of a level: the chance (percent) to breed, the chance that the eel is royal, and
/// the moves between breedings.
/// </summary>
public class FieldEelNestData
{
    public float Chance;
    public float RoyalChance;
    public int Period;
}
