using UnityEngine;

/// <summary>
/// Base of every window that WindowsController opens. The controller hands itself over when it
/// shows the window; closing goes back through it, which takes the window off the stack and
/// destroys it.
/// </summary>
public abstract class BaseWindow : MonoBehaviour
{
    protected WindowsController _windowsController;

    /// <summary>
    /// Set while the window is shown: from SetController until the window closes.
    /// </summary>
    protected bool _isActive;

    public void SetController(WindowsController controller)
    {
        _windowsController = controller;
        _isActive = true;
    }

    protected void OnWindowClose()
    {
        _isActive = false;
        _windowsController.OnWindowClose(this);
    }

    /// <summary>
    /// Android Back (Escape) closes the window in front. Only the front window is enabled, so only
    /// it gets here; it runs after every Update, so the scene controllers, which act on Back only
    /// while no window is open, still count this window. One Back closes one window.
    /// </summary>
    protected void LateUpdate()
    {
        if (_isActive && Input.GetKeyUp(KeyCode.Escape) && _backFrame != Time.frameCount)
        {
            _backFrame = Time.frameCount;
            OnBackPressed();
        }
    }

    private static int _backFrame = -1;

    /// <summary>
    /// Closes the window; windows with a close button close the way that button does.
    /// </summary>
    protected virtual void OnBackPressed()
    {
        OnWindowClose();
    }
}
