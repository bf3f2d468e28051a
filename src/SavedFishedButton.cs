/*
 * Season button on the saved-fish screen. Refresh sets its look and clickability from the mode
 * and, unless the mode is Disabled, lays out the conch count and season label. A click raises
 * OnButtonPressed with the button itself, so the listener can read its season.
 */
using System;
using UnityEngine;

public class SavedFishedButton : MonoBehaviour
{
	[SerializeField]
	private TextMeshController _seasonText;
	[SerializeField]
	private TextMeshController _seashellText;
	[SerializeField]
	private float _seashellIconOffset = 20f;
	[SerializeField]
	private Transform _seashellIcon;
	[SerializeField]
	private tk2dUIItem _button;
	[SerializeField]
	private tk2dBaseSprite _sprite;

	public event Action<SavedFishedButton> OnButtonPressed;

	private int _season;
	private SavedFishButtonMode _mode;

	public void Refresh(SavedFishButtonMode mode, int season)
	{
		// Active shows a clickable blue sprite, Locked a grey unclickable one, and Disabled hides
		// the object. Any other mode value changes nothing visual but still stores season and
		// mode.
		switch (mode) {
		case SavedFishButtonMode.Active:
			gameObject.SetActive(true);
			_button.enabled = true;
			_sprite.SetSprite("Button_blue_small");
			break;
		case SavedFishButtonMode.Locked:
			gameObject.SetActive(true);
			_sprite.SetSprite("Grey_long");
			_button.enabled = false;
			break;
		case SavedFishButtonMode.Disabled:
			gameObject.SetActive(false);
			_button.enabled = false;
			break;
		}

		_season = season;
		_mode = mode;

		if (mode != SavedFishButtonMode.Disabled)
			RefreshLayout();
	}

	private void RefreshLayout()
	{
		int conchesCount = UserDataHolder.GetConchesForSeason(_season);
		// The denominator is fixed at 120 for every season; for example, 37 conches reads
		// "37/120".
		string conchesText = string.Format("{0}/{1}", conchesCount, 120);

		_seashellText.ChangeFont(LangManager.GetCurrentFont());
		_seasonText.ChangeFont(LangManager.GetCurrentFont());

		_seashellText.Text = conchesText;
		_seashellText.Commit();

		// Places the icon half the text width plus the offset right of centre, keeping its own y
		// and z. A text 60 units wide with offset 20 puts it at x = 50.
		float textWidth = _seashellText.WidthTextWithoutChange(conchesText);
		_seashellIcon.localPosition = new Vector3() { x = textWidth / 2f + _seashellIconOffset, y = _seashellIcon.localPosition.y, z = _seashellIcon.localPosition.z };

		// Seasons are zero-based, so season 0 is shown as 1 followed by the localised label.
		_seasonText.Text = (_season + 1).ToString() + " " + LangManager.GetText(LangElement.SeafriendsSeasonLabel);
		_seasonText.Commit();
	}

	private void OnEnable()
	{
		_button.OnClickUIItem += OnMainButtonPressed;
	}

	private void OnDisable()
	{
		_button.OnClickUIItem -= OnMainButtonPressed;
	}

	private void OnMainButtonPressed(tk2dUIItem obj)
	{
		if (OnButtonPressed != null)
			OnButtonPressed(this);
	}

	public int GetSeason()
	{
		return _season;
	}

}
