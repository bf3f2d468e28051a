/// <summary>
/// Activates only the icon whose index equals the level data's star count.
/// </summary>
public class StarsLevelTypeButton : LevelTypeButton
{
    protected override bool IsIconActive(int index)
    {
        return _data.GetStars() == index;
    }
}
