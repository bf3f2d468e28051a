/// <summary>
/// When play is pressed, this level-start window starts the battle, fires the destroy event and
/// then closes. The header puts the current readable level number into the localized header
/// template, applies the current font and commits the text mesh so the change shows.
/// </summary>
public class LevelStartWindowSpecial : BaseLevelSpecialWindow
{
    protected override void OnPlayButtonPressed(tk2dUIItem obj)
    {
        AppController.GetInstance().StartBattle();
        FireOnWindowDestroyEvent();
        OnWindowClose();
    }

    protected override void RefreshHeader()
    {
        var levelNumberString = AppController.GetInstance().GetCurrentReadableLevelNubmer().ToString();
        var text = string.Format(LangManager.GetText(LangElement.LevelStartWindowHeader), levelNumberString);
        _headerTextMesh.Text = text;
        _headerTextMesh.ChangeFont(LangManager.GetCurrentFont());
        _headerTextMesh.Commit();
    }
}
