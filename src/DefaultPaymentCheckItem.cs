/*
 * A fixed placeholder payment item. Its empty product id and token make the IsItemValid checks in
 * both payment checks reject it with ItemNotValid.
 */
using UnityEngine;

public class DefaultPaymentCheckItem : IPaymentCheckItem {
    public string GetOrderId() {
        return "default-orderid";
    }

    public string GetPackageName() {
        return "com.brileren.Mermaid";
    }

    public float GetPrice() {
        return 0f;
    }

    public string GetProductId() {
        return string.Empty;
    }

    public string GetToken() {
        return string.Empty;
    }

    public PurchaseType GetPurhaseType() {
        return PurchaseType.CoinsPackage1;
    }
}
