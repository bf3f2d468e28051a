using UnityEngine;

/// <summary>
/// Sends the JSON of every object to the event tracker singleton, configured once at construction.
/// </summary>
public class CustomAnalyticsWorker : IAnalyticsWorker
{
    
    public CustomAnalyticsWorker(CustomWorkerAnalyticsInitData data)
    {
        var config = new MobileEventTracker.Configuration(
            appName: "unity_test", // "AppName" is a identificator of yours app;
            appVersion: "1.0", //version of your app
            sessionDuration: 0, // duration is in seconds. optional, could be 0.
            maxPackageSize: 10, // max events in a package. optional, min 1, max 255.
            useSyncWebRequests: true, // optional, default value - false (asynchronous WebRequests).
            packetUrl: "http://events.tracker.example/packet",
            singleUrl: "http://events.tracker.example/in");
        // These assignments override the constructor arguments. The values that take effect are a
        // 600 s session, asynchronous requests and 10 events per package.
        config.PacketUrl = "http://events.tracker.example/packet";
        config.SingleUrl = "http://events.tracker.example/in";
        config.SessionDuration = 600;
        config.MaxPackageSize = 10;
        config.UseSyncWebRequests = false;
        config.IsDebug = false;
        config.IsSecurityModeEnabled = false;

		// On any other platform the app name stays "unity_test".
		if(Application.platform == RuntimePlatform.Android)
        {
            config.AppName = data.AndroidAppId;
        }
        else if(Application.platform == RuntimePlatform.IPhonePlayer)
        {
            config.AppName = data.IosAppId;
        }

        EventTracker.Instance.Configuration = config;
    }

    public void SendObject(IAnalycicsObject @object)
    {
        var jsonString = @object.ToJsonString();
        EventTracker.Instance.Send(jsonString);
    }
}
