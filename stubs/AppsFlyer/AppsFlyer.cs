// Stand-in for the AppsFlyer attribution SDK (static AppsFlyer API): prints each call (the key is not shown).
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Every method here only writes a line to standard error, and init ignores its key; the real SDK
/// starts up and sends tracking data.
/// </summary>
public static class AppsFlyer
{
    public static void init(string key)
    {
        Print("init");
    }

    public static void setIsDebug(bool isDebug)
    {
        Print("setIsDebug " + isDebug);
    }

    public static void setAppID(string appleAppId)
    {
        Print("setAppID " + appleAppId);
    }

    public static void setAndroidIdData(string androidIdData)
    {
        Print("setAndroidIdData " + androidIdData);
    }

    public static void trackAppLaunch()
    {
        Print("trackAppLaunch");
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        string values = eventValues == null ? "" : string.Join(", ", eventValues.Select(p => p.Key + "=" + p.Value));
        Print("trackRichEvent " + eventName + " {" + values + "}");
    }

    private static void Print(string line)
    {
        Console.Error.WriteLine("[AppsFlyer] " + line);
    }
}
