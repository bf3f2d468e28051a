/// <summary>
/// UIElementState with a Completed state. Inactive and Active keep UIElementState's numbers,
/// because UIStateCompleteController casts one to the other.
/// </summary>
public enum UIElementCompleteState
{
    Inactive = UIElementState.Inactive,
    Active = UIElementState.Active,
    Completed
}
