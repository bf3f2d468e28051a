/*
 * Shows the coin part of a reward, sends the optional click event and starts a rewarded video when
 * the watch button is pressed, then closes and runs the caller's callback once AdHelper reports
 * the ad window closed. Both handlers are subscribed only while the window is enabled.
 */
using System;
using UnityEngine;

namespace Controllers.Ad
{
    /// <summary>
    /// Offers a reward for watching a video. The watch button starts the video; the window closes
    /// when the ad window has closed, and the reward itself comes through AdHelper's token events.
    /// </summary>
    public class AdWindowController : WindowWithClose
    {
        [SerializeField] private TextMeshController _rewardText;
        [SerializeField] private tk2dUIItem _watchButton;

        private AnalyticsEvent _clickEvent;
        private AdShowCallReason _callReason;
        private Action _callback;

        public void Init(RewardData reward, AnalyticsEvent clickEvent, AdShowCallReason callReason, Action callback)
        {
            _clickEvent = clickEvent;
            _callReason = callReason;
            _callback = callback;

            int coins;
            // A reward without coins leaves coins at 0, so "0" is shown.
            reward.GetRewards().TryGetValue(RewardType.Coins, out coins);
            _rewardText.SetText(coins.ToString());
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            _watchButton.OnClickUIItem += OnWatchButtonPressed;
            AdHelper.OnAdWindowClosed += OnAdWindowClosed;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            _watchButton.OnClickUIItem -= OnWatchButtonPressed;
            AdHelper.OnAdWindowClosed -= OnAdWindowClosed;
        }

        private void OnWatchButtonPressed(tk2dUIItem obj)
        {
            if (_clickEvent != null)
            {
                AppController.GetAnalyticsSender().SendEvent(_clickEvent);
            }
            // Always the Coins type, so on a finished video AdHelper itself gives the player the
            // free coins.
            AdHelper.ShowAd(AdShowType.Coins, _callReason);
        }

        private void OnAdWindowClosed()
        {
            // AdHelper raises this whether or not the video was watched to the end, so the window
            // closes and the callback runs either way.
            CloseWithEvent();
            if (_callback != null)
            {
                _callback();
            }
        }
    }
}
