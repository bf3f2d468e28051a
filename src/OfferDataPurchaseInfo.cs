using JsonObject;

/// <summary>
/// One package of an offer: its PurchaseType name, the coins and boosters (Hoop, Dolphin, Tornado
/// by position) it gives, and its discount label.
/// </summary>
public class OfferDataPurchaseInfo
{
    private const string ITEM_ID_KEY = "item_id";
    private const string COINS_KEY = "coins";
    private const string BOOSTERS_KEY = "boosters";
    private const string DISCOUNT_LABEL_KEY = "discount_label";

    public string ItemId { get; private set; }
    public int Coins { get; private set; }
    public int[] Boosters { get; private set; }
    public string DiscountLabel { get; private set; }

    public void ReadFromJson(JSON json)
    {
        ItemId = json.ToString(ITEM_ID_KEY);
        Coins = json.ToInt(COINS_KEY);
        Boosters = json.ToArray<int>(BOOSTERS_KEY);
        DiscountLabel = json.ToString(DISCOUNT_LABEL_KEY);
    }
}
