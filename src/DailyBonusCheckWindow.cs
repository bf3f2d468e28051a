/*
 * Checks against a remote time source whether the daily bonus may be shown. Enabling the window
 * starts a check. Network reachability decides whether a RemoteTimeChecker coroutine runs or the
 * no-connection layout appears, and the retry button repeats the check. On success the result
 * callback gets true if the remote time allows the bonus, and the window then closes and runs the
 * second callback. On failure it shows the no-connection layout and passes false. PrepareTest
 * switches to test mode, where fixed flags replace reachability and the remote check.
 */
using System;
using System.Collections;
using DailyBonus;
using UnityEngine;

public class DailyBonusCheckWindow : WindowWithClose, ITestWindow
{
	[SerializeField]
	private BaseAsyncIndication _indication;

	[SerializeField]
	private GameObject[] _layouts;

	[SerializeField]
	private tk2dUIItem _retryButton;

	private Action<bool> _checkResultCallback;

	private Action _callback;

	private Coroutine _checkCoroutine;

	private bool _testMode;

	private bool _testSuccess;

	private bool _testInet;

	public void Init(Action<bool> checkResultCallback, Action callback)
	{
		_checkResultCallback = checkResultCallback;
		_callback = callback;
	}

	private void StartCheck()
	{
		EnableNoConnection(false);
		// Reachability only says a network route exists, so a server that cannot be reached is
		// reported later through the checker's Failed or Timeout result.
		bool flag = Application.internetReachability != NetworkReachability.NotReachable;
		if (_testMode)
		{
			flag = _testInet;
		}
		if (flag)
		{
			if (!_testMode)
			{
				RemoteTimeChecker remoteTimeChecker = new RemoteTimeChecker();
				// Only the latest check coroutine is stored, and OnDisable stops that one.
				_checkCoroutine = StartCoroutine(remoteTimeChecker.CheckTimeRemote(this));
				remoteTimeChecker.OnCheckFinished += OnRemoteTimeCheckFinished;
			}
			else
			{
				StartCoroutine(TestWaitCheck());
			}
			DailyBonusCheckAnalytics.SendInternetAccessCheck(true);
		}
		else
		{
			DailyBonusCheckAnalytics.SendInternetAccessCheck(false);
			EnableNoConnection(true);
		}
		// The spinner is started in both branches, including when the no-connection layout is
		// shown.
		_indication.ReportOperationStart();
	}

	private void EnableNoConnection(bool isEnabled)
	{
		// Element 0 is the checking layout and element 1 the no-connection layout, so the array
		// needs at least two entries.
		_layouts[0].SetActive(!isEnabled);
		_layouts[1].SetActive(isEnabled);
	}

	private void OnRemoteTimeCheckFinished(RemoteTimeCheckResult result, DateTime time)
	{
		switch (result)
		{
		case RemoteTimeCheckResult.Success:
			// When the bonus is not available, the result callback is not called, but the window
			// still closes and runs _callback.
			if (UserDataHolder.IsDailyBonusAvaliableRemote(time))
			{
				_checkResultCallback(true);
			}
			CloseWithEvent();
			DailyBonusCheckAnalytics.SendRemoteCheck(DailyBounsCheckWindowResult.Success);
			break;
		case RemoteTimeCheckResult.Failed:
		case RemoteTimeCheckResult.InternetDisabled:
		case RemoteTimeCheckResult.Timeout:
			EnableNoConnection(true);
			DailyBonusCheckAnalytics.SendRemoteCheck(DailyBounsCheckWindowResult.Failed);
			_checkResultCallback(false);
			break;
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		_retryButton.OnClickUIItem += OnRetryButtonPressed;
		StartCheck();
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		_retryButton.OnClickUIItem -= OnRetryButtonPressed;
		if (_checkCoroutine != null)
		{
			StopCoroutine(_checkCoroutine);
		}
	}

	protected override void tk2dOnCloseButtonPressed(tk2dUIItem item)
	{
		base.tk2dOnCloseButtonPressed(item);
		DailyBonusCheckAnalytics.SendRemoteCheck(DailyBounsCheckWindowResult.Cancel);
	}

	protected override void CloseWithEvent()
	{
		base.CloseWithEvent();
		if (_callback != null)
		{
			_callback();
		}
	}

	private void OnRetryButtonPressed(tk2dUIItem item)
	{
		StartCheck();
		SendRetryClick();
	}

	public void PrepareTest(params object[] data)
	{
		// The data must hold three bools in this order: test mode, success, internet; fewer items
		// or other types make the indexing or the cast throw.
		_testMode = (bool)data[0];
		_testSuccess = (bool)data[1];
		_testInet = (bool)data[2];
	}

	private IEnumerator TestWaitCheck()
	{
		yield return new WaitForSeconds(1f);
		RemoteTimeCheckResult remoteTimeCheckResult = RemoteTimeCheckResult.Success;
		if (!_testSuccess)
		{
			remoteTimeCheckResult = RemoteTimeCheckResult.Failed;
		}
		// The simulated remote time is 1440 minutes, one day, ahead of now.
		OnRemoteTimeCheckFinished(remoteTimeCheckResult, DateTime.Now + new TimeSpan(0, 1440, 0));
	}

	private void SendRetryClick()
	{
		AnalyticsSender analyticsSender = AppController.GetAnalyticsSender();
		AnalyticsEvent analyticsEvent = new AnalyticsEvent();
		analyticsEvent.event_id = "10.60";
		analyticsEvent.event_name = "app daily bonus";
		analyticsEvent.event_category = "click";
		analyticsEvent.event_label = "retry";
		// value4 holds the bonus number plus one, the same offset DailyBonusWindowAnalytics
		// applies to the day.
		analyticsEvent.value4 = UserDataHolder.GetDailyBonusNumber() + 1;
		analyticsEvent.screen = "daily bonus";
		analyticsSender.SendEvent(analyticsEvent);
	}
}
