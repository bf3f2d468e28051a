using System.Reflection;

/// <summary>
/// One event for the event tracker. Its public fields are the tracker's fields, sent under their
/// own names; AnalyticsSender fills the device, level and profile ones. CurrencyCode and RealPrice
/// are for the attribution service only.
/// </summary>
public class AnalyticsEvent : IAnalycicsObject
{
    public string event_id;
    public string event_name;
    public string event_category;
    public string event_label;
    public int event_value;
    public int event_count;
    public string screen;

    public int coin_operations;
    public int item_operations;
    public int value2;
    public int value3;
    public int value4;
    public int value5;
    public int value6;
    public string text1;
    public string text2;
    public string text3;

    public int level;
    public string level_label;
    public int max_level;
    public int game_count;
    public string location_category;
    public string location_mode;
    public int location_star_total;

    public string environment;
    public string idfv_gadid;
    public string android_id;
    public string app_version;
    public string device_language;
    public string device_manufacturer;
    public string device_model;
    public int device_network;
    public string device_root;
    public string screen_resolution;
    public string os_version;
    public string install_time;

    public string uid;
    public string auth_platform;
    public int user_friends_app;
    public int user_friends_invitable;
    public int user_friends_total;
    public string user_city_app;
    public int user_age_app;
    public string user_country_app;
    public string user_gender_app;

    public string CurrencyCode { get; set; }
    public double RealPrice { get; set; }

    /// <summary>
    /// The fields that are set: strings that are not null, and every number.
    /// </summary>
    public string ToJsonString()
    {
        JsonObject.JSON json = new JsonObject.JSON();
        foreach (FieldInfo field in typeof(AnalyticsEvent).GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            object value = field.GetValue(this);
            if (value != null)
            {
                json.fields.Add(field.Name, value);
            }
        }
        return json.serialized;
    }

    /// <summary>
    /// A buy button was pressed (6.4): the package, what it gives, and the screen it was bought
    /// from. The reason labels the transaction events that follow.
    /// </summary>
    public static AnalyticsEvent GetClickBuy(string label, PurchaseType type, string referrer, TransactionReason reason)
    {
        AppController app = AppController.GetInstance();
        AnalyticsSender.Reason = reason;

        AnalyticsEvent ev = new AnalyticsEvent();
        ev.event_id = "6.4";
        ev.event_name = "click buy";
        ev.event_category = "transaction";
        ev.event_label = label;
        ev.screen = referrer;
        ev.location_category = type.ToString();
        ev.event_count = app.AnalyticsSender.GetOutTransactionId();
        ev.event_value = (int)(app.PaymentController.GetDefaultPrice(type) * 100);
        ev.value3 = UserDataHolder.GetCoinsFromPurchaseType(type);
        ev.text1 = app.PaymentController.GetPurchaseId(type);
        ev.text2 = AnalyticsSender.GetTransactionStart(type);
        return ev;
    }
}
