/*
 * An invite offer window with one layout per mode. RefreshLayout activates only the layout whose
 * index equals the current mode and writes the first package's price into that layout's text. The
 * friend-select data gets a localized invite message.
 */
using UnityEngine;

public class Summer2016OfferWindow : InviteOfferWindow
{
	[SerializeField]
	private GameObject[]                      _layouts;
	[SerializeField]
	private TextMeshController[]              _priceTextMesh;
	[SerializeField]
	private Vector3[]                         _purchaseButtonPositions;
	[SerializeField]
	private GameObject[]                      _boosterIndicators;

	#region Window methods

	protected override void RefreshLayout()
	{
		// _layouts and _priceTextMesh are both indexed by the mode's integer value, so each needs
		// an entry for every mode.
		int modeIndex = (int)_mode;
		for (int i = 0; i < _layouts.Length; i++)
		{
			_layouts[i].SetActive(i == modeIndex);
		}

		// Only the first package's price is shown, formatted into the localized window text.
		string priceString = _paymentController.GetPriceForPackage(this._itemToPurchase[0]);
		_priceTextMesh[modeIndex].Text = string.Format(LangManager.GetText(LangElement.SunnyDays2016WindowText2), priceString);
		_priceTextMesh[modeIndex].Commit();
	}
	#endregion

	protected override SelectFriendData GetSelectData()
	{
		SelectFriendData data = base.GetSelectData();
		data.Message = LangManager.GetText(LangElement.Summer2016OfferInviteText);
		return data;
	}
}
