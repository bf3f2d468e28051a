/*
 * Schedules the daily happy hours loaded from a JSON resource and tracks, against server time,
 * whether one is running now. Initialize parses the reward hours and the windows, then starts a
 * coroutine that polls remote time until a check succeeds. The result goes to
 * CalculateStateAndStartTimer, which picks the state and a countdown. A one-second timer coroutine
 * ticks the countdown and recalculates when it reaches zero. State changes and ticks are published
 * as events, and claiming the reward records it and reschedules.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JsonObject;
using UnityEngine;

public class HappyHourController : MonoBehaviour
{
	#region Constants
	private const string HAPPY_HOUR_INFO_PATH = "happy_hour_info";

	private const string REWARD_KEY = "reward_unlim_hours";
	private const string HOURS_KEY = "happy_hours";
	#endregion

	#region Events
	public event Action<bool> OnChangeInitState;
	public event Action<HappyHourState> OnStateChanged;
	public event Action<TimeSpan> OnTimerTick;
	#endregion

	#region Properties
	public HappyHourState CurrentState
	{
		get
		{
			return currentState;
		}
	}

	public TimeSpan CurrentTimer
	{
		get
		{
			return currentTimer;
		}
	}

	public int RewardHours
	{ 
		get
		{
			return rewardHours;
		}
	}
	#endregion

	#region Variables
	private DateTime initializedDateTime;
	private TimeSpan currentTimer;
	private int rewardHours;
	private int currentPackageID;
	private List<HappyHourInfo> allHappyHours;

	private bool isInited;
	/// <summary>
	/// This is set while a remote time load is in progress and cleared on success. Reinit checks it
	/// so that an unpause during loading does not start a second loader.
	/// </summary>
	private bool isTimeLoadingStarted;

	private Coroutine timerCoroutine;
	private HappyHourState currentState;
	#endregion

	#region Methods
	public void Initialize()
	{
		AppController.GetInstance().OnApplicationUnpaused += OnApplicationUnpaused;

		JSON json = new JSON(Resources.Load<TextAsset>(HAPPY_HOUR_INFO_PATH).text);
		rewardHours = json.ToInt(REWARD_KEY);

		JSON[] jsonHours = json.ToArray<JSON>(HOURS_KEY);
		allHappyHours = new List<HappyHourInfo>(jsonHours.Length);
		foreach (JSON jsonHour in jsonHours)
		{
			allHappyHours.Add(new HappyHourInfo(jsonHour));
		}

		StartDateTimeLoading();
	}

	/// <summary>
	/// Starts loading the current time.
	/// </summary>
	private void StartDateTimeLoading()
	{
		isTimeLoadingStarted = true;

		StopTimer();
		StartCoroutine(LoadCheckedTime());
	}

	/// <summary>
	/// Restart the timer if it wasn't started before.
	/// </summary>
	private void Reinit()
	{
		if (!isTimeLoadingStarted)
		{
			ChangeState(HappyHourState.NoInternet);
			StartDateTimeLoading();
		}
	}

	private IEnumerator LoadCheckedTime()
	{
		isInited = false;
		Debug.Log("Getting Remote Time start");
		RemoteTimeChecker timeChecker = new RemoteTimeChecker();
		timeChecker.OnCheckFinished += timeChecker_OnCheckFinished;
		// Retries every 10 s until the check callback sets isInited. While offline, the remote
		// check is skipped and only the wait runs.
		while (!isInited)
		{
			Debug.Log("Remote time iteration");
			if (Application.internetReachability != NetworkReachability.NotReachable)
			{
				yield return StartCoroutine(timeChecker.CheckTimeRemote(this));
			}

			if (!isInited)
				yield return new WaitForSeconds(10);
		}
	}

	void timeChecker_OnCheckFinished(RemoteTimeCheckResult result, DateTime dateTime)
	{
		Debug.Log("[Happy Hour] On Time Check Finished " + result);

		if (result == RemoteTimeCheckResult.Success)
		{
			isTimeLoadingStarted = false;
			// The server time is shifted forward three hours before it is stored or compared with
			// the schedule.
			dateTime = dateTime.AddHours(3);

			isInited = true;
			initializedDateTime = dateTime;

			CalculateStateAndStartTimer(dateTime);
		}
	}

	/// <summary>
	/// Calculates the state and starts the timer.
	/// </summary>
	/// <param name="currentDateTime">The actual current date time.</param>
	private void CalculateStateAndStartTimer(DateTime currentDateTime)
	{
		//Check if reward was taken today.
		if (GetIsRewardAlreadyTakenToday() ||
			currentDateTime.TimeOfDay >= allHappyHours[allHappyHours.Count - 1].endTime)
		{
			//If reward was taken today or actual time greater then last happy hour end.
			DateTime dt = currentDateTime.Date.AddDays(1);
			// When the reward is already claimed or the last window has passed, this counts down
			// to the first window tomorrow. For example, windows 12:00–13:00 and 18:00–19:00 at
			// 19:30 give 16:30.
			dt = dt.Add(allHappyHours[0].startTime);
			currentTimer = dt.Subtract(currentDateTime);
			ChangeState(HappyHourState.WaitHappyHour);

			StartTimer();
		}
		else
		{
			//Trying to find the current happy hour
			TimeSpan currentTimeSpan = currentDateTime.TimeOfDay;
			for (int i = 0; i < allHappyHours.Count; i++)
			{
				// Windows are half-open: the start is inclusive and the end exclusive. At 12:15
				// the timer is 0:45 and the package ID is 1.
				if (currentTimeSpan >= allHappyHours[i].startTime && currentTimeSpan < allHappyHours[i].endTime)
				{
					currentTimer = allHappyHours[i].endTime - currentTimeSpan;
					//1-based ID
					currentPackageID = i+1;
					ChangeState(HappyHourState.HappyHourNow);

					StartTimer();
					return;
				}
			}

			//Find the nexh happy hour
			int nextIndex = 0;
			// This assumes the windows are sorted by start time, since index 0 and the last entry
			// are treated as the first and latest. At 14:30 the loop passes 12:00 and stops at
			// 18:00, which gives 3:30.
			while (nextIndex < allHappyHours.Count && currentTimeSpan > allHappyHours[nextIndex].startTime)
			{
				nextIndex++;
			}

			currentTimer = allHappyHours[nextIndex].startTime - currentTimeSpan;
			ChangeState(HappyHourState.WaitHappyHour);

			StartTimer();
		}
	}
	/// <summary>
	/// Gets the is reward already taken today.
	/// </summary>
	/// <returns><c>true</c>, if reward already taken today, <c>false</c> otherwise.</returns>
	private bool GetIsRewardAlreadyTakenToday()
	{
		string lastHPTaken = UserDataHolder.GetLastHappyHourRewardTaken();
		if (string.IsNullOrEmpty(lastHPTaken))
		{
			return false;
		}
		else
		{
			DateTime dateTime = DateTime.Parse(lastHPTaken).Date;
			// Returns true when the stored claim date is today or later by the tracked clock. The
			// string is parsed with the current culture's rules.
			return initializedDateTime.Date <= dateTime;
		}
	}

	#region Timer
	/// <summary>
	/// Starts the timer.
	/// </summary>
	private void StartTimer()
	{
		StopTimer();
		timerCoroutine = StartCoroutine(TimerCoroutine());
	}

	private void StopTimer()
	{
		if (timerCoroutine != null)
		{
			StopCoroutine(timerCoroutine);
			timerCoroutine = null;
		}
	}

	private IEnumerator TimerCoroutine()
	{
		TimeSpan oneSecondTimeSpan = new TimeSpan(0, 0, 1);

		// Each tick advances both the countdown and the tracked clock. When the countdown hits
		// zero, the schedule is re-evaluated from that clock without asking the server again.
		while (currentTimer.TotalSeconds > 0)
		{
			yield return new WaitForSeconds(1);
			currentTimer = currentTimer.Subtract(oneSecondTimeSpan);
			initializedDateTime = initializedDateTime.Add(oneSecondTimeSpan);

			FireOnTimerTick(currentTimer);
		}
		CalculateStateAndStartTimer(initializedDateTime);
	}
	#endregion

	void OnApplicationUnpaused()
	{
		// After resuming, the tracked clock may be stale, so the state drops to NoInternet until a
		// fresh remote time arrives.
		Reinit();
	}

	void ChangeState(HappyHourState newState)
	{
		// The package ID only has meaning during a happy hour. Every other state resets it to 0,
		// which is what analytics then report.
		if (newState != HappyHourState.HappyHourNow)
			currentPackageID = 0;

		currentState = newState;
		FireOnStateChanged(newState);
	}

	/// <summary>
	/// Gets the happy hour reward.
	/// </summary>
	public void GetHappyHourReward()
	{
		// The event is sent before the reward is stored, so the counters are read from the state
		// before this claim.
		SendActivateUnlimEvent();
		// Hours are passed as seconds, so 2 hours becomes 7200. The recalculation after it uses
		// the same tracked clock.
		UserDataHolder.GetHappyHourReward(rewardHours*3600,initializedDateTime);
		CalculateStateAndStartTimer(initializedDateTime);
	}
	#region FireEvents
	void FireOnChangeInitState(bool isInited)
	{
		if (OnChangeInitState!=null)
		{
			OnChangeInitState(isInited);
		}
	}

	void FireOnStateChanged(HappyHourState state)
	{
		if (OnStateChanged!=null)
		{
			OnStateChanged(state);
		}
	}

	void FireOnTimerTick(TimeSpan dateTime)
	{
		if (OnTimerTick!=null)
		{
			OnTimerTick(dateTime);
		}
	}
	#endregion

	#region Analytics
	public void SendShowWindowEvent()
	{
		SendHappyHourEvent(HappyHourEventReason.ShowWindow);
	}

	private void SendActivateUnlimEvent()
	{
		int count, streak;
		UserDataHolder.GetHappyHourNextCountersValues(initializedDateTime, out count, out streak);
		SendHappyHourEvent(HappyHourEventReason.ActivateUnlim, count, streak, currentPackageID);
	}

	private void SendHappyHourEvent(HappyHourEventReason reason, int count = 0, int strick = 0, int packageId = 0)
	{
		AnalyticsEvent analyticsEvent = new AnalyticsEvent();
		analyticsEvent.event_id = "10.80";
		analyticsEvent.event_name = "happy hour";
		analyticsEvent.event_category = "unlim";

		switch (reason)
		{
			case HappyHourEventReason.ShowWindow:
				analyticsEvent.event_label = "show";
				break;
			case HappyHourEventReason.ActivateUnlim:
				analyticsEvent.event_label = "activate";
				break;
		}
		analyticsEvent.event_count = count;
		// value2 carries the reward length in minutes.
		analyticsEvent.value2 = rewardHours * 60;
		analyticsEvent.value3 = strick;
		analyticsEvent.value4 = packageId;
		analyticsEvent.screen = "happy hour";

		AppController.GetInstance().AnalyticsSender.SendEvent(analyticsEvent);
	}
	#endregion
	#endregion
}
