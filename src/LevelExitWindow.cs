using UnityEngine;

/// <summary>
/// Asked when the player leaves the playing field (exit button or Escape): leaving goes back to the
/// map (the special season's own map in its mode) and the level is given up (its life was spent at
/// the start); closing goes on playing.
/// </summary>
public class LevelExitWindow : WindowWithClose
{
    private const string MAP_SCENE = "map";

    public tk2dUIItem ExitButton;

    protected override void OnEnable()
    {
        base.OnEnable();
        ExitButton.OnClickUIItem += OnExitButtonPressed;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        ExitButton.OnClickUIItem -= OnExitButtonPressed;
    }

    private void OnExitButtonPressed(tk2dUIItem obj)
    {
        AppController app = AppController.GetInstance();
        app.isBonusContext = false;
        CloseWithEvent();
        app.LoadSceneAsync(app.SpecialMode != SpecialSeasonMode.None ? "special_season" : MAP_SCENE);
    }
}
