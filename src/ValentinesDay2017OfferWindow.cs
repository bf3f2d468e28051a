/*
 * A payment offer window that shows the time left until the offer's end time. The time is updated
 * every second and on resume, and the window closes itself once that time is no longer positive.
 */
using System.Collections;
using UnityEngine;

public class ValentinesDay2017OfferWindow : PaymentOfferWindow
{
    [SerializeField]
    private TextMeshController _timer;

    private OfferData _offerData;

    #region Window methods

    public override void Init(BaseOfferWindowInitData data, System.Action callback)
    {
        base.Init(data, callback);

        // The offer data is cached here because UpdateTimer reads its end time every second.
        _offerData = OfferUserDataHolder.GetOfferData(_data.OfferId);
        StartCoroutine(TimerCoroutine());
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        StopAllCoroutines();
    }

    protected override void CloseWithEvent()
    {
        base.CloseWithEvent();

        if (_callback != null)
        {
            _callback();
        }
    }

    #endregion

    #region UI

    private IEnumerator TimerCoroutine()
    {
        while (true)
        {
            UpdateTimer();
            yield return new WaitForSeconds(1f);
        }
    }

    private void UpdateTimer()
    {
        // The time left is counted to GetEndTime, so it is negative once the offer has ended.
        System.TimeSpan time = _offerData.GetEndTime().Subtract(System.DateTime.Now);
        _timer.SetText(TimerHelper.FormatTimer(time));

        // At or past the end, the window closes through the close-button handler.
        if (time.TotalSeconds <= 0)
        {
            tk2dOnCloseButtonPressed(_closeButton);
        }
    }

    #endregion

    #region Event handlers

    /// <summary>
    /// Resuming redraws the timer immediately instead of at the next one-second tick.
    /// </summary>
    private void OnApplicationPause(bool isPaused)
    {
        if (!isPaused)
        {
            UpdateTimer();
        }
    }

    #endregion
}
