/// <summary>
/// In-level boosters.
/// </summary>
public enum BonusTypes
{
    Hoop,
    Dolphin,
    Tornado
}
