using System;
using JsonObject;

/// <summary>
/// Player data of an offer that shows for its auto-disable days from the player's first visit,
/// then switches off.
/// </summary>
public class AutoDisableUserOfferData : BaseUserOfferData
{
    private const string FIRST_VISIT_TIME_KEY = "first_visit_time";

    /// <summary>
    /// "yyyy.MM.dd HH:mm:ss"; empty until the first visit. May lie ahead after a purchase, which
    /// keeps the offer off until then.
    /// </summary>
    public string FirstVisitTime { get; set; }

    public override void ReadFromJson(JSON json)
    {
        base.ReadFromJson(json);
        FirstVisitTime = json.ToString(FIRST_VISIT_TIME_KEY);
    }

    public override JSON ToJsonObject()
    {
        JSON json = base.ToJsonObject();
        json.fields.Add(FIRST_VISIT_TIME_KEY, FirstVisitTime ?? string.Empty);
        return json;
    }

    public override bool ReportOfferVisited(OfferData data)
    {
        if (string.IsNullOrEmpty(FirstVisitTime))
        {
            FirstVisitTime = DateTime.Now.ToString(OfferData.DATE_FORMAT);
            return true;
        }
        return false;
    }

    public TimeSpan GetAutoDisableTimerFromStart(DateTime time)
    {
        if (string.IsNullOrEmpty(FirstVisitTime))
        {
            return TimeSpan.Zero;
        }
        return time - ParseTime(FirstVisitTime);
    }

    public override TimeSpan GetAutoDisableTimerToEnd(DateTime time, OfferData data, float autoDisableDays, int autoEnableDays)
    {
        return TimeSpan.FromDays(autoDisableDays) - GetAutoDisableTimerFromStart(time);
    }

    /// <summary>
    /// On while the time left runs from the full period down to zero.
    /// </summary>
    public override bool IsOfferAvaliable(DateTime time, OfferData data)
    {
        TimeSpan left = GetAutoDisableTimerToEnd(time, data, data.GetAutoDisableDays(), data.GetAutoEnableDays());
        return base.IsOfferAvaliable(time, data) && left.TotalSeconds > 0 && left.TotalDays <= data.GetAutoDisableDays();
    }
}
