/*
 * Tests that drive the game through a headless engine host: each test boots a new install, loads
 * scenes, clicks objects found by hierarchy path, advances simulated time, and then checks the
 * active scene, the open windows, the panel texts and the saved user data. All helpers share the
 * host's static engine and program state, so every test calls Boot first; Boot clears the saved
 * prefs and statics before the program starts. Click, Load, OpenWindow and MakeWindow each advance
 * time after acting, so assertions see the state after animations and scene loads have run.
 * Printed captures console output for features whose only visible effect in the host is a logged
 * line, such as mail, store links and banners.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.MyScripts.Controllers;
using Assets.MyScripts.Controllers.AppUpdateWindow;
using Assets.MyScripts.Controllers.Indicator;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The map (J09) and what hangs on it: lives and coins panels (J22), bonus levels and treasure (J08),
/// sea friends (J30), the special season (J31), season unlock (J40, J46), help from a friend (J41),
/// patch-note gift (J42), support mail (J33), update prompt (J34) and free coins by video (J37).
/// </summary>
public class MapTests
{
    /// <summary>
    /// The process id goes into the file name, so test runs in separate processes write separate
    /// prefs files; within one process Boot deletes the file before each test.
    /// </summary>
    private static readonly string Prefs = Path.Combine(Path.GetTempPath(), "map-tests-" + Environment.ProcessId + ".prefs");

    /// <summary>A new install: the program booted into the menu (the statics a new run starts with, too).</summary>
    private static AppController Boot()
    {
        // The path is set before the delete and the host reset, so the reset host reads the
        // emptied file rather than an older one.
        EngineHost.PrefsPath = Prefs;
        File.Delete(Prefs);
        EngineHost.Reset();
        // Statics are forgotten before booting, so flags an earlier test set, such as
        // MapGUIController.DailyBonusWindowShowed, start again from a new run's values.
        TestWorld.ForgetStatics();
        Program.Boot();
        return AppController.GetInstance();
    }

    /// <summary>
    /// Fails with the path in the message if the object is missing or inactive in the hierarchy;
    /// otherwise clicks it and runs one second, so windows and transitions the click starts have
    /// happened before the caller asserts.
    /// </summary>
    private static void Click(string path)
    {
        GameObject target = EngineHost.Find(path);
        Assert.True(target != null && target.activeInHierarchy, "no active object at " + path);
        EngineHost.Click(target);
        EngineHost.RunFor(1f);
    }

    private static void Load(string scene)
    {
        // The load is asynchronous; three seconds of simulated time are given for it, and the
        // scene-name assertion fails if the load has not finished by then.
        AppController.GetInstance().LoadSceneAsync(scene);
        EngineHost.RunFor(3f);
        Assert.Equal(scene, SceneManager.GetActiveScene().name);
    }

    /// <summary>Wins the levels of season 0 up to the given count with the given stars, as the field reports them.</summary>
    private static void WinLevels(int count, int stars)
    {
        // Wins levels 0 to count - 1 in order. For example, WinLevels(5, 2) gives five 2-star
        // wins; the map then opens button 5 and shows 10 conches, which is 5 × 2.
        for (int i = 0; i < count; i++)
        {
            UserDataHolder.EndBattle(new LevelEndData { IsWin = true, Type = LevelType.Normal, Season = 0, LevelNumber = i, Points = 1000, Stars = stars });
        }
    }

    private static PlayButtonController Button(MapGUIController map, int index)
    {
        return map.Buttons[index].GetComponent<PlayButtonController>();
    }

    private static string Text(string path)
    {
        return EngineHost.Find(path).GetComponent<TextMeshController>().Text;
    }

    /// <summary>
    /// Out and Error both go to the same writer, so the result holds both streams interleaved in
    /// the order they were written.
    /// </summary>
    internal static string Printed(Action action)
    {
        TextWriter output = Console.Out;
        TextWriter error = Console.Error;
        StringWriter captured = new StringWriter();
        Console.SetOut(captured);
        Console.SetError(captured);
        // The finally block restores both streams even if the action throws; the exception then
        // propagates and the captured text is not returned.
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(output);
            Console.SetError(error);
        }
        return captured.ToString();
    }

    private static T OpenWindow<T>(WindowType type) where T : BaseWindow
    {
        T window = AppController.GetInstance().WindowsController.ShowWindow<T>(type);
        // 0.2 s lets the window's own startup run before the test calls Init or clicks inside it.
        EngineHost.RunFor(0.2f);
        return window;
    }

    /// <summary>A window no window type names, made from its class and handed the windows controller.</summary>
    private static T MakeWindow<T>() where T : BaseWindow
    {
        T window = EngineHost.CreateFromClass(typeof(T)).GetComponent<T>();
        // The controller is handed over so windows this one opens or closes, such as the bank from
        // OpenSeasonWindow, go through the app's windows controller.
        window.SetController(AppController.GetInstance().WindowsController);
        EngineHost.RunFor(0.2f);
        return window;
    }

    [Fact]
    public void J09_PlayInTheMenuOpensTheMap_AtTheOpenLevel_AndBackGoesToTheMenu()
    {
        AppController app = Boot();

        // The click already runs one second; the extra two seconds give the map scene time to
        // load.
        Click("MenuGUIController/PlayButton");
        EngineHost.RunFor(2f);

        Assert.Equal("map", SceneManager.GetActiveScene().name);
        MapGUIController map = UnityEngine.Object.FindObjectOfType<MapGUIController>();
        // Each season's map has 40 level buttons; on a new install only the first is open.
        Assert.Equal(40, map.Buttons.Length);
        Assert.True(Button(map, 0).GetActiveState());
        Assert.False(Button(map, 1).GetActiveState());
        // The mermaid marker sits at the open level's button, shifted by 5 on z.
        Assert.Equal(Button(map, 0).transform.position - new Vector3(0, 0, 5), map.MermaidIndicator.transform.position);

        // A locked level opens no window, whereas the open level 0 opens the level start window.
        Click("MapGUIController/Buttons_1");
        Assert.Equal(0, app.WindowsController.GetWindowsCount());
        Click("MapGUIController/Buttons_0");
        Assert.True(app.WindowsController.IsWindowActive(WindowType.LevelStart));

        // The first Escape only closes the level start window; the second, from an empty map,
        // returns to the menu.
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.RunFor(0.5f);
        Assert.Equal(0, app.WindowsController.GetWindowsCount());
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.RunFor(3f);
        Assert.Equal("menu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void J09_SavedProgressOpensItsLevels_ThePopupChainReachesTheDailyBonus_AndTheNextSeasonStaysBlocked()
    {
        AppController app = Boot();
        WinLevels(5, 2);
        Load("map");
        MapGUIController map = UnityEngine.Object.FindObjectOfType<MapGUIController>();

        Assert.True(Button(map, 5).GetActiveState());
        Assert.False(Button(map, 6).GetActiveState());
        Assert.Equal("10", map.ConchesText.text);
        // Roots() lists every root object as the failure message, so a failed check shows which
        // windows were open.
        Assert.True(app.WindowsController.IsWindowActive(WindowType.DailyBonus), Roots());

        // Escape closes the daily bonus window first; the season arrow is then clicked through its
        // own object rather than through Click.
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.RunFor(0.5f);
        EngineHost.Click(map.SeasonIncreaseButton.gameObject);
        EngineHost.RunFor(0.5f);

        // Season 1 is not open after five wins, so the arrow shows the block window and the map
        // stays on season 0.
        Assert.True(app.WindowsController.IsWindowActive(WindowType.BlockSeason));
        Assert.Equal(0, Button(map, 0).GetSeasonNumber());
    }

    /// <summary>Passing the last of the 40 levels opens the next season, and the map opens there.</summary>
    [Fact]
    public void J09_PassingTheLastLevelOpensTheNextSeason_AndTheMapShowsIt()
    {
        Boot();
        // Winning all 40 levels of season 0 opens season 1, and the map opens there with only its
        // level 0 playable.
        WinLevels(40, 1);
        Load("map");
        MapGUIController map = UnityEngine.Object.FindObjectOfType<MapGUIController>();

        Assert.True(UserDataHolder.IsSeasonOpened(1));
        Assert.Equal(1, Button(map, 0).GetSeasonNumber());
        Assert.True(Button(map, 0).GetActiveState());
        Assert.False(Button(map, 1).GetActiveState());
    }

    /// <summary>Offline and with no score, the sign-in buttons move up once, however often the window shows again.</summary>
    [Fact]
    public void J05_OfflineLevelStart_KeepsItsSignInButtonsInPlace_WhenShownAgain()
    {
        AppController app = Boot();
        Load("map");
        Click("MapGUIController/Buttons_0");
        // The transform is kept across the reopen, so the comparison checks the same buttons'
        // world position before and after.
        Transform buttons = EngineHost.Find("LevelStartWindow(Clone)/_socialPanel/AuthButtons/LayoutEn").transform;
        Vector3 shown = buttons.position;

        // An info window over level start, closed with Escape, makes level start show again
        // without moving its sign-in buttons a second time.
        OpenWindow<InfoWindow>(WindowType.Info);
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.RunFor(0.5f);

        Assert.True(app.WindowsController.IsWindowActive(WindowType.LevelStart));
        Assert.Equal(shown, buttons.position);
    }

    [Fact]
    public void J22_LivesAndCoinsPanelsFollowTheCounts()
    {
        Boot();
        Load("map");

        // A new install starts with 5 lives and 500 coins.
        Assert.Equal("5", Text("PanelsController/_livesPanel/LivesCount"));
        Assert.Equal("500", Text("PanelsController/_coinsPanel/CoinsText"));

        // One life lost gives 4 and starts the refill timer; one ad reward adds 50, so 500 + 50 =
        // 550.
        LivesController.Instance.DecreaseLives();
        UserDataHolder.GiveAdReward();
        EngineHost.RunFor(1f);

        Assert.Equal("4", Text("PanelsController/_livesPanel/LivesCount"));
        Assert.True(EngineHost.Find("PanelsController/_livesPanel/Timer").activeSelf);
        Assert.Equal("550", Text("PanelsController/_coinsPanel/CoinsText"));

        // Four more losses from 4 leave no lives, so clicking a level opens the buy-lives window
        // instead of level start.
        for (int i = 0; i < 4; i++)
        {
            LivesController.Instance.DecreaseLives();
        }
        Click("MapGUIController/Buttons_0");
        Assert.True(AppController.GetInstance().WindowsController.IsWindowActive(WindowType.BuyLives));
        Assert.False(AppController.GetInstance().WindowsController.IsWindowActive(WindowType.LevelStart));
    }

    [Fact]
    public void J08_BonusLevelNeeds20ConchesPerStep_ThenStartsAtOnce_AndItsFirstWinPaysTheTreasure()
    {
        AppController app = Boot();
        // Set before loading, so the map does not open the daily bonus window over the map.
        MapGUIController.DailyBonusWindowShowed = true;
        // Six 3-star wins give 18 conches, short of the 20 a bonus step needs, so the bonus button
        // only opens an info window.
        WinLevels(6, 3);
        Load("map");

        Click("MapGUIController/BonusButtons_0");
        Assert.True(app.WindowsController.IsWindowActive(WindowType.Info));

        // Seven 3-star wins give 21 conches, enough for the first step, so the bonus button starts
        // the game scene directly with the bonus level type.
        WinLevels(7, 3);
        Load("map");
        Click("MapGUIController/BonusButtons_0");
        EngineHost.RunFor(2f);
        Assert.Equal("game", SceneManager.GetActiveScene().name);
        Assert.Equal(LevelType.Bonus, app.currentLevelVersion);

        int coins = UserDataHolder.GetCoins();
        // The first bonus win on a level pays the 100-coin treasure; a second win on the same
        // level pays none.
        EndBattleResult result = UserDataHolder.EndBattle(new LevelEndData { IsWin = true, Type = LevelType.Bonus, Season = 0, LevelNumber = 0, Points = 500, Stars = 3 });
        Assert.True(result.Treasure);
        Assert.Equal(coins + 100, UserDataHolder.GetCoins());
        Assert.False(UserDataHolder.EndBattle(new LevelEndData { IsWin = true, Type = LevelType.Bonus, Season = 0, LevelNumber = 0, Points = 600, Stars = 3 }).Treasure);
    }

    [Fact]
    public void J08_AfterABonusWinTheNextButtonGoesToTheFirstUnplayedMode()
    {
        AppController app = Boot();
        WinLevels(1, 3);
        EndBattleResult result = UserDataHolder.EndBattle(new LevelEndData { IsWin = true, Type = LevelType.Bonus, Season = 0, LevelNumber = 0, Points = 500, Stars = 3 });
        // The bonus context flag is set before the window opens.
        app.isBonusContext = true;
        BonusContextWindow window = OpenWindow<BonusContextWindow>(WindowType.BonusContext);
        // The handler records the closing result; the starting value Close makes the check fail if
        // the event is never raised.
        LevelWinWindowResult closed = LevelWinWindowResult.Close;
        window.OnBonusContextWindowClosed += r => closed = r;
        window.Init(result);

        Assert.Equal("100", window.CoinsRewardText.Text);
        Click(FindWindow("BonusContextWindow") + "/NextLevelButton/uiItem");

        // With level 0 already won in normal mode and in bonus mode, Next leads to the jar mode's
        // level 0.
        Assert.Equal(LevelWinWindowResult.AnotherMode, closed);
        Assert.Equal(LevelType.Jar, app.currentLevelVersion);
        Assert.Equal(0, app.currentLevel);
    }

    [Fact]
    public void J08_TreasureWindowTakesWithoutSharing_WhenNotSignedIn()
    {
        AppController app = Boot();
        TreasureWindow window = OpenWindow<TreasureWindow>(WindowType.Treasure);
        // A new list is built from the season-1 bonus rewards before being handed to the window.
        window.Initalize(new System.Collections.Generic.List<RewardNodeItem>(UserDataHolder.GetBonusLevelReward(1)));

        // When not signed in, take closes the window without a share step, leaving no window open.
        Click(window.name + "/_takeButton");

        Assert.Equal(0, app.WindowsController.GetWindowsCount());
    }

    [Fact]
    public void J30_SeaFriendsShowOpenedSeasons_AndASeasonButtonOpensTheMapThere()
    {
        Boot();
        // Season 1 is opened directly, with no levels won, so its seashell count reads zero of its
        // total.
        UserDataHolder.OpenSeason(1);
        Load("seafriends");

        Assert.True(EngineHost.Find("SavedFishesController/_buttons_1").activeSelf);
        Assert.Equal("0/120", Text("SavedFishesController/_buttons_1/_seashellText"));

        // The season's button loads the map scene showing that season rather than season 0.
        Click("SavedFishesController/_buttons_1/_button");
        EngineHost.RunFor(3f);

        Assert.Equal("map", SceneManager.GetActiveScene().name);
        Assert.Equal(1, Button(UnityEngine.Object.FindObjectOfType<MapGUIController>(), 0).GetSeasonNumber());
    }

    [Fact]
    public void J31_OnResumeTheMapInvitesToTheSpecialSeason_WhoseLevelsOpenOneByOne()
    {
        AppController app = Boot();
        Load("map");
        MapGUIController.DailyBonusWindowShowed = true;

        // Pausing and resuming the host makes the map offer the special season on resume.
        EngineHost.Pause(true);
        EngineHost.Pause(false);
        EngineHost.RunFor(0.5f);
        Assert.True(app.WindowsController.IsWindowActive(WindowType.MotivationWindowSpecial), Roots());
        // Once the motivation window has shown, the holder no longer allows it to show again.
        Assert.False(SpecialSeasonUserDataHolder.IsCanShowMotivationWindow());

        Click(FindWindow("MotivationWindowSpecial") + "/_playButton");
        EngineHost.RunFor(2f);
        Assert.Equal("special_season", SceneManager.GetActiveScene().name);
        Assert.Equal(SpecialSeasonMode.Lily2016, app.SpecialMode);
        Assert.True(app.WindowsController.IsWindowActive(WindowType.EnterSpecial));
        // Closing the enter window is saved, so the holder reports it closed.
        Click(FindWindow("EnterWindowSpecial") + "/_closeButton");
        Assert.True(SpecialSeasonUserDataHolder.IsEnterWindowClosed());

        // As on the main map, only level 0 of the special map is open, and clicking it sets the
        // current level to 0.
        Click("SpecialSeasonMapController/Buttons_1");
        Assert.Equal(0, app.WindowsController.GetWindowsCount());
        Click("SpecialSeasonMapController/Buttons_0");
        Assert.True(app.WindowsController.IsWindowActive(WindowType.LevelStartSpecial));
        Assert.Equal(0, app.currentLevel);
    }

    /// <summary>The boss's reset ends once, when its bomb lands.</summary>
    [Fact]
    public void J31_TheOctopusResetEndsOnce()
    {
        Boot();
        Load("special_season");
        // The callback counts its calls; after one second of the animation exactly one call is
        // expected.
        int ended = 0;

        UnityEngine.Object.FindObjectOfType<MapOctopus>().ResetSpecialSeasonWithAnimation(() => ended++);
        EngineHost.RunFor(1f);

        Assert.Equal(1, ended);
    }

    [Fact]
    public void J31_SpecialSeasonKeepsItsOwnBestScores_AndItsTimerRunsFromTheFirstLevel()
    {
        AppController app = Boot();

        // The second win at level 0 has fewer points and stars, so the saved best of 900 points
        // and 2 stars is kept, and the opened level becomes 1.
        SpecialSeasonUserDataHolder.StartBattle();
        SpecialSeasonUserDataHolder.EndBattle(new LevelEndData { IsWin = true, LevelNumber = 0, Points = 900, Stars = 2 });
        SpecialSeasonUserDataHolder.EndBattle(new LevelEndData { IsWin = true, LevelNumber = 0, Points = 400, Stars = 1 });

        Assert.Equal(900, SpecialSeasonUserDataHolder.GetScoreForLevel(0));
        Assert.Equal(2, SpecialSeasonUserDataHolder.GetStarsForLevel(0));
        Assert.Equal(1, SpecialSeasonUserDataHolder.GetOpenedLevel());
        // Three days is 3 × 24 × 3600 = 259200 seconds; the timer must read between 259140 and
        // 259200, since it began when StartBattle ran.
        Assert.InRange(app.SpecialSeasonChecker.GetToEndTimer(SpecialSeasonMode.Lily2016), 3 * 24 * 3600 - 60, 3 * 24 * 3600);
    }

    [Fact]
    public void J31_SpecialSeasonStartsOverWhenItsTimeRunsOut()
    {
        AppController app = Boot();
        SpecialSeasonUserDataHolder.EndBattle(new LevelEndData { IsWin = true, LevelNumber = 0, Points = 900, Stars = 2 });
        // The saved special-season JSON has its start_time set to four days ago in
        // Constants.TIME_PATTERN, longer than the three-day run, so the refresh starts the season
        // over and the saved score returns to 0.
        PlayerPrefs.SetString("special_season_user_data", PlayerPrefs.GetString("special_season_user_data")
            .Replace("\"start_time\":\"\"", "\"start_time\":\"" + DateTime.Now.AddDays(-4).ToString(Constants.TIME_PATTERN) + "\""));

        app.SpecialSeasonChecker.RefreshSpecialSeason(SpecialSeasonMode.Lily2016);

        Assert.Equal(0, SpecialSeasonUserDataHolder.GetScoreForLevel(0));
    }

    /// <summary>Its levels are numbered from 1 and its wins show the seashells of their stars.</summary>
    [Fact]
    public void J31_TheSpecialMapPlaysItsOwnLevels_WhateverSeasonTheMainMapShows()
    {
        AppController app = Boot();
        // The main map's season is set to 1, yet the special map still plays its own first level.
        app.currentSeason = 1;
        Load("special_season");
        // The enter window shows on the special map's first visit and covers its buttons until
        // closed.
        Click(FindWindow("EnterWindowSpecial") + "/_closeButton");

        Click("SpecialSeasonMapController/Buttons_0");

        string start = FindWindow("LevelStartWindowSpecial");
        // Both the level start header and the win header number the special season's first level
        // as 1.
        Assert.Equal("12", Text(start + "/_taskPanel/Nodes_0/CountText"));
        Assert.Equal(string.Format(LangManager.GetText(LangElement.LevelStartWindowHeader), 1), Text(start + "/_headerTextMesh"));

        StartAndWin(app);
        LevelWinWindow win = UnityEngine.Object.FindObjectOfType<LevelWinWindow>();
        Assert.Equal(string.Format(LangManager.GetText(LangElement.WinLevelWindowHeader), 1), win.HeaderText.Text);
        // The win layout is cast to its seashell form; the count of active seashells must equal
        // the level's saved stars and be above zero.
        int seashells = ((LevelWinWindowSeashellsLayout)win.mainLayout).seashells.Count(seashell => seashell.gameObject.activeSelf);
        Assert.Equal(SpecialSeasonUserDataHolder.GetStarsForLevel(0), seashells);
        Assert.True(seashells > 0);
    }

    [Fact]
    public void J31_AllFiveSpecialWins_TheMapShowsTheSeasonComplete_ThenTheRewardOnce()
    {
        AppController app = Boot();
        MapGUIController.DailyBonusWindowShowed = true;
        // Winning every special level completes the season before the map is loaded.
        for (int level = 0; level < Constants.SPECIAL_SEASON_LEVELS; level++)
        {
            SpecialSeasonUserDataHolder.EndBattle(new LevelEndData { IsWin = true, LevelNumber = level, Points = 900, Stars = 1 });
        }
        int coins = UserDataHolder.GetCoins();
        int hoops = UserDataHolder.GetBonus(BonusTypes.Hoop);

        Load("map");
        Assert.True(app.WindowsController.IsWindowActive(WindowType.SeasonCompleteWindowSpecial), Roots());
        // FindWindow returns the first active root whose name starts with WindowWithClose, so the
        // second click closes the next such window left open.
        Click(FindWindow("WindowWithClose") + "/_closeButton");
        Click(FindWindow("WindowWithClose") + "/_closeButton");
        // By the second load the reward is paid, 500 coins and one hoop, and the complete window
        // does not show again.
        Load("map");

        Assert.Equal(coins + 500, UserDataHolder.GetCoins());
        Assert.Equal(hoops + 1, UserDataHolder.GetBonus(BonusTypes.Hoop));
        Assert.False(app.WindowsController.IsWindowActive(WindowType.SeasonCompleteWindowSpecial));
    }

    [Fact]
    public void J40_J46_FirstSeasonOpensFree_AnotherCosts750_AndWithoutCoinsTheBankOpens()
    {
        Boot();
        Load("map");

        OpenSeasonWindow free = MakeWindow<OpenSeasonWindow>();
        // A test component from WindowsTest configures the window; its private _season field is
        // set to 1 by reflection before RunTest runs.
        WindowsTest.OpenSeasonWindowTest test = EngineHost.CreateFromClass(typeof(WindowsTest.OpenSeasonWindowTest)).GetComponent<WindowsTest.OpenSeasonWindowTest>();
        typeof(WindowsTest.OpenSeasonWindowTest).GetField("_season", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(test, 1);
        test.RunTest(free);
        // Season 1 opens free, so the coin count stays at the starting 500.
        EngineHost.Click(free.ActionButton.gameObject);
        EngineHost.RunFor(0.5f);
        Assert.True(UserDataHolder.IsSeasonOpened(1));
        Assert.Equal(500, UserDataHolder.GetCoins());

        OpenSeasonWindow paid = MakeWindow<OpenSeasonWindow>();
        // Season 2 costs 750, more than the 500 held, so it stays closed and the bank window
        // opens; closing the bank marks the window as having opened it.
        paid.Init(2);
        EngineHost.Click(paid.ActionButton.gameObject);
        EngineHost.RunFor(0.5f);
        Assert.False(UserDataHolder.IsSeasonOpened(2));
        Assert.True(AppController.GetInstance().WindowsController.IsWindowActive(WindowType.Bank));
        Click(FindWindow("BankWindow") + "/_closeButton");
        Assert.True(paid.IsBankWasOpened);

        // 250 more coins bring the total to 750, so a new window opens season 2 and spends it all:
        // 750 - 750 = 0.
        UserDataHolder.GiveAdRewardFromDailyBonusWindow(250);
        OpenSeasonWindow bought = MakeWindow<OpenSeasonWindow>();
        bought.Init(2);
        EngineHost.Click(bought.ActionButton.gameObject);
        EngineHost.RunFor(0.5f);
        Assert.True(UserDataHolder.IsSeasonOpened(2));
        Assert.Equal(0, UserDataHolder.GetCoins());
    }

    [Fact]
    public void J41_HelpFromAFriendClosesWhenNoFriendHasPassedTheSeason()
    {
        Boot();
        HelpFromFriendWindow window = MakeWindow<HelpFromFriendWindow>();

        window.Init(0);
        EngineHost.RunFor(0.2f);

        // Unity's equality on destroyed objects makes this true once the window has destroyed
        // itself for lack of friends.
        Assert.True(window == null);
    }

    [Fact]
    public void J42_PatchNoteGiftOf700CoinsWaitsPastSeason2_AndIsTakenOnce()
    {
        AppController app = Boot();
        // A win in season 2 makes the next map load offer the patch-note gift.
        UserDataHolder.EndBattle(new LevelEndData { IsWin = true, Type = LevelType.Normal, Season = 2, LevelNumber = 0, Points = 1000, Stars = 1 });
        Load("map");

        Assert.True(app.WindowsController.IsWindowActive(WindowType.PatchNote));
        Click(FindWindow("PatchNoteWindow") + "/_takeButton");
        // Taking the gift adds 700 coins to the starting 500, giving 1200, and a later map load
        // does not offer it again.
        Assert.Equal(1200, UserDataHolder.GetCoins());
        Assert.False(app.WindowsController.IsWindowActive(WindowType.PatchNote));

        Load("map");
        Assert.False(app.WindowsController.IsWindowActive(WindowType.PatchNote));
    }

    /// <summary>The map's scratch button opens the card; scratching spends the ticket and gives the prizes it shows.</summary>
    [Fact]
    public void J42_ScratchTicketFromTheMapGivesThePrizesShown()
    {
        AppController app = Boot();
        Load("map");
        // Coins and three bonus counts are summed, so a prize of any of these kinds shows up in
        // the total.
        int Held() => UserDataHolder.GetCoins() + UserDataHolder.GetBonus(BonusTypes.Hoop) + UserDataHolder.GetBonus(BonusTypes.Dolphin) + UserDataHolder.GetBonus(BonusTypes.Tornado);
        int before = Held();

        Click("MapGUIController/ScratchTicketsButton");
        Assert.True(app.WindowsController.IsWindowActive(WindowType.Scratch));
        string window = FindWindow("ScratchWindow");
        Click(window + "/_scratchButton");

        int shown = 0;
        for (int i = 0; i < 3; i++)
        {
            // Each of the three reward nodes shows a quantity text whose first space-separated
            // word is parsed as the prize amount.
            shown += int.Parse(Text(window + "/_rewardNodes_" + i + "/_quantityMesh").Split(' ')[0]);
        }
        Assert.Equal(0, UserDataHolder.GetScratchTickets());
        Assert.Equal("0", Text(window + "/_ticketsText"));
        Assert.Equal(before + shown, Held());
    }

    /// <summary>Back on the map from a level that took the last life, the cross-promotion banner shows, once.</summary>
    [Fact]
    public void J42_CrossPromoBannerShowsBackFromTheLastLife_Once()
    {
        AppController app = Boot();
        MapGUIController.DailyBonusWindowShowed = true;
        // Four losses from 5 leave one life for the battle started below.
        for (int i = 0; i < 4; i++)
        {
            LivesController.Instance.DecreaseLives();
        }
        app.currentSeason = 0;
        app.currentLevel = 0;
        app.currentLevelVersion = LevelType.Normal;
        app.StartBattle();
        EngineHost.RunFor(3f);

        // The banner's only trace in the host is a console line, so the map load is captured; a
        // second return to the map must not print it.
        Assert.Contains("Cross promotion banner", Printed(() => Load("map")));
        Load("game");
        Assert.DoesNotContain("Cross promotion banner", Printed(() => Load("map")));
    }

    [Fact]
    public void J33_SettingsHelpMailsSupportWithTheDeviceData()
    {
        AppController app = Boot();
        Load("map");
        // Android makes the help window mail the Android support address; the finally block
        // restores the host platform so later tests are unaffected.
        Application.platform = RuntimePlatform.Android;
        try
        {
            Click("MapGUIController/SettingsButton");
            Click(FindWindow("SettingsWindow") + "/_helpButton");
            Assert.True(app.WindowsController.IsWindowActive(WindowType.Help));

            string printed = Printed(() => Click(FindWindow("HelpWindow") + "/_sendMailButton"));

            Assert.Contains("android.support@studio.example", printed);
            Assert.Contains("Version: 1.0", printed);
        }
        finally
        {
            Application.platform = RuntimePlatform.LinuxPlayer;
        }
    }

    [Fact]
    public void J34_UpdatePromptShowsTheNewVersionOnce_AndItsButtonOpensTheStore()
    {
        AppController app = Boot();
        WinLevels(1, 3);
        // An app version below the current one makes the map show the update prompt; the finally
        // block puts back 1.0.
        Application.version = "0.9";
        try
        {
            Load("map");
            Assert.True(app.WindowsController.IsWindowActive(WindowType.AppUpdate));

            // The store link appears only in the console output, so the button click is captured
            // and searched.
            string printed = Printed(() => Click(FindWindow("AppUpdateWindow") + "/_updateButton"));
            Assert.Contains("market://details?id=com.example.mermaid", printed);
            Assert.False(app.WindowsController.IsWindowActive(WindowType.AppUpdate));

            Load("map");
            Assert.False(app.WindowsController.IsWindowActive(WindowType.AppUpdate));
        }
        finally
        {
            Application.version = "1.0";
        }
    }

    [Fact]
    public void J37_FreeCoinsVideoPays50Coins_AndShowsTheReward()
    {
        AppController app = Boot();
        Load("map");

        Click("MapGUIController/FreeCoinsButton");
        Assert.True(app.WindowsController.IsWindowActive(WindowType.Ad));
        Click(FindWindow("AdWindowController") + "/_watchButton");

        // The video pays 50 coins over the starting 500, closes the ad window and opens the reward
        // window.
        Assert.Equal(550, UserDataHolder.GetCoins());
        Assert.False(app.WindowsController.IsWindowActive(WindowType.Ad));
        Assert.True(app.WindowsController.IsWindowActive(WindowType.Reward));
    }

    private static string Roots()
    {
        string names = "";
        foreach (GameObject root in EngineHost.Roots)
        {
            // Inactive roots are marked "(off)", so failure messages separate open windows from
            // hidden ones.
            names += root.name + (root.activeInHierarchy ? " " : "(off) ");
        }
        return names;
    }

    private static string FindWindow(string name)
    {
        foreach (GameObject root in EngineHost.Roots)
        {
            // The prefix match lets callers pass a class name while the root carries an
            // instantiation suffix such as "(Clone)"; the first active match wins.
            if (root.name.StartsWith(name, StringComparison.Ordinal) && root.activeInHierarchy)
            {
                return root.name;
            }
        }
        // With no match the given name comes back unchanged, so a later Click fails with that path
        // in its message.
        return name;
    }

    /// <summary>Plays the current level and closes its task panel.</summary>
    private static void Start(AppController app)
    {
        // Three seconds let the game scene load; the click then dismisses the task panel under the
        // main camera so the field can be played.
        app.StartBattle();
        EngineHost.RunFor(3f);
        Assert.Equal("game", SceneManager.GetActiveScene().name);
        Click("Main Camera/GameTasksPanel(Clone)/AllWindowButton");
    }

    /// <summary>Plays the current level and wins it with the field's win button, once its task panel is gone.</summary>
    private static void StartAndWin(AppController app)
    {
        Start(app);
        // The field's win button ends the level; five seconds let the win window open and play its
        // animations.
        Click("TaskController/WinButton");
        EngineHost.RunFor(5f);
    }

    [Fact]
    public void J08_AFirstBonusWinOpensTheTreasureOverTheBonusChain()
    {
        AppController app = Boot();
        // The current level is set to bonus level 0 of season 0 before the battle starts.
        MapGUIController.DailyBonusWindowShowed = true;
        app.currentSeason = 0;
        app.currentLevel = 0;
        app.currentLevelVersion = LevelType.Bonus;

        StartAndWin(app);

        // A first bonus win shows the treasure window over the bonus chain; taking it leaves the
        // bonus context window showing.
        Assert.True(app.WindowsController.IsWindowActive(WindowType.Treasure));
        Click("TreasureWindow(Clone)/_takeButton");
        Assert.False(app.WindowsController.IsWindowActive(WindowType.Treasure));
        Assert.True(app.WindowsController.IsWindowActive(WindowType.BonusContext));
    }

    [Fact]
    public void J31_ASpecialSeasonWinLeadsBackToItsOwnMap()
    {
        AppController app = Boot();
        MapGUIController.DailyBonusWindowShowed = true;
        // The special mode key makes the next battle a special-season level, so its Next button
        // returns to the special map.
        app.SpecialMode = Constants.SPECIAL_SEASON_MODE.Key;
        app.currentSeason = 0;
        app.currentLevel = 0;
        app.currentLevelVersion = LevelType.Normal;

        StartAndWin(app);
        // the window takes Next once its seashells have played
        EngineHost.RunFor(5f);
        Click("LevelWinWindow(Clone)/NextButton/uiItem");
        EngineHost.RunFor(3f);

        Assert.Equal("special_season", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void J31_LeavingASpecialLevelLeadsBackToItsOwnMap()
    {
        AppController app = Boot();
        app.SpecialMode = Constants.SPECIAL_SEASON_MODE.Key;
        app.currentLevel = 0;
        app.currentLevelVersion = LevelType.Normal;
        Start(app);

        // Escape in the game opens the exit window; leaving through it returns to the special map,
        // not the main map.
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.RunFor(0.5f);
        Click("LevelExitWindow(Clone)/ExitButton");
        EngineHost.RunFor(3f);

        Assert.Equal("special_season", SceneManager.GetActiveScene().name);
    }
}
