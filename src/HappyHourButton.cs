/*
 * Button that opens the happy-hour window and swaps between an active and an inactive layout to
 * match the controller's state. Init runs in Awake, so the button and controller are cached before
 * OnEnable subscribes to the click and to state changes.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dUIItem))]
public class HappyHourButton : MonoBehaviour
{
	#region Properties
	[SerializeField]
	private GameObject _activeStateLayout;
	[SerializeField]
	private GameObject _inactiveStateLayout;

	tk2dUIItem _button;

	private bool _isHappyHourNowState = false;

	HappyHourController _happyHourController;
	#endregion
	#region Methods

	public void SetHappyHourState()
	{
		// This guard skips redundant toggles when the state has not changed.
		if (!_isHappyHourNowState)
			SwitchState(true);
	}

	public void SetWaitingState()
	{ 
		if (_isHappyHourNowState)
			SwitchState(false);
	}

	void SwitchState(bool isHappyHourState)
	{
		_isHappyHourNowState = isHappyHourState;
		_activeStateLayout.SetActive(isHappyHourState);
		_inactiveStateLayout.SetActive(!isHappyHourState);
	}

	void Init()
	{
		_button = GetComponent<tk2dUIItem>();
		_happyHourController = AppController.GetInstance().HappyHourController;

		// This calls SwitchState directly and bypasses the guards, so both layouts are set once
		// even when the starting state matches the false default.
		SwitchState(_happyHourController.CurrentState == HappyHourState.HappyHourNow);
	}


	#endregion

	#region MonoBehaviour Callbacks

	void Awake()
	{
		Init();
	}
	void OnEnable()
	{
		_button.OnClick += ShowHappyHourWindow;
		_happyHourController.OnStateChanged += HappyHourController_OnStateChanged;
	}
	void OnDisable()
	{
		_button.OnClick -= ShowHappyHourWindow;
		_happyHourController.OnStateChanged -= HappyHourController_OnStateChanged;
	}
	#endregion

	void ShowHappyHourWindow ()
	{
		HappyHourWindow happyHourWindow = AppController.GetInstance()
			.WindowsController.ShowWindow<HappyHourWindow >(WindowType.HappyHour);
		happyHourWindow.Init();
	}

	#region Event Handlers
	void HappyHourController_OnStateChanged (HappyHourState happyHourState)
	{
		SwitchState(happyHourState == HappyHourState.HappyHourNow);
	}
	#endregion
}
