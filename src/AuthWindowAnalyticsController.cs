/// <summary>
/// Remembers which window's friends top sent the player to sign in, so that the sign-in events
/// name it.
/// </summary>
public static class AuthWindowAnalyticsController
{
    private static AuthWindowSource _source = AuthWindowSource.None;

    public static void SetAuthWindowSource(AuthWindowSource source)
    {
        _source = source;
    }

    public static string GetSourceSceen()
    {
        switch (_source)
        {
            case AuthWindowSource.StartWindowMiniTop:
                return "start level";
            case AuthWindowSource.WinWindowMiniTop:
                return "win level";
            default:
                return string.Empty;
        }
    }

    public static string GetSourceText3()
    {
        switch (_source)
        {
            case AuthWindowSource.StartWindowMiniTop:
            case AuthWindowSource.WinWindowMiniTop:
                return "mini top";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// The first sign-in reward (1000 coins) was taken, signed in with the network of this prefix.
    /// </summary>
    public static void SendAuthRewardTake(string socialPrefix)
    {
        AnalyticsEvent ev = new AnalyticsEvent();
        ev.event_id = "10.21";
        ev.event_name = "auth-reward";
        ev.event_category = "system";
        ev.event_label = socialPrefix;
        ev.coin_operations = Constants.AUTH_REWARD;
        ev.screen = GetSourceSceen();
        ev.text3 = GetSourceText3();
        AppController.GetInstance().AnalyticsSender.SendEvent(ev);
    }
}
