/// <summary>
/// Registration method reported to Facebook app events.
/// </summary>
public enum ThirdPartyLoginType
{
    None,
    FB,
    OK,
    VK,
    GooglePlayGameService
}
