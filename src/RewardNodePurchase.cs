using UnityEngine;

/// <summary>
/// Reward node purchase.
/// </summary>
public class RewardNodePurchase : BaseRewardNode
{
	/// <summary>
	/// The _simple text position.
	/// </summary>
	[SerializeField] Vector3 _simpleTextPosition;
	/// <summary>
	/// The _coins text position.
	/// </summary>
	[SerializeField] Vector3 _coinsTextPosition;
	
	/// <summary>
	/// Refreshs the node.
	/// </summary>
	/// <param name="item">Item.</param>
	public override void RefreshNode(RewardNodeItem item)
	{
		base.RefreshNode(item);
		// The quantity is hidden for a single item and always for Steps.
		if (item.Quantity > 1 && item.Type != RewardType.Steps)
		{
			_quantityMesh.gameObject.SetActive(true);
			
			System.Text.StringBuilder textSplitter = new System.Text.StringBuilder();
			// Coins show only the number at the coins position. Other types get an "x" prefix,
			// e.g. 3 tornados shows "x3".
			if (item.Type == RewardType.Coins)
			{
				_quantityMesh.transform.localPosition = _coinsTextPosition;
			}
			else
			{
				_quantityMesh.transform.localPosition = _simpleTextPosition;
				textSplitter.Append("x");
			}
			textSplitter.Append(item.Quantity.ToString());
			_quantityMesh.SetText(textSplitter.ToString());
		}
		else
		{
			_quantityMesh.gameObject.SetActive(false);
		}
	}
}
