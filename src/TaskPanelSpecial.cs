using System.Collections.Generic;

/// <summary>
/// The goals of a level in the level windows: a node per goal with its count, or all done when the
/// level is already complete.
/// </summary>
public class TaskPanelSpecial : UnityEngine.MonoBehaviour
{
    public TaskPanelNode[] Nodes;

    public void Init(TaskData task, bool allComplete)
    {
        int i = 0;
        foreach (KeyValuePair<TaskType, int> pair in task.Tasks)
        {
            if (i >= Nodes.Length)
            {
                break;
            }
            Nodes[i].gameObject.SetActive(true);
            Nodes[i].Init(pair.Key, pair.Value, allComplete ? pair.Value : 0);
            i++;
        }
        for (; i < Nodes.Length; i++)
        {
            Nodes[i].gameObject.SetActive(false);
        }
    }
}
