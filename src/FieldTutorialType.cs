/// <summary>
/// Kind of a field tutorial.
/// </summary>
public enum FieldTutorialType
{
    Swap,
    Hoop,
    Dolphin,
    Tornado
}
