using System;
using UnityEngine;

/// <summary>
/// Opens the windows of the playing field's end: the sea-urchin purchase, the win windows (the
/// bonus-level chain or the level-win window) and the lose window, and leaves the field when the
/// player closes them.
/// </summary>
public class FieldWindowsHelper : MonoBehaviour
{
    private const string MAP_SCENE = "map";

    public void ShowEchinus(Action<EchinusLogicStatus> callback)
    {
        EchinusWindow window = AppController.GetInstance().WindowsController.ShowWindow<EchinusWindow>(WindowType.Echinus);
        window.OnWindowDestroy += closed => callback(window.GetStatus());
    }

    public void StartWinWindowsSequence(EndBattleResult result)
    {
        AppController app = AppController.GetInstance();
        if (result.IsBonusLevel || app.isBonusContext)
        {
            BonusContextWindow bonusWindow = app.WindowsController.ShowWindow<BonusContextWindow>(WindowType.BonusContext);
            bonusWindow.OnBonusContextWindowClosed += OnWinWindowClosed;
            bonusWindow.Init(result);
            // A first bonus-level win opens the treasure over the bonus chain.
            if (result.Treasure)
            {
                app.WindowsController.ShowWindow<TreasureWindow>(WindowType.Treasure).Initalize(new System.Collections.Generic.List<RewardNodeItem>(UserDataHolder.GetBonusLevelReward(result.levelWinData.LevelNumber)));
            }
        }
        else
        {
            LevelWinWindow winWindow = app.WindowsController.ShowWindow<LevelWinWindow>(WindowType.LevelWin);
            winWindow.OnWinWindowClosed += OnWinWindowClosed;
            winWindow.Init(result);
        }
    }

    public void ShowLooseWindowSequence(EndBattleResult result)
    {
        AppController app = AppController.GetInstance();
        WindowType type = app.SpecialMode != SpecialSeasonMode.None ? WindowType.LooseSpecial : WindowType.Loose;
        app.WindowsController.ShowWindow(type);
    }

    /// <summary>
    /// AnotherMode plays the level that the window has set as current; otherwise the map opens (the
    /// special season's own map in its mode, as its lose window does).
    /// </summary>
    private void OnWinWindowClosed(LevelWinWindowResult result)
    {
        AppController app = AppController.GetInstance();
        if (result == LevelWinWindowResult.AnotherMode)
        {
            app.StartBattle();
        }
        else
        {
            app.LoadSceneAsync(app.SpecialMode != SpecialSeasonMode.None ? "special_season" : MAP_SCENE);
        }
    }
}
