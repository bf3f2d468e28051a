using System;
using DefaultNamespace;
using UnityEngine.Advertisements;
using AdsShowResult = UnityEngine.Advertisements.ShowResult;

/// <summary>
/// The game's side of the rewarded videos: starts the ad plug-in, shows a video and pays for it
/// when it was watched to the end.
/// </summary>
public static class AdHelper
{
    private const string GAME_ID = "YOUR_GAME_ID";
    private const string PLACEMENT_ID = "rewardedVideo";
    private const string PLUGIN_NAME = "unityads";

    private static int _adSessions;

    public static event Action OnAdWindowClosed;
    public static event Action OnCoinRewardToken;
    public static event Action OnCustomRewardToken;

    public static void TryInitAfterStart()
    {
        if (Advertisement.isInitialized)
        {
            return;
        }

        Advertisement.Initialize(GAME_ID);
        if (Advertisement.IsReady(PLACEMENT_ID))
        {
            AdAnalyticsController.SendLoadingCompletedEvent();
        }
        else
        {
            AdAnalyticsController.SendLoadingFailedEvent();
        }
    }

    public static bool IsInited()
    {
        return Advertisement.isInitialized;
    }

    public static bool IsAdLoaded()
    {
        return Advertisement.IsReady(PLACEMENT_ID);
    }

    /// <summary>
    /// The videos shown in this run.
    /// </summary>
    public static int GetAdSessions()
    {
        return _adSessions;
    }

    public static string GetPluginName()
    {
        return PLUGIN_NAME;
    }

    public static void ShowAd(AdShowType type, AdShowCallReason callReason)
    {
        _adSessions++;
        AdAnalyticsController.SendStartVideoEvent(callReason);
        Advertisement.Show(PLACEMENT_ID, new ShowOptions { resultCallback = result => OnVideoFinished(type, result) });
    }

    /// <summary>
    /// Only a video watched to the end pays: free coins go to the player here, a custom reward is
    /// given by whoever listens. The ad window closes either way.
    /// </summary>
    private static void OnVideoFinished(AdShowType type, AdsShowResult result)
    {
        AdAnalyticsController.SendVideoFinishedEvent((DefaultNamespace.ShowResult)Enum.Parse(typeof(DefaultNamespace.ShowResult), result.ToString()));

        if (result == AdsShowResult.Finished)
        {
            switch (type)
            {
                case AdShowType.Coins:
                    UserDataHolder.GiveAdReward();
                    AdAnalyticsController.SendGiveRewardEvent();
                    Fire(OnCoinRewardToken);
                    break;
                case AdShowType.CustomReward:
                    Fire(OnCustomRewardToken);
                    break;
            }
        }

        Fire(OnAdWindowClosed);
    }

    private static void Fire(Action action)
    {
        if (action != null)
        {
            action();
        }
    }
}
