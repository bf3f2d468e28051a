/*
 * Adapts a OnePF Purchase into an IPaymentCheckItem for the payment checks. Sku and Token are
 * copied once at construction, while the order id is read from the stored purchase on each call.
 * The price and purchase type come from the caller, not from the purchase.
 */
using OnePF;
using UnityEngine;

public class OpenIabPaymentCheckItem: IPaymentCheckItem {
	public string Sku;
	public string Token;

	private Purchase _puchase;
    private float _defaultPrice;
    private PurchaseType _purchaseType;

  
	/// <summary>
	/// The caller supplies the price and type because the Purchase object passed in is not used for
	/// them.
	/// </summary>
	public OpenIabPaymentCheckItem(Purchase item, float defaultPrice, PurchaseType purchaseType) {
		Sku = item.Sku;
		Token = item.Token;

		_puchase = item;
        _defaultPrice = defaultPrice;
        _purchaseType = purchaseType;
	}

	public string GetPackageName() {
		return "com.brileren.Mermaid";
	}

	public string GetProductId() {
		return Sku;
	}

	public string GetToken() {
		return Token;
	}

	public string GetOrderId() {
		return _puchase.OrderId;
	}

	/// <summary>
	/// Returns the caller's default price, which the Google Play check puts into its URL and the
	/// Apple check sends in its form.
	/// </summary>
	public float GetPrice() {
        return _defaultPrice;
	}

    public PurchaseType GetPurhaseType() {
        return _purchaseType;
    }

    /// <summary>
    /// Gives back the wrapped purchase unchanged, for callers that need the full OnePF object.
    /// </summary>
    public Purchase GetPurchase() {
        return _puchase;
    }
} 
