using System;
using System.Collections.Generic;
using JsonObject;

/// <summary>
/// What the player did with an offer: bought it (and when), shared it, and when it was shown.
/// Saved per offer id by PlayerPrefsSaver through ReadFromJson and ToJsonObject.
/// </summary>
public class BaseUserOfferData
{
    private const string IS_PURCHASED_KEY = "is_purchased";
    private const string IS_SHARED_KEY = "is_shared";
    private const string PURCHASE_TIME_KEY = "purchase_time";
    private const string SHOW_TIMES_KEY = "show_times";

    private string _purchaseTime;
    private List<string> _showTimes = new List<string>();

    public bool IsOfferPurchased { get; private set; }
    public bool IsOfferShared { get; set; }

    public virtual void ReadFromJson(JSON json)
    {
        IsOfferPurchased = json.ToBoolean(IS_PURCHASED_KEY);
        IsOfferShared = json.ToBoolean(IS_SHARED_KEY);
        _purchaseTime = json.ToString(PURCHASE_TIME_KEY);
        _showTimes = new List<string>(json.ToArray<string>(SHOW_TIMES_KEY));
    }

    public virtual JSON ToJsonObject()
    {
        JSON json = new JSON();
        json.fields.Add(IS_PURCHASED_KEY, IsOfferPurchased);
        json.fields.Add(IS_SHARED_KEY, IsOfferShared);
        json.fields.Add(PURCHASE_TIME_KEY, _purchaseTime ?? string.Empty);
        json.fields.Add(SHOW_TIMES_KEY, _showTimes.ToArray());
        return json;
    }

    /// <summary>
    /// Returns true when the data changed and must be saved.
    /// </summary>
    public virtual bool ReportOfferVisited(OfferData data)
    {
        return false;
    }

    public virtual void ReportOfferPurchased(OfferData data)
    {
        IsOfferPurchased = true;
        _purchaseTime = DateTime.Now.ToString(OfferData.DATE_FORMAT);
    }

    /// <summary>
    /// A bought offer rests for the offer's days timeout.
    /// </summary>
    public virtual bool IsOfferAvaliable(DateTime time, OfferData data)
    {
        if (IsOfferPurchased && !string.IsNullOrEmpty(_purchaseTime))
        {
            return (time - ParseTime(_purchaseTime)).TotalDays >= data.GetDaysTimeout();
        }
        return true;
    }

    /// <summary>
    /// Without an auto-disable period the offer runs until its end date.
    /// </summary>
    public virtual TimeSpan GetAutoDisableTimerToEnd(DateTime time, OfferData data, float autoDisableDays, int autoEnableDays)
    {
        return data.GetEndTime() - time;
    }

    public void AddOfferShowDateTime(DateTime time)
    {
        _showTimes.Add(time.ToString(OfferData.DATE_FORMAT));
    }

    /// <summary>
    /// Forgets shows older than the given number of days; true when any was removed.
    /// </summary>
    public bool ClearOldPreviousShows(DateTime time, int days)
    {
        return _showTimes.RemoveAll(x => (time - ParseTime(x)).TotalDays > days) > 0;
    }

    protected static DateTime ParseTime(string text)
    {
        return DateTime.ParseExact(text, OfferData.DATE_FORMAT, null);
    }
}
