/// <summary>
/// What FieldTutorialsContoller.Init found for the level.
/// </summary>
public class TutorialInitResult
{
    public bool IsTutorial;
    public FieldTutorialType Type;
}
