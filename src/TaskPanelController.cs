using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The goals panel on the playing field: a node per goal with the count left, the point the goal
/// particles fly to, and the button of the offer on sale.
/// </summary>
public class TaskPanelController : MonoBehaviour
{
    public TaskPanelNode[] Nodes;
    public GameObject ActionButton;

    private readonly Dictionary<TaskType, TaskPanelNode> _nodes = new Dictionary<TaskType, TaskPanelNode>();

    public void Init(TaskData task)
    {
        _nodes.Clear();
        int i = 0;
        foreach (KeyValuePair<TaskType, int> pair in task.Tasks)
        {
            if (i >= Nodes.Length)
            {
                break;
            }
            Nodes[i].gameObject.SetActive(true);
            Nodes[i].Init(pair.Key, pair.Value, 0);
            _nodes[pair.Key] = Nodes[i];
            i++;
        }
        for (; i < Nodes.Length; i++)
        {
            Nodes[i].gameObject.SetActive(false);
        }
    }

    public void RefreshText(TaskType type, int left)
    {
        TaskPanelNode node;
        if (_nodes.TryGetValue(type, out node))
        {
            node.SetCount(left);
        }
    }

    /// <summary>
    /// World position of the goal's node (the panel's own when the goal has none).
    /// </summary>
    public Vector3 GetTargetPos(TaskType type)
    {
        TaskPanelNode node;
        if (_nodes.TryGetValue(type, out node))
        {
            return node.transform.position;
        }
        return transform.position;
    }

    public void ReportActionEnabled(bool isEnabled)
    {
        ActionButton.SetActive(isEnabled);
    }
}
