/*
 * Implements the shop contract with fixed values: every item is priced "Free" at 0 in USD and has
 * an empty id. PurchaseItem reports success at once with a PurchaseData holding only the item
 * type. Initialization and inventory queries do nothing, so OnQueryInventoryFinished is never
 * raised here. IsRestoreAvaliable returns false while RestorePurchases returns true.
 */
using System;
using OnePF;
using JsonObject;
using UnityEngine;

public class DefaultShopController : BaseShopController
{
    #region Unity Default


    #endregion

    #region Public Method

    public override string GetCurrencyCodeForItem(ShopTypes type)
    {
        return "USD";
    }

    public override string GetDefaultCurrencyCodeForItem(ShopTypes type)
    {
        return "USD";
    }

    public override string GetDefaultPriceForItem(ShopTypes type)
    {
        return "Free";
    }

    public override double GetDefaultPriceValueForItem(ShopTypes type)
    {
        return 0.0;
    }

    public override string GetIdForItem(ShopTypes item)
    {
        return string.Empty;
    }

    public override string GetPriceForItem(ShopTypes item)
    {
        return "Free";
    }

    public override double GetPriceValueForItem(ShopTypes item)
    {
        return 0;
    }

    public override bool IsRestoreAvaliable()
    {
        return false;
    }

    public override void PurchaseItem(ShopTypes item)
    {
        // Success is raised before PurchaseItem returns, so handlers must already be subscribed.
        FireOnItemPurchaseSucceded(new PurchaseData(){Type = item});
    }

    public override void QueryInventory()
    {
    }

    public override bool RestorePurchases()
    {
        return true;
    }

    public override void TryInit()
    {
    }
    #endregion

    #region Private Method

    #endregion
}
