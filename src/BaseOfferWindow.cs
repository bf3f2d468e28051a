using System;

/// <summary>
/// Base of the offer windows opened from the offers data or from an offer's map button.
/// </summary>
public abstract class BaseOfferWindow : WindowWithClose
{
    protected BaseOfferWindowInitData _data;
    protected Action _callback;

    /// <summary>
    /// The callback is the subclasses' to run when they close.
    /// </summary>
    public virtual void Init(BaseOfferWindowInitData data, Action callback = null)
    {
        _data = data;
        _callback = callback;
    }

    /// <summary>
    /// The offer's screen view, named after the offer as transactions are.
    /// </summary>
    protected void SendViewStoreData(PurchaseType type)
    {
        AnalyticsEvent analyticsEvent = new AnalyticsEvent();
        analyticsEvent.event_id = "6.3";
        analyticsEvent.event_name = "view store";
        analyticsEvent.event_category = "screen view";
        analyticsEvent.event_label = AnalyticsSender.GetTransactionStart(type);
        analyticsEvent.location_category = type.ToString();
        analyticsEvent.screen = _data.OfferId;
        AppController.GetInstance().AnalyticsSender.SendEvent(analyticsEvent);
    }
}
