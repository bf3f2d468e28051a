/*
 * Wraps the OpenIAB in-app billing plugin in a MonoBehaviour that survives scene loads. Awake
 * subscribes to the plugin events, and Start maps each inspector item's name as its SKU for the
 * Google, Amazon and iOS stores before initializing the plugin. Once billing is reported as
 * supported, the inventory is queried to fill AllItems with SKU details and to consume owned
 * purchases. BuyItem starts a purchase, and a successful purchase is consumed. The consume
 * callback then raises OnItemPurchaseSucceded with price data. The static members reach Items and
 * _sku through the instance held in _singletone, which the last instance to run Awake overwrites.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using OnePF;

public class ShopController : MonoBehaviour
{
	#region Constants

	private const string GOOGLE_PLAY = "com.android.vending";
	private const string AMAZON = "com.amazon.venezia";
	private const string YANDEX_STORE = "com.yandex.com";
	private const string T_STORE = "something";
	private const string SAMSUNG_APPs = "com.sec.android.app.samsungapps";
	private const string THIS_PACKAGE_NAME = "com.brileren.KK2";
	private const string NOKIA = "com.nokia.payment.iapenabler";

	#endregion

    #region Inspectoir edited

    [SerializeField]
    private ShopItem[] Items;
    [SerializeField]
    private ItemStore[] Stores;
    #endregion


    #region Static Fields

    /// <summary>
    /// Assigned in Awake. Init, BuyItem and GetPriceForItem read the instance fields through it, so
    /// they depend on Awake having run.
    /// </summary>
    private static ShopController _singletone;
	/// <summary>
	/// Shop type of the purchase in flight. It is reported to OnItemPurchaseFailed, because the
	/// plugin's failure callback carries only an error code and text.
	/// </summary>
	private static ShopTypes _currentItem;

    /// <summary>
    /// Set by the billing supported and not-supported callbacks. While it is false, Init returns
    /// early and BuyItem only raises OnBillingNotSupported.
    /// </summary>
    private static bool _isSupported = false;
    /// <summary>
    /// Error text from the not-supported callback, handed to OnBillingNotSupported when a purchase
    /// is attempted.
    /// </summary>
    private static string _purchaseError;
    #endregion

	#region Static Properties

	/// <summary>
	/// BuyItem sets this to true when it starts a purchase, and while it is true BuyItem ignores
	/// further requests.
	/// </summary>
	public static bool IsProcessingPayment { get; set; }

	#endregion

	#region Events

	public static event Action<PurchaseData> OnItemPurchaseSucceded;
	public static event Action<ShopTypes> OnItemPurchaseFailed;
	public static event Action<string> OnBillingNotSupported;

	#endregion

	#region Properties

	/// <summary>
	/// Maps a SKU name to its store details from the inventory query. A value may be null when the
	/// store returned no details for that SKU. The dictionary is null until Start creates it.
	/// </summary>
	public static Dictionary<string, SkuDetails> AllItems { get; private set; }

	#endregion


    #region Private Fields

    /// <summary>
    /// SKU names in the same order as Items, passed to queryInventory.
    /// </summary>
    private string[] _sku;
    #endregion

	#region Static Methods



    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        _singletone = this;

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

    void OnDestroy()
    {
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

    void Start()
    {
        // AllItems starts empty, and Init checks for exactly that emptiness to decide whether to
        // query.
        _sku = new string[Items.Length];
        AllItems = new Dictionary<string, SkuDetails>(Items.Length);

        for (var i = 0; i < Items.Length; i++)
        {
            // The same name serves as both the internal SKU and the store SKU on all three stores.
            OpenIAB.mapSku(Items[i].Name, OpenIAB_Android.STORE_GOOGLE, Items[i].Name);
            OpenIAB.mapSku(Items[i].Name, OpenIAB_Android.STORE_AMAZON, Items[i].Name);
            OpenIAB.mapSku(Items[i].Name, OpenIAB_iOS.STORE, Items[i].Name);

            _sku[i] = Items[i].Name;
        }

        var options = new Options
        {
            verifyMode = OptionsVerifyMode.VERIFY_EVERYTHING
        };

        // Only Google store entries add a public key, so other store types in Stores have no
        // effect here.
        foreach (ItemStore store in _singletone.Stores)
        {
            switch (store.Type)
            {
                case StoreTypes.IGoogle:
                    options.storeKeys.Add(OpenIAB_Android.STORE_GOOGLE, store.PublicKey);
                    break;
            }
        }

        OpenIAB.init(options);
    }

	public static void Init()
	{
		// Also called from onBillingSupported, so the query starts as soon as billing is
		// confirmed.
		if (!_isSupported)
		{
			Debug.LogWarning("========>Init: Payment system NOT SUPPORTED!");
			return;
		}

		// Querying only while AllItems is empty stops repeated calls from querying again once
		// details are loaded.
		if (AllItems.Count == 0)
		{
			OpenIAB.queryInventory(_singletone._sku);
		}
	}
	#endregion

    #region OpenIAB Events

    void onBillingSupported()
    {
        _isSupported = true;
        Init();
    }

    void onBillingNotSupported(string error)
    {
        Debug.LogWarning("ShopController. Billing not supported: " + error);
        _isSupported = false;
        _purchaseError = error;
    }

    void onQueryInventorySucceeded(Inventory inventory)
    {
		if (inventory == null)
		{
			Debug.Log("onQueryInventorySucceeded: inventory is null");
			return;
		}

		// Each SKU is added once. A null details value is still stored, so later lookups must
		// check the value for null as well as the key.
		foreach (string n in _sku)
		{
			if (!AllItems.ContainsKey(n))
			{
				AllItems.Add(n, inventory.GetSkuDetails(n));
				if (inventory.GetSkuDetails(n) == null)
				{
					Debug.Log(string.Format("inventory.GetSkuDetails({0}) is Null", n));
				}
				else
				{
					Debug.Log(inventory.GetSkuDetails(n).ToString());
				}
			}
		}

		// Every owned SKU is consumed here. A successful consume goes through
		// onConsumePurchaseSucceeded, so earlier purchases reach OnItemPurchaseSucceded the same
		// way as new ones.
		var purchases = inventory.GetAllOwnedSkus();
        Debug.Log("Query inventory succeeded: " + inventory);
        foreach (string s in purchases)
        {
            OpenIAB.consumeProduct(inventory.GetPurchase(s));
            Debug.Log("==> Purchase restored: " + s);
        }
    }

    void onQueryInventoryFailed(string error)
    {
		Debug.LogWarning("Query inventory failed: " + error);
    }

    void onPurchaseSucceded(Purchase purchase)
    {
		// The purchase is consumed at once. Success is reported to listeners only after
		// consumption succeeds.
		OpenIAB.consumeProduct(purchase);
    }

    void onPurchaseFailed(int errorCode, string error)
    {
		Debug.LogWarning("Purchase failed: " + error);
		if (OnItemPurchaseFailed != null)
		{
			OnItemPurchaseFailed(_currentItem);
		}
    }

    void onConsumePurchaseSucceeded(Purchase purchase)
    {
		Debug.Log("Consume purchase succeded: " + purchase.Serialize());
		if (OnItemPurchaseSucceded != null)
		{
			// Matches the purchased SKU against the inspector item names and uses the first match.
			// A SKU with no match raises nothing.
			foreach (var item in Items)
			{
				if (item.Name == purchase.Sku)
				{
					var data = new PurchaseData();
					data.Type = item.Type;
					if (AllItems.ContainsKey(item.Name))
					{
						var skuDetails = AllItems[item.Name];
						if (skuDetails != null)
						{
							// Full JSON details take priority. Otherwise the currency and a
							// whole-number price are used: a PriceValue of "2" gives 2000000
							// micros, while "1.99" fails int parsing and leaves the price unset.
							if (!string.IsNullOrEmpty(skuDetails.Json))
							{
								data.ReadDataFromJson(skuDetails.Json);
							}
							else
							{
								data.CurrencyCode = skuDetails.CurrencyCode;
								int val;

								if (int.TryParse(skuDetails.PriceValue, out val))
								{
									data.PriceInMicros = val * 1000000;
								}
							}
						}
					}

					data.TransactionID = purchase.OrderId;

					OnItemPurchaseSucceded(data);

					break;
				}
			}
		}
    }

    void onConsumePurchaseFailed(string error)
    {
        Debug.LogWarning("Consume purchase failed: " + error);    
    }

    void onTransactionRestored(string sku)
    {
        Debug.Log("Transaction restored: " + sku);    
    }

    void onRestoreSucceeded()
    {
        Debug.Log("Transactions restored successfully");    
    }

    void onRestoreFailed(string error)
    {
        Debug.Log("Transaction restore failed: " + error);    
    }
    #endregion

    #region Current

    #region Static Methods



	/// <summary>
	/// If billing is unsupported, only OnBillingNotSupported fires. Otherwise it buys the first
	/// item with the given type. Nothing happens while a payment is in progress or when no item has
	/// that type.
	/// </summary>
	public static void BuyItem(ShopTypes type)
	{
		if (!_isSupported)
		{
			if (OnBillingNotSupported != null)
			{
				OnBillingNotSupported(_purchaseError);
			}

			return;
		}

		if (!IsProcessingPayment && _singletone.Items.Any(x => x.Type == type))
		{
			var storeItem = _singletone.Items.FirstOrDefault(x => x.Type == type);

			if (storeItem != null)
			{
				_currentItem = type;
				Debug.Log("BuyItem! store name: " + storeItem.Name);
				IsProcessingPayment = true;
				OpenIAB.purchaseProduct(storeItem.Name, string.Empty);

            }
                else
                {
                Debug.LogError("Unknown shop type: " + type);
            }
		}
	}
    #endregion

    /// <summary>
    /// Returns the store price string for the first item of that type whose details loaded. It
    /// returns an empty string before AllItems exists, or when the details are absent or null.
    /// </summary>
    public static string GetPriceForItem(ShopTypes type)
    {
		var result = string.Empty;
		if (AllItems != null)
		{
			foreach (var item in _singletone.Items)
			{
				if (item.Type == type && AllItems.ContainsKey(item.Name) && AllItems[item.Name] != null)
				{
					result = AllItems[item.Name].Price;
					break;
				}
			}
		}

		return result;
    }
    void OnApplicationQuit()
    {
        OpenIAB.unbindService();
    }
    #endregion
}
