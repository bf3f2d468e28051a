/*
 * Wraps OpenIAB as a BaseShopController. TryInit reads "Payment/OpenIabConfiguration", maps each
 * item id as the same SKU on the Google, Amazon and iOS stores, adds a PaymentChecker and starts
 * billing setup. Once billing is supported, an inventory query caches SkuDetails in AllItems and
 * sends owned purchases to verification. A passed check, or a ConsumptionStateError, leads to
 * consumption, and only the consume callback raises OnItemPurchaseSucceded with the stored check
 * result. Failed checks raise OnItemCheckFailed, every check result is sent to analytics, and
 * logging stays silent unless _debug is true.
 */
using System;
using System.Collections.Generic;
using OnePF;
using JsonObject;
using System.Linq;
using PlatformData;
using UnityEngine;

public class OpenIABShopController : BaseShopController
{
    #region Data

    /// <summary>
    /// All items from configuration
    /// </summary>
    private List<ShopItem> Items;
    private List<ItemStore> Stores;

    /// <summary>
    /// Item ids in configuration order, passed to queryInventory.
    /// </summary>
    private string[] _sku;
    /// <summary>
    /// Guards the one-time configuration read, checker setup and SKU mapping, so later TryInit
    /// calls only retry billing initialization.
    /// </summary>
    private bool _skuMapped;

    /// <summary>
    /// Set when OpenIAB.init is called and cleared by either billing callback; QueryInventory and
    /// RestorePurchases refuse to run while it is set.
    /// </summary>
    private bool _isInitInProcess;
    /// <summary>
    /// Becomes true only on billingSupportedEvent and gates purchasing, querying and restoring.
    /// </summary>
    private bool _isSupported;
    private string _purchaseError;
    /// <summary>
    /// The item from the last PurchaseItem call; purchase and consume failures are reported against
    /// it.
    /// </summary>
    private ShopTypes _currentItem;
    /// <summary>
    /// The last purchase from purchaseSucceededEvent, passed along when consumption fails.
    /// </summary>
    private Purchase _currentPurchase;
    private PaymentChecker _paymentChecker;

    /// <summary>
    /// Check results kept until the consume callback for the same product id claims them.
    /// </summary>
    private List<IPaymentCheckResult> _checkedPayments;

    private bool _debug = false;

    /// <summary>
    /// Filled by onQueryInventorySucceeded; a null value means the store returned no details for
    /// that SKU.
    /// </summary>
    public Dictionary<string, OnePF.SkuDetails> AllItems { get; private set; }

    #endregion

    #region Unity Default


    #endregion

    #region Public Method

    private void ReadJson()
    {
        Stores = new List<ItemStore>();
        Items = new List<ShopItem>();
        string json = Resources.Load<TextAsset>("Payment/OpenIabConfiguration").text;
        JSON jObj = new JSON(json);

        JSON[] stores = jObj.ToArray<JSON>("stores");
        foreach(JSON jShops in stores)
        {
            ItemStore store = new ItemStore();
            store.ReadFromJson(jShops);
            Stores.Add(store);
        }

        JSON[] items = jObj.ToArray<JSON>("items");
        foreach (JSON jItems in items)
        {
            ShopItem item = new ShopItem();
            item.ReadFromJson(jItems);
            Items.Add(item);
        }
    }

    public override void TryInit()
    {
        if (!_skuMapped)
        {
            ReadJson();
            // The checker is added to this GameObject, so it shares the object's DontDestroyOnLoad
            // lifetime.
            _paymentChecker = gameObject.AddComponent<PaymentChecker>();
            _paymentChecker.Init();
            _paymentChecker.OnPaymentCheckFinished += _paymentChecker_OnPaymentCheckFinished;
            _checkedPayments = new List<IPaymentCheckResult>();
            _sku = new string[Items.Count];
            AllItems = new Dictionary<string, OnePF.SkuDetails>(Items.Count);
            for (int i = 0; i < Items.Count; i++)
            {
                // Each item id is used unchanged as the SKU for every store.
                OpenIAB.mapSku(Items[i].Id, OpenIAB_Android.STORE_GOOGLE, Items[i].Id);
                OpenIAB.mapSku(Items[i].Id, OpenIAB_Android.STORE_AMAZON, Items[i].Id);
                OpenIAB.mapSku(Items[i].Id, OpenIAB_iOS.STORE, Items[i].Id);
                _sku[i] = Items[i].Id;
            }
            _skuMapped = true;
        }

        // Runs only when no init is pending and billing is not confirmed, so a call after
        // billingNotSupportedEvent retries OpenIAB.init.
        if (!_isInitInProcess && !_isSupported)
        {
            Options options = new Options();
            options.verifyMode = OptionsVerifyMode.VERIFY_EVERYTHING;
            foreach(ItemStore store in Stores)
            {
                switch(store.Type)
                {
                    case StoreTypes.Android:
                        {
                            options.storeKeys.Add(OpenIAB_Android.STORE_GOOGLE, store.PublicKey);
                            break;
                        }
                }
            }
            OpenIAB.init(options);
            _isInitInProcess = true;
        }
    }

    /// <summary>
    /// Purchase item with type
    /// </summary>
    /// <param name="type">Item type</param>
    public override void PurchaseItem(ShopTypes type)
    {
        // Ignored until billing is supported; the outcome arrives through onPurchaseSucceded or
        // onPurchaseFailed.
        if (!_isSupported)
        {
            return;
        }

        // The first configured item with this type supplies the SKU, with an empty developer
        // payload; unknown types do nothing.
        if (Items.Any(x => x.Type == type))
        {
            ShopItem key = Items.FirstOrDefault(x => x.Type == type);
            if (key != null)
            {
                _currentItem = type;
                OpenIAB.purchaseProduct(key.Id, string.Empty);
            } else
            {
                LogError("Unknown shop type: " + type);
            }
        }
    }

    public override void QueryInventory()
    {
        if (!_isSupported)
        {
            LogError("ShopController.LoadPrices: Payment system NOT SUPPORTED!");
            return;
        }

        if (_isInitInProcess)
        {
            LogError("ShopController.LoadPrices: Init in process");
            return;
        }

        // Queries only while the cache is empty, so prices are fetched once, whereas
        // RestorePurchases queries every time.
        if (AllItems.Count == 0)
        {
            OpenIAB.queryInventory(_sku);
        }
    }

    /// <summary>
    /// Returns empty until AllItems exists, that is, before TryInit, even though the id comes from
    /// the configuration.
    /// </summary>
    public override string GetIdForItem(ShopTypes type)
    {
        string itemKey = string.Empty;
        if (AllItems != null)
        {
            foreach(ShopItem item in Items)
            {
                if (item.Type != type)
                {
                    continue;
                }
                return item.Id;
            }
        }
        return itemKey;
    }

    public override string GetPriceForItem(ShopTypes type)
    {
        string price = string.Empty;
        if (AllItems != null)
        {
            foreach (ShopItem item in Items)
            {
                // Skips SKUs without cached details, so the result stays empty until an inventory
                // query has succeeded.
                if (item.Type != type || !AllItems.ContainsKey(item.Id) || AllItems[item.Id] == null)
                {
                    continue;
                }
                price = AllItems[item.Id].Price;
                break;
            }
        }
        return price;
    }

    public override double GetPriceValueForItem(ShopTypes type)
    {
        double value = 0;
        if (AllItems != null)
        {
            foreach (ShopItem item in Items)
            {
                if (item.Type != type || !AllItems.ContainsKey(item.Id) || AllItems[item.Id] == null)
                {
                    continue;
                }
                // The loop does not break, so if several items share the type, the last match
                // decides the value. A failed parse leaves 0.
                if (!double.TryParse(AllItems[item.Id].PriceValue, out value))
                {
                    LogError(string.Format("cannot parse price for item {0}, priceValue: {1}", item.Id, AllItems[item.Id].PriceValue));
                }
            }
        }
        return value;
    }

    public override string GetCurrencyCodeForItem(ShopTypes type)
    {
        string currency = string.Empty;
        if (AllItems != null)
        {
            foreach (ShopItem item in Items)
            {
                if (item.Type != type || !AllItems.ContainsKey(item.Id) || AllItems[item.Id] == null)
                {
                    continue;
                }
                return AllItems[item.Id].CurrencyCode;
            }
        }
       
        return currency;
    }

    /// <summary>
    /// Read straight from the configuration, so the default getters need TryInit to have loaded
    /// Items but no store query.
    /// </summary>
    public override string GetDefaultPriceForItem(ShopTypes type)
    {
        foreach (ShopItem item in Items)
        {
            if (item.Type != type)
            {
                continue;
            }
            return item.DefaultPrice;
        }
        return string.Empty;
    }

    public override double GetDefaultPriceValueForItem(ShopTypes type)
    {
        foreach (ShopItem item in Items)
        {
            if (item.Type != type)
            {
                continue;
            }
            return item.DefaultPriceValue;
        }
        return 0;
    }

    public override string GetDefaultCurrencyCodeForItem(ShopTypes type)
    {
        foreach (ShopItem item in Items)
        {
            if (item.Type != type)
            {
                continue;
            }
            return item.DefaultCurrencyCode;
        }
        return string.Empty;
    }

    public override bool RestorePurchases()
    {
        if (!_isSupported)
        {
            LogError("ShopController.LoadPrices: Payment system NOT SUPPORTED!");
        } else if (_isInitInProcess)
        {
            LogError("ShopController.LoadPrices: Init in process");
        } else
        {
            OpenIAB.queryInventory(_sku);
            return true;
        }
        return false;
    }

    public override bool IsRestoreAvaliable()
    {
        // Restore is offered only in the editor and on Android.
        if (Application.isEditor || Application.platform == RuntimePlatform.Android)
        {
            return true;
        }
        return false;
    }

    #endregion

    #region Private Method

    private void Awake()
    {
        // Keeps the controller and its OpenIAB subscriptions alive across scene loads; OnDestroy
        // removes the same handlers.
        DontDestroyOnLoad(gameObject);
        // subscribe to all events at once
        OpenIABEventManager.billingSupportedEvent += onBillingSupported;
        OpenIABEventManager.billingNotSupportedEvent += onBillingNotSupported;
        OpenIABEventManager.queryInventorySucceededEvent += onQueryInventorySucceeded;
        OpenIABEventManager.queryInventoryFailedEvent += onQueryInventoryFailed;
        OpenIABEventManager.purchaseSucceededEvent += onPurchaseSucceded;
        OpenIABEventManager.purchaseFailedEvent += onPurchaseFailed;
        OpenIABEventManager.consumePurchaseSucceededEvent += onConsumePurchaseSucceeded;
        OpenIABEventManager.consumePurchaseFailedEvent += onConsumePurchaseFailed;
        OpenIABEventManager.transactionRestoredEvent += onTransactionRestored;
        OpenIABEventManager.restoreSucceededEvent += onRestoreSucceeded;
        OpenIABEventManager.restoreFailedEvent += onRestoreFailed;
    }

    private void OnDestroy()
    {
        // stop listening to events
        OpenIABEventManager.billingSupportedEvent -= onBillingSupported;
        OpenIABEventManager.billingNotSupportedEvent -= onBillingNotSupported;
        OpenIABEventManager.queryInventorySucceededEvent -= onQueryInventorySucceeded;
        OpenIABEventManager.queryInventoryFailedEvent -= onQueryInventoryFailed;
        OpenIABEventManager.purchaseSucceededEvent -= onPurchaseSucceded;
        OpenIABEventManager.purchaseFailedEvent -= onPurchaseFailed;
        OpenIABEventManager.consumePurchaseSucceededEvent -= onConsumePurchaseSucceeded;
        OpenIABEventManager.consumePurchaseFailedEvent -= onConsumePurchaseFailed;
        OpenIABEventManager.transactionRestoredEvent -= onTransactionRestored;
        OpenIABEventManager.restoreSucceededEvent -= onRestoreSucceeded;
        OpenIABEventManager.restoreFailedEvent -= onRestoreFailed;
        OpenIAB.unbindService();
    }

    /// <summary>
    /// Returns the configured default price value for the purchase's SKU, or 0 for an unknown SKU.
    /// This value is the price handed to the check item.
    /// </summary>
    private float GetDefaultPriceForPurchase(Purchase purchase)
    {
        foreach(ShopItem item in Items)
        {
            if (purchase.Sku == item.Id)
            {
                return (float)item.DefaultPriceValue;
            }
        }
        return 0.0f;

    }

    private PurchaseType GetPuchaseTypeForPurchase(Purchase purchase)
    {
        foreach(ShopItem item in Items)
        {
            if (purchase.Sku == item.Id)
            {
                return GetPurchaseTypeFromShopType(item.Type);
            }
        }
        return PurchaseType.Undefined;
    }

    /// <summary>
    /// Adds details only for SKUs not yet cached, so a later query never overwrites earlier
    /// entries; null details are stored as well.
    /// </summary>
    private void onQueryInventorySucceeded(Inventory inventory)
    {
        if (inventory == null)
        {
            Log("onQueryInventorySucceeded: inventory is null");
            return;
        }
        foreach(string key in _sku)
        {
            if (!AllItems.ContainsKey(key))
            {
                AllItems.Add(key, inventory.GetSkuDetails(key));
                if (inventory.GetSkuDetails(key) == null)
                {
                    Log(string.Format("inventory.GetSkuDetails({0}) is Null", key));
                } else
                {
                    Log(inventory.GetSkuDetails(key).ToString());
                }
            }
        }
        // check if you have purchased something
        List<string> owned = inventory.GetAllOwnedSkus();
        Log("Query inventory succeeded: " + inventory);
        // Every owned SKU goes through verification again, and those that pass are consumed and
        // then delivered through OnItemPurchaseSucceded.
        foreach(string sku in owned)
        {
            Purchase purchase = inventory.GetPurchase(sku);
            OpenIabPaymentCheckItem item = new OpenIabPaymentCheckItem(inventory.GetPurchase(sku), GetDefaultPriceForPurchase(purchase), GetPuchaseTypeForPurchase(purchase));
            _paymentChecker.CheckPayment(item);
            Log("==> Purchase restored: " + sku);
        }
        FireOnQureyInventoryFinished(true);
    }

    private void onBillingSupported()
    {
        // _isInitInProcess is cleared before QueryInventory runs, because that method refuses to
        // work while init is pending.
        _isSupported = true;
        _isInitInProcess = false;
        QueryInventory();
    }

    private void onBillingNotSupported(string error)
    {
        LogWarning("ShopController. Billing not supported: " + error);
        _isInitInProcess = false;
        _isSupported = false;
        _purchaseError = error;
    }

    private void onQueryInventoryFailed(string error)
    {
        LogWarning("Query inventory failed: " + error);
        FireOnQureyInventoryFinished(false);
    }

    private void onPurchaseSucceded(Purchase purchase)
    {
        Log("purchase success");
        // Kept so that a later consume failure can report this purchase.
        _currentPurchase = purchase;
        OpenIabPaymentCheckItem item = new OpenIabPaymentCheckItem(purchase, GetDefaultPriceForPurchase(purchase), GetPuchaseTypeForPurchase(purchase));
        _paymentChecker.CheckPayment(item);
    }

    private void _paymentChecker_OnPaymentCheckFinished(IPaymentCheckResult checkResult)
    {
        Log("check payment finished");
        OpenIabPaymentCheckItem checkItem = checkResult.GetItem() as OpenIabPaymentCheckItem;
        // Every result is kept, including failed ones; only a matching consume callback removes
        // one.
        _checkedPayments.Add(checkResult);

        if (checkItem != null)
        {
            // ConsumptionStateError is treated like success and consumed. Other codes raise
            // OnItemCheckFailed for the first configured item with that SKU.
            if (checkResult.GetCode() == PaymentCheckResultCode.Success || checkResult.GetCode() == PaymentCheckResultCode.ConsumptionStateError)
            {
                Log("check success - start consume!");
                OpenIAB.consumeProduct(checkItem.GetPurchase());
            }else{
                Log("check failed - " + checkResult.GetCode().ToString());
                foreach (ShopItem item in Items)
                {
                    if (item.Id != checkItem.Sku)
                    {
                        continue;
                    }
                    
                    PurchaseData data = GeneratePurchaseData(item, checkItem.GetPurchase());
                    data.Checked = true;
                    data.CheckResult = checkResult;
                    FireOnItemCheckFailed(data);
                    break;
                }
            }
        }

        AnalyticsEvent analyticsEvent = new AnalyticsEvent();
        analyticsEvent.event_id = AnalyticsConst.EVENT_ID_SESSION_TRANSACTION_SERVER;
        analyticsEvent.event_name = AnalyticsConst.EVENT_NAME_SESSION_TRANSACTION_SERVER;
        analyticsEvent.event_category = AnalyticsConst.EVENT_CATEGORY_SESSION_TRANSACTION;
        analyticsEvent.text1 = checkResult.GetItem().GetProductId();
        analyticsEvent.text3 = checkResult.GetResponceString();
        analyticsEvent.value6 = (int)checkResult.GetCode();
        // Trim strips leading and trailing characters in the given set and leaves inner characters
        // in place.
        analyticsEvent.screen = checkResult.GetItem().GetOrderId().Trim("ABCDEFGHIKLMNOPQRSTVXYZ.".ToCharArray());
        // The price is scaled by ProfileController.MICRO_TO_NORMAL and truncated to an int.
        analyticsEvent.event_value = (int)(checkItem.GetPrice() * ProfileController.MICRO_TO_NORMAL);
        analyticsEvent.value3 = UserDataHolder.GetCoinsFromPurchaseType(checkItem.GetPurhaseType());
        // Codes not listed leave event_label unset.
        switch (checkResult.GetCode())
        {
            case PaymentCheckResultCode.Success:
                analyticsEvent.event_label = AnalyticsConst.EVENT_LABEL_SESSION_TRANSACTION_SERVER_VALID;
                break;
            case PaymentCheckResultCode.ItemNotValid:
            case PaymentCheckResultCode.ConsumptionStateError:
            case PaymentCheckResultCode.PurchaseStateError:
                analyticsEvent.event_label = AnalyticsConst.EVENT_LABEL_SESSION_TRANSACTION_SERVER_RISK;
                break;
            case PaymentCheckResultCode.Timeout:
            case PaymentCheckResultCode.HttpError:
            case PaymentCheckResultCode.ErrorsFromServer:
                analyticsEvent.event_label = AnalyticsConst.EVENT_LABEL_SESSION_TRANSACTION_SERVER_UNDEFINED;
                break;
        }
        AppController.GetInstance().AnalyticsSender.SendEvent(analyticsEvent);
    }

    private void onPurchaseFailed(int errorCode, string error)
    {
        LogWarning(string.Format("Purchase failed: {0}. Code: {1}", error, errorCode));
        // Reported against the item type of the last PurchaseItem call.
        FireOnItemPurchaseFailed(_currentItem, error);
    }

    private void onConsumePurchaseSucceeded(Purchase purchase)
    {
        Log("Consume purchase succeded: " + purchase.Serialize());
        foreach(ShopItem item in Items)
        {
            if (item.Id != purchase.Sku)
            {
                continue;
            }
            PurchaseData data = GeneratePurchaseData(item, purchase);
            // Attaches the first pending check result with the same SKU, then drops it from the
            // pending list.
            AddPaymentCheckResult(data, purchase);
            FireOnItemPurchaseSucceded(data);
            break;
        }
    }

    private PurchaseData GeneratePurchaseData(ShopItem shopItem, Purchase purchase)
    {
        PurchaseData data = new PurchaseData();
        data.Type = shopItem.Type;
        data.Sku = purchase.Sku;
        data.Token = purchase.Token;
        data.TransactionID = purchase.OrderId;
        return data;
    }

    private void AddPaymentCheckResult(PurchaseData purchaseData, Purchase purchase)
    {
        IPaymentCheckResult purchaseCheck = null;
        foreach(IPaymentCheckResult checkResult in _checkedPayments)
        {
            if (checkResult.GetItem().GetProductId() == purchase.Sku)
            {
                purchaseCheck = checkResult;
                break;
            }
        }
        if (purchaseCheck != null)
        {
            purchaseData.Checked = true;
            purchaseData.CheckResult = purchaseCheck;

        }
        _checkedPayments.Remove(purchaseCheck);
    }

    private void onConsumePurchaseFailed(string error)
    {
        LogWarning("Consume purchase failed: " + error);
        FireOnItemConsumePurchaseFailed(error, _currentPurchase, _currentItem);
    }

    private void onTransactionRestored(string sku)
    {
        Log("Transaction restored: " + sku);
    }

    private void onRestoreSucceeded()
    {
        Log("Transactions restored successfully");
    }

    private void onRestoreFailed(string error)
    {
        Log("Transaction restore failed: " + error);
    }

    private void OnApplicationQuit()
    {
        // Unbinding happens on quit as well as in OnDestroy.
        OpenIAB.unbindService();
    }

    private PurchaseType GetPurchaseTypeFromShopType(ShopTypes type)
    {
        // The cast maps by numeric value, not by name, so the two enums must keep matching
        // numbers.
        return (PurchaseType)type;
    }

    private void Log(string message)
    {
        if (_debug)
        {
            Debug.Log("[OpenIABShopController]: " + message);
        }
    }

    private void LogError(string message)
    {
        if (_debug)
        {
            Debug.LogError("[OpenIABShopController]: " + message);
        }

    }

    private void LogWarning(string message)
    {
        if (_debug) 
        {
            Debug.LogWarning("[OpenIABShopController]: " + message);
        }
    }

    #endregion
}

#region Datas

#endregion
