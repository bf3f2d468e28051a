/// <summary>
/// Colour of a fish goal.
/// </summary>
public enum TaskColor
{
    none,
    red,
    green,
    blue,
    yellow,
    purple,
    orange,
    white
}
