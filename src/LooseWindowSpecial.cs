/// <summary>
/// After the base close handling, loads the special_season scene asynchronously.
/// </summary>
public class LooseWindowSpecial : WindowWithClose
{
    protected override void tk2dOnCloseButtonPressed(tk2dUIItem item)
    {
        base.tk2dOnCloseButtonPressed(item);
        AppController.GetInstance().LoadSceneAsync("special_season");
    }
}
