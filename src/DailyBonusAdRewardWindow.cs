/*
 * Shows how many coins a rewarded ad earned and runs the callback passed to Init once the window
 * is disabled, whatever path closes it.
 */
using System;
using UnityEngine;

public class DailyBonusAdRewardWindow : BaseInfoWindow
{
	[SerializeField]
	private TextMeshController _coins;

	[SerializeField]
	private tk2dUIItem _excellentButton;

	[SerializeField]
	private Transform _coinsGroup;

	private Action _callback;

	public void Init(int coinsCount, Action callback)
	{
		_callback = callback;
		_coins.SetText(coinsCount.ToString());
		// Counts of three or more characters, such as 150, put the coin group at x 177; shorter
		// ones, such as 50, put it at x 148.
		_coinsGroup.transform.localPosition = ((_coins.Text.Length >= 3) ? new Vector3(177f, 260f, 0f) : new Vector3(148f, 260f, 0f));
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		_excellentButton.OnClickUIItem += ExcellentButtonOnClick;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		_excellentButton.OnClickUIItem -= ExcellentButtonOnClick;
		// The callback runs here rather than in the button handler, so closing the window by any
		// route still continues the caller's flow.
		InvokeCallback();
	}

	private void ExcellentButtonOnClick(tk2dUIItem obj)
	{
		OnWindowClose();
	}

	private void InvokeCallback()
	{
		if (_callback != null)
		{
			_callback();
		}
	}
}
