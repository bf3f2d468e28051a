using System;
using UnityEngine;

/// <summary>
/// The "what's new" window of a new version, with its 700-coin gift for players past season 2.
/// Shown once per version.
/// </summary>
public class PatchNoteWindow : WindowWithClose
{
    [SerializeField] private tk2dUIItem _takeButton;

    /// <summary>
    /// Opens the window when the version has a gift waiting; the callback runs when it closes, or
    /// at once (with null) when there is none.
    /// </summary>
    public static void TryToOpenPatchNoteWindow(WindowsController windowsController, Action<WindowWithClose> callback)
    {
        if (UserDataHolder.CheckIsPatchNoteAvailable())
        {
            PatchNoteWindow window = windowsController.ShowWindow<PatchNoteWindow>(WindowType.PatchNote);
            if (callback != null)
            {
                window.OnWindowDestroy += callback;
            }
        }
        else if (callback != null)
        {
            callback(null);
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        _takeButton.OnClickUIItem += OnTakeButtonPressed;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        _takeButton.OnClickUIItem -= OnTakeButtonPressed;
    }

    private void OnTakeButtonPressed(tk2dUIItem obj)
    {
        UserDataHolder.ConsumePatchNoteReward();
        CloseWithEvent();
    }
}
