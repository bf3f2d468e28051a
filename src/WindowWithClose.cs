/*
 * Base window that closes through an optional close button or the back action and then raises
 * OnWindowDestroy for its listeners.
 */
using System;
using UnityEngine;

public class WindowWithClose : BaseWindow
{
    [SerializeField]
    protected tk2dUIItem _closeButton;

    /// <summary>
    /// Starts with an empty handler, so raising it with no subscribers does nothing.
    /// </summary>
    public event Action<WindowWithClose> OnWindowDestroy = delegate(WindowWithClose a) { };

    protected virtual void OnEnable()
    {
        if (_closeButton != null)
        {
            _closeButton.OnClickUIItem += tk2dOnCloseButtonPressed;
        }
    }

    protected virtual void OnDisable()
    {
        if (_closeButton != null)
        {
            _closeButton.OnClickUIItem -= tk2dOnCloseButtonPressed;
        }
    }

    protected virtual void tk2dOnCloseButtonPressed(tk2dUIItem item)
    {
        CloseWithEvent();
    }

    protected override void OnBackPressed()
    {
        tk2dOnCloseButtonPressed(_closeButton);
    }

    protected void FireOnWindowDestroyEvent()
    {
        if(OnWindowDestroy != null)
        {
            OnWindowDestroy(this);
        }
    }

    /// <summary>
    /// OnWindowClose runs before the event is raised, so listeners are notified after the close
    /// step.
    /// </summary>
    protected virtual void CloseWithEvent()
    {
        OnWindowClose();
        FireOnWindowDestroyEvent();
    }
}
