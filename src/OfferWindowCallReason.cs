/// <summary>
/// What opened an offer window; sent as the referrer of its purchases.
/// </summary>
public enum OfferWindowCallReason
{
    MapButton,
    AfterGame,
    StartOrUnpause
}
