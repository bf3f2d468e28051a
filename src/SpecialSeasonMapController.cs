using Assets.MyScripts.Controllers;
using UnityEngine;

/// <summary>
/// The special season's map: its five levels, opened one after another, and its bosses. The
/// enter window greets the player until closed once; a finished season time starts the levels
/// over, with the bosses' reset animation. Back returns to the main map.
/// </summary>
public class SpecialSeasonMapController : BaseMapController
{
    public tk2dUIItem[] Buttons;

    [SerializeField] private BaseSpecialSeasonMapBoss[] _bosses;

    protected override void Start()
    {
        base.Start();
        SpecialSeasonMode mode = Constants.SPECIAL_SEASON_MODE.Key;
        _ac.SpecialMode = mode;

        if (_ac.SpecialSeasonChecker.GetToEndTimer(mode) == 0)
        {
            _ac.SpecialSeasonChecker.RefreshSpecialSeason(mode);
            foreach (BaseSpecialSeasonMapBoss boss in _bosses)
            {
                boss.ResetSpecialSeasonWithAnimation(null);
            }
        }

        if (!SpecialSeasonUserDataHolder.IsEnterWindowClosed())
        {
            _wc.ShowWindow(WindowType.EnterSpecial);
        }
        _ac.SetActiveLoading(false);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        foreach (tk2dUIItem button in Buttons)
        {
            button.OnClickUIItem += OnLevelButtonPressed;
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        foreach (tk2dUIItem button in Buttons)
        {
            button.OnClickUIItem -= OnLevelButtonPressed;
        }
    }

    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            Escape();
        }
    }

    /// <summary>
    /// Levels open one after another: the first one not yet won and those before it. They are
    /// numbered from 1 whatever season the main map left current.
    /// </summary>
    private void OnLevelButtonPressed(tk2dUIItem button)
    {
        int level = System.Array.IndexOf(Buttons, button);
        if (level > SpecialSeasonUserDataHolder.GetOpenedLevel())
        {
            return;
        }

        if (LivesController.Instance.GetLivesCount() > 0)
        {
            _ac.currentSeason = 0;
            _ac.currentLevel = level;
            _ac.currentLevelVersion = LevelType.Normal;
            _wc.ShowWindow(WindowType.LevelStartSpecial);
        }
        else
        {
            BuyLivesHelper.ShowBuyLivesWindow(BuyLivesReason.Map);
        }
    }

    protected override void Escape()
    {
        if (_wc.GetWindowsCount() == 0)
        {
            _ac.SpecialMode = SpecialSeasonMode.None;
            _ac.LoadSceneAsync("map");
        }
    }
}
