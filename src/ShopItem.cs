using JsonObject;

/// <summary>
/// One store item from Payment/OpenIabConfiguration: its SKU, the package it sells and the price
/// shown until the store answers with its own.
/// </summary>
public class ShopItem
{
    private const string ID_KEY = "id";
    private const string TYPE_KEY = "type";
    private const string DEFAULT_PRICE_KEY = "default_price";
    private const string DEFAULT_PRICE_VALUE_KEY = "default_price_value";
    private const string DEFAULT_CURRENCY_CODE_KEY = "default_currency_code";

    public string Id { get; private set; }
    public ShopTypes Type { get; private set; }
    public string DefaultPrice { get; private set; }
    public double DefaultPriceValue { get; private set; }
    public string DefaultCurrencyCode { get; private set; }

    /// <summary>
    /// The type is the ShopTypes member name, e.g. "Coins1".
    /// </summary>
    public void ReadFromJson(JSON json)
    {
        Id = json.ToString(ID_KEY);
        Type = (ShopTypes)System.Enum.Parse(typeof(ShopTypes), json.ToString(TYPE_KEY));
        DefaultPrice = json.ToString(DEFAULT_PRICE_KEY);
        DefaultPriceValue = json.ToFloat(DEFAULT_PRICE_VALUE_KEY);
        DefaultCurrencyCode = json.ToString(DEFAULT_CURRENCY_CODE_KEY);
    }
}
