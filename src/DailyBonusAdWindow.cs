/*
 * Offers extra coins for watching a rewarded ad after the daily bonus. Init takes the coin amount
 * from the reward, and a tap on the take button subscribes to the ad token event, starts the
 * spinner and shows the ad half a second later. A token grants the coins and sets a flag. While
 * the window is enabled, any ad window close schedules CloseWindow half a second later. That
 * method then opens the reward window with the caller's callback or runs the callback itself,
 * while the close button runs the callback at once.
 */
using System;
using System.Collections;
using UnityEngine;

public class DailyBonusAdWindow : BaseInfoWindow
{
	[SerializeField]
	private TextMeshController _count;

	[SerializeField]
	private TextMeshController _message;

	[SerializeField]
	private tk2dUIItem _takeButton;

	[SerializeField]
	private HideControllsAsyncIndication _loadingSpinner;

	private bool _rewardToken;

	private bool _debug;

	private int _coinsCount;

	private Action _callback;

	public void Init(RewardData rewardData, Action callback)
	{
		_callback = callback;
		var rewards = rewardData.GetRewards();
		bool flag = rewards.ContainsKey(RewardType.Coins);
		// With no coin entry in the reward, the offer uses 50 coins and the message switches from
		// the ad text to the plain collect text.
		_coinsCount = ((!flag) ? 50 : rewards[RewardType.Coins]);
		_count.SetText(_coinsCount.ToString());
		_message.SetText(flag ? LangElement.DialyBonusGetCoinsAd : LangElement.DailyBonusCollect);
	}

	private void TakeRewardButtonOnClick(tk2dUIItem obj)
	{
		Log("TakeRewardButtonOnClick");
		// The token handler is added only when the player takes the offer, once however often the
		// button is tapped, and is removed once the token arrives or the video closes.
		AdHelper.OnCustomRewardToken -= OnCustomRewardToken;
		AdHelper.OnCustomRewardToken += OnCustomRewardToken;
		_loadingSpinner.ReportOperationStart();
		StartCoroutine(InvokeWithDelay(0.5f, StartAd));
	}

	private void StartAd()
	{
		Log("StartAd");
		AdHelper.ShowAd(AdShowType.CustomReward, AdShowCallReason.AfterDailyBonus);
	}

	private void OnCustomRewardToken()
	{
		Log("OnCustomRewardToken");
		// Coins are granted as soon as the token arrives, before any window closes, and
		// unsubscribing stops a later token from granting them again.
		UserDataHolder.GiveAdRewardFromDailyBonusWindow(_coinsCount);
		AdHelper.OnCustomRewardToken -= OnCustomRewardToken;
		_rewardToken = true;
	}

	private void CloseWindowWithDelay()
	{
		StartCoroutine(InvokeWithDelay(0.5f, CloseWindow));
	}

	private void CloseWindow()
	{
		// This runs 0.5 s after the ad window closes. The reward window opens only if a token
		// arrived, and it takes over the callback; else the callback runs here.
		OnWindowClose();
		AdHelper.OnCustomRewardToken -= OnCustomRewardToken;
		if (_rewardToken)
		{
			_loadingSpinner.ReportOperationEnd(true);
			DailyBonusAdRewardWindow dailyBonusAdRewardWindow = _windowsController.ShowWindow(WindowType.DailyBonusAdReward) as DailyBonusAdRewardWindow;
			dailyBonusAdRewardWindow.Init(_coinsCount, _callback);
		}
		else
		{
			InvokeCallback();
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		if (_takeButton != null)
		{
			_takeButton.OnClickUIItem += TakeRewardButtonOnClick;
		}
		// This handler is attached for the whole time the window is enabled, not only after the
		// take button, so any ad window close in that span starts the delayed close.
		AdHelper.OnAdWindowClosed += CloseWindowWithDelay;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		if (_takeButton != null)
		{
			_takeButton.OnClickUIItem -= TakeRewardButtonOnClick;
		}
		AdHelper.OnAdWindowClosed -= CloseWindowWithDelay;
	}

	protected override void OnButtonClosePressed(tk2dUIItem obj)
	{
		base.OnButtonClosePressed(obj);
		InvokeCallback();
	}

	private void InvokeCallback()
	{
		if (_callback != null)
		{
			_callback();
		}
	}

	/// <summary>
	/// A negative delay ends the coroutine without calling the callback, while a zero delay still
	/// waits one WaitForSeconds before calling it.
	/// </summary>
	private IEnumerator InvokeWithDelay(float delay, Action callback)
	{
		if (delay < 0f)
		{
			yield break;
		}
		yield return new WaitForSeconds(delay);
		if (callback != null)
		{
			callback();
		}
	}

	private void Log(string message)
	{
		// Messages are written only when _debug is true.
		if (_debug)
		{
			string text = string.Format("[DailyBonusAdWindow]: {0}", message);
			UnityEngine.Debug.Log(text);
		}
	}
}
