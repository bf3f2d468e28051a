/// <summary>
/// What asks the ValentinesDay2017 offer to open.
/// </summary>
public enum ValentinesDay2017OfferShowReason
{
    ButtonPressed,
    LevelLoad,
    Daily
}
