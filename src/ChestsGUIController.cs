/*
 * Drives the map's chest event display: it places and shows up to three chest buttons, keeps a
 * local one-second countdown of the event's remaining time, and opens the info, reward and
 * motivation windows. ChestsController supplies the chest data and the time. Whenever it reports
 * an update, or the app unpauses, OnChestsDataUpdated resynchronises the countdown and re-runs the
 * visibility check. Init must run once before the data-driven paths, since they read the opened
 * level data and the current season it stores. _currentWindow tracks the open chest window so the
 * per-second tick can refresh its timer text.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class ChestsGUIController : MonoBehaviour
{
    /// <summary>
    /// Indexed by chest id minus one, so it needs an entry for each of ids 1 to 3.
    /// </summary>
    public LevelBoostChest[] levelBoostChests;
    
    private MapGUIController _mapGUIController;

    private OpenedLevelData _openedLevelData;
    private int _currentSeason;

    /// <summary>
    /// Local copy of the event's remaining time, decremented each second by Timer and reset from
    /// ChestsController on every data update.
    /// </summary>
    private System.TimeSpan _timerLeft;
    private LangElement _timerFormatForWindow;
    private LangElement _timerFormatForChest;

    /// <summary>
    /// Set when a chest window opens and cleared by OnWindowClose; UpdateTimers pushes the
    /// countdown text into it when it is an info or motivation window.
    /// </summary>
    private WindowWithClose _currentWindow;
    
    private Coroutine _timerCoroutine;

    private bool _inited = false;

    public void Init(MapGUIController mapGUIController, OpenedLevelData openedLevelData, int currentSeason)
    {
        // Only the first call takes effect, and later calls with other arguments are ignored.
        if (!_inited)
        {
            _inited = true;

            _mapGUIController = mapGUIController;
            _openedLevelData = openedLevelData;
            _currentSeason = currentSeason;

            OnChestsDataUpdated(); // update current gui
        }
    }

    /// <summary>
    /// Subscriptions here are matched one for one in OnDisable so a disabled map gets no callbacks.
    /// The engine stops the countdown when the map is disabled, so once inited it starts again
    /// here from the controller's time.
    /// </summary>
    private void OnEnable()
    {
        ChestsController.Instance.OnChestsDataUpdated += OnChestsDataUpdated;

        foreach (LevelBoostChest chest in levelBoostChests)
        {
            chest.OnButtonClick += OnLevelBoostChestClick;
        }

        AppController.GetInstance().OnApplicationUnpaused += OnApplicationUnpause;

        // Before Init there is no level data or season to check against, so the refresh waits for
        // Init.
        if (_inited)
        {
            OnChestsDataUpdated();
        }
    }

    private void OnDisable()
    {
        ChestsController.Instance.OnChestsDataUpdated -= OnChestsDataUpdated;

        foreach (LevelBoostChest chest in levelBoostChests)
        {
            chest.OnButtonClick -= OnLevelBoostChestClick;
        }

        AppController.GetInstance().OnApplicationUnpaused -= OnApplicationUnpause;
    }

    private void OnApplicationUnpause()
    {
        OnChestsDataUpdated();
    }

    private void OnLevelBoostChestClick(int id)
    {
        ChestInfoWindow window = AppController.GetInstance().WindowsController.ShowWindow<ChestInfoWindow>(WindowType.ChestInfoWindow);
        window.Init(ChestsController.Instance.GetChestCheckpointData(id), GetTimerString(true), OnWindowClose);
        _currentWindow = window;
    }

    public void TryToOpenRewardWindow(System.Action<WindowWithClose> rewardWindowCallback)
    {
        // Rewards are only handed out while more than one second of the event remains. Otherwise
        // the caller's callback still runs with null so its chain continues.
        if (ChestsController.Instance.GetTimeLeft().TotalSeconds > 1)
        {
            // Starts from the ids the controller already holds as waiting, then adds each untaken
            // chest whose level the player has reached; the skip below keeps an id from being
            // added twice.
            List<int> rewardsToGive = new List<int>(ChestsController.Instance.GetWaitingRewardIds());

            for (int id = 1; id <= 3; id++)
            {
                if (rewardsToGive.Contains(id))
                {
                    continue;
                }

                ChestCheckpointInfo chestData = ChestsController.Instance.GetChestCheckpointData(id);
                if (chestData != null)
                {
                    int playerLevel = AppController.GetInstance().GetReadableLevelNubmer(
                        _openedLevelData.OpenedSeason, _openedLevelData.OpenedLevel);
                    int chestLevel = AppController.GetInstance().GetReadableLevelNubmer(
                        chestData.season, chestData.level);

                    if (!chestData.isRewardTaken && playerLevel >= chestLevel)
                    {
                        rewardsToGive.Add(id);
                    }
                }
            }

            if (rewardsToGive != null && rewardsToGive.Count > 0)
            {
                // Sorted ascending so the chain built below opens the lowest id first.
                rewardsToGive.Sort();

                System.Action<WindowWithClose> windowCallback = null;
                if (rewardWindowCallback != null)
                {
                    windowCallback = x =>
                    {
                        OnWindowClose(x);
                        rewardWindowCallback.Invoke(x);
                    };
                }
                else
                {
                    windowCallback = OnWindowClose;
                }

                // Builds the window chain back to front: each new callback shows one chest's
                // window and passes the previous callback as that window's close action. For
                // sorted ids [1, 3], id 3 wraps the base callback and id 1 wraps id 3's. So window
                // 1 opens first, closing it opens window 3, and closing that runs OnWindowClose
                // and the caller's callback.
                for (int i = rewardsToGive.Count - 1; i >= 0; i--)
                {
                    int id = rewardsToGive[i];
                    ChestCheckpointInfo chestData = ChestsController.Instance.GetChestCheckpointData(id);
                    // Each reward is taken and reported to analytics here, before any window is
                    // shown.
                    ChestsController.Instance.TakeReward(id);

                    foreach (KeyValuePair<ChestRewardType, int> reward in chestData.rewards)
                    {
                        SendChestRewardRecieved(reward.Key, reward.Value);
                    }

                    System.Action<WindowWithClose> previousCallback = windowCallback;
                    windowCallback = (x) =>
                    {
                        ChestRewardWindow window =
                            AppController.GetInstance().WindowsController.ShowWindow<ChestRewardWindow>(WindowType
                                .ChestRewardWindow);
                        // The data is fetched again when the chain reaches this chest, after
                        // TakeReward has already run for it.
                        window.Init(ChestsController.Instance.GetChestCheckpointData(id),
                            previousCallback); // open chest window
                        _currentWindow = window;
                        SendRewardWindowShowed((int) _timerLeft.TotalSeconds, id);
                    };
                }

                windowCallback.Invoke(null); // open last chest window
            }
            else if (rewardWindowCallback != null)
            {
                rewardWindowCallback.Invoke(null);
            }
        }
        else if (rewardWindowCallback != null)
        {
            rewardWindowCallback.Invoke(null);
        }
    }

    private void OnChestsDataUpdated()
    {
        // Stopping the running countdown first keeps only one Timer coroutine ticking after
        // repeated updates.
        if (_timerCoroutine != null)
        {
            StopCoroutine(_timerCoroutine);
        }

        _timerLeft = ChestsController.Instance.GetTimeLeft();
        _timerCoroutine = StartCoroutine(Timer());

        UpdateGUI();
    }

    private void UpdateGUI()
    {
        OnMapSeasonUpdated(_currentSeason); // update chests visibility
    }

    private void UpdateTimers()
    {
        string windowTimerValue = GetTimerString(true);
        string chestTimerValue = GetTimerString(false);

        foreach (LevelBoostChest chest in levelBoostChests)
        {
            if (chest.gameObject.activeSelf)
            {
                chest.UpdateTimer(chestTimerValue);
            }
        }

        if (_currentWindow != null)
        {
            if (_currentWindow is ChestInfoWindow)
            {
                (_currentWindow as ChestInfoWindow).UpdateTimer(windowTimerValue);
            }
            else if (_currentWindow is ChestMotivationWindow)
            {
                (_currentWindow as ChestMotivationWindow).UpdateTimer(windowTimerValue);
            }
        }
    }

    private IEnumerator Timer()
    {
        // TimeSpan ticks are 100 ns, so 10,000,000 ticks is one second.
        System.TimeSpan oneSecond = new System.TimeSpan(10000000);

        // Each pass shows the current value, waits one second and subtracts one second; a data
        // update restarts it from the controller's time.
        while (_timerLeft.TotalSeconds > 0)
        {
            UpdateTimers();

            yield return new WaitForSeconds(1);
            _timerLeft = _timerLeft.Subtract(oneSecond);
        }

        // Clamped to zero for display, after which UpdateGUI sees no event time left and hides
        // every chest.
        _timerLeft = new System.TimeSpan(0);
        UpdateTimers();
        UpdateGUI();
		_timerCoroutine = null;
    }

    public void OnMapSeasonUpdated(int season)
    {
        // More than one second left counts as running, the same threshold the reward and
        // motivation paths use.
        bool eventInProgress = _timerLeft.TotalSeconds > 1;
        _currentSeason = season;

        for (int id = 1; id <= 3; id++)
        {
            ChestCheckpointInfo chestData = ChestsController.Instance.GetChestCheckpointData(id);
            // A chest shows only while the event runs, belongs to this season, has a level the
            // player's readable level has not passed, and has an untaken reward; any other case
            // hides it.
            if (eventInProgress && chestData != null && chestData.season == season &&
                AppController.GetInstance().GetReadableLevelNubmer(_openedLevelData.OpenedSeason, _openedLevelData.OpenedLevel) <=
                AppController.GetInstance().GetReadableLevelNubmer(chestData.season, chestData.level) &&
                !chestData.isRewardTaken)
            {
                levelBoostChests[id - 1].gameObject.SetActive(true);
                // Positioned over the map button at index chestData.level.
                levelBoostChests[id - 1].transform.position =
                    _mapGUIController.Buttons[chestData.level].transform.position;
            }
            else
            {
                levelBoostChests[id - 1].gameObject.SetActive(false);
            }
        }
    }

    private string GetTimerString(bool isWindowFormat)
    {
        int days = _timerLeft.Days;
        // With a day or more left, the whole span goes through TimerHelper. The chest button uses
        // it bare, and the window wraps it in its localised format.
        if (days >= 1)
        {
            string formatString;
            if (isWindowFormat)
            {
                formatString = LangManager.GetText(LangElement.TreasureChestsDaysLeftFormat);
            }
            else
            {
                formatString = "{0}";
            }

            return string.Format(formatString, TimerHelper.FormatTimer(_timerLeft));
        }
        else
        {
            string formatString;
            if (isWindowFormat)
            {
                formatString = LangManager.GetText(LangElement.TreasureChestsTimeLeftFormat);
            }
            else
            {
                formatString = "{0}:{1}";
            }

            int hours = _timerLeft.Hours;
            int minutes = _timerLeft.Minutes;
            int seconds = _timerLeft.Seconds;

            // Shows two fields: hours and minutes when an hour or more is left, otherwise minutes
            // and seconds. 1:05:30 gives "01" and "05", and 0:04:09 gives "04" and "09".
            return string.Format(formatString,
                hours > 0 ? hours.ToString("D2") : minutes.ToString("D2"),
                hours > 0 ? minutes.ToString("D2") : seconds.ToString("D2"));
        }
    }

    public void TryOpenMotivationWindow(System.Action<WindowWithClose> onWindowCloseCallback)
    {
        bool haveChestToTake = false;
        for (int id = 1; id <= 3; id++)
        {
            ChestCheckpointInfo chestData = ChestsController.Instance.GetChestCheckpointData(id);
            if (chestData != null && !chestData.isRewardTaken)
            {
                haveChestToTake = true;
                break;
            }
        }

        // Shows only once, as recorded through ReportMotivationShowed, only while the event runs,
        // and only if some chest is still untaken.
        if (!ChestsController.Instance.IsMotivationShowed() && _timerLeft.TotalSeconds > 1 && haveChestToTake)
        {
            System.Action<WindowWithClose> windowCallback;

            if (onWindowCloseCallback != null)
            {
                windowCallback = x =>
                {
                    OnWindowClose(x);
                    onWindowCloseCallback.Invoke(x);
                };
            }
            else
            {
                windowCallback = OnWindowClose;
            }

            ChestMotivationWindow window =
                AppController.GetInstance().WindowsController.ShowWindow<ChestMotivationWindow>(WindowType
                    .ChestMotivationWindow); // motivation
            window.Init(GetTimerString(true), windowCallback);
            ChestsController.Instance.ReportMotivationShowed();
            _currentWindow = window;
            // Analytics reports chest 1's readable level as the event's first chest.
            ChestCheckpointInfo chestData = ChestsController.Instance.GetChestCheckpointData(1); //first chest
            SendMotivationShowed((int) _timerLeft.TotalSeconds,
                AppController.GetInstance().GetReadableLevelNubmer(chestData.season, chestData.level));
        }
        else if (onWindowCloseCallback != null)
        {
            onWindowCloseCallback.Invoke(null);
        }
    }

    private void OnWindowClose(WindowWithClose window)
    {
        // Clears the tracked window only if it is the one closing, so a close reported for some
        // other window leaves the current one in place.
        if (_currentWindow == window)
        {
            _currentWindow = null;
        }
    }

    private void SendMotivationShowed(int secondsToEndEvent, int firstChestLevel)
    {
        AnalyticsEvent rewardsWindow = new AnalyticsEvent();
        rewardsWindow.event_id = "10.82";
        rewardsWindow.event_name = "level chalenge";
        rewardsWindow.event_category = "screen view";
        rewardsWindow.event_label = "start event";
        rewardsWindow.event_value = secondsToEndEvent;
        rewardsWindow.value2 = firstChestLevel;

        AppController.GetInstance().AnalyticsSender.SendEvent(rewardsWindow);
    }

    private void SendRewardWindowShowed(int secondsToEndEvent, int chestId)
    {
        AnalyticsEvent rewardsWindow = new AnalyticsEvent();
        rewardsWindow.event_id = "10.83";
        rewardsWindow.event_name = "level chalenge";
        rewardsWindow.event_category = "screen view";
        rewardsWindow.event_label = string.Format("reward {0}", chestId);
        rewardsWindow.event_value = secondsToEndEvent;

        AppController.GetInstance().AnalyticsSender.SendEvent(rewardsWindow);
    }

    /// <summary>
    /// Coins go to coin_operations, the boost items to item_operations, and moves and unlim to
    /// event_value, with each type getting its own label.
    /// </summary>
    private void SendChestRewardRecieved(ChestRewardType type, int amount)
    {
        AnalyticsEvent rewardsWindow = new AnalyticsEvent();
        rewardsWindow.event_id = "10.84";
        rewardsWindow.event_name = "level chalenge";
        rewardsWindow.event_category = "app gift";

        switch (type)
        {
            case ChestRewardType.Coins:
                rewardsWindow.event_label = "coins";
                rewardsWindow.coin_operations = amount;
                break;
            case ChestRewardType.Dolphin:
                rewardsWindow.event_label = "dolphin";
                rewardsWindow.item_operations = amount;
                break;
            case ChestRewardType.Hoop:
                rewardsWindow.event_label = "net";
                rewardsWindow.item_operations = amount;
                break;
            case ChestRewardType.Tornado:
                rewardsWindow.event_label = "tornado";
                rewardsWindow.item_operations = amount;
                break;
            case ChestRewardType.Moves:
                rewardsWindow.event_label = "moves";
                rewardsWindow.event_value = amount;
                break;
            case ChestRewardType.Unlim:
                rewardsWindow.event_label = "unlim";
                rewardsWindow.event_value = amount;
                break;
        }

        AppController.GetInstance().AnalyticsSender.SendEvent(rewardsWindow);
    }
}
