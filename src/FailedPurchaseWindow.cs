using UnityEngine;

/// <summary>
/// Tells the player that a paid purchase did not pass the receipt check, with the order id to quote
/// to support.
/// </summary>
public class FailedPurchaseWindow : WindowWithClose
{
    [SerializeField]
    private TextMeshController _orderText;

    public void Init(PurchaseData purchase)
    {
        _orderText.SetText(purchase.TransactionID);
    }
}
