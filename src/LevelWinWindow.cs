/*
 * Level win window. Init takes the battle result and fills level, stars, score and seashells from
 * it. It then draws the social mini-top, header, buttons and the layout for normal or sublevel
 * play, asks ChestsController for a reward and may start a social sync. Normal levels show the
 * Next button and sublevels show the Play button. Every button, close included, is ignored while
 * the current layout forbids closing; otherwise the button may prepare the map, closes the window
 * and raises OnWinWindowClosed.
 */
using System;
using DarkTonic.MasterAudio;
using Facebook.MiniJSON;
using UnityEngine;
using Random = UnityEngine.Random;

public class LevelWinWindow : BaseLevelWindow
{
    public BaseButtonController NextButton;

    public LevelWinWindowBaseLayout mainLayout;
    public LevelWinWindowBaseLayout sublevelLayout;

    private EndBattleResult _result;
    private BaseButtonController playButtonController;
    private LevelWinWindowBaseLayout currentLayout;

    public event Action<LevelWinWindowResult> OnWinWindowClosed;

    public void Init(EndBattleResult result)
    {
        playButtonController = PlayButton.GetComponent<BaseButtonController>();
        ScaleWindow();
        _result = result;
        _season = _result.levelWinData.Season;
        _level = _result.levelWinData.LevelNumber;
        // Must follow setting the fields, since the fallback score lookup reads _season and _level
        // and the override reads _result.
        RefreshStarsAndScore();

        _seashells = result.SeashellCount;

        // Runs before the sync below starts, so unless a sync was already running, the friend
        // scores are requested directly.
        RefreshGraphicsSocial(_level, _season, _score);

        RefreshHeader();
        RefreshButtons();
        RefreshLayout();

        ChestsController.Instance.TryToGetReward();
       
        SocialWorker worker = AppController.GetInstance().SocialWorker;
        // A sync starts only for a player who has logged in before, with the network reachable and
        // no sync already running.
        if (worker.WasLoginedBefore() && Application.internetReachability != NetworkReachability.NotReachable &&
            !AppController.GetInstance().SocialWorker.IsSyncStarted())
        {
            worker.StartSyncroinzation();
        }
    }

    private void RefreshLayout()
    {
        if (AppController.GetInstance().currentLevelVersion == LevelType.Normal)
        {
            mainLayout.gameObject.SetActive(true);
            
            // Only the main layout gets data: the seashells and score of this win.
            LevelWinLayoutSeashellsInfo info = new LevelWinLayoutSeashellsInfo();
            info.seashells = _seashells;
            info.score = _score;
            mainLayout.Init(info);

            sublevelLayout.gameObject.SetActive(false);

            currentLayout = mainLayout;
        }
        else
        {
            mainLayout.gameObject.SetActive(false);
            sublevelLayout.gameObject.SetActive(true);

            currentLayout = sublevelLayout;
        }
    }

    private void RefreshButtons()
    {
        if (AppController.GetInstance().currentLevelVersion == LevelType.Normal)
        {
            NextButton.gameObject.SetActive(true);
            PlayButton.gameObject.SetActive(false);
        }
        else
        {
            NextButton.gameObject.SetActive(false);
            PlayButton.gameObject.SetActive(true);
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        NextButton.uiItem.OnClickUIItem += tk2dOnNextButtonClick;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        NextButton.uiItem.OnClickUIItem -= tk2dOnNextButtonClick;
    }

    protected override void tk2dOnCloseButtonPressed(tk2dUIItem obj)
    {
        if (!IsWindowBlocked())
        {
            // Special seasons skip map preparation and only close.
            if (!_result.IsSpecialSeason)
                MapGUIController.PrepareMapController(_result.IsNewLevel, _result.IsNewSeason, false, true);
            OnWindowClose();
            FireOnWinWindowClosed(LevelWinWindowResult.Close);
        }
    }

    /// <summary>
    /// Overrides the base handler without calling it, so this window reports no tutorial play
    /// press.
    /// </summary>
    protected override void tk2dOnPlayButtonPressed(tk2dUIItem obj)
    {
        if (!IsWindowBlocked())
        {
            // Fewer than three seashells, for example 2, sends the player back to the map with the
            // another-mode flag set; with 3, it acts as Next.
            if (_seashells < 3)
            {
                OpenAnotherModeAfterMap();
            }
            else
            {
                OnNextButtonClick();
            }
        }
    }

    private void OpenAnotherModeAfterMap()
    {
        OnWindowClose();
        MapGUIController.PrepareMapController(false, false, true, false);
        FireOnWinWindowClosed(LevelWinWindowResult.Close);
    }

    private void tk2dOnNextButtonClick(tk2dUIItem obj)
    {
        if (!IsWindowBlocked())
        {
            OnNextButtonClick();
        }
    }

    private void OnNextButtonClick()
    {
        
        if (!_result.IsSpecialSeason)
            MapGUIController.PrepareMapController(_result.IsNewLevel, _result.IsNewSeason, true, true);
        OnWindowClose();
        FireOnWinWindowClosed(LevelWinWindowResult.Next);
    }

    private bool IsWindowBlocked()
    {
        // With no layout set, the window is never blocked.
        return currentLayout != null && !currentLayout.IsAllowToCloseWindow();
    }

    private void FireOnWinWindowClosed(LevelWinWindowResult result)
    {
        if (OnWinWindowClosed != null)
        {
            OnWinWindowClosed(result);
        }
    }

    protected override void RefreshStarsAndScore()
    {
        // Normal levels take stars and score straight from the win data; other variants read
        // stored progress.
        if (_result.levelWinData.Type == LevelType.Normal)
        {
            _stars = _result.levelWinData.Stars;
            _score = _result.levelWinData.Points;
        }
        else
        {
            base.RefreshStarsAndScore();
        }
    }

    #region analitics
    
    private void SendShareData()
    {
        AppController appController = AppController.GetInstance();
        AnalyticsEvent analyticsEvent = new AnalyticsEvent();
        analyticsEvent.event_name = "boast of victory";
        analyticsEvent.event_category = "wall post";
        analyticsEvent.screen = "level win";
        analyticsEvent.event_id = "7.2";
        // Each share event carries the current viral id, which is then incremented so the next
        // event gets a new one.
        analyticsEvent.event_count = appController.AnalyticsSender.GetViralId();
        appController.AnalyticsSender.IncreaseViralId();
        appController.AnalyticsSender.SendEvent(analyticsEvent);
    }

    protected override SelectFriendSource CalclulateAnalyticsData(bool isBig)
    {
        // Tags the win window mini-top as the auth source, then reports which invite button was
        // used.
        AuthWindowAnalyticsController.SetAuthWindowSource(AuthWindowSource.WinWindowMiniTop);

        if (isBig)
            return SelectFriendSource.WinLevelWindowBig;

        return SelectFriendSource.WinLevelWindowSmall;
    }

    private void SendPlayButtonAnalytics(bool isUniversalButton = false)
    {
        AppController appController = AppController.GetInstance();
        AnalyticsEvent e = new AnalyticsEvent();
        // First play counts 1; a replay counts stored attempts plus one and sets value2 to 1 when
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
        if (isUniversalButton)
        {
            e.text1 = "from extra button";
        }
        e.value5 = AppController.GetInstance().currentSeason + 1;
        e.level = AppController.GetInstance().GetCurrentReadableLevelNubmer();
        appController.AnalyticsSender.SendEvent(e);
    }
    #endregion
}
