/*
 * Builds analytics events around rewarded ad playback and sends each one through the sender
 * returned by AppController.GetAnalyticsSender(). SendStartVideoEvent stores its call reason in
 * the shared static CallReason. GetScreen then maps that reason into the screen field of both the
 * start and finished video events, so a finished event reports whatever reason the most recent
 * start call set. The reward event clears a flag on the sender and reports the ad session count
 * and plugin name. The loading and redirect events use the fixed screen "unityads".
 */
using UnityEngine;
using DefaultNamespace;

public static class AdAnalyticsController
{
    /// <summary>
    /// Written only by SendStartVideoEvent and read only by GetScreen, so it keeps the last start's
    /// reason until the next start call replaces it.
    /// </summary>
    public static AdShowCallReason CallReason;

    public static void SendGiveRewardEvent()
    {
        // The flag is cleared before the event is built and sent, so it is already false when
        // SendEvent runs.
        AnalyticsSender.AdSesstionReported = false;
        AnalyticsEvent analyticsEvent = new AnalyticsEvent
        {
            event_id = "10.51",
            event_name = "paid ad",
            event_category = "app gift",
            event_label = "get coins",
            event_count = AdHelper.GetAdSessions(),
            coin_operations = 50,
            screen = AdHelper.GetPluginName(),
        };
        AppController.GetAnalyticsSender().SendEvent(analyticsEvent);
    }

    public static void SendStartVideoEvent(AdShowCallReason callReason)
    {
        // This must be stored before the initializer below runs, because GetScreen reads this
        // field and not the parameter.
        CallReason = callReason;
        
        AnalyticsEvent analyticsEvent = new AnalyticsEvent()
        {
            event_id = "10.69",
            event_name = "unityads",
            event_category = "system",
            event_label = "start video",
            screen = GetScreen(),
        };
        AppController.GetAnalyticsSender().SendEvent(analyticsEvent);

    }

    public static void SendVideoFinishedEvent(ShowResult result)
    {
        AnalyticsEvent analyticsEvent = new AnalyticsEvent()
        {
            event_id = "10.70",
            event_name = "unityads",
            event_category = "system",
        };

        // Any ShowResult without a case here leaves event_label unset, and the event is still
        // sent.
        switch (result)
        {
            case ShowResult.Finished:
                analyticsEvent.event_label = "fully viewed";
                break;
            case ShowResult.Skipped:
                analyticsEvent.event_label = "video skipped";
                break;
            case ShowResult.Failed:
                analyticsEvent.event_label = "failed";
                break;
            default:
                Debug.Log($"No implementation for {result}");
                break;
        }
        
        // The screen comes from the stored CallReason, so it reflects the last SendStartVideoEvent
        // call rather than anything passed to this method.
        analyticsEvent.screen = GetScreen();
        AppController.GetAnalyticsSender().SendEvent(analyticsEvent);
    }

    public static void SendLoadingCompletedEvent()
    {
        AnalyticsEvent analyticsEvent = new AnalyticsEvent()
        {
            event_id = "10.71",
            event_name = "unityads",
            event_category = "system",
            event_label = "loading completed",
            screen = "unityads",
        };
        AppController.GetAnalyticsSender().SendEvent(analyticsEvent);
    }

    public static void SendLoadingFailedEvent()
    {
        AnalyticsEvent analyticsEvent = new AnalyticsEvent()
        {
            event_id = "10.72",
            event_name = "unityads",
            event_category = "system",
            event_label = "loading failed",
            screen = "unityads",
        };
        AppController.GetAnalyticsSender().SendEvent(analyticsEvent);
    }

    public static void SendLocalhostRedirectEvent()
    {
        AnalyticsEvent analyticsEvent = new AnalyticsEvent()
        {
            event_id = "10.73",
            event_name = "unityads",
            event_category = "system",
            event_label = "localhost redirect",
            screen = "unityads",
        };
        AppController.GetAnalyticsSender().SendEvent(analyticsEvent);
    }
    
    /// <summary>
    /// Maps CallReason to a screen name; for example, Moves gives "moves". Any other value is
    /// logged and yields an empty string, which callers still place in the event.
    /// </summary>
    private static string GetScreen()
    {
        switch (CallReason)
        {
            case AdShowCallReason.Coins:
                return "coins";
            case AdShowCallReason.Moves:
                return "moves";
            case AdShowCallReason.AfterDailyBonus:
                return "daily bonus coins";
        }
        
        Debug.Log($"No implementation for {CallReason}");
        return string.Empty;
    }
}
