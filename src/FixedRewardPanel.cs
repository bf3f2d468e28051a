using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Fixed reward panel.
/// </summary>
public class FixedRewardPanel : MonoBehaviour
{
	/// <summary>
	/// The reward groups.
	/// </summary>
	public RewardNodesGroup[] rewardGroups;
	
	/// <summary>
	/// The node groups dictionary.
	/// </summary>
	private Dictionary<int, RewardNodesGroup> _nodeGroupsDictionary;
	
	/// <summary>
	/// The _inited.
	/// </summary>
	private bool _inited;
	
	/// <summary>
	/// Refreshs the panel.
	/// </summary>
	/// <param name="rewards">Rewards.</param>
	public void RefreshPanel(RewardNodeItem[] rewards)
	{
		// Only groups whose node count equals the reward count are filled; the others are hidden.
		// With 3 rewards, a 3-node group shows and a 5-node group hides.
		foreach(RewardNodesGroup group in rewardGroups)
		{
			if (group.rewards.Length != rewards.Length)
			{
				group.Deactivate();
			}
			else
			{
				group.RefreshNodesGroup(rewards);
			}
		}
	}
}
