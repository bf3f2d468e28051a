/// <summary>
/// Happy hour analytics events.
/// </summary>
public enum HappyHourEventReason
{
    ShowWindow,
    ActivateUnlim
}
