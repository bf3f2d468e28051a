using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Rewarg panel.
/// </summary>
public class RewardPanel : MonoBehaviour
{
	/// <summary>
	/// The nodes.
	/// </summary>
	[SerializeField] private BaseRewardNode[] _nodes;
	/// <summary>
	/// The _node offset.
	/// </summary>
	[SerializeField] private Vector3 _nodeOffset;
	/// <summary>
	/// The _nodes parent.
	/// </summary>
	[SerializeField] private Transform _nodesParent;
	/// <summary>
	/// The _initalized.
	/// </summary>
	private bool _initalized;
	/// <summary>
	/// The _default parent position.
	/// </summary>
	private Vector3 _defaultParentPosition;
	
	/// <summary>
	/// Refreshs the panel.
	/// </summary>
	/// <param name="rewards">Rewards.</param>
	public void RefreshPanel(List<RewardNodeItem> rewards)
	{
		if (!_initalized)
		{
			// The base position is captured once, so repeated refreshes do not stack offsets.
			_defaultParentPosition = _nodesParent.localPosition;
			_initalized = true;
		}
		int index = 0;
		foreach(BaseRewardNode node in _nodes)
		{
			node.Deactivate();
		}
		// Rewards beyond the number of nodes are silently dropped.
		foreach(RewardNodeItem itm in rewards)
		{
			if (index < _nodes.Length)
			{
				_nodes[index].RefreshNode(itm);
				index++;
			}
		}
		// This gives the share of empty nodes. With 4 nodes and 2 rewards it is 2/3 of
		// _nodeOffset. A full panel gets 0, and an empty one 4/3.
		float coeff = (float)(_nodes.Length - index) / (float)(_nodes.Length > 1 ? _nodes.Length - 1 : _nodes.Length);
		_nodesParent.localPosition = _defaultParentPosition + _nodeOffset * coeff;
	}
}
