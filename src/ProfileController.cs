/// <summary>
/// Store prices come in micro units; this turns them into whole currency units.
/// </summary>
public static class ProfileController
{
    public const float MICRO_TO_NORMAL = 0.000001f;
}
