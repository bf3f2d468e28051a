/// <summary>
/// The two lifebuoy colours a lifebuoy can have: red and blue.
/// </summary>
public enum LifebuoyType
{
    Red,
    Blue
}
