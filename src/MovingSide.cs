/// <summary>
/// Side from which a crab was hit, and the way it is pushed.
/// </summary>
public enum MovingSide
{
    Left,
    Right,
    Up,
    Down
}
