/*
 * Runs an optional callback given to Init when the close button is pressed, then closes as the
 * base window does.
 */
using System;


public class SeashellWindow : BaseInfoWindow
{
    private Action _callback;

    public void Init(Action callback)
    {
        _callback = callback;
    }

    protected override void OnButtonClosePressed(tk2dUIItem obj)
    {
        // If Init was never called or got null, the callback is skipped and the window still
        // closes.
        if (_callback != null)
        {
            _callback();
        }
        
        base.OnButtonClosePressed(obj);
    }
}
