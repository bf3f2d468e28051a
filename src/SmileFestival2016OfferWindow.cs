/*
 * A payment offer window that shows a localized countdown to the offer's auto-disable end. The
 * countdown is refreshed every second and on application resume. The window closes itself once the
 * time has run out, or when the remaining time exceeds the offer's auto-disable day count.
 */
using System.Collections;
using UnityEngine;

public class SmileFestival2016OfferWindow : PaymentOfferWindow
{
    [SerializeField]
    private TextMeshController _timer;

    private OfferData _offerData;

    #region Window methods

    public override void Init(BaseOfferWindowInitData data, System.Action callback)
    {
        base.Init(data, callback);

        // The offer data is kept for the day-limit check in UpdateTimer.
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
        System.TimeSpan time = OfferUserDataHolder.GetAutoDisableTimerToEnd(_data.OfferId);
        _timer.SetText(LangManager.GetText(LangElement.SmileFestival2016OfferWindowTimer) + " " + TimerHelper.FormatTimerHours(time));

        // For example, with 3 auto-disable days, 3.5 days remaining closes the window just as zero
        // seconds would.
        if (time.TotalSeconds <= 0 || time.TotalDays > _offerData.GetAutoDisableDays())
        {
            tk2dOnCloseButtonPressed(_closeButton);
        }
    }

    #endregion

    #region Event handlers

    /// <summary>
    /// Unity calls this on pause and on resume; on resume the countdown is redrawn at once instead
    /// of waiting for the next tick.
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
