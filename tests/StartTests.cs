/*
 * These tests cover startup and the save behind it. FreshWorld gives each test an empty prefs file
 * and resets the host and statics. A later EngineHost.Reset followed by Program.Boot or
 * UserDataHolder.LoadUserData then plays the part of a restart that reads the same file back.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The start (AppController, the host's boot) and the saved data behind it.
/// </summary>
public class StartTests
{
    private static void FreshWorld()
    {
        // The process id in the name keeps test processes that run at the same time from sharing
        // one file.
        string prefs = Path.Combine(Path.GetTempPath(), "start-tests-" + System.Environment.ProcessId + ".prefs");
        File.Delete(prefs);
        EngineHost.PrefsPath = prefs;
        EngineHost.Reset();
        TestWorld.ForgetStatics();
    }

    [Fact]
    public void Boot_ReadsTheSave_BuildsTheFirstScene_AndAChangeSurvivesARestart()
    {
        FreshWorld();
        Program.Boot();

        AppController app = AppController.GetInstance();
        Assert.NotNull(app.WindowsController);
        Assert.Equal("menu", SceneManager.GetActiveScene().name);
        // An empty save starts with 500 coins.
        Assert.Equal(500, UserDataHolder.GetCoins());

        // The first sign-in reward brings the coins to 1500, which must still hold after the
        // restart.
        UserDataHolder.OnSucessLoginedFirstTime();
        app.currentLevelVersion = LevelType.Normal;
        // Starting a battle spends a life, which leaves MAX_LIVES - 1 and a restore timer running.
        app.StartBattle();
        EngineHost.RunFor(1f);
        Assert.Equal("game", SceneManager.GetActiveScene().name);

        EngineHost.Reset();
        Program.Boot();

        Assert.NotSame(app, AppController.GetInstance());
        Assert.Equal(1500, UserDataHolder.GetCoins());
        Assert.Equal(Constants.MAX_LIVES - 1, LivesController.Instance.GetLivesCount());
        // The timer may have run for up to 60 s since the battle started.
        Assert.InRange(LivesController.Instance.GetTimer(), Constants.LIVE_RESTORE_TIME - 60, Constants.LIVE_RESTORE_TIME);
    }

    /// <summary>Some cultures write the saved times with dots in the clock; a restart reads them back.</summary>
    [Fact]
    public void Restart_OnAPhoneWhoseCultureWritesDottedTimes()
    {
        FreshWorld();
        // Writing the save and reading it back both happen under id-ID.
        TestWorld.InCulture("id-ID", () =>
        {
            Program.Boot();
            EngineHost.Reset();
            Program.Boot();

            Assert.Equal("menu", SceneManager.GetActiveScene().name);
        });
    }

    [Fact]
    public void NoLivesLeft_TheMapOffersLives_BoughtForCoins()
    {
        FreshWorld();
        Program.Boot();
        // Spends every life so that starting a level has to offer lives instead.
        for (int i = 0; i < Constants.MAX_LIVES; i++)
        {
            LivesController.Instance.DecreaseLives();
        }
        Program.Execute("click MenuGUIController/PlayButton");
        Program.Execute("click MapGUIController/Buttons_0");
        Assert.True(AppController.GetInstance().WindowsController.IsWindowActive(WindowType.BuyLives));

        Program.Execute("click BuyLivesWindow(Clone)/_buyButton");

        Assert.False(AppController.GetInstance().WindowsController.IsWindowActive(WindowType.BuyLives));
        Assert.Equal(Constants.MAX_LIVES, LivesController.Instance.GetLivesCount());
        EngineHost.Reset();
        UserDataHolder.LoadUserData();
        // The save is reloaded after a reset to show that the price was stored, not only shown.
        Assert.Equal(Constants.DEFAULT_COINS - Constants.LIVES_PRICE, UserDataHolder.GetCoins());
    }

    [Fact]
    public void SavedData_RoundTripsThroughPlayerPrefs()
    {
        FreshWorld();
        // Data is loaded first so there is a save to change.
        UserDataHolder.LoadUserData();
        UserDataHolder.ReportSelectionTutorialCompleted();
        UserDataHolder.OpenSeason(3);
        UserDataHolder.UseBonus(BonusTypes.Hoop);

        EngineHost.Reset();
        UserDataHolder.LoadUserData();

        Assert.True(UserDataHolder.IsSelectionTutorialComplete());
        Assert.True(UserDataHolder.IsSeasonOpened(3));
        Assert.False(UserDataHolder.IsSeasonOpened(4));
        // One Hoop is used, so the restored count is the default minus 1.
        Assert.Equal(Constants.DEFAULT_HOOP_AMOUNT - 1, UserDataHolder.GetBonus(BonusTypes.Hoop));
    }

    [Fact]
    public void MissingKeys_InTheSave_GiveTheDefaults()
    {
        FreshWorld();
        // The coins are negative and most keys are missing.
        PlayerPrefs.SetString("user_data", "{\"coins\":-20,\"seasons\":[{\"is_opened\":true}]}");

        UserDataHolder.LoadUserData();
        UserDataHolder.LoadOptions();

        // The negative coins are read back as 0, and the absent keys take their default values.
        Assert.Equal(0, UserDataHolder.GetCoins());
        Assert.Equal(1, UserDataHolder.GetScratchTickets());
        Assert.Equal(0, UserDataHolder.GetStarsForLevel(0, 0));
        Assert.True(UserDataHolder.Options.Sound);
    }
}
