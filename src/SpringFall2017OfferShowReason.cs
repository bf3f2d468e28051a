/// <summary>
/// What asks the SpringFall2017 offer to open.
/// </summary>
public enum SpringFall2017OfferShowReason
{
    ButtonPressed,
    LevelLoad,
    Daily
}
