/// <summary>
/// Happy hour as the controller sees it. NoInternet (the first value) holds until a time check
/// succeeds.
/// </summary>
public enum HappyHourState
{
    NoInternet,
    WaitHappyHour,
    HappyHourNow
}
