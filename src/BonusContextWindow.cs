/*
 * Shown after a level in bonus context, it displays the reward earned and offers where to go next.
 * Init picks the coin or seashell reward layout and sends a reward analytics event on bonus
 * levels. It then sets the next-level button target: the first available bonus level, else the
 * next unpassed sublevel, else the map, which is marked by a negative season. The next button
 * either writes that target into AppController or clears the bonus context and prepares the map,
 * and the close button also clears it. Every exit closes the window and raises
 * OnBonusContextWindowClosed with a result.
 */
using System;
using DarkTonic.MasterAudio;
using Facebook.MiniJSON;
using UnityEngine;

public class BonusContextWindow : WindowWithClose
{
    public TextMeshController HeaderText;
    [SerializeField] private LangElement _headerPattern;

    public GameObject CoinsRewardLayout;
    public GameObject SeashellRewardLayout;
    public tk2dSprite RewardIcon;
    public TextMeshController CoinsRewardText;

    public BaseButtonController NextLevelButton;

    private bool openNextLevelOnClose = false;
    /// <summary>
    /// Target for the next button; a negative season means there is no level to open, so the button
    /// returns to the map.
    /// </summary>
    private LevelData nextLevelData;
    private EndBattleResult _currentLevelResult;
    private AppController appController;

    public event Action<LevelWinWindowResult> OnBonusContextWindowClosed;

    private const string SEASHELL_SPRITE_KEY = "shell";
    private const string COIN_SPRITE_KEY = "coin";

    #region api

    public void Init(EndBattleResult result)
    {
        appController = AppController.GetInstance();
        _currentLevelResult = result;

        // Bonus levels pay coins and show the coin count; other levels show the seashell layout
        // instead, with the icon switched to match.
        bool isBonusLevel = result.IsBonusLevel;

        CoinsRewardLayout.SetActive(isBonusLevel);
        SeashellRewardLayout.SetActive(!isBonusLevel);
        RewardIcon.SetSprite(isBonusLevel ? COIN_SPRITE_KEY : SEASHELL_SPRITE_KEY);

        if (isBonusLevel)
        {
            // The reward is looked up by the won level's number; GetCoinsRewardText picks the
            // count shown.
            CoinsRewardText.SetText(GetCoinsRewardText(UserDataHolder.GetBonusLevelReward(result.levelWinData.LevelNumber)));
            SendGetBonusRewardEvent();
        }

        // These start values are overwritten by whichever TryGet call succeeds.
        int season = -1;
        int level = -1;
        LevelType type = LevelType.Normal;
        //если есть доступные бонусные уровни - дать юзеру возможность зайти в него

        if (UserDataHolder.TryGetFirstAvailableBonusLevel(out season, out level))
        {
            type = LevelType.Bonus;
            nextLevelData = new LevelData(season, level, type);
            NextLevelButton.SetText(LangElement.NextBonuslevel);
        }
        else
        {
            //если не все уровни пройдены - дать юзеру в них поиграть
            if (UserDataHolder.TryGetNextUnpassedSublevel(out season, out level, out type))
            {
                nextLevelData = new LevelData(season, level, type);
                NextLevelButton.SetText(LangElement.NextSublevel);
            }
            //иначе - вернуть юзера на карту
            else
            {
                nextLevelData = new LevelData(); //seaon = -1
                NextLevelButton.SetText(LangElement.LevelWinWindowNextLevelButton);
            }
        }

        RefreshHeader();
    }

    #endregion

    #region mono

    protected override void OnEnable()
    {
        base.OnEnable();
        NextLevelButton.uiItem.OnClick += OnNextLevelButtonPressed;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        NextLevelButton.uiItem.OnClick -= OnNextLevelButtonPressed;
    }

    #endregion

    /// <summary>
    /// Returns the first coin node's quantity as text; for example, nodes [seashells 2, coins 50,
    /// coins 10] give "50", and a null array or one without coins gives "0".
    /// </summary>
    private static string GetCoinsRewardText(RewardNodeItem[] reward)
    {
        if (reward != null)
        {
            foreach (RewardNodeItem node in reward)
            {
                if (node.Type == RewardType.Coins)
                    return node.Quantity.ToString();
            }
        }
        return "0";
    }

    private void OnNextLevelButtonPressed()
    {
        // Season 0 or above means Init found a real level to open.
        if (nextLevelData.season >= 0)
        {
            appController.currentSeason = nextLevelData.season;
            appController.currentLevel = nextLevelData.level;
            appController.currentLevelVersion = nextLevelData.type;

            OnWindowClose(); //AFTER all data
            FireOnBonusContextWindowClosed(LevelWinWindowResult.AnotherMode);
        }
        else
        {
            // Leave bonus context before the map is prepared, which also clears the stored
            // previous season and map position.
            ResetBonusContextMode();
            MapGUIController.PrepareMapController(false, false, true, false);

            OnWindowClose();
            FireOnBonusContextWindowClosed(LevelWinWindowResult.Next);
        }
    }

    protected void RefreshHeader()
    {
        HeaderText.Text = string.Format(LangManager.GetText(_headerPattern),
                                        appController.GetCurrentReadableLevelNubmer());
        HeaderText.Commit();
    }

    protected override void tk2dOnCloseButtonPressed(tk2dUIItem obj)
    {
        ResetBonusContextMode();
        // Same reset as the map path of the next button, but with a different set of map flags.
        MapGUIController.PrepareMapController(false, false, false, true);

        OnWindowClose();
        FireOnBonusContextWindowClosed(LevelWinWindowResult.Close);
    }

    /// <summary>
    /// With no subscriber, the event is skipped. Results are AnotherMode when a level was stored,
    /// Next when going to the map, and Close from the close button.
    /// </summary>
    private void FireOnBonusContextWindowClosed(LevelWinWindowResult result)
    {
        if (OnBonusContextWindowClosed != null)
        {
            OnBonusContextWindowClosed(result);
        }
    }

    private void ResetBonusContextMode()
    {
        // Clears the flag and resets the saved return point to season -1 and a zero position.
        appController.isBonusContext = false;
        UserDataHolder.PreviousSeason = -1;
        UserDataHolder.PreviousMapPosition = Vector3.zero;
    }

    #region analytics

    private void SendPlayButtonAnalytics()
    {
        AppController appController = AppController.GetInstance();
        AnalyticsEvent e = new AnalyticsEvent();
        // The first play of this variant counts as a new game with count 1. A replay counts stored
        // attempts plus one and sets value2 to show whether the variant is passed; for example, 4
        // earlier attempts on a passed level give count 5 and value2 1.
        if (!UserDataHolder.IsLevelPlayedBefore(appController.currentSeason, appController.currentLevel,
                                                appController.currentLevelVersion))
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
            e.event_count = UserDataHolder.GetLevelAttempt(appController.currentSeason, appController.currentLevel,
                                                           appController.currentLevelVersion) + 1;
            e.value2 = UserDataHolder.IsLevelPassed(appController.currentSeason, appController.currentLevel,
                                                    appController.currentLevelVersion)
                           ? 1
                           : 0;
        }
        // Always tagged as the extra button here.
        e.text1 = "from extra button";
        e.value5 = AppController.GetInstance().currentSeason + 1;
        e.level = AppController.GetInstance().GetCurrentReadableLevelNubmer();
        appController.AnalyticsSender.SendEvent(e);
    }

    private void SendGetBonusRewardEvent()
    {
        AnalyticsEvent e = new AnalyticsEvent();
        e.event_name = "bag with coins";
        e.event_category = "app gift";
        e.event_label = "get coins";
        e.screen = "bag with coins";
        e.event_id = "7.5";
        // Looks the reward up by AppController's current level number; the first coin node's
        // quantity goes into coin_operations, which keeps its default when there is none.
        RewardNodeItem[] reward = UserDataHolder.GetBonusLevelReward(appController.currentLevel);
        foreach (RewardNodeItem node in reward)
        {
            if (node.Type == RewardType.Coins)
            {
                e.coin_operations = node.Quantity;
                break;
            }
        }
        e.value5 = 120;
        appController.AnalyticsSender.SendEvent(e);
    }
    #endregion

}
