/// <summary>
/// Shape of the lightning a super fish fires.
/// </summary>
public enum LightType
{
    Horizontal,
    Vertical,
    Cross,
    SixHorizontal,
    SixVertical,
    Eight
}
