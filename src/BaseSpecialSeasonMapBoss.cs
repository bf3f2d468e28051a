/*
 * Base for a map boss that resets the special season with an animation. It stores a one-shot
 * completion callback that subclasses invoke through FireCallback.
 */
using UnityEngine;
using System;

public class BaseSpecialSeasonMapBoss : MonoBehaviour
{
    protected Action _callback;

    public virtual void ResetSpecialSeasonWithAnimation(Action callback)
    {
        _callback = callback;
        FindComponents();
    }

    protected void FireCallback()
    {
        if (_callback != null)
        {
            _callback();
            // Cleared after the call, so a second FireCallback does nothing until a new reset
            // supplies a callback.
            _callback = null;
        }
    }

    protected virtual void FindComponents() { }

    public virtual void AnoterAnimationRequred()
    { }

    public virtual void AnoterAnimationReady()
    { }
}
