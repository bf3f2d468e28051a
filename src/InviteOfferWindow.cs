/*
 * Init reads the offer's packages into _itemToPurchase, takes the mode from the stored shared flag
 * and logs a store view for that mode's package. The invite button subscribes to SocialWorker's
 * FriendWindowFinished before opening the friend window. A successful invite stores the shared
 * flag, so later openings of the offer start in Shared mode. The purchase button logs the click,
 * buys the current mode's package and closes the window, which also runs the callback given to
 * Init.
 */
using System;
using UnityEngine;

/// <summary>
/// Offer window whose price drops once the player has invited friends: the offer's first package
/// is the full price one, the second the shared one. Subclasses lay out the current mode.
/// </summary>
public abstract class InviteOfferWindow : BaseOfferWindow
{
    /// <summary>
    /// The values index _itemToPurchase: Default (0) takes the first package and Shared (1) the
    /// second.
    /// </summary>
    protected enum InviteOfferMode
    {
        Default,
        Shared
    }

    [SerializeField]
    private tk2dUIItem _inviteButton;
    [SerializeField]
    private tk2dUIItem _purchaseButton;

    protected InviteOfferMode _mode;
    protected PurchaseType[] _itemToPurchase;
    protected PaymentController _paymentController;
    protected SocialWorker _socialWorker;

    public override void Init(BaseOfferWindowInitData data, Action callback = null)
    {
        base.Init(data, callback);
        _paymentController = AppController.GetInstance().PaymentController;
        _socialWorker = AppController.GetInstance().SocialWorker;

        _itemToPurchase = new PurchaseType[data.OfferData.PurchaseInfo.Count];
        for (int i = 0; i < _itemToPurchase.Length; i++)
        {
            // Each ItemId must be a PurchaseType name, since Enum.Parse throws for any other text.
            _itemToPurchase[i] = (PurchaseType)Enum.Parse(typeof(PurchaseType), data.OfferData.PurchaseInfo[i].ItemId);
        }
        _mode = OfferUserDataHolder.IsOfferShared(data.OfferId) ? InviteOfferMode.Shared : InviteOfferMode.Default;
        RefreshLayout();
        // In Shared mode the offer needs at least two packages, because the mode's value 1 indexes
        // the second one.
        SendViewStoreData(_itemToPurchase[(int)_mode]);
    }

    protected abstract void RefreshLayout();

    protected override void OnEnable()
    {
        base.OnEnable();
        _inviteButton.OnClickUIItem += OnInviteButtonPressed;
        _purchaseButton.OnClickUIItem += OnPurchaseButtonPressed;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        _inviteButton.OnClickUIItem -= OnInviteButtonPressed;
        _purchaseButton.OnClickUIItem -= OnPurchaseButtonPressed;
    }

    /// <summary>
    /// Not on disable: the select-friend window hides this one until the invite is done.
    /// </summary>
    private void OnDestroy()
    {
        if (_socialWorker != null)
        {
            _socialWorker.FriendWindowFinished -= OnFriendsWindowFinished;
        }
    }

    protected virtual SelectFriendData GetSelectData()
    {
        return new SelectFriendData(SelectFriend.WindowMode.Invite, SelectFriendSource.Unknown);
    }

    /// <summary>
    /// Inviting at least one friend shares the offer and switches to the shared price.
    /// </summary>
    protected virtual void OnFriendsWindowFinished(FriendWindowData data, bool success)
    {
        // Removed as soon as the result arrives, so each subscription made by an invite press
        // handles one result.
        _socialWorker.FriendWindowFinished -= OnFriendsWindowFinished;
        // A cancelled friend window, or one that invited no one, leaves the price as it was.
        if (success && data.Count > 0)
        {
            OfferUserDataHolder.ReportOfferShared(_data.OfferId);
            _mode = InviteOfferMode.Shared;
            RefreshLayout();
        }
    }

    private void OnInviteButtonPressed(tk2dUIItem item)
    {
        _socialWorker.FriendWindowFinished += OnFriendsWindowFinished;
        _socialWorker.ShowFriendWindow(FriendWindowData.GetDummy(GetSelectData()));
    }

    private void OnPurchaseButtonPressed(tk2dUIItem item)
    {
        // The mode at the moment of the click picks the package, so a price lowered by an invite
        // is the one bought.
        PurchaseType type = _itemToPurchase[(int)_mode];
        AnalyticsEvent transaction = AnalyticsEvent.GetClickBuy("get coins by offer", type, "click interface", TransactionReason.Action);
        AnalyticsSender.TransactionPrevScreen = transaction.screen;
        AppController.GetInstance().AnalyticsSender.SendEvent(transaction);

        _paymentController.PurchaseItem(type);
        // The window closes as soon as the purchase starts; its outcome is not awaited here.
        CloseWithEvent();
    }

    protected override void CloseWithEvent()
    {
        base.CloseWithEvent();
        // The Init callback runs on every close through this path, purchases included.
        if (_callback != null)
        {
            _callback();
        }
    }
}
