/*
 * Daily reward node that writes its quantity text as a count plus a localized reward name. The
 * name is looked up in a table that is rebuilt on every refresh.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Daily window node.
/// </summary>
public class DailyRewardNode : BaseRewardNode  
{
	/// <summary>
	/// Refreshs the node.
	/// </summary>
	/// <param name="item">Item.</param>
	public override void RefreshNode(RewardNodeItem item)
	{
		base.RefreshNode(item);
		Dictionary<RewardType, LangElement> rewardTypesText = new Dictionary<RewardType, LangElement>();
		rewardTypesText.Add(RewardType.Coins, LangElement.Coins);
		rewardTypesText.Add(RewardType.Dolphin, LangElement.DolphinBonusName);
		rewardTypesText.Add(RewardType.Hoop, LangElement.HoopGift);
		rewardTypesText.Add(RewardType.Tornado, LangElement.TornadoBonusName);
		rewardTypesText.Add(RewardType.Steps, LangElement.EveryDayGiftWindowMoves);
		rewardTypesText.Add(RewardType.ScratchTicket, LangElement.ScratchDailyTicket);
		RewardType type = item.Type;
		int quantity = item.Quantity; 
		// Steps show only the name. For 3 Coins the text is "3 " plus the Coins text. A type with
		// no table entry, such as Draw or Unlim, makes the indexer throw KeyNotFoundException.
		_quantityMesh.Text = (type != RewardType.Steps ? (quantity.ToString() + " ") : string.Empty) + LangManager.GetText(rewardTypesText[type]);
		_quantityMesh.Commit();
	}
}
