// Stand-in for the OpenIAB billing plug-in (OnePF.OpenIAB): a store that answers UNPAID. It lists prices and owned items, and every purchase fails as not paid, except one a test has set paid with SetPaidForTest.
using System;
using System.Collections.Generic;
using System.IO;
using JsonObject;
using StubsCommon;
using UnityEngine;

namespace OnePF
{
    public static class OpenIAB
    {
        /// <summary>Google Play's answer code for a purchase the user did not complete.</summary>
        public const int USER_CANCELED = 1;

        /// <summary>The store's price list: a JSON file named by this variable, else the game's own shop configuration.</summary>
        public const string CatalogueVariable = "OPENIAB_CATALOGUE";

        private const string GameCatalogue = "Payment/OpenIabConfiguration";

        private static readonly Dictionary<string, Dictionary<string, string>> _skuMap = new Dictionary<string, Dictionary<string, string>>();
        private static readonly Dictionary<string, Purchase> _owned = new Dictionary<string, Purchase>();
        private static readonly HashSet<string> _paidForTest = new HashSet<string>();
        private static bool _initialized;
        private static int _orderNumber;

        /// <summary>Tests only: the next purchase of this SKU is paid. There is no other way to pay.</summary>
        public static void SetPaidForTest(string sku)
        {
            _paidForTest.Add(sku);
        }

        public static void mapSku(string sku, string storeName, string storeSku)
        {
            Dictionary<string, string> stores;
            if (!_skuMap.TryGetValue(sku, out stores))
            {
                stores = new Dictionary<string, string>();
                _skuMap[sku] = stores;
            }
            stores[storeName] = storeSku;
        }

        /// <summary>Connects to the store; billingSupportedEvent follows on the next frame.</summary>
        public static void init(Options options)
        {
            Print("init, verify mode " + options.verifyMode);
            _initialized = true;
            NextFrame.Post(OpenIABEventManager.RaiseBillingSupported);
        }

        public static void unbindService()
        {
            _initialized = false;
        }

        /// <summary>Answers with the store's listing of the mapped SKUs asked for, and the unconsumed purchases.</summary>
        public static void queryInventory(string[] skus)
        {
            Print("queryInventory " + string.Join(", ", skus));
            if (!_initialized)
            {
                NextFrame.Post(() => OpenIABEventManager.RaiseQueryInventoryFailed("Billing service is not connected"));
                return;
            }
            Inventory inventory = new Inventory();
            Dictionary<string, JSON> catalogue = LoadCatalogue();
            foreach (string sku in skus)
            {
                JSON entry;
                if (_skuMap.ContainsKey(sku) && catalogue.TryGetValue(StoreSku(sku), out entry))
                {
                    inventory.AddSkuDetails(new SkuDetails
                    {
                        Sku = sku,
                        Title = entry.ToString("type"),
                        Description = entry.ToString("type"),
                        Price = entry.ToString("default_price"),
                        PriceValue = entry.ToString("default_price_value"),
                        CurrencyCode = entry.ToString("default_currency_code")
                    });
                }
            }
            foreach (Purchase purchase in _owned.Values)
            {
                inventory.AddPurchase(purchase);
            }
            NextFrame.Post(() => OpenIABEventManager.RaiseQueryInventorySucceeded(inventory));
        }

        /// <summary>Not paid: purchaseFailedEvent (user cancelled). Paid only when a test set it with SetPaidForTest.</summary>
        public static void purchaseProduct(string sku, string developerPayload = "")
        {
            if (!_initialized)
            {
                Print("purchaseProduct " + sku + ": billing not connected");
                NextFrame.Post(() => OpenIABEventManager.RaisePurchaseFailed(-1, "Billing service is not connected"));
                return;
            }
            if (!_paidForTest.Remove(sku))
            {
                Print("purchaseProduct " + sku + ": not paid");
                NextFrame.Post(() => OpenIABEventManager.RaisePurchaseFailed(USER_CANCELED, "User canceled: the purchase was not paid"));
                return;
            }
            _orderNumber++;
            Purchase purchase = new Purchase
            {
                Sku = sku,
                OrderId = string.Format("GPA.0000-0000-0000-{0:D5}", _orderNumber),
                Token = Guid.NewGuid().ToString("N"),
                PurchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                DeveloperPayload = developerPayload,
                AppstoreName = OpenIAB_Android.STORE_GOOGLE
            };
            _owned[sku] = purchase;
            Print("purchaseProduct " + sku + ": paid (set by a test), order " + purchase.OrderId);
            NextFrame.Post(() => OpenIABEventManager.RaisePurchaseSucceeded(purchase));
        }

        /// <summary>Uses up an owned purchase so that the item can be bought again.</summary>
        public static void consumeProduct(Purchase purchase)
        {
            Purchase owned;
            if (purchase != null && _owned.TryGetValue(purchase.Sku, out owned) && owned.Token == purchase.Token)
            {
                _owned.Remove(purchase.Sku);
                Print("consumeProduct " + purchase.Sku);
                NextFrame.Post(() => OpenIABEventManager.RaiseConsumePurchaseSucceeded(purchase));
                return;
            }
            Print("consumeProduct " + (purchase == null ? "null" : purchase.Sku) + ": not owned");
            NextFrame.Post(() => OpenIABEventManager.RaiseConsumePurchaseFailed("Item not owned"));
        }

        private static string StoreSku(string sku)
        {
            string storeSku;
            return _skuMap[sku].TryGetValue(OpenIAB_Android.STORE_GOOGLE, out storeSku) ? storeSku : sku;
        }

        /// <summary>The store's items by SKU: "items" of { "id", "type", "default_price", "default_price_value", "default_currency_code" }.</summary>
        private static Dictionary<string, JSON> LoadCatalogue()
        {
            Dictionary<string, JSON> items = new Dictionary<string, JSON>();
            string text = null;
            string path = Environment.GetEnvironmentVariable(CatalogueVariable);
            if (!string.IsNullOrEmpty(path))
            {
                text = File.ReadAllText(path);
            }
            else
            {
                TextAsset asset = Resources.Load<TextAsset>(GameCatalogue);
                text = asset != null ? asset.text : null;
            }
            if (text == null)
            {
                return items;
            }
            foreach (JSON item in new JSON(text).ToArray<JSON>("items"))
            {
                items[item.ToString("id")] = item;
            }
            return items;
        }

        private static void Print(string line)
        {
            Console.Error.WriteLine("[OpenIAB] " + line);
        }
    }
}
