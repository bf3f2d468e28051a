using UnityEngine;

/// <summary>
/// One goal on a goals panel: the goal's icon ("task_" + goal name) and how many are left; a done
/// goal shows the check mark instead of the number.
/// </summary>
public class TaskPanelNode : MonoBehaviour
{
    public tk2dSprite Icon;
    public TextMeshController CountText;
    public GameObject DoneMark;

    /// <summary>
    /// Shows the goal with count items to do, of which completed are done.
    /// </summary>
    public void Init(TaskType type, int count, int completed)
    {
        Icon.SetSprite("task_" + type);
        SetCount(count - completed);
    }

    public void SetCount(int left)
    {
        bool done = left <= 0;
        DoneMark.SetActive(done);
        CountText.gameObject.SetActive(!done);
        CountText.SetText(left.ToString());
    }
}
