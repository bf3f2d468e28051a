using UnityEngine;

/// <summary>
/// A message window with one close button that closes it.
/// </summary>
public abstract class BaseInfoWindow : BaseWindow
{
    [SerializeField]
    protected tk2dUIItem _closeButton;

    protected virtual void OnEnable()
    {
        _closeButton.OnClickUIItem += OnButtonClosePressed;
    }

    protected virtual void OnDisable()
    {
        _closeButton.OnClickUIItem -= OnButtonClosePressed;
    }

    protected virtual void OnButtonClosePressed(tk2dUIItem obj)
    {
        OnWindowClose();
    }

    protected override void OnBackPressed()
    {
        OnButtonClosePressed(_closeButton);
    }
}
