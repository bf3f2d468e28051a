/*
 * Pairs an offer's config with the player's saved start time and derives its timing, all in hours.
 * The offer is available for Duration hours after the start. It restarts once Duration plus
 * DisableTimeout hours have passed. A purchase pushes the start PurchaseTimeout hours into the
 * future, which keeps the offer unavailable until then.
 */
using System;
using JsonObject;


public class SpecialSeasonCompleteOfferData
{
    public SpecialSeasonOfferUserData UserData;
    public SpecialSeasonOfferData OfferData;

    /// <summary>
    /// Returns true when OfferStartTime changed so the caller can save it. For example, with
    /// Duration 24 and DisableTimeout 48, the offer restarts 72 h after its start.
    /// </summary>
    public bool RefreshOfferData()
    {
        if (!string.IsNullOrEmpty(UserData.OfferStartTime))
        {
            if (UserData.GetTimerFromStartTime().TotalHours >= OfferData.Duration + OfferData.DisableTimeout)
            {
                // Uses the same "yyyy.MM.dd HH:mm:ss" format throughout; it is read back in that
                // format and culture.
                UserData.OfferStartTime = DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss");
                return true;
            }
        }
        else
        {
            if (OfferData.AvaliableForNewUsers)
            {
                UserData.OfferStartTime = DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss");
                return true;
            }
        }
        return false;
    }

    public bool IsOfferAvaliable()
    {
        if (!string.IsNullOrEmpty(UserData.OfferStartTime))
        {
            var timer = UserData.GetTimerFromStartTime();
            // Elapsed time must be strictly positive, so a future start after a purchase, or an
            // unparseable string giving a zero span, returns false.
            if (timer.TotalHours > 0 && timer.TotalHours < OfferData.Duration)
            {
                return true;
            }
        }
       
        return false;
    }

    public void ReportOfferPurchased()
    {
        var purchased = DateTime.Now + new TimeSpan(OfferData.PurchaseTimeout, 0, 0);
        UserData.OfferStartTime = purchased.ToString("yyyy.MM.dd HH:mm:ss");
    }

    public bool GetToEndTimer(out TimeSpan span)
    {
        span = new TimeSpan();
        var date = UserData.GetOfferStartTime();
        if (date != new DateTime())
        {
            // The span goes negative once Duration has passed; false is returned only when the
            // start time does not parse.
            span = (date + new TimeSpan(OfferData.Duration, 0, 0)) - DateTime.Now ;
            return true;
        }
        return false;
    }
}
