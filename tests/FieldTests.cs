using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Playing a level (J01), its creatures and obstacles (J02), boosters (J03), out of moves (J04),
/// the level-start (J05), win (J06) and lose (J07) windows and the field tutorials (J43), and the
/// rules they rest on. Boards are the levels of Resources/Levels; where a rule needs a known board,
/// the fish of the generated one are recoloured from rows of letters (r g b y p, '.' keeps).
/// </summary>
public class FieldTests
{
    private static readonly string Prefs = Path.Combine(Path.GetTempPath(), "field-tests.prefs");
    private const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

    /// <summary>A board without a three in a row and without a move: a colour per (column + 2 * row) mod 5.</summary>
    private static readonly string[] Plain =
    {
        "rgbyprgb", "byprgbyp", "prgbyprg", "gbyprgby", "yprgbypr", "rgbyprgb", "byprgbyp", "prgbyprg"
    };

    private static AppController Boot(string userData = null)
    {
        File.Delete(Prefs);
        EngineHost.PrefsPath = Prefs;
        EngineHost.ResourcesPath = null;
        EngineHost.Reset();
        TestWorld.ForgetStatics();
        if (userData != null)
        {
            PlayerPrefs.SetString("user_data", userData);
        }
        Program.Boot();
        return AppController.GetInstance();
    }

    /// <summary>Boots and plays the level until its goals panel has gone and the field is still.</summary>
    private static FieldController Play(int level, LevelType type = LevelType.Normal, string userData = null)
    {
        AppController app = Boot(userData);
        app.currentSeason = 0;
        app.currentLevel = level;
        app.currentLevelVersion = type;
        app.StartBattle();
        RunUntil(() => Field() != null && Object.FindObjectOfType(typeof(GameTasksPanel)) == null);
        Settle();
        return Field();
    }

    private static FieldController Field()
    {
        return Object.FindObjectOfType(typeof(FieldController)) as FieldController;
    }

    private static TaskController Tasks()
    {
        return Field().TaskController;
    }

    private static BaseItem[,] Grid()
    {
        return (BaseItem[,])typeof(FieldController).GetField("_mainField", Private).GetValue(Field());
    }

    private static T Get<T>(object owner, string field)
    {
        return (T)owner.GetType().GetField(field, Private | BindingFlags.Public).GetValue(owner);
    }

    private static void RunUntil(Func<bool> done, float seconds = 30f)
    {
        for (float t = 0; t < seconds && !done(); t += 0.05f)
        {
            EngineHost.Frame(0.05f);
        }
        Assert.True(done());
    }

    /// <summary>Runs until nothing on the field moves, is destroyed or runs its mechanics.</summary>
    private static void Settle()
    {
        EngineHost.RunFor(0.3f);
        RunUntil(() => !Field().GetInputLockedState() || Field().TaskController.GetIsWinState()
                       || AppController.GetInstance().WindowsController.GetWindowsCount() > 0);
        EngineHost.RunFor(0.2f);
    }

    private static ItemType Colour(char c)
    {
        switch (c)
        {
            case 'r': return ItemType.FishRed;
            case 'g': return ItemType.FishGreen;
            case 'b': return ItemType.FishBlue;
            case 'y': return ItemType.FishYellow;
            default: return ItemType.FishPurple;
        }
    }

    /// <summary>Recolours the plain fish of the board: rows[j][i] for the cell (i, j).</summary>
    private static void Paint(string[] rows)
    {
        BaseItem[,] grid = Grid();
        for (int j = 0; j < rows.Length; j++)
        {
            for (int i = 0; i < rows[j].Length; i++)
            {
                if (rows[j][i] != '.' && grid[i, j] is Fish fish)
                {
                    fish.Type = Colour(rows[j][i]);
                    fish.SetEchinusState(-1);
                }
            }
        }
    }

    private static Fish At(int i, int j)
    {
        return Grid()[i, j] as Fish;
    }

    private static void Swap(int i1, int j1, int i2, int j2)
    {
        EngineHost.Click(Grid()[i1, j1].gameObject);
        EngineHost.Frame(0.05f);
        EngineHost.Click(Grid()[i2, j2].gameObject);
        Settle();
    }

    private static bool HasLine()
    {
        BaseItem[,] grid = Grid();
        for (int i = 0; i < 8; i++)
        {
            for (int j = 0; j < 8; j++)
            {
                if (Same(grid, i, j, 1, 0) || Same(grid, i, j, 0, 1))
                {
                    return true;
                }
            }
        }
        return false;
    }

    private static bool Same(BaseItem[,] grid, int i, int j, int di, int dj)
    {
        if (i + 2 * di > 7 || j + 2 * dj > 7)
        {
            return false;
        }
        BaseItem a = grid[i, j], b = grid[i + di, j + dj], c = grid[i + 2 * di, j + 2 * dj];
        return a is Fish && b is Fish && c is Fish && FieldController.IsFish(a.Type) && a.Type == b.Type && b.Type == c.Type;
    }

    private static T Window<T>() where T : BaseWindow
    {
        return Object.FindObjectOfType(typeof(T)) as T;
    }

    // ---- jobs ----

    /// <summary>
    /// J01: a level from its file: a swap by tap makes a line of three, the line goes, the fish
    /// fall, the board refills without lines left, one move is spent, the red goal and the score go.
    /// </summary>
    [Fact]
    public void PlayLevel_TapSwapMatchesFallsRefillsAndCounts()
    {
        Play(1);
        Paint(Plain);
        Paint(new[] { "rr.r...." });
        int moves = Tasks().GetCurrentMoves();

        Swap(3, 0, 2, 0);

        Assert.Equal(moves - 1, Tasks().GetCurrentMoves());
        Assert.True(Tasks().GetCurrentScore() >= 300);
        Assert.True(Tasks().GetTaskCount(TaskType.blue) <= 10);
        foreach (BaseItem item in Grid())
        {
            Assert.NotNull(item);
        }
        Assert.False(HasLine());
    }

    /// <summary>J02: the creatures of a level stand where its file puts them and act on the fish.</summary>
    [Fact]
    public void Creatures_StandOnTheirCellsAndCoverTheFish()
    {
        Play(8);
        Crab crab = Field().GetCrab(new ItemCoords(2, 2));
        Assert.NotNull(crab);
        Assert.True(At(2, 2).IsOnCrab());
        Assert.True(At(2, 2).IsOnSand());
        Assert.Equal(2, Tasks().GetTaskCount(TaskType.crab));
    }

    /// <summary>
    /// J03: the hoop, stock in hand, takes away the fish it is put on (its animation's events, the
    /// hit and the end, come from the engine stand-in's Animator).
    /// </summary>
    [Fact]
    public void Hoop_DestroysTheChosenFishAndSpendsOne()
    {
        Play(6);
        BonusesController bonuses = Object.FindObjectOfType(typeof(BonusesController)) as BonusesController;
        int stock = UserDataHolder.GetBonus(BonusTypes.Hoop);
        Fish target = At(4, 6);

        EngineHost.Click(bonuses.HoopButton.gameObject);
        EngineHost.Frame(0.05f);
        EngineHost.Click(target.gameObject);
        EngineHost.RunFor(2f);
        Settle();

        Assert.Equal(stock - 1, UserDataHolder.GetBonus(BonusTypes.Hoop));
        Assert.True(Tasks().GetCurrentScore() >= Constants.FISH_POINTS);
        Assert.NotNull(Grid()[4, 6]);
    }

    /// <summary>J03: the dolphin clears the column of the fish it is put on, and costs no move.</summary>
    [Fact]
    public void Dolphin_ClearsAColumn()
    {
        Play(10);
        BonusesController bonuses = Object.FindObjectOfType(typeof(BonusesController)) as BonusesController;
        int stock = UserDataHolder.GetBonus(BonusTypes.Dolphin);

        EngineHost.Click(bonuses.DolphinButton.gameObject);
        EngineHost.Frame(0.05f);
        EngineHost.Click(Grid()[4, 7].gameObject);
        Settle();

        Assert.Equal(stock - 1, UserDataHolder.GetBonus(BonusTypes.Dolphin));
        Assert.True(Tasks().GetCurrentScore() >= 8 * Constants.FISH_POINTS);
        Assert.Equal(30, Tasks().GetCurrentMoves());
    }

    /// <summary>
    /// J03, J43: on the level that unlocks the tornado its tutorial lets the first tornado go free;
    /// the tornado shuffles the board.
    /// </summary>
    [Fact]
    public void Tornado_TutorialUseIsFreeAndShuffles()
    {
        Play(12);
        FieldTutorialsContoller tutorials = Field().TutorialsContoller;
        BonusesController bonuses = Object.FindObjectOfType(typeof(BonusesController)) as BonusesController;
        Assert.False(tutorials.GetTutorialState());
        int stock = UserDataHolder.GetBonus(BonusTypes.Tornado);
        Fish[] before = { At(0, 5), At(6, 6), At(7, 7) };

        EngineHost.Click(bonuses.TornadoButton.gameObject);
        EngineHost.Frame(0.05f);
        EngineHost.Click(At(2, 5).gameObject);
        EngineHost.RunFor(3f);
        Settle();

        Assert.Equal(stock, UserDataHolder.GetBonus(BonusTypes.Tornado));
        Assert.True(tutorials.GetTutorialState());
        Assert.False(before[0].Coords.I == 0 && before[0].Coords.J == 5 && before[1].Coords.I == 6 && before[1].Coords.J == 6
                     && before[2].Coords.I == 7 && before[2].Coords.J == 7);
    }

    /// <summary>J04: moves run out: the end-moves window offers the free moves once, then the purchase.</summary>
    [Fact]
    public void OutOfMoves_FreeMovesContinueTheLevel()
    {
        Play(0);
        EngineHost.Click(Tasks().LooseButton.gameObject);
        RunUntil(() => Window<EndMovesWindow>() != null);

        EngineHost.Click(Window<EndMovesWindow>().FreeButton.gameObject);
        EngineHost.RunFor(0.5f);

        Assert.Equal(Constants.MOVES_REQUEST, Tasks().GetCurrentMoves());
        Assert.Null(Window<EndMovesWindow>());
        Assert.False(Tasks().GetIsLooseState());
    }

    /// <summary>
    /// J05: the level-start window of a passed level offers its variants; the jar variant chosen,
    /// play takes a life and opens that variant's field.
    /// </summary>
    [Fact]
    public void LevelStartWindow_ChosenVariantIsPlayed()
    {
        File.Delete(Prefs);
        EngineHost.PrefsPath = Prefs;
        EngineHost.ResourcesPath = null;
        EngineHost.Reset();
        PlayerPrefs.SetString("user_data", "{\"coins\":500,\"seasons\":[{\"is_opened\":true,\"levels\":[{\"score\":9000,\"stars\":3}]}]}");
        Program.Boot();
        AppController app = AppController.GetInstance();
        app.currentSeason = 0;
        app.currentLevel = 0;
        int lives = LivesController.Instance.GetLivesCount();
        LevelStartWindow window = app.WindowsController.ShowWindow<LevelStartWindow>(WindowType.LevelStart);
        EngineHost.RunFor(0.5f);

        EngineHost.Click(EngineHost.Find(window.name + "/_levelTypePanel/Jar/_button"));
        Assert.Equal(LevelType.Jar, app.currentLevelVersion);
        EngineHost.Click(window.PlayButton.gameObject);
        RunUntil(() => Field() != null);
        EngineHost.RunFor(0.5f);

        Assert.Equal(lives - 1, LivesController.Instance.GetLivesCount());
        Assert.True(Tasks().GetCurrentTask().HasTaskItem(TaskType.jar));
    }

    /// <summary>J06: a won level is stored with its seashells, and the win window's next button leads to the map.</summary>
    [Fact]
    public void Win_StoresTheLevelAndNextGoesToTheMap()
    {
        Play(0);
        EngineHost.Click(Tasks().WinButton.gameObject);
        RunUntil(() => Window<LevelWinWindow>() != null);

        Assert.True(UserDataHolder.IsLevelPassed(0, 0, LevelType.Normal));
        // the window takes the next button once its seashells have played
        RunUntil(() => Window<LevelWinWindow>().mainLayout.IsAllowToCloseWindow());
        EngineHost.Click(Window<LevelWinWindow>().NextButton.uiItem.gameObject);
        RunUntil(() => Field() == null);
        Assert.Null(Window<LevelWinWindow>());
    }

    /// <summary>J06: the win window's own layout shows the seashells earned and the score.</summary>
    [Fact]
    public void Win_WindowShowsTheSeashellsAndScore()
    {
        Play(1);
        EngineHost.Click(Tasks().WinButton.gameObject);
        RunUntil(() => Window<LevelWinWindow>() != null);

        // the moves left become points: all three seashells
        LevelWinWindowSeashellsLayout layout = (LevelWinWindowSeashellsLayout)Window<LevelWinWindow>().mainLayout;
        Assert.Equal(3, layout.seashells.Count(seashell => seashell.gameObject.activeSelf));
        Assert.Equal(UserDataHolder.GetScoreForLevel(0, 1).ToString(), layout.score.Text);
    }

    /// <summary>J16: while the timed offer runs, the action button on the goals panel opens its window.</summary>
    [Fact]
    public void ActionButton_OpensTheRunningOffer()
    {
        string started = DateTime.Now.AddMinutes(-5).ToString("yyyy.MM.dd HH:mm:ss");
        Play(0, LevelType.Normal, "{\"prev_offer_time\":\"" + started + "\",\"seasons\":[{\"is_opened\":true,\"levels\":[{\"score\":0,\"stars\":0}]}]}");

        EngineHost.Click(Tasks().GetComponent<TaskPanelController>().ActionButton);
        EngineHost.RunFor(0.5f);

        Assert.NotNull(Window<ActionWindow>());
    }

    /// <summary>J07: giving up at the end of the moves opens the lose window; replay plays the level again.</summary>
    [Fact]
    public void Lose_ReplayPlaysAgainForALife()
    {
        Play(0);
        EngineHost.Click(Tasks().LooseButton.gameObject);
        RunUntil(() => Window<EndMovesWindow>() != null);
        EndMovesWindow endMoves = Window<EndMovesWindow>();
        EngineHost.Click(Get<tk2dUIItem>(endMoves, "_closeButton").gameObject);
        RunUntil(() => Window<LooseWindow>() != null);
        Assert.True(Tasks().GetIsLooseState());
        int lives = LivesController.Instance.GetLivesCount();

        EngineHost.Click(Window<LooseWindow>().ReplayButton.gameObject);
        RunUntil(() => Field() != null && !Field().TaskController.GetIsLooseState());

        Assert.Equal(lives - 1, LivesController.Instance.GetLivesCount());
    }

    /// <summary>J43: the first level shows the swap tutorial once the goals panel has gone; it holds hints until closed.</summary>
    [Fact]
    public void FirstLevel_ShowsTheSwapTutorial()
    {
        Play(0);
        FieldTutorialsContoller tutorials = Field().TutorialsContoller;
        Assert.False(tutorials.GetTutorialState());
        Assert.True(tutorials.SwapTutorial.Steps[0].Root.activeSelf);

        EngineHost.Click(tutorials.SwapTutorial.CloseButton.gameObject);

        Assert.True(tutorials.GetTutorialState());
        Assert.False(tutorials.SwapTutorial.Steps[0].Root.activeSelf);
    }

    // ---- rules ----

    /// <summary>A swap that makes no line is swapped back and costs no move; a drag swaps like two taps.</summary>
    [Fact]
    public void Swap_WithoutLineGoesBack_DragSwaps()
    {
        Play(1);
        Paint(Plain);
        Fish first = At(0, 0), second = At(1, 0);
        int moves = Tasks().GetCurrentMoves();

        Swap(0, 0, 1, 0);
        Assert.Same(first, At(0, 0));
        Assert.Same(second, At(1, 0));
        Assert.Equal(moves, Tasks().GetCurrentMoves());

        Paint(new[] { "rr.r...." });
        EngineHost.Drag(Grid()[3, 0].gameObject, Grid()[2, 0].gameObject);
        Settle();
        Assert.Equal(moves - 1, Tasks().GetCurrentMoves());
    }

    /// <summary>Escape on the field asks whether to leave; leaving goes to the map.</summary>
    [Fact]
    public void Escape_AsksAndLeavesToTheMap()
    {
        Play(1);
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.RunFor(0.2f);
        LevelExitWindow window = Window<LevelExitWindow>();
        Assert.NotNull(window);

        EngineHost.Click(window.ExitButton.gameObject);
        RunUntil(() => Field() == null);
        Assert.Equal("map", Application.loadedLevelName);
    }

    /// <summary>Four in a row leave a line fish, five a run fish, a corner of five a cross.</summary>
    [Theory]
    [InlineData(new[] { "rr.r....", "..r....." }, 2, 1, 2, 0, "Long")]
    [InlineData(new[] { "rr.rrg..", "..r....." }, 2, 1, 2, 0, "SuperLong")]
    [InlineData(new[] { "..r.....", "..r.....", "rr.....", "..r....." }, 2, 3, 2, 2, "Cross")]
    public void Combos_MakeSuperFish(string[] rows, int fromI, int fromJ, int toI, int toJ, string expected)
    {
        Play(1);
        Paint(Plain);
        Paint(rows);
        EngineHost.Click(Grid()[fromI, fromJ].gameObject);
        EngineHost.Frame(0.05f);
        EngineHost.Click(Grid()[toI, toJ].gameObject);

        // Watched while the line goes, before a later cascade may set the new fish off.
        RunUntil(() =>
        {
            foreach (BaseItem item in Grid())
            {
                if (item is Fish fish && fish.GetSuperType().ToString().StartsWith(expected))
                {
                    return true;
                }
            }
            return false;
        }, 2f);
    }

    /// <summary>Two corners found in one look at the board make two crosses, each of its own five fish.</summary>
    [Fact]
    public void TwoCorners_MakeTwoCrosses()
    {
        Play(1);
        Paint(Plain);
        Paint(new[] { "rrr.....", "r.......", "r.......", ".", ".", ".......g", ".......g", ".....ggg" });

        ComboInfoContainer combos = (ComboInfoContainer)typeof(FieldController).GetMethod("CalculateField", Private).Invoke(Field(), null);

        Assert.Equal(2, combos.Crosses.Count);
        Assert.All(combos.Crosses, cross => Assert.Equal(4, cross.Items.Count));
        Assert.Empty(combos.SuperLong);
    }

    /// <summary>Two run fish swapped together clear the board.</summary>
    [Fact]
    public void TwoRunFish_ClearTheBoard()
    {
        Play(1);
        Paint(Plain);
        At(0, 7).ChangeSuperType(FigureType.SuperLong, false);
        At(0, 7).CommitSuperLong();
        At(1, 7).ChangeSuperType(FigureType.SuperLong, false);
        At(1, 7).CommitSuperLong();
        Fish corner = At(7, 0);

        Swap(0, 7, 1, 7);

        Assert.NotSame(corner, At(7, 0));
        Assert.True(Tasks().GetCurrentScore() >= 60 * Constants.FISH_POINTS);
    }

    /// <summary>
    /// Boots fall with the fish and are collected at the bottom; the last goal done wins the level.
    /// Two run fish clear the board under them.
    /// </summary>
    [Fact]
    public void Boots_CollectedAtTheBottomWinTheLevel()
    {
        Play(2);
        Assert.Equal(2, Tasks().GetTaskCount(TaskType.boot));
        At(3, 7).ChangeSuperType(FigureType.SuperLong, false);
        At(3, 7).CommitSuperLong();
        At(4, 7).ChangeSuperType(FigureType.SuperLong, false);
        At(4, 7).CommitSuperLong();

        Swap(3, 7, 4, 7);

        Assert.Equal(0, Tasks().GetTaskCount(TaskType.boot));
        Assert.True(Tasks().GetIsWinState());
    }

    /// <summary>A board with no move is shuffled into one that has a move; the hint then shows it after 5 s.</summary>
    [Fact]
    public void NoMove_ShufflesAndHints()
    {
        Play(1);
        Paint(Plain);
        Assert.True((bool)typeof(FieldController).GetMethod("HintOrMix", Private).Invoke(Field(), null));
        Settle();
        EngineHost.RunFor(6f);

        HintController hint = Field().hintController;
        List<BaseItem> hinted = Get<List<BaseItem>>(hint, "_items");
        Assert.NotEmpty(hinted);
        Assert.True(Get<bool>(hint, "_isJumping"));
        Assert.False(HasLine());
    }

    /// <summary>On a timed level the clock starts with the first move; the seashells light by the score.</summary>
    [Fact]
    public void TimedLevel_ClockStartsAfterTheFirstMove()
    {
        Play(1, LevelType.Time);
        EngineHost.RunFor(3f);
        Assert.Equal(90, Tasks().GetCurrentTime());
        Paint(Plain);
        Paint(new[] { "rr.r...." });

        Swap(3, 0, 2, 0);
        EngineHost.RunFor(3f);

        Assert.True(Tasks().GetCurrentTime() < 90);
        Assert.Equal(0, Tasks().GetCurrentMoves());
    }

    /// <summary>The seashells on the field light up once the score reaches each threshold.</summary>
    [Fact]
    public void Seashells_LightAtTheirThresholds()
    {
        Play(1);
        Tasks().ReportStarDeleted(2000);
        Assert.Equal("seashell_top", Tasks().StarsSprites[0].spriteName);
        Assert.Equal("seashell_top_empty", Tasks().StarsSprites[1].spriteName);
    }

    /// <summary>
    /// An urchin whose countdown ends asks for coins; refusing blows that urchin up, not another
    /// one still counting, and loses the level.
    /// </summary>
    [Fact]
    public void Urchin_RefusedExplodesAndLoses()
    {
        Play(12);
        Assert.True(At(0, 6).IsEchinus());
        Paint(Plain);
        Paint(new[] { ".", ".", ".", "rr.r...." });
        At(0, 6).SetEchinusState(1);
        At(7, 7).SetEchinusState(5);

        Swap(3, 3, 2, 3);
        RunUntil(() => Window<EchinusWindow>() != null);
        EngineHost.Click(Get<tk2dUIItem>(Window<EchinusWindow>(), "_closeButton").gameObject);
        RunUntil(() => Window<LooseWindow>() != null);
        Assert.False(At(0, 6).MainSprite.gameObject.activeSelf);
        Assert.True(At(7, 7).MainSprite.gameObject.activeSelf);
        Assert.True(Tasks().GetIsLooseState());
    }

    /// <summary>A fish above a coral rests on it when the fish under the coral go.</summary>
    [Fact]
    public void Coral_HoldsTheFishAboveIt()
    {
        Play(7);
        Assert.IsType<Coral>(Grid()[0, 3]);
        Paint(Plain);
        // a move left elsewhere, so the board is not shuffled
        Paint(new[] { ".", ".", ".", ".", "gg.g....", ".", ".", "....yy.y" });
        Fish above = At(0, 2);

        Swap(3, 4, 2, 4);

        Assert.Same(above, At(0, 2));
    }

    /// <summary>A jar behind a fish breaks with the fish above it and counts for the jar goal.</summary>
    [Fact]
    public void Jar_BreaksUnderAMatch()
    {
        Play(1, LevelType.Jar);
        Paint(Plain);
        Paint(new[] { ".", ".", ".", "..gg....", "....g..." });
        int jars = Tasks().GetTaskCount(TaskType.jar);

        Swap(4, 4, 4, 3);

        Assert.True(Tasks().GetTaskCount(TaskType.jar) < jars);
    }

    /// <summary>Eels move over the fish after each move.</summary>
    [Fact]
    public void Eel_MovesAfterTheMove()
    {
        Play(9);
        Eel eel = Field().GetEel(new ItemCoords(1, 1));
        Assert.NotNull(eel);
        Assert.True(At(1, 1).IsOnEel());
        Paint(Plain);
        Paint(new[] { "......", ".", ".", ".", ".", ".", "rr.r...." });

        Swap(3, 6, 2, 6);

        // A cascade may have struck the eel instead; a living eel has left its cell.
        if (eel != null)
        {
            Assert.False(eel.Coords.I == 1 && eel.Coords.J == 1);
            Assert.True(At(eel.Coords.I, eel.Coords.J).IsOnEel());
        }
        else
        {
            Assert.True(Tasks().GetTaskCount(TaskType.eel) < 3);
        }
    }

    /// <summary>A crab walks off its cell after a move that did not touch it, and the cover goes with it.</summary>
    [Fact]
    public void Crab_WalksAfterTheMove()
    {
        Play(8);
        Crab crab = Field().GetCrab(new ItemCoords(5, 5));
        Paint(Plain);
        Paint(new[] { "rr.r...." });

        Swap(3, 0, 2, 0);

        Assert.False(crab.Coords.I == 5 && crab.Coords.J == 5);
        Assert.True(At(crab.Coords.I, crab.Coords.J).IsOnCrab());
        Assert.False(At(5, 5).IsOnCrab());
    }

    /// <summary>Fish of the petard's colour count it down; every fish destroyed counts the seahorse down.</summary>
    [Fact]
    public void PetardAndSeahorse_CountDestroyedFish()
    {
        Play(11);
        Petard petard = Grid()[3, 0] as Petard;
        Seahorse seahorse = Grid()[5, 5] as Seahorse;
        Assert.Equal(6, petard.Counter);
        Paint(Plain);
        Paint(new[] { ".", ".", ".", "rr.r...." });

        Swap(3, 3, 2, 3);

        Assert.True(petard == null || petard.Counter <= 3);
        Assert.True(seahorse == null || seahorse.Counter <= 9);
    }

    /// <summary>The octopus hides the fish of its 2x2 block.</summary>
    [Fact]
    public void Octopus_CoversItsBlock()
    {
        Play(12);
        Assert.True(At(3, 0).IsGrinchObject);
        Assert.True(At(4, 1).IsGrinchObject);
        Assert.True(At(3, 0).IsInConch());
        Assert.False(At(5, 0).IsGrinchObject);
    }

    /// <summary>A level file's layers become the field: holes, boots, lifebuoys, turtles, corals.</summary>
    [Fact]
    public void LevelFile_BuildsItsLayers()
    {
        LevelFieldData data = LevelFieldData.Load("0", 11, LevelType.Normal);
        Assert.Equal(ItemType.LifebuoyRed, data.MainField[1, 1]);
        Assert.Equal(PetardColor.Red, data.Petard[3, 0].kind);
        Assert.Equal(12, data.SeahorseCounter[5, 5]);
        Assert.Equal(30, data.Task.Terms.Moves);
        Assert.True(data.Task.Terms.IsHasMoves);
        Assert.Null(LevelFieldData.Load("1", 0, LevelType.Normal));

        Play(7);
        Assert.IsType<Bottle>(Grid()[1, 0]);
        Assert.IsType<Coral>(Grid()[0, 3]);
    }
}
