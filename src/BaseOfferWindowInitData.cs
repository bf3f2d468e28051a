/*
 * Bundles an offer id, its window call reason and purchase data.
 */
using UnityEngine;

public class BaseOfferWindowInitData
{
    public string OfferId;
    public OfferWindowCallReason OfferWindowCallReason;
    public OfferWithPurchaseData OfferData;
}
