/*
 * Offer config read from JSON: the base purchase fields, integer hour values for the purchase
 * timeout, disable timeout and duration, and a flag that starts the offer for players with no
 * saved start time.
 */
using JsonObject;


public class SpecialSeasonOfferData : OfferWithPurchaseData
{
    private const string PURCHASETIMEOUT_KEY = "purchase_timeout";
    private const string DISABLETIMEOUT_KEY = "disable_timeout";
    private const string DURATION_KEY = "duration";
    private const string AVALIABLEFORNEWUSERS_KEY = "avaliable_for_new_users";

    public int PurchaseTimeout;
    public int DisableTimeout;
    public int Duration;
    public bool AvaliableForNewUsers;

    public override void ReadFromJson(JSON json)
    {
        // Reads the inherited fields first, including Active, which the holder checks before
        // keeping an offer.
        base.ReadFromJson(json);
        
        PurchaseTimeout = json.ToInt(PURCHASETIMEOUT_KEY);
        DisableTimeout = json.ToInt(DISABLETIMEOUT_KEY);
        Duration = json.ToInt(DURATION_KEY);
        AvaliableForNewUsers = json.ToBoolean(AVALIABLEFORNEWUSERS_KEY);
    }
}
