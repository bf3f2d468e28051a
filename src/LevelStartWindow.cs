/*
 * Level start window. On Start it loads the current season and level from AppController, fills
 * seashells, stars, score, the level-type selector, task panel, header and social mini-top, and
 * reports the window view. Pressing play starts the battle through AppController, closes and
 * destroys the window, then sends play analytics.
 */
using DarkTonic.MasterAudio;
using Facebook.MiniJSON;
using UnityEngine;
using Random = UnityEngine.Random;

public class LevelStartWindow : BaseLevelWindow
{
    #region MonoBehaviour

    void Start()
    {
        ScaleWindow();
        _season = AppController.GetInstance().currentSeason;
        _level = AppController.GetInstance().currentLevel;
        // Seashells earned on this level set both the seashell panel and the selector data.
        _seashells = UserDataHolder.GetSeashellsForLevel(_season, _level);
        RefreshStarsAndScore();

        _seashellPanel.Init(_seashells);

        // The selector data marks all variants passed once the normal level is passed;
        // SelectFirstIfNeed then makes the panel start on Normal instead of the last variant.
        LevelTypePanelData typeData = new LevelTypePanelData(
            _seashells,
            UserDataHolder.IsLevelPassed(_season, _level, LevelType.Normal));
        typeData.SelectFirstIfNeed();
        _levelTypePanel.Init(typeData);

        // Set before the show analytics, which count the attempts of the current variant, and
        // before RefreshTaskPanel, which loads the level for it.
        AppController.GetInstance().currentLevelVersion = _levelTypePanel.GetSelected();
        SendShowWindowAnalytics();
        RefreshTaskPanel(false);
        RefreshHeader();

        RefreshGraphicsSocial(_level, _season, _score);
    }

    #endregion

    protected override void tk2dOnPlayButtonPressed(tk2dUIItem obj)
    {
        // The base call reports the press to a tutorial controller, if PrepareTutorial found one.
        base.tk2dOnPlayButtonPressed(obj);
        AppController.GetInstance().StartBattle();
        OnWindowClose();
        FireOnWindowDestroyEvent();
        SendPlayButtonAnalytics();
    }

    private void SendShowWindowAnalytics()
    {
        AppController appController = AppController.GetInstance();
        AnalyticsEvent analyticsEvent = new AnalyticsEvent();
        analyticsEvent.event_name = "level choose";
        analyticsEvent.event_category = "screen view";
        analyticsEvent.event_id = "2.1";
        analyticsEvent.event_label = "N/A";
        analyticsEvent.event_value = 0;
        // Attempts so far for the selected variant; value2 carries the level's seashell count.
        analyticsEvent.event_count = UserDataHolder.GetLevelAttempt(appController.currentSeason, appController.currentLevel, appController.currentLevelVersion);
        analyticsEvent.coin_operations = 0;
        analyticsEvent.value2 = UserDataHolder.GetSeashellsForLevel(appController.currentSeason, appController.currentLevel);
        analyticsEvent.screen = "level start";
        analyticsEvent.level = AppController.GetInstance().GetCurrentReadableLevelNubmer();
        analyticsEvent.level_label = "z";
        analyticsEvent.value5 = AppController.GetInstance().currentSeason + 1;
        AppController.GetAnalyticsSender().SendEvent(analyticsEvent);
    }

    private void SendPlayButtonAnalytics(bool isUniversalButton = false)
    {
        AppController appController = AppController.GetInstance();
        AnalyticsEvent e = new AnalyticsEvent();
        // New game or replay: a replay counts stored attempts plus one and sets value2 to 1 when
        // the variant is passed.
        if (!UserDataHolder.IsLevelPlayedBefore(appController.currentSeason, appController.currentLevel, appController.currentLevelVersion))
        {
            e.event_name = "new game";
            e.event_category = "click start game";
            e.screen = "level start";
            e.event_count = 1;
            e.event_id = "2.2";
        }
        else
        {
            e.event_name = "replay game";
            e.event_category = "click start game";
            e.event_label = "replay from map";
            e.screen = "level start";
            e.event_id = "2.3";
            e.event_count = UserDataHolder.GetLevelAttempt(appController.currentSeason, appController.currentLevel, appController.currentLevelVersion) + 1; 
            e.value2 = UserDataHolder.IsLevelPassed(appController.currentSeason, appController.currentLevel, appController.currentLevelVersion) ? 1 : 0;
        }
        // The one call in this window uses the default, so text1 stays unset for play-button
        // presses.
        if (isUniversalButton)
        {
            e.text1 = "from extra button";
        }
        e.value5 = AppController.GetInstance().currentSeason + 1;
        e.level = AppController.GetInstance().GetCurrentReadableLevelNubmer();
        appController.AnalyticsSender.SendEvent(e);
    }

    protected override SelectFriendSource CalclulateAnalyticsData(bool isBig)
    {
        // Records the mini-top as the auth window source before returning which invite button was
        // used.
        AuthWindowAnalyticsController.SetAuthWindowSource(AuthWindowSource.StartWindowMiniTop);
        if (isBig)
            return SelectFriendSource.StartLevelWindowBig;

        return SelectFriendSource.StartLevelWindowSmall;
    }
}
