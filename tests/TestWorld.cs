using System.Globalization;
using System.Reflection;
using UnityEngine;

/// <summary>
/// A restart of the program: the game's statics as a new run has them. EngineHost.Reset makes a fresh
/// engine world, but the statics of the game's classes outlive it within the test process.
/// </summary>
public static class TestWorld
{
    public static void ForgetStatics()
    {
        UserDataHolder.PreviousSeason = -1;
        UserDataHolder.PreviousMapPosition = Vector3.zero;
        MapGUIController.DailyBonusWindowShowed = false;
        typeof(MapGUIController).GetMethod("ResetMode", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
        MapGUIController.PrevSceneName = null;
        foreach (string offer in new[] { "_firstOffer", "_secondOffer", "_vipOffer" })
        {
            typeof(UserDataHolder).GetField(offer, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        }
        // The plain singletons read the save when first used: a new run makes them anew.
        foreach (System.Type single in new[] { typeof(ChestsController), typeof(FreeLivesController), typeof(Assets.MyScripts.Controllers.AppUpdateWindow.AppUpdateController), typeof(Assets.MyScripts.Controllers.CrossPromo) })
        {
            single.GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }
    }

    /// <summary>Runs the action on a device set to the named culture.</summary>
    public static void InCulture(string name, System.Action action)
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        try
        {
            CultureInfo.CurrentCulture = new CultureInfo(name);
            action();
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }
}
