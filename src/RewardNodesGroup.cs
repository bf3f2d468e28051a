using UnityEngine;
using System;

/// <summary>
/// Rewarg groups.
/// </summary>
[Serializable]
public class RewardNodesGroup
{
	/// <summary>
	/// Initializes a new instance of the <see cref="RewardNodesGroup"/> class.
	/// </summary>
	public RewardNodesGroup()
	{
	}
	
	/// <summary>
	/// The rewards.
	/// </summary>
	public BaseRewardNode[] rewards;
	
	/// <summary>
	/// Deactivates the group.
	/// </summary>
	public void Deactivate()
	{
		foreach(BaseRewardNode node in rewards)
		{
			node.Deactivate();
		}
	}
	
	/// <summary>
	/// Refreshs the nodes group.
	/// </summary>
	/// <param name="items">Items.</param>
	public void RefreshNodesGroup(RewardNodeItem[] items)
	{
		// Items map to nodes by index, so both arrays must have the same length or this throws.
		if (items.Length != rewards.Length)
		{
			throw new Exception("Items length need to be equal nodes length");
		}
		for(int i = 0; i < rewards.Length; i++)
		{
			rewards[i].RefreshNode(items[i]);
		}
	}
}
