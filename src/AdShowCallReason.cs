/// <summary>
/// What a rewarded video was shown for.
/// </summary>
public enum AdShowCallReason
{
    Coins,
    Moves,
    AfterDailyBonus
}
