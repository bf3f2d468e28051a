/// <summary>
/// The moment at which the game asks whether an offer window may be shown.
/// </summary>
public enum OfferShowCallReason
{
    StartOrUnpause,
    AfterGame,
    AfterPaywall,
    BeforeDailyBonus,
    GameStarted,
    BeforeBankOpens
}
