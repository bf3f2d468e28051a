/*
 * A payment offer window with a days-and-time countdown to the offer's auto-disable end. Update
 * redraws it about once a second, optionally wrapped in a localized pattern.
 */
using UnityEngine;

public class TimerOfferWindow : PaymentOfferWindow
{
    #region Members

    [SerializeField]
    private TextMeshController                  _timerText;
    [SerializeField]
    private MultipleRendererCenterFormatter     _timerParentCenterFormatter;

    /// <summary>
    /// Seconds gathered since the last redraw.
    /// </summary>
    private float                               _timer;

    [SerializeField]
    private bool hasTimerPattern = false;
    [SerializeField]
    private LangElement timerPattern;

    #endregion

    #region Window methods

    public override void Init(BaseOfferWindowInitData data, System.Action callback)
    {
        base.Init(data, callback);
        RefreshTimer();

        if (_timerParentCenterFormatter != null)
        {
            // Re-centres the timer once its first text is set.
            _timerParentCenterFormatter.FormatCenter();
        }
    }

    #endregion

    private void RefreshTimer()
    {
        // With no pattern, "{0}" shows the bare timer; a localized pattern must contain {0}.
        string pattern = (hasTimerPattern) ? LangManager.GetText(timerPattern) : "{0}";
        string timerValue = TimerHelper.FormatTimerDaysAndTime(OfferUserDataHolder.GetAutoDisableTimerToEnd(_data.OfferId));
        string timer = string.Format(pattern, timerValue);

        _timerText.Text = timer;
        _timerText.Commit();
    }

    private void Update()
    {
        if (_timer < 1)
        {
            _timer += Time.deltaTime;
        }
        else
        {
            // Drops only the whole seconds, so 1.02 becomes 0.02 and redraws stay close to one
            // second apart.
            _timer -= (int)_timer;
            RefreshTimer();
        }
    }
}
