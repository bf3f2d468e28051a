// Stand-in for the OpenIAB billing plug-in (OnePF.SkuDetails): the store's listing of one item and its price.
using JsonObject;

namespace OnePF
{
    /// <summary>
    /// Unlike the plug-in, this stub has no constructor parsing listing JSON; with internal
    /// setters, only its assembly fills it.
    /// </summary>
    public class SkuDetails
    {
        public string ItemType { get; internal set; } = "inapp";
        public string Sku { get; internal set; }
        public string Type { get; internal set; } = "inapp";
        public string Price { get; internal set; }
        public string Title { get; internal set; }
        public string Description { get; internal set; }
        public string PriceValue { get; internal set; }
        public string CurrencyCode { get; internal set; }

        /// <summary>The listing as JSON text.</summary>
        public string Json
        {
            get
            {
                JSON json = new JSON();
                json.fields.Add("productId", Sku);
                json.fields.Add("type", Type);
                json.fields.Add("price", Price);
                json.fields.Add("price_currency_code", CurrencyCode);
                json.fields.Add("title", Title);
                json.fields.Add("description", Description);
                return json.serialized;
            }
        }

        public override string ToString()
        {
            return string.Format("[SkuDetails: type = {0}, SKU = {1}, title = {2}, price = {3}, description = {4}, priceValue={5}, currency={6}]",
                ItemType, Sku, Title, Price, Description, PriceValue, CurrencyCode);
        }
    }
}
