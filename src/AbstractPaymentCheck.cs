using System;
using UnityEngine;

/// <summary>
/// A receipt check: it takes a purchase and reports its answer through OnPaymentCheckFinished.
/// </summary>
public abstract class AbstractPaymentCheck : MonoBehaviour
{
    public event Action<IPaymentCheckResult> OnPaymentCheckFinished;

    public abstract void Init();

    public abstract void CheckPayment(IPaymentCheckItem item);

    protected void FireOnPaymentCheckFinishedEvent(IPaymentCheckResult result)
    {
        if (OnPaymentCheckFinished != null)
        {
            OnPaymentCheckFinished(result);
        }
    }
}
