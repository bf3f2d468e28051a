/*
 * Shows the daily bonus as a choice among flowers. Init loads the reward for the given day, shows
 * its first item and sends the view event. Tapping a flower hides the other flowers and the close
 * button, and Update then moves the chosen flower to the opened position, plays the particles and
 * swaps in the opened flower. Between taps, Update runs an idle loop that blinks a random flower.
 * The take button consumes the bonus and sends analytics. It then passes the callback to the ad
 * window when an ad can be shown, or runs it directly.
 */
using System;
using UnityEngine;

public class DailyBonusWindow : WindowWithClose
{
	private enum AnimationState
	{
		Idle,
		MoveToOpened,
		FlowerBlink
	}

	private int _bonusDay;

	[SerializeField]
	private tk2dUIItem[] _flowerButtons;

	[SerializeField]
	private Transform _openedFlower;

	[SerializeField]
	private ParticleSystem[] _emmiters;

	[SerializeField]
	private tk2dUIItem _takeButton;

	/// <summary>
	/// The default value is Idle, so the blink loop runs from the start, before any flower is
	/// tapped.
	/// </summary>
	private AnimationState _state;

	private Transform _selectedFlowerTransform;

	[SerializeField]
	private DailyRewardNode _rewardNode;

	[SerializeField]
	private AnimationCurve _flowerAnimationCurve;

	private RewardData _rewardData;

	private DailyBonusWindowAnalytics _analytics;

	private float _waitAnimationTimer;

	private float _animationTimer;

	private Transform _blinkTransform;

	private Action _callback;

	public void Init(int bonusDay, Action callback)
	{
		_callback = callback;
		_bonusDay = bonusDay;
		_rewardData = DailyBonusRewards.GetRewardAtDay(_bonusDay);
		// Only the first node item of the reward is displayed, and the analytics also describe
		// only that first item.
		_rewardNode.RefreshNode(_rewardData.ToNodeItems()[0]);
		_analytics = new DailyBonusWindowAnalytics();
		_analytics.SendWindowView(_rewardData, _bonusDay);
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		tk2dUIItem[] flowerButtons = _flowerButtons;
		foreach (tk2dUIItem tk2dUIItem2 in flowerButtons)
		{
			tk2dUIItem2.OnClickUIItem += Flower_OnClickUIItem;
		}
		_takeButton.OnClickUIItem += _takeButton_OnClickUIItem;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		tk2dUIItem[] flowerButtons = _flowerButtons;
		foreach (tk2dUIItem tk2dUIItem2 in flowerButtons)
		{
			tk2dUIItem2.OnClickUIItem -= Flower_OnClickUIItem;
		}
		_takeButton.OnClickUIItem -= _takeButton_OnClickUIItem;
	}

	private void Flower_OnClickUIItem(tk2dUIItem obj)
	{
		tk2dUIItem[] flowerButtons = _flowerButtons;
		foreach (tk2dUIItem tk2dUIItem2 in flowerButtons)
		{
			if (tk2dUIItem2 != obj)
			{
				tk2dUIItem2.gameObject.SetActive(false);
			}
		}
		_selectedFlowerTransform = obj.GetComponent<Transform>();
		_state = AnimationState.MoveToOpened;
		_closeButton.gameObject.SetActive(false);
	}

	private void _takeButton_OnClickUIItem(tk2dUIItem obj)
	{
		UserDataHolder.ConsumeDailyBonus(_rewardData);
		OnWindowClose();
		// The bonus is consumed before the window closes, so the reward is granted even if no ad
		// window follows.
		FireOnWindowDestroyEvent();
		_analytics.SendBonusTake(_rewardData, _bonusDay);
		// The ad offer needs an initialised ad helper, a loaded ad and a reachable network, and in
		// that case the ad window takes over the callback.
		if (AdHelper.IsInited() && AdHelper.IsAdLoaded() && Application.internetReachability != NetworkReachability.NotReachable)
		{
			DailyBonusAdWindow dailyBonusAdWindow = _windowsController.ShowWindow(WindowType.DailyBonusAd) as DailyBonusAdWindow;
			dailyBonusAdWindow.Init(_rewardData, _callback);
		}
		else
		{
			InvokeCallback();
		}
	}

	private void InvokeCallback()
	{
		if (_callback != null)
		{
			_callback();
		}
	}

	private void Update()
	{
		if (_state == AnimationState.MoveToOpened)
		{
			float magnitude = (_selectedFlowerTransform.position - _openedFlower.position).magnitude;
			// The flower moves at 750 units per second until it is within 1 unit of the target,
			// while its scale grows toward 2 by 5 per second, so a scale of 1 reaches 2 in 0.2 s.
			if ((double)magnitude > 1.0)
			{
				_selectedFlowerTransform.position = Vector3.MoveTowards(_selectedFlowerTransform.position, _openedFlower.position, Time.deltaTime * 750f);
				_selectedFlowerTransform.localScale = Vector3.MoveTowards(_selectedFlowerTransform.localScale, new Vector3(2f, 2f, 2f), Time.deltaTime * 5f);
				return;
			}
			_state = AnimationState.Idle;
			ParticleSystem[] emmiters = _emmiters;
			foreach (ParticleSystem particleSystem in emmiters)
			{
				particleSystem.Play();
			}
			_selectedFlowerTransform.gameObject.SetActive(false);
			_openedFlower.gameObject.SetActive(true);
		}
		else if (_state == AnimationState.Idle)
		{
			// Every 2 seconds of idle time, a blink starts.
			if (_waitAnimationTimer < 2f)
			{
				_waitAnimationTimer += Time.deltaTime;
				return;
			}
			_waitAnimationTimer = 0f;
			_state = AnimationState.FlowerBlink;
			// Random.Range with ints excludes the upper bound, so any index of _flowerButtons can
			// be picked, including flowers hidden after a tap.
			int num = UnityEngine.Random.Range(0, _flowerButtons.Length);
			_blinkTransform = _flowerButtons[num].GetComponent<Transform>();
		}
		else if (_state == AnimationState.FlowerBlink)
		{
			if (_animationTimer < 1f)
			{
				_animationTimer += Time.deltaTime;
				// The curve is sampled over about one second, and the timer grows before sampling,
				// so the last sample can lie slightly past 1. Afterwards the scale is reset to
				// one.
				_blinkTransform.localScale = Vector3.one * _flowerAnimationCurve.Evaluate(_animationTimer);
				return;
			}
			_animationTimer = 0f;
			_state = AnimationState.Idle;
			_blinkTransform.localScale = Vector3.one;
		}
	}
}
