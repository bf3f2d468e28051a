/// <summary>
/// What a level asks for: its goals and terms.
/// </summary>
public class LevelTarget
{
    public TaskData Task = new TaskData();
}
