/*
 * Chooses a shop implementation at startup from the "payment" value in the Configuration resource
 * and delegates all purchase, price, inventory and restore calls to it. It reacts to the shop's
 * events. A success records the purchase, may grant unlimited lives, sends analytics and shows a
 * reward window built from an active offer or from default rewards. Failures show windows and send
 * analytics events. PurchaseType and ShopTypes are converted by plain integer casts, so both enums
 * must keep matching numeric values.
 */
using System;
using System.Collections.Generic;
using JsonObject;
using OnePF;
using UnityEngine;

public class PaymentController : MonoBehaviour {
    
    /// <summary>
    /// Created in Awake as a component on the same GameObject. OnEnable depends on it being set
    /// already.
    /// </summary>
    private BaseShopController _shopController;
	private const string OPEN_IAB = "open_iab";
	private const string PAYMENT = "payment";

	/// <summary>
	/// Relays the bool that the shop passes when its inventory query finishes.
	/// </summary>
	public event Action<bool> OnQueryInventorySucceded;

	private void Awake() {
		TextAsset txt = Resources.Load<TextAsset>("Configuration");
		string content = txt.text;

		JSON file = new JSON(content);

		string payment = file.ToString(PAYMENT);

		// Only "open_iab" selects the OpenIAB shop. Any other value selects DefaultShopController.
		switch (payment) {
			case OPEN_IAB: 
				_shopController = gameObject.AddComponent<OpenIABShopController>();
				break;
			default:
				_shopController = gameObject.AddComponent<DefaultShopController>();
				break;
		}
	}

    /// <summary>
    /// Unity runs Awake before the first OnEnable, so _shopController is already assigned here.
    /// </summary>
    private void OnEnable() {
        _shopController.OnItemPurchaseSucceded += OnItemPurchaseSucceded;
        _shopController.OnItemPurchaseFailed += OnItemPurchaseFailed;
        _shopController.OnItemCheckFailed += OnItemCheckFailed;
        _shopController.OnItemConsumePurchaseFailed += OnItemConsumePurchaseFailed;
        _shopController.OnQueryInventoryFinished += OnQueryInventoryFinished;
    }

    /// <summary>
    /// Removes the same handlers, so disabling and re-enabling never subscribes them twice.
    /// </summary>
    private void OnDisable() {
        _shopController.OnItemPurchaseSucceded -= OnItemPurchaseSucceded;
        _shopController.OnItemPurchaseFailed -= OnItemPurchaseFailed;
        _shopController.OnItemCheckFailed -= OnItemCheckFailed;
        _shopController.OnItemConsumePurchaseFailed -= OnItemConsumePurchaseFailed;
        _shopController.OnQueryInventoryFinished -= OnQueryInventoryFinished;
    }

    private void OnQueryInventoryFinished(bool obj) {
        // Skipped when nobody has subscribed to OnQueryInventorySucceded.
        if (OnQueryInventorySucceded != null) {
            OnQueryInventorySucceded(obj);
        }
    }

    private void OnItemCheckFailed(PurchaseData obj) {
        AppController.GetInstance().WindowsController.ShowWindow<FailedPurchaseWindow>(WindowType.FailedPurchase).Init(obj);
    }

    private void OnItemPurchaseFailed(ShopTypes obj, string errorString) {
        // Shows a generic failure message. The shop's error string goes only to analytics.
        InfoWindow window = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Info) as InfoWindow;
        window.Init(LangElement.InfoWindowHeader, LangElement.PurchaseFailedMessage);
        SendFailedTransactionAnalytics(obj, errorString);
    }

    private void OnItemConsumePurchaseFailed(string error, Purchase purchase, ShopTypes shopType) {
        SendConsumePurchaseFailedAnalytics(error, purchase, shopType);
    }

    private void OnItemPurchaseSucceded(PurchaseData obj) {
        Debug.Log("item purchase OK");
        // Converts back with the same integer cast used when the purchase was started.
        PurchaseType type = GetPurchaseTypeFromShopType(obj.Type);
        UserDataHolder.AddPurchase(type);

        // Only these four coin packages also grant an unlimited-lives period, passed as 7200.
        if (type == PurchaseType.CoinsPackage8 || type == PurchaseType.CoinsPackage9 ||
            type == PurchaseType.CoinsPackage13 || type == PurchaseType.CoinsPackage14) {
            LivesController.Instance.AddUnlimitedLivesPeriod(7200);
        }

        // Reports the configured default price, not the store's localized price.
        UserDataHolder.ReportPurchaseForAction(GetDefaultPrice(type), type);
        SendSuccessTransactionAnalytics(obj);
        // Uses the store price and currency, which fall back to the defaults when the store gives
        // none.
        FBAnalyticsController.Instance.SendPurchased(obj.Type, _shopController.GetIdForItem(obj.Type), GetCurrencyCodeForPackage(type), (float)GetPriceValueForPackage(type));

        OfferData offer = OfferUserDataHolder.GetOfferDataForPurchaseType(type);
        RewardData reward = null;
        WindowType windowType = WindowType.Reward;

        // With an active offer, rewards are looked up by the enum name. For example, CoinsPackage8
        // is looked up as "CoinsPackage8".
        if (offer != null) {
            string itemName = type.ToString();
            reward = new RewardData(offer.GetCoinsForItemName(itemName), offer.GetBoostersForItemName(itemName), 0);

            string specialWindow = offer.GetSpecialRewardWindow();
            // An offer may name a WindowType to use instead of Reward. If Enum.Parse throws, the
            // exception is logged and Reward is kept.
            if (!string.IsNullOrEmpty(specialWindow)) {
                try {
                    windowType = (WindowType)Enum.Parse(typeof(WindowType), specialWindow);
                } catch (Exception e) {
                    Debug.LogException(e);
                }
            }
        } else {
            // Without an offer, the default coins and boosters for the purchase type are granted.
            reward = new RewardData(UserDataHolder.GetCoinsFromPurchaseType(type), UserDataHolder.GetBoostersFromPurchaseType(type), 0);
        }

        RewardWindow rewardWindow = AppController.GetInstance().WindowsController.ShowWindow<RewardWindow>(windowType);
        rewardWindow.Initialze(reward.ToNodeItems());
    }

    public void TryInit() {
        _shopController.TryInit();
    }

    public void LoadPrices() {
        _shopController.QueryInventory();
    }

    /// <summary>
    /// The checkout analytics event is sent before the shop starts the purchase, so it is recorded
    /// even if the purchase later fails.
    /// </summary>
    public void PurchaseItem(PurchaseType type) {
        ShopTypes shopType = GetShopTypeFromPurchaseType(type);

        FBAnalyticsController.Instance.SendInitiatedCheckout(shopType, _shopController.GetIdForItem(shopType), GetCurrencyCodeForPackage(type), (float)GetPriceValueForPackage(type));

        _shopController.PurchaseItem(shopType);
    }

    //return string like in appstore
    public string GetPriceForPackage(PurchaseType type) {
        ShopTypes shopType = GetShopTypeFromPurchaseType(type);
        string ret = _shopController.GetPriceForItem(shopType);
        if (!string.IsNullOrEmpty(ret)) {
            return ret;
        } else {
            return _shopController.GetDefaultPriceForItem(shopType);
        }
    }

    //return double like in appstore
    public double GetPriceValueForPackage(PurchaseType type) {
        ShopTypes shopType = GetShopTypeFromPurchaseType(type);
        double ret = _shopController.GetPriceValueForItem(shopType);
        // A value of zero or less counts as unknown and is replaced by the shop's default value.
        if (ret > 0) {
            return ret;
        } else {
            return _shopController.GetDefaultPriceValueForItem(shopType);
        }
    }

    //return currency code (usd, rub, eur) for purchase type
    public string GetCurrencyCodeForPackage(PurchaseType type) {
        ShopTypes shopType = GetShopTypeFromPurchaseType(type);
        string ret = _shopController.GetCurrencyCodeForItem(shopType);
        // A null or empty store currency code is replaced by the shop's default code.
        if (string.IsNullOrEmpty(ret)) {
            ret = _shopController.GetDefaultCurrencyCodeForItem(shopType);
        }
        return ret;
    }

    //return default price
    public float GetDefaultPrice(PurchaseType type) {
        ShopTypes shopType = GetShopTypeFromPurchaseType(type);
        return (float)_shopController.GetDefaultPriceValueForItem(shopType);
    }

    /// <summary>
    /// Returns a reference price. Most types use CoinsPackage5's price times a coefficient, and
    /// unlisted types use coefficient 1. For example, with CoinsPackage5 at 2.00, CoinsPackage7
    /// gives 30.00. The two SpecialLily types scale their own price instead.
    /// </summary>
    public double GetOldPrice(PurchaseType type) {
        float coef = 1;
        switch (type) {
            case PurchaseType.CoinsPackage6:
                coef = 5.0f;
                break;
            case PurchaseType.CoinsPackage7:
                coef = 15.0f;
                break;
            case PurchaseType.CoinsPackage8:
                coef = 35.0f;
                break;
            case PurchaseType.CoinsPackage9:
                coef = 10.552763f;
                break;
            case PurchaseType.Action3:
                coef = 1.0f;
                break;
            case PurchaseType.Action4:
                coef = 5.0f;
                break;
            case PurchaseType.ActionVip2:
                coef = 35.0f;
                break;
            case PurchaseType.SpecialLily1:
                return GetPriceValueForPackage(type) * 1.3335556983947754;
            case PurchaseType.SpecialLily2:
                return GetPriceValueForPackage(type) * 1.5519144535064697;
        }

        // The product is narrowed to float and then widened back to double, so only float
        // precision survives.
        return (float)(GetPriceValueForPackage(PurchaseType.CoinsPackage5) * coef);
    }

    public string GetPurchaseId(PurchaseType type) {
        ShopTypes shopType = GetShopTypeFromPurchaseType(type);
        return _shopController.GetIdForItem(shopType);
    }

    /// <summary>
    /// Returns whatever the active shop reports for its restore request.
    /// </summary>
    public bool RestorePurchases() {
        return _shopController.RestorePurchases();
    }

    public bool IsRestoreAvaliable() {
        return _shopController.IsRestoreAvaliable();
    }

    #region mapping events
    /// <summary>
    /// A plain cast, so it only maps correctly while ShopTypes and PurchaseType share numeric
    /// values.
    /// </summary>
    private ShopTypes GetShopTypeFromPurchaseType(PurchaseType type) {
        return (ShopTypes)type;
    }

    private PurchaseType GetPurchaseTypeFromShopType(ShopTypes type) {
        return (PurchaseType)type;
    }
    #endregion

    #region analytics
    /// <summary>
    /// Sends one "extra transaction" event for each booster with a positive count and then sends
    /// the main success event.
    /// </summary>
    private void SendSuccessTransactionAnalytics(PurchaseData obj) {
        PurchaseType pType = GetPurchaseTypeFromShopType(obj.Type);

        AppController app = AppController.GetInstance();
        var evt = new AnalyticsEvent();

        evt.event_id = "6.5";
        evt.event_name = "successful transaction";
        evt.location_category = obj.Sku;
        evt.event_category = "transaction";
        evt.event_label = AnalyticsSender.GetTransactionReasonLabel(AnalyticsSender.Reason);

        // Task values are applied before screen is set, so the screen assignment that follows
        // overrides anything applied here.
        app.AnalyticsSender.ApplyTaskValues(evt);

        evt.screen = "coin store";

        evt.value3 = UserDataHolder.GetCoinsFromPurchaseType(pType);
        evt.coin_operations = UserDataHolder.GetCoinsFromPurchaseType(pType);
        // Reads the current out-transaction id and then increments it. The booster events reuse
        // this same id.
        evt.event_count = app.AnalyticsSender.GetOutTransactionId();
        evt.text1 = GetPurchaseId(pType);
        evt.text2 = AnalyticsSender.GetTransactionStart(pType);
        evt.text3 = AnalyticsSender.TransactionPrevScreen;
        app.AnalyticsSender.IncreaseOutTransactionId();
        // Default price in hundredths, truncated toward zero. For example, 2.5 becomes 250.
        evt.event_value = (int)(app.PaymentController.GetDefaultPrice(pType) * 100);
        evt.CurrencyCode = GetCurrencyCodeForPackage(pType);
        evt.RealPrice = GetPriceValueForPackage(pType);
        if (obj.TransactionID != null) {
            // Trim removes characters in the set only from both ends. For example, "GPA.1234-5678"
            // becomes "1234-5678".
            evt.screen = obj.TransactionID.Trim("ABCDEFGHIKLMNOPQRSTVXYZ.".ToCharArray());
        }

        // value6 is set only for ActionFirst and ActionSecond. Other types keep the event's
        // default.
        switch (pType) {
            case PurchaseType.ActionFirst:
                evt.value6 = 2000;
                break;
            case PurchaseType.ActionSecond:
                evt.value6 = 3000;
                break;
        }

        Dictionary<BonusTypes, int> bonuses = UserDataHolder.GetBoostersFromPurchaseType(pType);
        foreach (KeyValuePair<BonusTypes, int> pair in bonuses) {
            if (pair.Value > 0) {
                var evtBooster = new AnalyticsEvent();

                evtBooster.event_id = "6.11";
                evtBooster.event_name = "extra transaction";
                evtBooster.event_category = "transaction";

                // Only these three bonus types get a label. Other types are sent without one.
                switch (pair.Key) {
                    case BonusTypes.Dolphin:
                        evtBooster.event_label = "get dolphin";
                        break;
                    case BonusTypes.Hoop:
                        evtBooster.event_label = "get net";
                        break;
                    case BonusTypes.Tornado:
                        evtBooster.event_label = "tornado";
                        break;
                }

                evtBooster.event_count = evt.event_count;
                evtBooster.item_operations = pair.Value;
                evtBooster.value5 = 1;
                evtBooster.text1 = evt.text1;
                evtBooster.text2 = evt.text2;
                // The booster event's screen takes the previous-screen value stored in text3, not
                // the main event's screen.
                evtBooster.screen = evt.text3;
                app.AnalyticsSender.SendEvent(evtBooster);
            }
        }

        // Sent after all booster events.
        app.AnalyticsSender.SendEvent(evt);
    }

    private void SendFailedTransactionAnalytics(ShopTypes shType, string errorString) {
        PurchaseType type = GetPurchaseTypeFromShopType(shType);

        var app = AppController.GetInstance();
        var evt = new AnalyticsEvent();

        evt.location_category = shType.ToString();
        evt.event_name = "canceled transaction";
        evt.event_category = "transaction";
        evt.event_label = AnalyticsSender.GetTransactionReasonLabel(AnalyticsSender.Reason);

        // Task values are only filled when a TaskController exists in the scene.
        var controller = FindObjectOfType(typeof(TaskController)) as TaskController;
        if (controller != null) {
            var task = controller.GetCurrentTask();
            if (app.currentLevelVersion == LevelType.Time) {
                // Stores the remaining amount: the task's limit minus the current value. For
                // example, a 60 limit with 45 used gives 15.
                evt.value2 = task.Terms.Time - controller.GetCurrentTime();
                evt.value4 = task.Terms.Time;
            } else {
                evt.value2 = task.Terms.Moves - controller.GetCurrentMoves();
                evt.value4 = task.Terms.Moves;
            }
        }

        evt.screen = AnalyticsSender.TransactionPrevScreen;
        evt.text1 = _shopController.GetIdForItem(shType);
        evt.text2 = AnalyticsSender.GetTransactionStart(type);
        evt.text3 = errorString;

        evt.event_id = "6.6";
        evt.value3 = UserDataHolder.GetCoinsFromPurchaseType(type);
        evt.event_count = app.AnalyticsSender.GetOutTransactionId();
        evt.event_value = (int)(app.PaymentController.GetDefaultPrice(type) * 100);

        switch (type) {
            case PurchaseType.ActionFirst:
                evt.value6 = 2000;
                break;
            case PurchaseType.ActionSecond:
                evt.value6 = 3000;
                break;
        }

        app.AnalyticsSender.SendEvent(evt);
    }

    /// <summary>
    /// Reports a purchase that the store charged but that failed to be consumed. The server
    /// response is stored as text3.
    /// </summary>
    private void SendConsumePurchaseFailedAnalytics(string serverResponce, Purchase purchase, ShopTypes shType) {
        PurchaseType type = GetPurchaseTypeFromShopType(shType);

        var app = AppController.GetInstance();
        var evt = new AnalyticsEvent();

        evt.location_category = shType.ToString();

        evt.event_id = "6.10";
        evt.event_name = "transaction server";
        evt.event_category = "transaction";
        evt.event_label = "risk";
        evt.event_value = (int)(app.PaymentController.GetDefaultPrice(type) * 100);
        evt.value3 = UserDataHolder.GetCoinsFromPurchaseType(type);
        evt.value6 = 7;
        evt.text1 = _shopController.GetIdForItem(shType);
        evt.text3 = serverResponce;
        // Uses the same end-trimming of listed characters as the success event, applied to the
        // purchase's order id.
        evt.screen = purchase.OrderId.Trim("ABCDEFGHIKLMNOPQRSTVXYZ.".ToCharArray());

        app.AnalyticsSender.SendEvent(evt);
    }
    #endregion
}
