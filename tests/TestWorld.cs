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
    }
}
