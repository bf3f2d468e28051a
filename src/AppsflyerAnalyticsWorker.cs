/*
 * Turns selected analytics events into AppsFlyer rich events. A table maps event ids to preparer
 * functions. SendObject runs every preparer whose key equals the event's event_id and sends each
 * non-null result, but only on Android or iPhone players. A preparer returns null to skip an
 * event, for example a level event whose level is not max_level. The constructor sets up the SDK
 * and tracks an app launch before any event is sent.
 */
using UnityEngine;
using System.Collections.Generic;

public class AppsflyerAnalyticsWorker : IAnalyticsWorker
{
    /// <summary>
    /// A preparer returns null when the event should not be sent.
    /// </summary>
    private delegate AppsflyerEventData PrepareEvent (AnalyticsEvent @event);

    /// <summary>
    /// Several ids may share a preparer, as "2.4" and "2.5" do; events whose id is not listed send
    /// nothing.
    /// </summary>
    private List<KeyValuePair<string, PrepareEvent>> _avaliableEvents = new List<KeyValuePair<string, PrepareEvent>>
    {
        new KeyValuePair<string, PrepareEvent>("1.1", AppsflyerEventData.PrepareAppLaunchEvent),
        new KeyValuePair<string, PrepareEvent>("2.4", AppsflyerEventData.PrepareLevelStartEvent),
        new KeyValuePair<string, PrepareEvent>("2.5", AppsflyerEventData.PrepareLevelStartEvent),
        new KeyValuePair<string, PrepareEvent>("2.6", AppsflyerEventData.PrepareLastLevelWinEvent),
        new KeyValuePair<string, PrepareEvent>("2.7", AppsflyerEventData.PrepareLastLevelLoseEvent),
        new KeyValuePair<string, PrepareEvent>("3.3", AppsflyerEventData.PrepareBuyAdditionalMovesEvent),
        new KeyValuePair<string, PrepareEvent>("6.5", AppsflyerEventData.PrepareBuyCoinsEvent),
    };

    private const string KEY = "YOUR_APPSFLYER_DEV_KEY";

    private bool _debug;

	public AppsflyerAnalyticsWorker(string id)
    {
        if(_debug)
        {
            Debug.Log("[AppflyerAnalyticsWorker]: init");
        }

        // trackAppLaunch runs once for each worker instance, apart from the "1.1" entry, which
        // sends its own "App launch" rich event.
        AppsFlyer.init(KEY);
        AppsFlyer.setIsDebug(_debug);
        AppsFlyer.setAppID("YOUR_APPSFLYER_APP_ID");
        AppsFlyer.trackAppLaunch();
        AppsFlyer.setAndroidIdData(id);
        
    }

	/// <summary>
	/// Objects that are not AnalyticsEvent instances are ignored.
	/// </summary>
	public void SendObject (IAnalycicsObject @event)
	{
        var custEvent = @event as AnalyticsEvent;
        if (custEvent != null) 
        {
            // FindAll returns every matching entry, or an empty list when the id is not in the
            // table.
            var funcValue = _avaliableEvents.FindAll
                (x => 
                {
                    return x.Key.Equals(custEvent.event_id);
                }
            );
            if (funcValue != null) 
            {
                foreach (var item in funcValue) 
                {
                    var aEvent = item.Value(custEvent);
                    if (aEvent != null) 
                    {
                        if(_debug)
                        {
                            Debug.Log("[AppflyerAnalyticsWorker]: send" + @event.ToJsonString());
                        }
                        // On other platforms the preparers still run, but nothing reaches the SDK.
                        if (Application.platform == RuntimePlatform.Android ||
                            Application.platform == RuntimePlatform.IPhonePlayer)
                        {
                            AppsFlyer.trackRichEvent (aEvent.EventName, aEvent.Data); 
                        }
                                       
                    }
                }
            }
        }    
    }
}
/// <summary>
/// Pairs an event name with string-valued parameters; numbers are converted to text before they are
/// added.
/// </summary>
public class AppsflyerEventData
{
    public string EventName;
    public Dictionary<string, string> Data = new Dictionary<string, string>();


    /// <summary>
    /// Copies only the event name and adds no parameters.
    /// </summary>
    public static AppsflyerEventData PrepareEventName (AnalyticsEvent @event) 
    {
        AppsflyerEventData data = new AppsflyerEventData ();
        data.EventName = @event.event_name; 
		return data;
	}

	/// <summary>
	/// Sends the real price as revenue with a fixed quantity of 1.
	/// </summary>
	public static AppsflyerEventData PrepareTransactionEvent (AnalyticsEvent @event) 
    {
		AppsflyerEventData data = new AppsflyerEventData ();
		data.EventName = "af_purchase";

        data.Data.Add("af_currency", @event.CurrencyCode);
        data.Data.Add("af_revenue", @event.RealPrice.ToString());
        data.Data.Add("af_quantity", "1");

		return data;
	}

    public static AppsflyerEventData PrepareAppLaunchEvent(AnalyticsEvent @event)
    {
        AppsflyerEventData data = new AppsflyerEventData();
        data.EventName = "App launch";
        return data;
    }

    /// <summary>
    /// Sent only when the level equals max_level, so with max_level 86, level 86 is sent and a
    /// replay of level 85 returns null. Replay_Type carries the event's own name.
    /// </summary>
    public static AppsflyerEventData PrepareLevelStartEvent(AnalyticsEvent @event)
    {
        if (@event.level == @event.max_level)
        {
            AppsflyerEventData data = new AppsflyerEventData();
            data.EventName = "Level start";
            data.Data.Add("Level_Number", @event.level.ToString());
            data.Data.Add("Replay_Type", @event.event_name);
            return data;
        }
        return null;
    }

    /// <summary>
    /// Requires label "a" and the current top level; any other event returns null, even though a
    /// data object was built.
    /// </summary>
    public static AppsflyerEventData PrepareLastLevelWinEvent(AnalyticsEvent @event)
    {
        AppsflyerEventData data = new AppsflyerEventData();
        data.EventName = "Last level win";
        if(@event.level_label == "a" && @event.level == @event.max_level)
        {
            data.Data.Add("Level_Number", @event.level.ToString());
            return data;
        }
        return null;
    }

    public static AppsflyerEventData PrepareLastLevelLoseEvent(AnalyticsEvent @event)
    {
        AppsflyerEventData data = new AppsflyerEventData();
        data.EventName = "Last level lose";
        if(@event.level_label == "a" && @event.level == @event.max_level)
        {
            data.Data.Add("Level_Number", @event.level.ToString());
            return data;
        }
        return null;
    }

    public static AppsflyerEventData PrepareBuyAdditionalMovesEvent(AnalyticsEvent @event)
    {
        AppsflyerEventData data = new AppsflyerEventData();
        data.EventName = "Buy additional moves";
        return data;
    }

    /// <summary>
    /// The purchase id comes from the event's text1 field.
    /// </summary>
    public static AppsflyerEventData PrepareBuyCoinsEvent(AnalyticsEvent @event)
    {
        //af_revenue, af_currency, af_quantity, id

        AppsflyerEventData data = new AppsflyerEventData();
        data.EventName = "Buy coins";
        data.Data.Add("id", @event.text1);
        data.Data.Add("af_currency", @event.CurrencyCode);
        data.Data.Add("af_revenue", @event.RealPrice.ToString());
        data.Data.Add("af_quantity", "1");
        return data;
    }
}
