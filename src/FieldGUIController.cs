/*
 * Runs the in-level HUD. Init does its setup once: it registers the window and loading-background
 * anchor points with the app controller, hides the loading screen, enables the task panel's offer
 * action, and checks the bonus-context flag. Exit and settings clicks, and the Escape key, do
 * nothing while the field controller reports input locked. Exit opens the level-exit window only
 * when no window is open. Button handlers are attached in OnEnable and detached in OnDisable, so a
 * disabled HUD gets no clicks.
 */
using UnityEngine;

public class FieldGUIController : MonoBehaviour
{
	public tk2dUIItem ExitButton;
	public Transform WindowPoint;
	public tk2dUIItem SettingsButton;

	[SerializeField] private TaskPanelController taskPanelController;
	[SerializeField] private Transform _loadingBackgroundPoint;

	private AppController _appController;
	[SerializeField] private FieldController _fieldController;
	
	/// <summary>
	/// Stays true after the first Init, so later calls from Start or elsewhere skip all setup,
	/// including the bonus check.
	/// </summary>
	private bool isInited = false;
	
	private void Start()
	{
		Init();
	}
	
	public void Init()
	{
		if (!isInited) {
			_appController = AppController.GetInstance();
			ApplyCommonPoints();
			_appController.SetActiveLoading(false);
			taskPanelController.ReportActionEnabled(UserDataHolder.IsAnyOfferAvaliable());

			#region set bonusContext
			//выбиваем флаг бонусного уровня если нужно
			if (_appController.isBonusContext) {
				// Starts false, so the bonus flag survives only on an exact match. Example: if the
				// first available bonus level is season 2 level 5 and the current level is season
				// 2 level 5, the flag stays true; any other level clears it. If no bonus level is
				// available, the next unpassed sublevel must also match the level version.
				var levelStb = false;
				int bonusSeason;
				int bonusLevel;
				if (UserDataHolder.TryGetFirstAvailableBonusLevel (out bonusSeason, out bonusLevel)) {
					if (_appController.currentSeason == bonusSeason && _appController.currentLevel == bonusLevel) {
						levelStb = true;
					}
				} else {
					LevelType bonusLevelType;
					if (UserDataHolder.TryGetNextUnpassedSublevel (out bonusSeason, out bonusLevel, out bonusLevelType)) {
						if (_appController.currentSeason == bonusSeason
							&& _appController.currentLevel == bonusLevel
							&& _appController.currentLevelVersion == bonusLevelType) {
							levelStb = true;
						}
					}
				}
				_appController.isBonusContext = levelStb;
			}
			#endregion

			isInited = true;
		}
	}

	private void ApplyCommonPoints()
	{
		_appController.WindowsController.SetWindowPoint (WindowPoint.position);
		_appController.SetBackgroundLoadingPoint(_loadingBackgroundPoint, false);
	}

	private void OnEnable()
	{
		ExitButton.OnClickUIItem += ExitButton_OnClickUIItem;
		SettingsButton.OnClickUIItem += OnSettingsButtonPressed;
	}
	
	private void OnDisable()
	{
		ExitButton.OnClickUIItem -= ExitButton_OnClickUIItem;
		SettingsButton.OnClickUIItem -= OnSettingsButtonPressed;
	}

	private void OnSettingsButtonPressed(tk2dUIItem obj)
	{
		if (_fieldController.GetInputLockedState())
			return;
		var newWindow = _appController.WindowsController.ShowWindow<SettingsWindow> (WindowType.Settings);
		newWindow.Initalize(true);
	}

	private void ExitButton_OnClickUIItem(tk2dUIItem obj)
	{
		if (_fieldController.GetInputLockedState())
			return;
		TryExit();
	}

	void Update ()
	{
		if(Input.GetKeyUp(KeyCode.Escape))
		{
			if (_fieldController.GetInputLockedState())
				return;
			TryExit();
		}
	}

	private void TryExit()
	{
		// A count of zero means no window is open, so Escape or the exit button never stacks the
		// exit window over another window.
		if (_appController.WindowsController.GetWindowsCount() == 0)
			_appController.WindowsController.ShowWindow (WindowType.LevelExit);
	}

	private bool ShowActionsWindows()
	{
		var wc = _appController.WindowsController;
		var result = false;
		if (UserDataHolder.IsAnyOfferAvaliable())
		{
			ActionWindow window;
			if (UserDataHolder.GetFirstAction())
			{
				window = wc.ShowWindow(WindowType.Action) as ActionWindow;
				window.Init(PurchaseType.Action3, null);
			}
			else if (UserDataHolder.GetSecondAction())
			{
				window = wc.ShowWindow(WindowType.Action) as ActionWindow;
				window.Init(PurchaseType.Action4, null);
			}
			else if (UserDataHolder.GetVipAction())
			{
				window = wc.ShowWindow(WindowType.Action) as ActionWindow;
				window.Init(PurchaseType.ActionVip2, null);
			}
		}
		return result;
	}

	void OfferButton_OnButtonPressed()
	{
		ShowActionsWindows ();
	}
}
