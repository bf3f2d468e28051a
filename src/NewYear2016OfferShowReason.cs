/// <summary>
/// Two show reasons: DailyBonus is 0, and so the default, and LevelLoad is 1.
/// </summary>
public enum NewYear2016OfferShowReason
{
    DailyBonus,
    LevelLoad
}
