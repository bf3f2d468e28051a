// Stand-in for the OpenIAB billing plug-in (OnePF.Inventory): the store's listings and the player's unconsumed purchases.
using System.Collections.Generic;

namespace OnePF
{
    public class Inventory
    {
        private readonly Dictionary<string, SkuDetails> _skuMap = new Dictionary<string, SkuDetails>();
        private readonly Dictionary<string, Purchase> _purchaseMap = new Dictionary<string, Purchase>();

        internal void AddSkuDetails(SkuDetails details)
        {
            _skuMap[details.Sku] = details;
        }

        internal void AddPurchase(Purchase purchase)
        {
            _purchaseMap[purchase.Sku] = purchase;
        }

        /// <summary>The listing of the item, or null when the store has none.</summary>
        public SkuDetails GetSkuDetails(string sku)
        {
            SkuDetails details;
            return _skuMap.TryGetValue(sku, out details) ? details : null;
        }

        /// <summary>The unconsumed purchase of the item, or null.</summary>
        public Purchase GetPurchase(string sku)
        {
            Purchase purchase;
            return _purchaseMap.TryGetValue(sku, out purchase) ? purchase : null;
        }

        public List<string> GetAllOwnedSkus()
        {
            return new List<string>(_purchaseMap.Keys);
        }
    }
}
