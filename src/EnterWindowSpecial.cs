/// <summary>
/// Enter window whose close and play handlers each run the base behaviour first and then call
/// SpecialSeasonUserDataHolder.OnEnterWindowClosed, so both ways out of the window report it as
/// closed.
/// </summary>
public class EnterWindowSpecial : BaseMotivationWindowSpecial
{
    protected override void tk2dOnCloseButtonPressed(tk2dUIItem item)
    {
        base.tk2dOnCloseButtonPressed(item);
        SpecialSeasonUserDataHolder.OnEnterWindowClosed();
    }

    protected override void OnPlayButtonPressed(tk2dUIItem obj)
    {
        base.OnPlayButtonPressed(obj);
        SpecialSeasonUserDataHolder.OnEnterWindowClosed();
    }
}
