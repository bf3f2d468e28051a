// Stand-in for the mobile event-tracker SDK (EventTracker and MobileEventTracker.Configuration): keeps its configuration and prints each event it is sent.
using System;

namespace MobileEventTracker
{
    /// <summary>
    /// Configuration only holds the values it is given; Send writes to standard error with the
    /// configured app name, or "?" when none is set.
    /// </summary>
    public class Configuration
    {
        public Configuration(string appName, string appVersion, int sessionDuration = 0, int maxPackageSize = 10,
            bool useSyncWebRequests = false, string packetUrl = null, string singleUrl = null)
        {
            AppName = appName;
            AppVersion = appVersion;
            SessionDuration = sessionDuration;
            MaxPackageSize = maxPackageSize;
            UseSyncWebRequests = useSyncWebRequests;
            PacketUrl = packetUrl;
            SingleUrl = singleUrl;
        }

        public string AppName { get; set; }
        public string AppVersion { get; set; }
        public int SessionDuration { get; set; }
        public int MaxPackageSize { get; set; }
        public bool UseSyncWebRequests { get; set; }
        public string PacketUrl { get; set; }
        public string SingleUrl { get; set; }
        public bool IsDebug { get; set; }
        public bool IsSecurityModeEnabled { get; set; }
    }
}

public class EventTracker
{
    private static readonly EventTracker _instance = new EventTracker();

    public static EventTracker Instance => _instance;

    public MobileEventTracker.Configuration Configuration { get; set; }

    /// <summary>Prints the event (nothing is sent over the network).</summary>
    public void Send(string json)
    {
        string app = Configuration == null ? "?" : Configuration.AppName;
        Console.Error.WriteLine("[EventTracker] " + app + " " + json);
    }
}
