// Stand-in for the OpenIAB billing plug-in (OnePF.Purchase): one bought item as the store reports it.
using System.Globalization;
using JsonObject;

namespace OnePF
{
    /// <summary>
    /// Unlike the plug-in, this stub has no constructor reading purchase JSON; with internal
    /// setters, it is filled only inside its assembly.
    /// </summary>
    public class Purchase
    {
        public string ItemType { get; internal set; } = "inapp";
        public string OrderId { get; internal set; }
        public string PackageName { get; internal set; }
        public string Sku { get; internal set; }
        public long PurchaseTime { get; internal set; }
        public int PurchaseState { get; internal set; }
        public string DeveloperPayload { get; internal set; }
        public string Token { get; internal set; }
        public string AppstoreName { get; internal set; }

        /// <summary>The purchase as JSON text.</summary>
        public string Serialize()
        {
            JSON json = new JSON();
            json.fields.Add("itemType", ItemType);
            json.fields.Add("orderId", OrderId);
            json.fields.Add("packageName", PackageName);
            json.fields.Add("sku", Sku);
            json.fields.Add("purchaseTime", PurchaseTime);
            json.fields.Add("purchaseState", PurchaseState);
            json.fields.Add("developerPayload", DeveloperPayload);
            json.fields.Add("token", Token);
            json.fields.Add("appstoreName", AppstoreName);
            return json.serialized;
        }

        public override string ToString()
        {
            return "SKU:" + Sku + ";" + Serialize();
        }
    }
}
