/// <summary>
/// Content type of a checkout reported to Facebook app events.
/// </summary>
public enum InitiatedCheckoutType
{
    Bank,
    Offer,
    Other
}
