/*
 * Offers entry into the special-season mode. The play button sets AppController up for that mode
 * and starts a battle. Accepting and closing both report an analytics click with the same id and
 * screen, differing only in the agree or disagree label. The play handler is hooked only while the
 * window is enabled.
 */
using UnityEngine;

public class BaseMotivationWindowSpecial : WindowWithClose
{
    [SerializeField]
    protected tk2dUIItem _playButton;

    protected override void OnEnable()
    {
        base.OnEnable();

        _playButton.OnClickUIItem += OnPlayButtonPressed;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        _playButton.OnClickUIItem -= OnPlayButtonPressed;
    }

    protected virtual void OnPlayButtonPressed(tk2dUIItem obj)
    {
        // Level 0 and the special mode key are set before StartBattle so the battle starts in that
        // mode. Analytics and closing the window follow.
        AppController.GetInstance().currentLevel = 0;
        AppController.GetInstance().SpecialMode = Constants.SPECIAL_SEASON_MODE.Key;
        AppController.GetInstance().StartBattle();

        SendStartAnalytics();
        OnWindowClose();
    }

    protected override void tk2dOnCloseButtonPressed(tk2dUIItem item)
    {
        base.tk2dOnCloseButtonPressed(item);

        // The disagree event is sent only after the base close handling has run.
        SendCloseAnalytics();
    }

    protected void SendStartAnalytics()
    {
        AnalyticsEvent analyticsEvent = new AnalyticsEvent();
        analyticsEvent.event_id = "10.30";
        analyticsEvent.event_name = Constants.SPECIAL_SEASON_MODE.Value;
        analyticsEvent.event_category = "click";
        analyticsEvent.event_label = "agree";
        analyticsEvent.screen = "special location";
        AppController.GetAnalyticsSender().SendEvent(analyticsEvent);
    }

    protected void SendCloseAnalytics()
    {
        AnalyticsEvent analyticsEvent = new AnalyticsEvent();
        analyticsEvent.event_id = "10.30";
        analyticsEvent.event_name = Constants.SPECIAL_SEASON_MODE.Value;
        analyticsEvent.event_category = "click";
        analyticsEvent.event_label = "disagree";
        analyticsEvent.screen = "special location";
        AppController.GetAnalyticsSender().SendEvent(analyticsEvent);
    }
}
