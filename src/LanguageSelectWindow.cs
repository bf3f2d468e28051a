/*
 * Scrollable list of language buttons, one per available language, built in Start and scrolled so
 * the current language sits near the top. Choosing a language applies it, saves it to options,
 * reports the change and closes the window, which then reopens the settings window. The up and
 * down handlers move the content by one button height through Update and turn off manual scrolling
 * while it moves.
 */
using UnityEngine;
using System.Collections.Generic;

public class LanguageSelectWindow : WindowWithClose 
{
	public float ButtonHeight = 115f;
	public float StartOffset = 5f;
	public Transform Content;
	public GameObject LanguageButtonPrefab;
	public tk2dUIScrollableArea Area;

	private Vector3 _targetPosition;
	private bool _isAnimated;
	private List<tk2dUIItem> _buttons;

	
	private void Start () 
	{
		GenerateButtons();
	}

	private void GenerateButtons()
	{
		_buttons = new List<tk2dUIItem>();
		// Button centres start half a height plus StartOffset below the top, then step down by
		// ButtonHeight. With the defaults they sit at -62.5, -177.5, -292.5 and so on.
		Vector3 offset = new Vector3(0.0f, -ButtonHeight / 2f - StartOffset, 0.0f);
		Vector3 selectedButtonOffset = Vector3.zero;
		foreach (LangType lang in Constants.AVALIABLE_LANGUAGES)
		{
			GameObject obj = (GameObject)Instantiate(LanguageButtonPrefab);
			LanguageButton langButton = obj.GetComponent<LanguageButton>();
			langButton.ChangeLanguage(lang);
			langButton.transform.parent = Content;
			langButton.transform.localPosition = offset;

			if (lang == LangManager.GetCurrentLanguage())
				selectedButtonOffset = offset; 

			offset -= new Vector3(0, ButtonHeight, 0);

			tk2dUIItem btn = obj.GetComponent<tk2dUIItem>();
			btn.OnClickUIItem += OnLanguageButtonPressed;
			_buttons.Add(btn);
		}

		// After the loop, offset is one step below the last button, so this gives the full height
		// of the list. For example, three buttons give 407.5 - 57.5 = 350.
		Area.ContentLength = -(offset.y + ButtonHeight / 2f );

		float minContentY = -(selectedButtonOffset.y + ButtonHeight / 2f  + StartOffset);
		float maxContentY = -(offset.y + Area.VisibleAreaLength + ButtonHeight / 2f  + StartOffset);
		// This scrolls the selected button to the top, but not past the point where the end of the
		// list would leave the visible area. A selected second button gives a minContentY of 115.
		Content.localPosition = new Vector3( 0, Mathf.Min(minContentY, maxContentY), Content.localPosition.z);

	}

	protected override void OnEnable()
	{
		base.OnEnable ();

		// OnEnable runs before Start, so on the first enable the list is still null and Start does
		// the first subscription. Later enables subscribe again.
		if (_buttons != null)
		{
			foreach (tk2dUIItem button in _buttons)
			{
				button.OnClickUIItem += OnLanguageButtonPressed;
			}
		}
    }
    protected override void OnDisable ()
    {
		base.OnDisable ();

		if (_buttons != null)
		{
			foreach (tk2dUIItem button in _buttons)
			{
				button.OnClickUIItem -= OnLanguageButtonPressed;
			}
		}
    }

	void Update()
	{
		if (_isAnimated)
		{	
			float distance = (_targetPosition - Content.localPosition).magnitude;
			if (distance > 0)
			{
				// The content moves at 1200 units per second, and the scroll area is turned back
				// on once the target is reached exactly.
				Content.localPosition = Vector3.MoveTowards(Content.localPosition, _targetPosition, Time.deltaTime * 1200);
			}
			else
			{
				_isAnimated = false;
				Area.enabled = true;
			}
		}
	}

	private void OnUpButtonPressed(tk2dUIItem obj)
	{
		if (!_isAnimated && Content.localPosition.y > 0f)
		{
			// This is the nearest button index to the scroll position. For example, y 240 rounds
			// to 2 and targets 115.
			int buttonID = Mathf.RoundToInt(Content.localPosition.y / ButtonHeight);
			if (buttonID > 0)
			{
				_targetPosition = new Vector3(0, (buttonID - 1) * ButtonHeight, Content.localPosition.z);
				Area.enabled = false;
				_isAnimated = true;
			}
		}
	}

	private void OnDownButtonPressed(tk2dUIItem obj)
	{
		if (!_isAnimated)
		{
			if (Content.localPosition.y < Area.ContentLength - Area.VisibleAreaLength)
			{
				int buttonID = Mathf.RoundToInt(Content.localPosition.y / ButtonHeight);
				_targetPosition = new Vector3(0, (buttonID + 1) * ButtonHeight, Content.localPosition.z);
				Area.enabled = false;
				_isAnimated = true;
			}
		}
	}

	private void OnLanguageButtonPressed(tk2dUIItem obj)
	{
		LangType lang = obj.gameObject.GetComponent<LanguageButton>().GetCurrentLang();

		LangManager.ChangeLanguage(lang);
        UserDataHolder.Options.Language = LangManager.CurrentLanguage;
        UserDataHolder.SaveOptions();
        AppController.GetInstance().ReportLocalizationChange();

        CloseWithEvent();
    }

	protected override void CloseWithEvent()
	{
		base.CloseWithEvent();
		// Any scene other than menu counts as in-game for the settings window.
		bool isInGame = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "menu";
		SettingsWindow settingsWindow = AppController.GetInstance().WindowsController.ShowWindow<SettingsWindow>(WindowType.Settings);
		settingsWindow.Initalize(isInGame);
	}
}
