/*
 * The player's saved state for one offer: a start time string in "yyyy.MM.dd HH:mm:ss" format,
 * written to and read from JSON. Parsing uses that exact format with a null provider, which means
 * the current culture. If parsing fails, elapsed time is zero and the start is the default
 * DateTime, which callers treat as no start.
 */
using System;
using System.Globalization;

using JsonObject;


public class SpecialSeasonOfferUserData
{
    private const string OFFER_START_TIME = "offer_start_time";
    public string OfferStartTime;

    public void ReadFromJson(JSON json)
    {
        OfferStartTime = json.ToString(OFFER_START_TIME);
    }

    public JSON ToJsonObject()
    {
        var returningJson = new JSON();

        returningJson.fields.Add(OFFER_START_TIME,OfferStartTime);

        return returningJson;
    }

    /// <summary>
    /// For example, a saved time of 10:00 and a now of 13:30 gives 3.5 h; a saved time later than
    /// now gives a negative span.
    /// </summary>
    public TimeSpan GetTimerFromStartTime(DateTime now)
    {
        DateTime saved;
        var outval = DateTime.TryParseExact(OfferStartTime, "yyyy.MM.dd HH:mm:ss", null, DateTimeStyles.None, out saved);
        if (outval)
        {
            return now - saved;
        }
        return new TimeSpan();
    }

    public TimeSpan GetTimerFromStartTime()
    {
        return GetTimerFromStartTime(DateTime.Now);
    }

    public DateTime GetOfferStartTime()
    {
        DateTime saved;
        var outval = DateTime.TryParseExact(OfferStartTime, "yyyy.MM.dd HH:mm:ss", null, DateTimeStyles.None, out saved);
        if (outval)
        {
            return saved;
        }
        return new DateTime();
    }
}
