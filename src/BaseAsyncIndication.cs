using System;
using UnityEngine;

/// <summary>
/// Shows that an operation is running: ReportOperationStart when it starts, ReportOperationEnd with
/// its result when it ends. OnAnimationFinished carries the result once the indication is over.
/// </summary>
public abstract class BaseAsyncIndication : MonoBehaviour
{
    public event Action<bool> OnAnimationFinished;

    protected bool _inProgress;

    protected virtual void Start()
    {
    }

    public virtual void Init()
    {
        _inProgress = false;
    }

    public virtual void ReportOperationStart()
    {
        _inProgress = true;
    }

    public void ReportOperationEnd(bool result)
    {
        _inProgress = false;
        OnAnimationEnds(result);
    }

    protected virtual void OnAnimationEnds(bool result)
    {
        if (OnAnimationFinished != null)
        {
            OnAnimationFinished(result);
        }
    }
}
