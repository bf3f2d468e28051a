/*
 * Drives the saved-fish screen, which pages through seasons four at a time. Start opens on the
 * page holding the previous season and hides every group. EnableIcons then shows the current
 * page's group and refreshes each season button. The left and right buttons hide the current
 * group, move the page index and call EnableIcons again. A season button opens the map at that
 * season, the exit button loads the map scene, and screen views and season clicks go to analytics.
 */
using UnityEngine;

public class SavedFishesController : MonoBehaviour
{
	/// <summary>
	/// Seasons per page: page p covers seasons 4p to 4p+3.
	/// </summary>
	public const int SEASON_PER_SCREEN = 4;

	public tk2dUIItem ExitButton;
	public tk2dUIItem RightButton;
	public tk2dUIItem LeftButton;

	[SerializeField]
	private SavedFishesGroup[] groups;

	[SerializeField]
	private SavedFishedButton[] _buttons;

	public Transform WindowPoint;
	public Transform LoadingBackgroundPoint;

	private Transform _transform;

	private int _screenIndex = 0;

	private void Start()
	{
		SetCommonPointsAndDisableLoading();

		int previousSeason = UserDataHolder.PreviousSeason;

		if (previousSeason >= 0)
		{
			// Integer division picks the page, so previous season 9 gives page 2. A negative value
			// keeps page 0.
			_screenIndex = previousSeason / SEASON_PER_SCREEN;
			Debug.Log(previousSeason / SEASON_PER_SCREEN);
		}

		// Disables every group so that only the one EnableIcons reactivates is visible.
		var groups = GetGroups();

		foreach (var group in groups)
		{
			group.DisableGroup();
		}

		_transform = transform;

		EnableIcons();
		SendViewData();
	}

	private void SetCommonPointsAndDisableLoading()
	{
		var appController = AppController.GetInstance();
		appController.WindowsController.SetWindowPoint(WindowPoint.position);
		appController.SetBackgroundLoadingPoint(LoadingBackgroundPoint, false);
		appController.SetActiveLoading(false);
	}

	private void SendViewData()
	{
		var analyticsSender = AppController.GetAnalyticsSender();

		AnalyticsEvent analyticsEvent = new AnalyticsEvent();
		analyticsEvent.event_id = "7.11";
		analyticsEvent.event_category = "screen view";
		analyticsEvent.event_name = "achievements";
		analyticsEvent.screen = "achievements list";
		analyticsEvent.event_value = UserDataHolder.GetSeafriendsCount();
		analyticsSender.SendEvent(analyticsEvent);
	}

	private void EnableIcons()
	{
		// The page index also indexes groups, so each reachable page needs a matching group.
		groups[_screenIndex].RefreshSeason(_screenIndex);

		// Arrows are hidden on the first and last page, so the user cannot step past either end.
		if (_screenIndex == groups.Length - 1)
			RightButton.gameObject.SetActive(false);
		else
			RightButton.gameObject.SetActive(true);

		if (_screenIndex == 0)
			LeftButton.gameObject.SetActive(false);
		else
			LeftButton.gameObject.SetActive(true);

		for (var i = 0; i < _buttons.Length; i++)
		{
			// Button i on page p shows season 4p + i. On page 2 with four buttons, that gives
			// seasons 8 to 11.
			var _season = SEASON_PER_SCREEN * _screenIndex + i;

			SavedFishButtonMode mode = SavedFishButtonMode.Disabled;

			// Seasons from 67 up stay Disabled and are hidden. Below that, opened seasons are
			// Active and the rest are Locked.
			if (_season < 67)
				if (UserDataHolder.IsSeasonOpened(_season))
					mode = SavedFishButtonMode.Active;
				else
					mode = SavedFishButtonMode.Locked;

			_buttons[i].Refresh(mode, _season);
		}
	}

	private void OnEnable()
	{
		ExitButton.OnClickUIItem += OnExitButtonPressed;
		LeftButton.OnClickUIItem += OnLeftButtonPressed;
		RightButton.OnClickUIItem += OnRightButtonPressed;

		for (var i = 0; i < _buttons.Length; i++)
		{
			// Each season button's event is subscribed here and removed in OnDisable, matching the
			// tk2d click handlers.
			_buttons[i].OnButtonPressed += OnButtonPressed;
		}
	}

	private void OnDisable()
	{
		ExitButton.OnClickUIItem -= OnExitButtonPressed;
		LeftButton.OnClickUIItem -= OnLeftButtonPressed;
		RightButton.OnClickUIItem -= OnRightButtonPressed;

		for (var i = 0; i < _buttons.Length; i++)
		{
			_buttons[i].OnButtonPressed -= OnButtonPressed;
		}
	}

	private void OnButtonPressed(SavedFishedButton obj)
	{
		var scene = AppController.GetInstance();
		scene.OpenMapWithSeason(obj.GetSeason());

		SendClickAnalytics(obj.GetSeason());
	}
	
	private void OnExitButtonPressed(tk2dUIItem obj)
	{
		var scene = AppController.GetInstance();
		scene.LoadSceneAsync("map");
	}

	private void OnRightButtonPressed(tk2dUIItem obj)
	{
		// The current group is hidden before the index moves, since EnableIcons only activates the
		// new one.
		if (_screenIndex < (groups.Length - 1))
		{
			var group = groups[_screenIndex];
			group.DisableGroup();

			_screenIndex++;

			EnableIcons();
		}
	}

	private void OnLeftButtonPressed(tk2dUIItem obj)
	{
		if (_screenIndex > 0)
		{
			var group = groups[_screenIndex];
			group.DisableGroup();

			_screenIndex--;

			EnableIcons();
		}
	}

	public SavedFishesGroup[] GetGroups() { return groups; }

	private void SendClickAnalytics(int seasonIndex)
	{
		AnalyticsEvent analyticsEvent = new AnalyticsEvent();
		analyticsEvent.event_id = "7.14";
		analyticsEvent.event_name = "achievements";
		analyticsEvent.event_category = "clik";
		// Analytics receives the season one-based.
		analyticsEvent.value4 = seasonIndex + 1;
		analyticsEvent.screen = "achievements list";
		AppController.GetAnalyticsSender().SendEvent(analyticsEvent);
	}

}
