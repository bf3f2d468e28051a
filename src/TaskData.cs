using System.Collections.Generic;

/// <summary>
/// A level's goals (count per goal kind, in the order of the level file) and its terms.
/// </summary>
public class TaskData
{
    public Dictionary<TaskType, int> Tasks = new Dictionary<TaskType, int>();
    public TermsData Terms = new TermsData();

    public bool HasTaskItem(TaskType type)
    {
        return Tasks.ContainsKey(type);
    }

    /// <summary>
    /// A copy of the goal counts that can be lowered while the terms stay shared.
    /// </summary>
    public TaskData CloneTaskItems()
    {
        TaskData clone = new TaskData();
        clone.Tasks = new Dictionary<TaskType, int>(Tasks);
        clone.Terms = Terms;
        return clone;
    }
}
