/*
 * Declares the reward kinds and the serializable item, a quantity plus a type, that the reward
 * panels and nodes display.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Rewards types.
/// </summary>
public enum RewardType
{
	Coins,
	Steps,
	Tornado,
	Dolphin,
	Draw,
	Hoop,
    ScratchTicket,
    Unlim
}

/// <summary>
/// Reward node item.
/// </summary>
[Serializable]
public class RewardNodeItem
{
	public int Quantity;
	public RewardType Type;
	
	public static List<RewardNodeItem> GetCoinReward(int coin)
	{
		// Returns a list with one Coins item; 50 gives a single item worth 50 coins.
		return new List<RewardNodeItem>(){new RewardNodeItem(){Type = RewardType.Coins, Quantity = coin}};
	}
}
