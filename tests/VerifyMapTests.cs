using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The joins found by playing the map from the start: the treasure after a first bonus-level win (J08)
/// and the way back to the special season's map after one of its wins (J31).
/// </summary>
public class VerifyMapTests
{
    private static readonly string Prefs = Path.Combine(Path.GetTempPath(), "verify-map-tests-" + Environment.ProcessId + ".prefs");

    private static AppController Boot()
    {
        EngineHost.PrefsPath = Prefs;
        File.Delete(Prefs);
        EngineHost.Reset();
        TestWorld.ForgetStatics();
        MapGUIController.DailyBonusWindowShowed = true;
        Program.Boot();
        return AppController.GetInstance();
    }

    private static void Click(string path)
    {
        GameObject target = EngineHost.Find(path);
        Assert.True(target != null && target.activeInHierarchy, "no active object at " + path);
        EngineHost.Click(target);
        EngineHost.RunFor(1f);
    }

    /// <summary>Plays the current level and wins it with the field's win button, once its task panel is gone.</summary>
    private static void StartAndWin(AppController app)
    {
        app.StartBattle();
        EngineHost.RunFor(3f);
        Assert.Equal("game", SceneManager.GetActiveScene().name);
        Click("Main Camera/GameTasksPanel(Clone)/AllWindowButton");
        Click("TaskController/WinButton");
        EngineHost.RunFor(5f);
    }

    [Fact]
    public void J08_AFirstBonusWinOpensTheTreasureOverTheBonusChain()
    {
        AppController app = Boot();
        app.currentSeason = 0;
        app.currentLevel = 0;
        app.currentLevelVersion = LevelType.Bonus;

        StartAndWin(app);

        Assert.True(app.WindowsController.IsWindowActive(WindowType.Treasure));
        Click("TreasureWindow(Clone)/_takeButton");
        Assert.False(app.WindowsController.IsWindowActive(WindowType.Treasure));
        Assert.True(app.WindowsController.IsWindowActive(WindowType.BonusContext));
    }

    [Fact]
    public void J31_ASpecialSeasonWinLeadsBackToItsOwnMap()
    {
        AppController app = Boot();
        app.SpecialMode = Constants.SPECIAL_SEASON_MODE.Key;
        app.currentSeason = 0;
        app.currentLevel = 0;
        app.currentLevelVersion = LevelType.Normal;

        StartAndWin(app);
        Click("LevelWinWindow(Clone)/NextButton/uiItem");
        EngineHost.RunFor(3f);

        Assert.Equal("special_season", SceneManager.GetActiveScene().name);
    }
}
