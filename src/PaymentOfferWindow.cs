/*
 * A base class for offer windows that sell store packages. Init turns each PurchaseInfo entry into
 * a PurchaseType and a reward map, fills the section with the same index, shows the prices and
 * sends a view event for the first item. While enabled, the window listens to every section's buy
 * button and to inventory queries, and it refreshes the prices when a query succeeds. A buy click
 * sets WasPurchased, starts the purchase, sends analytics and closes the window.
 */
using System.Collections.Generic;
using UnityEngine;

public class PaymentOfferWindow : BaseOfferWindow
{
    /// <summary>
    /// Each Init resets this to false; a buy click sets it to true before any purchase result is
    /// known.
    /// </summary>
    public bool WasPurchased
    {
        get;
        protected set;
    }

    #region Members

    protected PaymentController     _paymentController;
    /// <summary>
    /// Holds one entry per PurchaseInfo item, in the same order as _purchaseSections.
    /// </summary>
    protected PurchaseType[]        _itemToPurchase;

    [SerializeField]
    protected PurchaseSection[]     _purchaseSections;

    #endregion

    public override void Init(BaseOfferWindowInitData data, System.Action callback = null)
    {
        base.Init(data, callback);

        // The controller is fetched here as well as in OnEnable, so Init works whichever of the
        // two runs first.
        FindPaymentController();

        int itemsCount = data.OfferData.PurchaseInfo.Count;
        _itemToPurchase = new PurchaseType[itemsCount];
        for (int i = 0; i < itemsCount; i++)
        {
            OfferDataPurchaseInfo info = data.OfferData.PurchaseInfo[i];
            // ItemId must exactly match a PurchaseType name; otherwise Enum.Parse throws.
            _itemToPurchase[i] = (PurchaseType)System.Enum.Parse(typeof(PurchaseType), info.ItemId);

            Dictionary<RewardType, int> rewards = new Dictionary<RewardType, int>();
            rewards.Add(RewardType.Coins, info.Coins);
            // Booster counts map by position, so Boosters [2, 0, 1] gives Hoop 2, Dolphin 0 and
            // Tornado 1; Boosters may hold at most three counts.
            RewardType[] boosters = new RewardType[]
                                        {
                                            RewardType.Hoop,
                                            RewardType.Dolphin,
                                            RewardType.Tornado
                                        };
            for (int j = 0; j < info.Boosters.Length; j++)
            {
                rewards.Add(boosters[j], info.Boosters[j]);
            }

            _purchaseSections[i].Init(_itemToPurchase[i], info.DiscountLabel, rewards);
        }
        RefreshPrices();

        WasPurchased = false;

        // Only the first item is reported, so the offer needs at least one PurchaseInfo entry.
        SendViewStoreData(_itemToPurchase[0]);
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        FindPaymentController();
        for (int i = 0; i < _purchaseSections.Length; i++)
        {
            _purchaseSections[i].OnOfferButtonClicked += OnPurchaseButtonPressed;
        }

        // Prices are refreshed again whenever a later store inventory query succeeds.
        _paymentController.OnQueryInventorySucceded += OnQueryInventorySucceded;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        for (int i = 0; i < _purchaseSections.Length; i++)
        {
            _purchaseSections[i].OnOfferButtonClicked -= OnPurchaseButtonPressed;
        }

        // Removing the handlers here mirrors OnEnable, so a disabled window reacts neither to
        // buttons nor to inventory results.
        _paymentController.OnQueryInventorySucceded -= OnQueryInventorySucceded;
    }

    #region Event handlers

    private void OnQueryInventorySucceded(bool success)
    {
        if (success)
        {
            RefreshPrices();
        }
    }

    protected virtual void OnPurchaseButtonPressed(PurchaseType obj)
    {
        // This is set before PurchaseItem, so it records the click and not a completed purchase.
        WasPurchased = true;
        _paymentController.PurchaseItem(obj);

        SendStartTransactionAnalytics(obj);
        CloseWithEvent();
    }

    #endregion

    #region Private methods

    private void FindPaymentController()
    {
        if (_paymentController == null)
        {
            _paymentController = AppController.GetInstance().PaymentController;
        }
    }

    private void RefreshPrices()
    {
        for (int i = 0; i < _itemToPurchase.Length; i++)
        {
            string priceString = _paymentController.GetPriceForPackage(_itemToPurchase[i]);
            _purchaseSections[i].RefreshPrice(priceString);
        }
    }

    protected virtual void SendStartTransactionAnalytics(PurchaseType type)
    {
        AnalyticsSender.Reason = TransactionReason.Action;
        AppController instance = AppController.GetInstance();

        string referrer = string.Empty;
        // Maps why the window was opened to the referrer text of the click-buy event; any other
        // reason logs a message and leaves the referrer empty.
        switch (_data.OfferWindowCallReason)
        {
            case OfferWindowCallReason.AfterGame:
                referrer = "end game to map";
                break;
            case OfferWindowCallReason.MapButton:
                referrer = "click interface";
                break;
            case OfferWindowCallReason.StartOrUnpause:
                referrer = "appstart";
                break;
            default:
                Debug.Log("No implementation for " + _data.OfferWindowCallReason);
                break;
        }

        AnalyticsEvent transaction = AnalyticsEvent.GetClickBuy("get coins by offer", type, referrer, TransactionReason.Action);
        // The event's screen is stored statically for later transaction events.
        AnalyticsSender.TransactionPrevScreen = transaction.screen;

        instance.AnalyticsSender.ApplyTaskValues(transaction);
        instance.AnalyticsSender.SendEvent(transaction);
    }

    #endregion
}
