/*
 * Drives the level map screen. It picks which season to show, binds the level and bonus buttons to
 * that season, and places the mermaid marker on the player's opened level. It also chains the
 * startup windows: patch notes, chests, app update, offers and the daily bonus. Static flags set
 * by PrepareMapController before the scene loads decide, in Start, whether the mermaid animates
 * and whether a level start window reopens; ResetMode then clears them. Season changes go through
 * BackgroundHelper, whose loaded and dummy callbacks refresh the buttons, conch count, mermaid and
 * chests for the season still on screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Assets.MyScripts.Controllers;
using Assets.MyScripts.Controllers.Indicator;
using Assets.MyScripts.Controllers.Map.Tutorial;
using Assets.MyScripts.Sea_Friends;
using Assets.MyScripts.User;
using Controllers.Ad;
using Actions;
using Assets.MyScripts.Controllers.AppUpdateWindow;
using Assets.MyScripts.Controllers.Buy_Lives;
using Assets.MyScripts.Controllers.KeysRunningEvents.Basic;
using Assets.MyScripts.Controllers.Offer_Wall;
using Assets.MyScripts.Controllers.Seasons_Events.Special_Season;
using Assets.MyScripts.Controllers.Seasons_Events.Stars_Collection;
using Assets.MyScripts.Controllers.Seasons_Events.Stars_Collection.Shop_Window;
using DailyBonus;

public class MapGUIController : BaseMapController
{
    #region Constants

    /// <summary>
    /// Seconds between periodic visibility checks of the free coins and offer wall buttons in
    /// ChangeButtonsVisibility.
    /// </summary>
    private const float BUTTONS_CHECK_TIMEOUT = 0.5f;

    #endregion

    #region Serialize Fields

    public GameObject ButtonPrefab;

    public tk2dSprite Background;

    public tk2dUIItem[] BonusButtons;

    public tk2dUIItem[] Buttons;
    /// <summary>
    /// Filled in Start with one PlayButtonController per entry of Buttons, so _bController[i]
    /// belongs to Buttons[i]. Mermaid placement and scroll positions index this array by level
    /// number.
    /// </summary>
    private PlayButtonController[] _bController;

    public tk2dUIItem SeasonIncreaseButton;

    public tk2dUIItem SeasonDecreaseButton;

    public tk2dUIItem SeafriendsButton;

    public FreeCoinsButtonController FreeCoinsButton;

    public tk2dUIItem SettingsButton;

    public AudioSource MainAudioSource;

    public ChestsGUIController ChestsGUIController;

    #endregion

    #region Private Variables

    /// <summary>
    /// Season currently shown on the map. It can differ from _openSeason when the player browses
    /// other seasons. OnDisable saves it to UserDataHolder.PreviousSeason so the next Start can
    /// reopen it.
    /// </summary>
    private int _seasonIndex;
    private int _openLevel;
    private int _openSeason;
    /// <summary>
    /// Conch count of the season being shown. It decides which bonus buttons are active and what
    /// ConchesText displays.
    /// </summary>
    private int _conches;
    private float _timer;
    public MapScrollController ScrollController;
    /// <summary>
    /// Per-season conch counts from UserDataHolder.GetOpenedLevel, indexed by _seasonIndex whenever
    /// the shown season changes.
    /// </summary>
    private int[] _conchesInSeason;
    public TextMesh ConchesText;

    #endregion

    #region static

    /// <summary>
    /// These statics are written by PrepareMapController before the map loads and read once in
    /// Start through MoveMermaidAndShowWindows. ResetMode clears them afterwards, so a later map
    /// load does not repeat the animation or window.
    /// </summary>
    private static bool IsNeedMoveMermaid = false;
    private static bool IsNeedOpenStartWindow = false;
    public static string PrevSceneName = null;

    public static bool AuthInMenu = false;
    /// <summary>
    /// Static, so it stays set across map scene loads. CheckDailyBonus uses it to run the daily
    /// bonus check only the first time it is called.
    /// </summary>
    public static bool DailyBonusWindowShowed = false;

    /// <summary>
    /// -1 means no pending level. MoveMermaidAndShowWindows then scrolls to GetButtonIndex instead.
    /// </summary>
    private static int NextLevelToOpen = -1;
    private static int NextSeasonToOpen = -1;

    #endregion

    #region Controllers
    public MapTutorialsController TutorialController;
    public MermaidIndicator MermaidIndicator;
    public SyncIndicator SyncIndicator;
    #endregion

    #region Cross promo

    private bool isCrossPromoWindowShowed;

    #endregion

    #region CommonElements
    [SerializeField] private tk2dUIItem _offerWallButton;

    [SerializeField] private ScrollableFriendPanel _friendPanel;

    private float _buttonCheckTimer;

    private BackgroundHelper _backgroundHelper;

    public GameObject SeasonChangeSpinner;

    public List<SoundData> Sounds = new List<SoundData>();

    #endregion

    /// <summary>
    /// True when GetOpenedLevel reports the paywall as ready. The map then treats button 0 of the
    /// season after _openSeason as the player's position.
    /// </summary>
    private bool _paywallReady;
    /// <summary>
    /// Set by the API callback in CheckDailyBonus and consumed in TryShowOfferAndDailyBonus, so the
    /// daily bonus window opens at most once per positive result.
    /// </summary>
    private bool _needToOpenDailyBonusWindow;
    /// <summary>
    /// Latches true the first time DisableLoadingScreen hides the loading screen, so later calls
    /// return early.
    /// </summary>
    private bool _isLoadingScreenHidden;

    #region UnityMethods

    protected override void Start () {
        base.Start ();

        MakeWord2016OfferWindow.OnAuth = OnAuthInMakeWordOffer;
        _backgroundHelper = new BackgroundHelper ();
        _backgroundHelper.OnBackgroundLoaded += OnBackgroundLoaded;
        _backgroundHelper.OnBackgroundDummyDisplay += OnDummyDisplay;

        // Opened level, season, conches and paywall state are read once here and cached in fields.
        // OnSyncFinished and RefreshAfterSeasonUnlock reload them later.
        var levelInfo = UserDataHolder.GetOpenedLevel ();
        _openLevel = levelInfo.OpenedLevel;
        _openSeason = levelInfo.OpenedSeason;
        _conchesInSeason = levelInfo.Conches;
        _paywallReady = levelInfo.PaywallReady;
        ChestsGUIController.Init (this, levelInfo, _openSeason);

        bool isTutorialMode = TutorialController.Init ();

        // A negative PreviousSeason means no saved season, set by PrepareMapController or a
        // successful sync. The map then opens the player's season, or the next one when the
        // paywall is ready. Example: _openSeason 4 with paywall ready shows season 5; with
        // _openSeason 66 the Min keeps it at 66.
        if (UserDataHolder.PreviousSeason < 0) {
            if (!_paywallReady) {
                _seasonIndex = _openSeason;
            } else {
                _seasonIndex = Mathf.Min (_openSeason + 1, 66);
            }
        } else {
            _seasonIndex = UserDataHolder.PreviousSeason;
        }

        _conches = levelInfo.Conches [_seasonIndex];

        // Each level button gets its season and index, then decides from the opened season and
        // level whether it is playable.
        _bController = new PlayButtonController[Buttons.Length];
        for (int i = 0; i < Buttons.Length; i++) {
            _bController[i] = Buttons[i].GetComponent<PlayButtonController> ();
            _bController[i].SetLevelNumber (_seasonIndex, i);
            _bController[i].SetLevelActive (_openSeason, _openLevel, _paywallReady);
        }

        // Bonus buttons unlock by the conch count of the shown season rather than by level
        // progress.
        for (int i = 0; i < BonusButtons.Length; i++) {
            var levelController = BonusButtons [i].GetComponent<PlayButtonController> ();
            levelController.SetBonusLevelNumber (_seasonIndex, i);
            levelController.SetBonusLevelActive (_conches);
        }

        // Season 0 has no previous season, so the decrease button is hidden. RefreshListButtons
        // repeats this whenever the season changes.
        if (_seasonIndex == 0)
        {
            SeasonDecreaseButton.gameObject.SetActive(false);
        }
        else
        {
            SeasonDecreaseButton.gameObject.SetActive(true);
        }

        // Outside bonus context, the next level played is forced to a normal level.
        if (!_ac.isBonusContext) {
            _ac.currentLevelVersion = LevelType.Normal;
        }

        // Must run before ResetMode below. It reads the static flags and NextLevelToOpen that
        // ResetMode clears.
        MoveMermaidAndShowWindows (isTutorialMode);
        
        // fromStart true lets a cached background be applied right away, without the season change
        // spinner.
        RefreshBackgroundGraphics(true);

        // Returning from the game scene with zero lives shows a cached cross promo banner.
        if (PrevSceneName == "game" && LivesController.Instance.GetLivesCount () == 0) {
            CrossPromo.Instance.ShowCachedBanner (null);
        }
        // Clears the one-shot statics and marks the map as the previous scene for the next scene
        // load.
        ResetMode ();

        TryGetAuthReward ();

        _friendPanel.Initailze();
        RefreshListButtons ();

	    SendMapStartAnalytics();
        AdHelper.TryInitAfterStart();
        FreeCoinsButton.ChangeVisibilityNow (true);
        RefreshOfferButton();
        _ac.PaymentController.TryInit();

        _ac.SpecialMode = SpecialSeasonMode.None;
        // A completed special season whose reward is not yet taken opens the completion window.
        // Closing it opens the reward window, and closing that grants the reward in
        // OnRewardWindowClose.
        if (SpecialSeasonUserDataHolder.GetOpenedLevel () == Constants.SPECIAL_SEASON_LEVELS && !SpecialSeasonUserDataHolder.IsRewardToken ()) {
            _wc.ShowWindow<WindowWithClose> (WindowType.SeasonCompleteWindowSpecial).OnWindowDestroy += OnSeasonCompleteWindowClose;
        }
        _ac.SpecialSeasonChecker.RefreshSpecialSeason (Constants.SPECIAL_SEASON_MODE.Key);
        ChangeOfferWallButtonVisibility ();

        SendMapViewAnalytics();

        SoundManager.Init(MainAudioSource);
        Sounds.ForEach(soundData => SoundManager.LoadSound(soundData));
        // Forces the loading screen off after two seconds, even when the daily bonus check window
        // is active or the background callbacks have not fired.
        StartCoroutine(WaitAndDisableLoadingScreen());
	}

    IEnumerator WaitAndDisableLoadingScreen()
    {
        yield return new WaitForSeconds(2f);
        DisableLoadingScreen(true);
    }

    /// <summary>
    /// The offer wall button shows only when banners are ready and the device has network access.
    /// ChangeButtonsVisibility re-runs this every half second.
    /// </summary>
    private void ChangeOfferWallButtonVisibility () {
        var offerWallReady = _ac.OfferWallLoader.IsOfferWallReady ();
        if (offerWallReady &&
            Application.internetReachability != NetworkReachability.NotReachable) {
            _offerWallButton.gameObject.SetActive (true);
        } else {
            _offerWallButton.gameObject.SetActive (false);
        }
    }

    /// <summary>
    /// Results for a season other than _seasonIndex are ignored. This covers a load that finishes
    /// after the player has switched seasons again. For a cached bundle after a user season change,
    /// the spinner stays up 0.5 s before the swap. At start, or from other sources, the map
    /// refreshes at once.
    /// </summary>
    private void OnBackgroundLoaded(tk2dSpriteCollectionData data, int seasonIndex, BackgroundLoadSource source, bool fromStart) {
        if (_seasonIndex == seasonIndex) {
            if (source == BackgroundLoadSource.AssetBundleCache) {
                if (!fromStart) {
                    StartCoroutine(DisableSeasonSpinnerWithDelay(data));
                } else {
                    ChangeBackgroundAndRefreshMap(data);
                }
            } else {
                ChangeBackgroundAndRefreshMap(data);
            }

            DisableLoadingScreen(false);
        }
    }

    /// <summary>
    /// A placeholder background while the real one loads remotely. The map is still refreshed so
    /// buttons and conches match the new season.
    /// </summary>
    private void OnDummyDisplay(tk2dSpriteCollectionData data, int seasonIndex) {
        if (_seasonIndex == seasonIndex) {
            DisableLoadingScreen(false);
            ChangeBackgroundAndRefreshMap(data);
        }
    }

    /// <summary>
    /// Without forcing, the loading screen stays while the daily bonus check window is open. The
    /// forced call from WaitAndDisableLoadingScreen ignores that window.
    /// </summary>
    private void DisableLoadingScreen(bool isForceDisabling = false) {
        if (_isLoadingScreenHidden) {
            return;
        }

        if (isForceDisabling || !_wc.IsWindowActive(WindowType.DailyBonusCheck)) {
            _ac.SetActiveLoading (false);
            _isLoadingScreenHidden = true;
        }
    }

    /// <summary>
    /// Pairs with the spinner that RefreshBackgroundGraphics turns on for cached bundles outside
    /// start.
    /// </summary>
    private IEnumerator DisableSeasonSpinnerWithDelay(
        tk2dSpriteCollectionData data) {
        yield return new WaitForSeconds(0.5f);
        SeasonChangeSpinner.SetActive(false);
        ChangeBackgroundAndRefreshMap(data);
    }

    /// <summary>
    /// Null data keeps the current sprite but still runs the full refresh. The shader is reassigned
    /// on every call on the shared material, so every renderer using that material is affected.
    /// </summary>
    private void ChangeBackgroundAndRefreshMap(tk2dSpriteCollectionData data) {
        if (data != null) {
            Background.SetSprite(data, 0);
        }
        Background.GetComponent<Renderer> ().sharedMaterial.shader = Shader.Find ("tk2d/BlendVertexColor");
        

        // The conch count must be updated before RefreshButtonsGraphics, which uses _conches to
        // activate bonus buttons.
        _conches = _conchesInSeason[_seasonIndex];
        RefreshConchesText();

        RefreshButtonsGraphics ();
        RefreshMermaidGraphics ();
        ChestsGUIController.OnMapSeasonUpdated(_seasonIndex);
    }

    private void SendMapStartAnalytics ()
    {
        AppController appController = AppController.GetInstance();
        appController.AnalyticsSender.FReplayReason = FieldReplayReason.FromMap;
    }

    #endregion

    #region MermaidAndWindowControlling

    /// <summary>
    /// The scroll position is set first: the pending NextLevelToOpen button if any, else the open
    /// level or button 0 behind a ready paywall. Without a mermaid move, either the pending level
    /// start window is queued behind patch notes, chest motivation and chest reward, or, outside
    /// the tutorial, patch notes and chest reward lead on to the app update, offer and daily bonus
    /// flow. With a move, the same patch note and motivation chain runs from MoveMermaid's
    /// callback.
    /// </summary>
    private void MoveMermaidAndShowWindows(bool isTutorialMode) {
        // Copied before any callback runs, so the closures below see the value from scene start.
        var isNeedOpenNextWindow = IsNeedOpenStartWindow;
        if (NextLevelToOpen < 0) {
            var buttonIndex = GetButtonIndex ();
            ScrollController.ChangePrevPostition(_bController[buttonIndex].transform.localPosition);
        } else {
            ScrollController.ChangePrevPostition(_bController[NextLevelToOpen].transform.localPosition);
        }

        if (!IsNeedMoveMermaid) {
            RefreshMermaidGraphics ();

            if(isNeedOpenNextWindow) {
                tk2dUIItem nextLevelButton = Buttons[NextLevelToOpen];
                var eventType = _ac.currentLevelVersion;
                System.Action<tk2dUIItem> chestRewardWindowCallback = CheckAndOpenLevelWindow;
                // When returning from a bonus level, the bonus button for that level and the bonus
                // handler replace the normal level button and level start window.
                if (_ac.isBonusContext
                    && _ac.currentLevel >= 0
                    && eventType == LevelType.Bonus) {
                    nextLevelButton = BonusButtons[_ac.currentLevel];
                    chestRewardWindowCallback = OnBonusButtonPressed;
                }

                // Window order: patch notes, then chest motivation, then chest reward, then the
                // level window.
                Action<WindowWithClose> chestsMotivationCallback = (x) => {
                    ChestsGUIController.TryToOpenRewardWindow(
                        (y) => {
                            chestRewardWindowCallback(nextLevelButton);
                        });
                };
                

                PatchNoteWindow.TryToOpenPatchNoteWindow(_wc, (x) =>
                {
                    ChestsGUIController.TryOpenMotivationWindow(chestsMotivationCallback);
                });
            } else {
                // Local copy captured by the closure below.
                var isTutorialModeTemp = isTutorialMode;
                Action<WindowWithClose> chestsRewardCallback = (x) => {
                    if (!isTutorialModeTemp) {
                        // If the update window opens it receives TryShowOfferAndDailyBonus as its
                        // continuation; otherwise it is called directly. Either way this code
                        // starts it from one path only.
                        var showedWindow = TryShowAppUpdateWindow(AppUpdateCallReason.FromSwitchToMap, 
                            TryShowOfferAndDailyBonus);
                        if (!showedWindow) {
                           TryShowOfferAndDailyBonus();
                        }
                    }
                };
                PatchNoteWindow.TryToOpenPatchNoteWindow(_wc, (x) =>
                {
                    ChestsGUIController.TryToOpenRewardWindow(chestsRewardCallback);
                });
            }
        } else {

            Action<WindowWithClose> chestsMotivationCallback = (x) => {
                Action<WindowWithClose> chestOpenCallback = null;
                if (isNeedOpenNextWindow) {
                    chestOpenCallback = (y) => {
                        // After a mermaid move, the level start window opens for the open level
                        // rather than NextLevelToOpen.
                        CheckAndOpenLevelWindow(Buttons[_openLevel]);
                    };
                }
                    
                ChestsGUIController.TryToOpenRewardWindow(chestOpenCallback);
            };

            MoveMermaid(() => {
                PatchNoteWindow.TryToOpenPatchNoteWindow(_wc, (x) =>
                {
                    ChestsGUIController.TryOpenMotivationWindow(chestsMotivationCallback);
                });
            });
        }
    }

    /// <summary>
    /// Returns true only when the update window was shown and given the callback. Callers must run
    /// the callback themselves when this returns false.
    /// </summary>
    private bool TryShowAppUpdateWindow(AppUpdateCallReason callReason, System.Action callback)
    {
        if (!AppUpdateController.Instance.IsUpdateAvailable || !AppUpdateController.Instance.IsUpdateWindowAvailable)
        {
            return false;
        }
        var window = _ac.WindowsController.ShowWindow(WindowType.AppUpdate) as AppUpdateWindow;
        window.Initialize(callReason, callback);

        return true;
    }

    /// <summary>
    /// The daily bonus check runs first. Its continuation either shows an optional offer followed
    /// by the daily bonus window, or goes straight to chest motivation. The daily bonus window's
    /// own close path also ends in chest motivation.
    /// </summary>
    private void TryShowOfferAndDailyBonus () {
        Action actionAfterDailyBonusCheck = () => {
            if (_needToOpenDailyBonusWindow) {
                _needToOpenDailyBonusWindow = false;
                Action actionAfterOfferWindow = () => {
                    // Background window adding is enabled only around showing the daily bonus
                    // window, then turned off again.
                    _wc.EnableAddWindowsInBackground(true);
                    var window = _wc.ShowWindow<DailyBonusWindow>(WindowType.DailyBonus);
                    window.Init(UserDataHolder.GetDailyBonusNumber(), () => {
                        ChestsGUIController.TryOpenMotivationWindow (null);
                    });
                    _wc.EnableAddWindowsInBackground(false);
                };

                // Same pattern as TryShowAppUpdateWindow: the offer window runs the continuation
                // when it gets it; otherwise it runs here.
                var showedWindow = TryShowOffer(OfferShowCallReason.BeforeDailyBonus, actionAfterOfferWindow);
                if (!showedWindow) {
                    actionAfterOfferWindow();
                }
            } else {
                ChestsGUIController.TryOpenMotivationWindow (null);
            }
        };

        CheckDailyBonus(actionAfterDailyBonusCheck);
    }

    /// <summary>
    /// Wraps the parameterless callback into the offer controller's one-argument callback. It
    /// returns whether an offer window was shown.
    /// </summary>
    private bool TryShowOffer (OfferShowCallReason callReason, Action callback) {
        var isOfferShowed = OffersShowController.Instance.TryShowOfferWindow (callReason,
            (x) => { callback(); });
        return isOfferShowed;
    }

    #endregion

    #region EventMethods

    /// <summary>
    /// Every subscription here has a matching removal in OnDisable. Adding a handler to one method
    /// means adding it to both.
    /// </summary>
    protected override void OnEnable () {
        base.OnEnable();
        SeasonIncreaseButton.OnClickUIItem += IncreaseSeason;
        SeasonDecreaseButton.OnClickUIItem += DecreaseSeason;

        foreach (var button in Buttons)
        {
            button.OnClickUIItem += OnPlayButtonPressed;
        }

        for (var i = 0; i < BonusButtons.Length; i++) {
            BonusButtons [i].OnClickUIItem += OnBonusButtonPressed;
        }
        _ac.OnApplicationUnpaused += OnApplicationUnpause;
        SeafriendsButton.OnClickUIItem += OnSeafriendsButtonPressed;
            _ac.SocialWorker.OnSyncFinished += OnSyncFinished;
            _ac.SocialWorker.OnLoginFinishedEvent += OnLoginFinished;
        FreeCoinsButton.OnButtonPressed += OnFreeCoinsButtonPressed;
        AdHelper.OnCoinRewardToken += OnAdRewardToken;
        UserDataHolder.OnOfferStatusChanges += RefreshOfferButton;
        _offerWallButton.OnClickUIItem += OnOfferWallButtonPressed;
        SettingsButton.OnClickUIItem += OnSettingsButtonPresssed;
    }



    protected override void OnDisable () {
        base.OnDisable();
        SeasonIncreaseButton.OnClickUIItem -= IncreaseSeason;
        SeasonDecreaseButton.OnClickUIItem -= DecreaseSeason;

        foreach (var button in Buttons)
        {
            button.OnClickUIItem -= OnPlayButtonPressed;
        }

        for (var i = 0; i < BonusButtons.Length; i++) {
            BonusButtons [i].OnClickUIItem -= OnBonusButtonPressed;
        }
        // Saving the shown season here lets Start reopen the same season when the map is entered
        // again.
        UserDataHolder.PreviousSeason = _seasonIndex;

        _ac.OnApplicationUnpaused -= OnApplicationUnpause;
        SeafriendsButton.OnClickUIItem -= OnSeafriendsButtonPressed;
            _ac.SocialWorker.OnSyncFinished -= OnSyncFinished;
            _ac.SocialWorker.OnLoginFinishedEvent -= OnLoginFinished;
        FreeCoinsButton.OnButtonPressed -= OnFreeCoinsButtonPressed;
        AdHelper.OnCoinRewardToken -= OnAdRewardToken;
        UserDataHolder.OnOfferStatusChanges -= RefreshOfferButton;
        _offerWallButton.OnClickUIItem -= OnOfferWallButtonPressed;
        SettingsButton.OnClickUIItem -= OnSettingsButtonPresssed;
    }

    void OnDestroy()
    {
        SoundManager.Clear();
    }

    private void OnSettingsButtonPresssed(tk2dUIItem obj)
    {
        _wc.ShowWindow<SettingsWindow>(WindowType.Settings).Initalize(true);
    }

    /// <summary>
    /// Availability is rechecked on click because the periodic check may lag by up to half a
    /// second. If it is no longer available, the button hides instead of opening the window.
    /// </summary>
    private void OnOfferWallButtonPressed (tk2dUIItem obj) {
        var available = Application.internetReachability != NetworkReachability.NotReachable && _ac.OfferWallLoader.IsOfferWallReady ();
        if (!available) {
            _offerWallButton.gameObject.SetActive (false);
            return;
        }
        var offerWallWindow = _wc.ShowWindow<OfferWallWindow> (WindowType.OfferWall);
        offerWallWindow.Init (_ac.OfferWallLoader.LoadedBanners);
    }

    /// <summary>
    /// An active bonus button starts the battle directly with LevelType.Bonus, without a level
    /// start window. It needs at least one life, else the buy lives window opens. An inactive
    /// button shows how many more conches are needed.
    /// </summary>
    private void OnBonusButtonPressed (tk2dUIItem obj) {
        var playButtonController = obj.GetComponent<PlayButtonController> ();
        if (playButtonController.GetActiveState ()) {
            if (LivesController.Instance.GetLivesCount () > 0) {
                _ac.currentLevel = playButtonController.GetLevelNumber ();
                _ac.currentSeason = playButtonController.GetSeasonNumber ();
                _ac.currentLevelVersion = LevelType.Bonus;
                _ac.StartBattle ();
            } else {
                BuyLivesHelper.ShowBuyLivesWindow (BuyLivesReason.Map);
            }
        } else {
            // Example: bonus level 1 needs (1+1)*20 = 40 conches; with 25 in the season the
            // message shows 15.
            var neededCount = GetConchesForBonusLevel (playButtonController.LevelNumber) - _conches;
            var message = string.Format (LangManager.GetText (LangElement.NeedSeashellsMessage), neededCount);
            var label = LangManager.GetText (LangElement.InfoWindowHeader);
            var infoWindow = _ac.WindowsController.ShowWindow (WindowType.Info) as InfoWindow; 
            infoWindow.Init (label, message);
        }
    }

    /// <summary>
    /// Threshold grows by 20 per bonus index: index 0 needs 20, index 2 needs 60.
    /// </summary>
    int GetConchesForBonusLevel (int levelId) {
        return (levelId + 1) * 20;
    }

    private void OnSeasonCompleteWindowClose(WindowWithClose obj) {
        var rewardWindow = _wc.ShowWindow<WindowWithClose>(WindowType.RewardWindowSpecial);
        rewardWindow.OnWindowDestroy += OnRewardWindowClose;
    }

    /// <summary>
    /// Reached only after both special season windows close. It grants the reward and then reports
    /// the token, so Start stops reopening the completion window.
    /// </summary>
    private void OnRewardWindowClose (WindowWithClose obj) {
        UserDataHolder.AddSpecialSeasonReward ();
        SpecialSeasonUserDataHolder.ReportRewardToken ();
    }

    /// <summary>
    /// After a successful sync the saved season and map position are discarded and progress is
    /// reloaded. The map jumps to the open season only on a big change: a season change or more
    /// than 10 new levels. Example: level 5 to 18 in the same season jumps (13 &gt; 10); 5 to 12
    /// does not. The indicator is hidden on success and on failure.
    /// </summary>
    private void OnSyncFinished(bool success)
    {
        if (success)
        {
            UserDataHolder.PreviousSeason = -1;
            UserDataHolder.PreviousMapPosition = Vector3.zero;
            var levelInfo = UserDataHolder.GetOpenedLevel();
            var previousLevel = _openLevel;
            var previousSeason = _openSeason;
            _openLevel = levelInfo.OpenedLevel;
            _openSeason = levelInfo.OpenedSeason;
            _paywallReady = levelInfo.PaywallReady;
            _conchesInSeason = levelInfo.Conches;
            if (_openLevel - previousLevel > 10 || previousSeason != _openSeason)
            {
                _seasonIndex = _openSeason;
                _conches = _conchesInSeason[_seasonIndex];
                ScrollController.ChangePrevPostition(_bController[_openLevel].transform.localPosition);
                ScrollController.GoToDefaultPosition();
                RefreshBackgroundGraphics(false);
            }

            TryGetAuthReward();
        }

        SyncIndicator.HideIndicator(success);
    }

    private void OnLoginFinished(LoginResponse loginResponse) {
        // Only response code 10 is handled as a successful sync.
        OnSyncFinished(loginResponse.Code == 10);
    }

    private void TryGetAuthReward () {
        _ac.SocialWorker.TryGetAuthReward(false);
    }

    /// <summary>
    /// The tutorial is told about the selected checkpoint before the level start window is opened.
    /// </summary>
    private void OnPlayButtonPressed(tk2dUIItem obj) {
        var playButtonController = obj.GetComponent<PlayButtonController> ();
        TutorialController.OnCheckpointSelected (playButtonController.GetLevelNumber (),
            playButtonController.GetSeasonNumber ());
        OpenLevelStartWindow(obj);
    }

    /// <summary>
    /// Moving forward needs level index 39 of the shown season passed, otherwise the blocked season
    /// window appears. At season 66 the coming soon window is shown instead.
    /// </summary>
    private void IncreaseSeason(tk2dUIItem obj) {
        if (_seasonIndex < 66) {
            if (UserDataHolder.IsLevelPassed(_seasonIndex, 39)) {
                _seasonIndex++;
                RefreshBackgroundGraphics(false);
            }
            else
            {
                _ac.WindowsController.ShowWindow(WindowType.BlockSeason);
            }
        }
        else {
            _ac.WindowsController.ShowWindow(WindowType.ComingSoon);
        }
    }

    /// <summary>
    /// No action at season 0; the decrease button is also hidden there.
    /// </summary>
    private void DecreaseSeason(tk2dUIItem obj) {
        if (_seasonIndex > 0) {
            _seasonIndex--;
            RefreshBackgroundGraphics(false);
        }
    }

    /// <summary>
    /// Only the background is requested here. Buttons, conches and the mermaid refresh from
    /// OnBackgroundLoaded or OnDummyDisplay when the helper reports back. A cached bundle shows the
    /// spinner on user-driven changes and applies immediately at start. A remote bundle waits for
    /// the dummy display. AdditionalCache and LoadBackground run as separate coroutines.
    /// </summary>
    private void RefreshBackgroundGraphics(bool fromStart = false) {
        var needRefreshNow = false;
        switch (_backgroundHelper.GetBackgroundSource(_seasonIndex)) {
            case BackgroundLoadSource.AssetBundleCache:
                if (!fromStart) {
                    SeasonChangeSpinner.SetActive(true);
                }
                needRefreshNow = fromStart;
                break;
            case BackgroundLoadSource.AssetBundleRemote:
                Debug.Log("show dummy background");
                break;
        }

        StartCoroutine(_backgroundHelper.AdditionalCache(_seasonIndex));
        StartCoroutine(_backgroundHelper.LoadBackground(_seasonIndex, needRefreshNow));
    }

    /// <summary>
    /// When the shown season is the opened one and the open level is at least 1, the mermaid is
    /// placed on the previous button and StartMove receives the callback. For level 0 it is placed
    /// directly on button 0. In every case without a started move the callback runs immediately, so
    /// the window chain still proceeds.
    /// </summary>
    private void MoveMermaid(Action callback = null) {
        var isLevelFound = false;
        if (_openSeason == _seasonIndex) {
            MermaidIndicator.gameObject.SetActive (true);
            int newPosition = _openLevel;
            int prePosition = newPosition - 1;
            if (prePosition >= 0) {
                // The z offset of 5 applied here and below places the mermaid in front of the
                // button along the z axis.
                MermaidIndicator.transform.position = _bController[prePosition].transform.position - new Vector3 (0, 0, 5);
                MermaidIndicator.StartMove (_bController[newPosition].transform.localPosition - new Vector3 (0, 0, 5), callback);
                isLevelFound = true;
            } else if (newPosition >= 0 && newPosition < _bController.Length) {
                MermaidIndicator.transform.position = _bController[newPosition].transform.position - new Vector3 (0, 0, 5);
            }
        }

        if (!isLevelFound && callback != null) {
            callback ();
        }
    }

    /// <summary>
    /// In the opened season the mermaid sits on the open level, unless the paywall is ready. In
    /// that case it is hidden there and shown on button 0 of the next season. Example: _openSeason
    /// 3 with paywall ready shows it only when _seasonIndex is 4.
    /// </summary>
    private void RefreshMermaidGraphics() {
        if (_openSeason == _seasonIndex) {

            if (_openLevel >= 0 && _openLevel < _bController.Length && (!_paywallReady)) {
                MermaidIndicator.gameObject.SetActive (true);
                MermaidIndicator.transform.position = _bController [_openLevel].transform.position - new Vector3 (0, 0, 5);
            } else {
                MermaidIndicator.gameObject.SetActive (false);
            }
        }
        else if (_paywallReady && (_openSeason + 1 == _seasonIndex)) {
            MermaidIndicator.gameObject.SetActive (true);
            MermaidIndicator.transform.position = _bController[0].transform.position - new Vector3(0, 0, 5);
        } else {
            MermaidIndicator.gameObject.SetActive (false);
        }
    }

    private void RefreshListButtons()
    {
        if (_seasonIndex == 0)
        {
            SeasonDecreaseButton.gameObject.SetActive(false);
        }
        else
        {
            SeasonDecreaseButton.gameObject.SetActive(true);
        }
    }

    private void RefreshButtonsGraphics()
    {
        RefreshListButtons();
        // Refreshes _bController entries 0 to 39 for the shown season, then re-evaluates bonus
        // buttons against _conches.
        for (var i = 0; i < 40; i++)
        {
            _bController[i].SetLevelNumber(_seasonIndex, i);
            _bController[i].SetLevelActive(_openSeason, _openLevel, _paywallReady);
        }

        for (var i = 0; i < BonusButtons.Length; i++)
        {
            var bonusButtonController = BonusButtons[i].GetComponent<PlayButtonController>();
            bonusButtonController.SetBonusLevelNumber(_seasonIndex, i);
            bonusButtonController.SetBonusLevelActive(_conches);
        }
    }

    private void RefreshConchesText()
    {
        ConchesText.text = _conches.ToString();
    }

    /// <summary>
    /// The Escape key handles the platform back action. The button visibility timer advances every
    /// frame.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            Escape();
        }
        ChangeButtonsVisibility();
    }

    protected override void Escape()
    {
        // Leaves the map for the menu only when no window is open. Otherwise Escape here does
        // nothing.
        if (_ac.WindowsController.GetWindowsCount() == 0)
        {
            _ac.LoadSceneAsync("menu");
        }
    }
    #endregion

    #region Windows

    #region Start level window

    /// <summary>
    /// Inactive level buttons do nothing. Active ones record the level and season on the app
    /// controller before the level start window reads them, or open the buy lives window when no
    /// lives remain.
    /// </summary>
    private void OpenLevelStartWindow(tk2dUIItem obj) {
        var playButtonController = obj.GetComponent<PlayButtonController>();
        if (playButtonController.GetActiveState()) {
            var appController = _ac;
                if (LivesController.Instance.GetLivesCount() > 0) {
                    appController.currentLevel = playButtonController.GetLevelNumber();
                    appController.currentSeason = playButtonController.GetSeasonNumber();
                    appController.WindowsController.ShowWindow(WindowType.LevelStart);
                } else {
                    BuyLivesHelper.ShowBuyLivesWindow (BuyLivesReason.Map);
                }
        }
    }

    private void OnInviteFriendsWindowClosed(bool invitePressed)
    {
            _ac.WindowsController.ShowWindow(WindowType.LevelStart);
    }
    #endregion
    #endregion

    #region Common methods

    /// <summary>
    /// Called before loading the map. A new level or season clears the saved season and position,
    /// so Start opens the player's current season, and a new level also requests the mermaid move.
    /// Opening a start window then overrides PreviousSeason with the target season. The target is
    /// the level after the current one when openLastLevel is set, else the current level itself.
    /// </summary>
    public static void PrepareMapController(bool isNewLevel, bool isNewSeason, bool isOpenStartWindow, bool openLastLevel) {
        if (isNewSeason || isNewLevel) {
            UserDataHolder.PreviousSeason = -1;
            UserDataHolder.PreviousMapPosition = Vector3.zero;
            if (isNewLevel) {
                IsNeedMoveMermaid = true;
            }
        }

        if (isOpenStartWindow) {
            NextLevelData nextLevelData;
            var appController = AppController.GetInstance();
            if (openLastLevel) {
                nextLevelData = UserDataHolder.GetNextLevel(appController.currentSeason, appController.currentLevel);
            }
            else {
                nextLevelData = new NextLevelData();
                nextLevelData.NextLevel = appController.currentLevel;
                nextLevelData.NextSeason = appController.currentSeason;
                nextLevelData.IsLastSeason = false;
            }
            NextSeasonToOpen = nextLevelData.NextSeason;
            IsNeedOpenStartWindow = true;
            NextLevelToOpen = nextLevelData.NextLevel;
            UserDataHolder.PreviousSeason = NextSeasonToOpen;
            UserDataHolder.PreviousMapPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// Called once from Start after the flags have been consumed.
    /// </summary>
    private static void ResetMode ()
    {
        IsNeedMoveMermaid = false;
        IsNeedOpenStartWindow = false;
        NextLevelToOpen = -1;
        NextSeasonToOpen = -1;
        AuthInMenu = false;
        PrevSceneName = "map";
    }
    #endregion

    /// <summary>
    /// Runs only on the first call while DailyBonusWindowShowed is false. If the bonus token is not
    /// yet taken, the check window gets the API callback and the continuation. Otherwise the
    /// continuation runs immediately. Returns whether the check window was opened.
    /// </summary>
    bool CheckDailyBonus (System.Action callback) {
        var needToCheck = false;
        if (!DailyBonusWindowShowed) {
            DailyBonusWindowShowed = true;
            needToCheck = !UserDataHolder.IsDailyBonusToken ();// дейли бонус доступен
            DailyBonusCheckAnalytics.SendLocalCheck (needToCheck);
            if (needToCheck) {
                // Hides the loading overlay and records a positive API result for
                // TryShowOfferAndDailyBonus. A negative result leaves the flag untouched.
                Action<bool> apiCheckCallback = (result) => {
                    _ac.SetActiveLoading (false);
                    if (result) {
                        _needToOpenDailyBonusWindow = result;
                    }
                };
    
                var window = _wc.ShowWindow(WindowType.DailyBonusCheck) as DailyBonusCheckWindow;
                window.Init (apiCheckCallback, callback);
            } else if (callback != null) {
                callback();
            }
        } else if (callback != null) {
            callback();
        }

        return needToCheck;
    }

    /// <summary>
    /// Shows the special season motivation window only when the user data allows it and the special
    /// season is live. The show is recorded and true is returned.
    /// </summary>
    bool ShowMotivationWindow () {
        if (SpecialSeasonUserDataHolder.IsCanShowMotivationWindow ()) {
            if (_ac.SpecialSeasonChecker.IsSpecialSeasonAvaliableNow(Constants.SPECIAL_SEASON_MODE.Key)) {
                _wc.ShowWindow (WindowType.MotivationWindowSpecial);
                SpecialSeasonUserDataHolder.OnMotivationWindowShow ();
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Offer priority is first, then second, then VIP. With auto true the IsCanShowOfferWindow
    /// limit also applies; manual calls skip that check.
    /// </summary>
    bool ShowActionsWindows (bool auto = true, Action callback = null) {
        var appController = AppController.GetInstance ();
        var windowsController = appController.WindowsController;
        ActionWindow actionWindow;
        var needShowActionManually = false;
        if (UserDataHolder.IsAnyOfferAvaliable ()) {
            var _canShowOfferWindow = false;
            if (auto) {
                _canShowOfferWindow = UserDataHolder.IsCanShowOfferWindow ();
            } else {
                _canShowOfferWindow = true;
            }

            if (_canShowOfferWindow) {
                if (UserDataHolder.GetFirstAction ()) { // FIRST OFFER
                    actionWindow = windowsController.ShowWindow (WindowType.Action) as ActionWindow;
                    actionWindow.Init (PurchaseType.Action3, callback);
                } else if (UserDataHolder.GetSecondAction ()) { // SECOND OFFER
                    actionWindow = windowsController.ShowWindow (WindowType.Action) as ActionWindow;
                    actionWindow.Init (PurchaseType.Action4, callback);
                } else if (UserDataHolder.GetVipAction ()) { // VIP OFFER
                    actionWindow = windowsController.ShowWindow (WindowType.Action) as ActionWindow;
                    actionWindow.Init (PurchaseType.ActionVip2, callback);
                }
            }
        }

        return needShowActionManually;
    }

    private void CheckAndOpenLevelWindow(tk2dUIItem obj) {
        OpenLevelStartWindow (obj);
    }

    /// <summary>
    /// The update, offer and daily bonus flow runs on resume only when the mermaid is not moving
    /// and no window is open. The motivation check then looks at the window count again, so it is
    /// skipped if that flow opened a window.
    /// </summary>
    void OnApplicationUnpause()
    {
        if (!MermaidIndicator.GetMovingState() && _wc.GetWindowsCount() == 0) {
            var showedWindow = TryShowAppUpdateWindow(AppUpdateCallReason.FromUnpauseApp, () =>
            {
                TryShowOfferAndDailyBonus();
            });

            if (!showedWindow)
            {
                TryShowOfferAndDailyBonus();
            }

        }

        if (_wc.GetWindowsCount() == 0) {
            ShowMotivationWindow ();
        }

        AdHelper.TryInitAfterStart();
    }

    /// <summary>
    /// Reloads progress and jumps to the open season. The saved season is cleared so a later Start
    /// also lands there. The conch text is set here, and the buttons refresh once the background
    /// callback arrives.
    /// </summary>
    private void RefreshAfterSeasonUnlock() {
        UserDataHolder.PreviousSeason = -1;
        UserDataHolder.PreviousMapPosition = Vector3.zero;
        var levelInfo = UserDataHolder.GetOpenedLevel ();
        _openLevel = levelInfo.OpenedLevel;
        _openSeason = levelInfo.OpenedSeason;
        _conchesInSeason = levelInfo.Conches;
        _seasonIndex = _openSeason;
        _paywallReady = levelInfo.PaywallReady;
        _conches = _conchesInSeason[_seasonIndex];

        ScrollController.ChangePrevPostition(_bController[_openLevel].transform.localPosition);
        ScrollController.GoToDefaultPosition();
        RefreshConchesText();

        RefreshBackgroundGraphics();
    }

    void OnSeafriendsButtonPressed(tk2dUIItem obj) {
        _ac.LoadSceneAsync ("seafriends");
    }

    /// <summary>
    /// Sync starts only for a previously logged-in user, with network access, and when no sync is
    /// running. The indicator shown here is hidden in OnSyncFinished.
    /// </summary>
    private void LaunchSync() {
        var _sw = AppController.GetInstance().SocialWorker;
        if (_sw.WasLoginedBefore () && Application.internetReachability != NetworkReachability.NotReachable
            && !_sw.IsSyncStarted()) {
            _sw.StartSyncroinzation();
            SyncIndicator.ShowIndicator();
        }
    }

    /// <summary>
    /// Accumulates frame time and runs the checks once it reaches the timeout, then resets. At 60
    /// fps that is roughly every 31 frames.
    /// </summary>
    private void ChangeButtonsVisibility() {
        if (_buttonCheckTimer < BUTTONS_CHECK_TIMEOUT) {
            _buttonCheckTimer += Time.deltaTime;
        } else {
            FreeCoinsButton.ChangeVisibilityNow (false);
            ChangeOfferWallButtonVisibility ();
            _buttonCheckTimer = 0;
        }
    }

    /// <summary>
    /// Opens the ad window for a 50 coin reward. The video click event is passed to the window for
    /// later sending, while the screen view event is sent right away.
    /// </summary>
    private void OnFreeCoinsButtonPressed (FreeCoinsButtonController obj) {
        var window = _wc.ShowWindow<AdWindowController> (WindowType.Ad);
        var adEvent = GetVideoClickEvent ();
        window.Init (new RewardData (RewardType.Coins, 50), adEvent, AdShowCallReason.Coins, null);

        var analyticEvent = new AnalyticsEvent();
        analyticEvent.event_id = "10.49";
        analyticEvent.event_name = "paid ad";
        analyticEvent.event_category = "screen view";
        analyticEvent.event_label = "click from map";
        analyticEvent.event_count = AdHelper.GetAdSessions();
        analyticEvent.screen = "paid ad screen";
        AppController.GetAnalyticsSender().SendEvent(analyticEvent);
    }

    void OnScratchTicketsButtonPressed() {
        _ac.WindowsController.ShowWindow(WindowType.Scratch);
    }

    AnalyticsEvent GetVideoClickEvent () {
        return new AnalyticsEvent {
            event_id = "10.50",
            event_name = "paid ad",
            event_category = "click",
            event_label = "start video",
            event_count = AdHelper.GetAdSessions(),
            screen = AdHelper.GetPluginName()
        };
    }

    /// <summary>
    /// Shows the 50 coin reward window when an ad reports its coin reward. Background adding is
    /// enabled only for this show.
    /// </summary>
    void OnAdRewardToken () {
        _wc.EnableAddWindowsInBackground(true);
        var window = _wc.ShowWindow<RewardWindow> (WindowType.Reward);
        window.Initialze(RewardNodeItem.GetCoinReward(50));
        _wc.EnableAddWindowsInBackground(false);
    }

    void OnAuthInMakeWordOffer () {
        LaunchSync ();
    }

    void RefreshOfferButton () {
    }

    /// <summary>
    /// With the paywall ready the player's position is button 0 of the next season; otherwise it is
    /// the open level.
    /// </summary>
    private int GetButtonIndex()
    {
        return _paywallReady ? 0 : _openLevel;
    }

    /// <summary>
    /// Sent once per map Start after all setup calls.
    /// </summary>
    private void SendMapViewAnalytics()
    {
        var mapViewEvent = new AnalyticsEvent();
        mapViewEvent.event_id = "1.9";
        mapViewEvent.event_name = "map ready";
        mapViewEvent.event_category = "system";
        mapViewEvent.screen = "loading";
        _ac.AnalyticsSender.SendEvent(mapViewEvent);
    }
}
