/*
 * Window that shows happy-hour status: a tutorial line with the reward hours, a countdown, and one
 * of three layouts for no internet, waiting or an active happy hour. It also has a button that
 * claims the reward. Init fills the texts, hides every layout, then applies the controller's
 * current state through the same handler that state-change events use.
 */
using System;
using UnityEngine;

public class HappyHourWindow : WindowWithClose
{
	#region Serialize fields
	[SerializeField]
	private TextMeshController tutorialText;
	[SerializeField]
	private TextMeshController timerText;

	[SerializeField]
	private GameObject noInternetLayout;
	[SerializeField]
	private GameObject waitHappyHourLayout;
	[SerializeField]
	private GameObject happyHourLayout;

	[SerializeField]
	private tk2dUIItem takeButton;
	#endregion
	#region Variables
	GameObject currentLayout;
	HappyHourController happyHourController;
	#endregion
	#region Methods
	public void Init()
	{
		if (this.happyHourController == null)
		{
			this.happyHourController = AppController.GetInstance().HappyHourController;
		}

		tutorialText.Text = string.Format(LangManager.GetText(LangElement.HappyHourTutorial),
										  happyHourController.RewardHours);
		tutorialText.Commit();

		SetTimer(happyHourController.CurrentTimer);

		noInternetLayout.SetActive(false);
		waitHappyHourLayout.SetActive(false);
		happyHourLayout.SetActive(false);

		OnStateChanged(happyHourController.CurrentState);

		happyHourController.SendShowWindowEvent();
	}
	#endregion

	#region MonoBehaviour Callbacks
	void Awake()
	{
		// The controller is cached in Awake so it is set before OnEnable subscribes to its events.
		happyHourController = AppController.GetInstance().HappyHourController;
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		happyHourController.OnStateChanged += OnStateChanged;

		takeButton.OnClick += OnTakeButtonClick;
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		happyHourController.OnStateChanged -= OnStateChanged;
		// The tick handler is added only on entering the waiting layout, so it is removed here as
		// well.
		happyHourController.OnTimerTick -= OnTimerTick;

		takeButton.OnClick -= OnTakeButtonClick;
	}
	#endregion

	/// <summary>
	/// Sets the timer.
	/// </summary>
	/// <param name="timeSpan">Time span.</param>
	private void SetTimer(TimeSpan timeSpan)
	{
		string text = string.Format (LangManager.GetText(LangElement.HappyHourTimer), 
			string.Format("{0:00}:{1:00}:{2:00}", Mathf.FloorToInt((float)timeSpan.TotalHours), timeSpan.Minutes, timeSpan.Seconds));
		timerText.SetText(text);
	}

	#region Event Handlers
	private void OnStateChanged(HappyHourState happyHourState)
	{
		GameObject activeLayout = null;
		switch (happyHourState)
		{
			case HappyHourState.HappyHourNow:
				activeLayout = happyHourLayout;
				break;
			case HappyHourState.NoInternet:
				activeLayout = noInternetLayout;
				break;
			case HappyHourState.WaitHappyHour:
				activeLayout=waitHappyHourLayout;
				break;
			default:
				break;
		}
		
		// This subscribes to ticks only on the move into the waiting layout and unsubscribes on
		// the move out, so the handler is never added twice.
		if (currentLayout != waitHappyHourLayout && activeLayout == waitHappyHourLayout)
		{
			//Starting timer
			//Show happy hour start timer
			SetTimer(happyHourController.CurrentTimer);
			happyHourController.OnTimerTick += OnTimerTick;
		}
		else if(currentLayout == waitHappyHourLayout && activeLayout != waitHappyHourLayout)
		{
			//Stop upating happy hour timer
			happyHourController.OnTimerTick -= OnTimerTick;
		}
		
		// Only the newly chosen layout is shown, and the previous one is hidden.
		if (currentLayout!=activeLayout)
		{
			if (currentLayout!=null)
			{
				currentLayout.SetActive(false);
			}
			activeLayout.SetActive(true);
			currentLayout = activeLayout;
		}	
	}

	void OnTimerTick(TimeSpan time)
	{
		SetTimer(time);
	}

	private void OnTakeButtonClick()
	{
		happyHourController.GetHappyHourReward(); 
	}
	#endregion
}
