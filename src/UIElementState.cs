/// <summary>
/// Look of a UI element: dimmed and not clickable, or clickable.
/// </summary>
public enum UIElementState
{
    Inactive,
    Active
}
