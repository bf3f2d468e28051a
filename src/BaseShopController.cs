/*
 * Defines the store-independent shop contract. Concrete controllers implement initialization,
 * purchasing, inventory queries, restore and price lookups per ShopTypes item. They report
 * outcomes through five events instead of return values. Subclasses raise those events through the
 * protected Fire helpers, each of which invokes its event only when a handler is subscribed.
 */
using System;
using OnePF;
using UnityEngine;

public abstract class BaseShopController : MonoBehaviour
{
    #region Datas

    public event Action<PurchaseData> OnItemPurchaseSucceded;

    public event Action<ShopTypes, string> OnItemPurchaseFailed;

    /// <summary>
    /// Carries the store's error text, the purchase being consumed and the item type when consuming
    /// a purchase fails.
    /// </summary>
    public event Action<string, Purchase, ShopTypes> OnItemConsumePurchaseFailed;

    public event Action<PurchaseData> OnItemCheckFailed;

    /// <summary>
    /// The argument is true when the inventory query succeeded and false when it failed.
    /// </summary>
    public event Action<bool> OnQueryInventoryFinished;

    #endregion

    #region Unity Methods

    #endregion

    #region Public Method

    public abstract void TryInit();

    public abstract void PurchaseItem(ShopTypes item);

    public abstract void QueryInventory();

    /// <summary>
    /// Returns whether the restore request could be issued; restored items arrive later through the
    /// events.
    /// </summary>
    public abstract bool RestorePurchases();

    public abstract string GetIdForItem(ShopTypes item);

    public abstract string GetPriceForItem(ShopTypes item);

    public abstract double GetPriceValueForItem(ShopTypes item);

    public abstract string GetCurrencyCodeForItem(ShopTypes type);

    public abstract string GetDefaultPriceForItem(ShopTypes type);

    public abstract double GetDefaultPriceValueForItem(ShopTypes type);

    public abstract string GetDefaultCurrencyCodeForItem(ShopTypes type);

    public abstract bool IsRestoreAvaliable();

    #endregion

    #region Private Methods

    /// <summary>
    /// Fires the on item purchase succeded.
    /// </summary>
    /// <param name="data">Data.</param>
    protected void FireOnItemPurchaseSucceded(PurchaseData data)
    {
        // The null check skips the call when nothing is subscribed, since invoking a null delegate
        // throws NullReferenceException.
        if (OnItemPurchaseSucceded != null)
        {
            OnItemPurchaseSucceded(data);
        }
    }

    /// <summary>
    /// Fires the on item purchase failed.
    /// </summary>
    /// <param name="type">Type.</param>
    /// <param name="error">Error.</param>
    protected void FireOnItemPurchaseFailed(ShopTypes type, string error)
    {
        if (OnItemPurchaseFailed != null)
        {
            OnItemPurchaseFailed(type, error);
        }
    }

    protected void FireOnItemConsumePurchaseFailed(string serverResponce, Purchase purchase, ShopTypes type)
    {
        if (OnItemConsumePurchaseFailed != null)
        {
            OnItemConsumePurchaseFailed(serverResponce, purchase, type);
        }
    }

    protected void FireOnItemCheckFailed(PurchaseData data)
    {
        if (OnItemCheckFailed != null)
        {
            OnItemCheckFailed(data);
        }
    }

    protected void FireOnQureyInventoryFinished(bool result)
    {
        if (OnQueryInventoryFinished != null)
        {
            OnQueryInventoryFinished(result);
        }
    }

    #endregion

}
