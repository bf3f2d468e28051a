/*
 * Init fills one reward view per reward of the chest, in the order the rewards come, hides the
 * views left over, and shows the readable level number and the timer text. UpdateTimer is also
 * public, so the timer can be refreshed while the window is open.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What a map chest holds, the level that opens it and the time left of the challenge.
/// </summary>
public class ChestInfoWindow : WindowWithClose
{
    [SerializeField]
    private ChestRewardInfoView[] _rewardViews;
    [SerializeField]
    private TextMeshController _levelText;
    [SerializeField]
    private TextMeshController _timerText;

    public void Init(ChestCheckpointInfo info, string timer, Action<WindowWithClose> callback)
    {
        int i = 0;
        foreach (KeyValuePair<ChestRewardType, int> reward in info.rewards)
        {
            // Rewards beyond the number of views are dropped: with 4 views and 5 rewards the fifth
            // is not shown.
            if (i >= _rewardViews.Length)
            {
                break;
            }
            _rewardViews[i].gameObject.SetActive(true);
            _rewardViews[i].Init(reward.Key, reward.Value);
            i++;
        }
        // i carries on from the last filled view, so with 3 views and 1 reward views 1 and 2 are
        // hidden.
        for (; i < _rewardViews.Length; i++)
        {
            _rewardViews[i].gameObject.SetActive(false);
        }

        _levelText.SetText(AppController.GetInstance().GetReadableLevelNubmer(info.season, info.level).ToString());
        UpdateTimer(timer);
        if (callback != null)
        {
            OnWindowDestroy += callback;
        }
    }

    public void UpdateTimer(string timer)
    {
        _timerText.SetText(timer);
    }
}
