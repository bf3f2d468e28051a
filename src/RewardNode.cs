/*
 * Shows one reward as an icon and a quantity label, reactivating its game object on each refresh
 * and hiding it on Deactivate.
 */
using UnityEngine;

public class RewardNode : MonoBehaviour {

	[SerializeField]private TextMeshController _quantityMesh;

	[SerializeField]private tk2dBaseSprite _icon;

	public void RefreshNode(RewardNodeItem item)
	{	
		this.gameObject.SetActive (true);
		this._icon.SetSprite (SpriteHelper.GetRewardSpriteName (item.Type));
		// Steps rewards show a localized moves label instead of their number.
		if (item.Type == RewardType.Steps) {
			this._quantityMesh.Text = LangManager.GetText (LangElement.EveryDayGiftWindowMoves);
		} else {
			this._quantityMesh.Text = item.Quantity.ToString ();
		}
		this._quantityMesh.Commit ();
	}

	public void Deactivate()
	{
		this.gameObject.SetActive (false);
	}

}
