/*
 * Init lays the chest's rewards onto the animated views in order, shows each view's text straight
 * away, hides the views left unused and hooks the callback to the window's destruction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows what a reached chest gave; the reward is already granted when the window opens.
/// </summary>
public class ChestRewardWindow : WindowWithClose
{
    [SerializeField]
    private ChestRewardAnimatedView[] _rewardViews;

    public void Init(ChestCheckpointInfo info, Action<WindowWithClose> callback)
    {
        int i = 0;
        foreach (KeyValuePair<ChestRewardType, int> reward in info.rewards)
        {
            // Rewards past the last view are not shown.
            if (i >= _rewardViews.Length)
            {
                break;
            }
            _rewardViews[i].gameObject.SetActive(true);
            _rewardViews[i].Init(reward.Key, reward.Value);
            _rewardViews[i].ShowText();
            i++;
        }
        // With 4 views and 2 rewards, views 2 and 3 are hidden.
        for (; i < _rewardViews.Length; i++)
        {
            _rewardViews[i].gameObject.SetActive(false);
        }
        if (callback != null)
        {
            OnWindowDestroy += callback;
        }
    }
}
