/*
 * Static helpers that send the system analytics events of the daily bonus check. They report
 * whether a local gift token was found, whether the device has internet access and how the remote
 * check ended. Each one builds an AnalyticsEvent and sends it through the AppController's
 * analytics sender.
 */
using DailyBonus;

public class DailyBonusCheckAnalytics
{
	public static void SendLocalCheck(bool giftToken)
	{
		AppController.GetInstance().AnalyticsSender.SendEvent(new AnalyticsEvent
		{
			event_id = "10.35",
			event_name = "daily bonus check",
			event_category = "system",
			event_label = (giftToken ? "received" : "not received"),
			screen = "not level"
		});
	}

	public static void SendInternetAccessCheck(bool internetEnabled)
	{
		AppController.GetInstance().AnalyticsSender.SendEvent(new AnalyticsEvent
		{
			event_id = "10.36",
			event_name = "internet access",
			event_category = "system",
			event_label = ((!internetEnabled) ? "no access" : "have access"),
			screen = "internet access"
		});
	}

	public static void SendRemoteCheck(DailyBounsCheckWindowResult windowResult)
	{
		AnalyticsEvent analyticsEvent = new AnalyticsEvent();
		analyticsEvent.event_id = "10.37";
		analyticsEvent.event_name = "daily bonus status";
		analyticsEvent.event_category = "system";
		// Any result outside these three cases leaves event_label at its default value.
		switch (windowResult)
		{
		case DailyBounsCheckWindowResult.Success:
			analyticsEvent.event_label = "have bonus";
			break;
		case DailyBounsCheckWindowResult.Failed:
			analyticsEvent.event_label = "no bonus";
			break;
		case DailyBounsCheckWindowResult.Cancel:
			analyticsEvent.event_label = "close window";
			break;
		}
		analyticsEvent.screen = "daily bonus status";
		AppController.GetInstance().AnalyticsSender.SendEvent(analyticsEvent);
	}
}
