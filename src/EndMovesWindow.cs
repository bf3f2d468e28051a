/*
 * Init builds an AdditionalMovesController from the scene's TaskController, telling it whether
 * time or moves ran out, and fills the texts from its current tier and its free extra. A press on
 * Buy reads the tier again, charges its coins and reports the purchase; Free reports the free use;
 * the close button cancels. Each of these ends in Finish, which hands an EndMovesWindowResut to
 * the callback at most once.
 */
using System;
using UnityEngine;

/// <summary>
/// Shown when the moves or the time have run out: buy more for coins (the next tier of
/// AdditionalMovesController, maybe with a bonus fish), take the free extra once per level, or give
/// up (close), which loses the level. The caller learns the choice through the callback.
/// </summary>
public class EndMovesWindow : WindowWithClose
{
    public tk2dUIItem BuyButton;
    public tk2dUIItem FreeButton;
    public TextMeshController MessageText;
    public TextMeshController PriceText;
    public TextMeshController QuantityText;
    public TextMeshController FreeText;
    public tk2dSprite BonusIcon;

    private LooseReason _reason;
    private Action<EndMovesWindowResut> _callback;
    private AdditionalMovesController _movesController;

    public void Init(LooseReason reason, Action<EndMovesWindowResut> callback)
    {
        _reason = reason;
        _callback = callback;
        TaskController taskController = FindObjectOfType(typeof(TaskController)) as TaskController;
        // The second argument is true only when the level was lost on time, so the controller
        // works with time instead of moves.
        _movesController = new AdditionalMovesController(taskController, reason == LooseReason.EndTime);

        AdditionalMovesController.MovesInfo info = _movesController.GetCurrentInfo();
        MessageText.SetText(reason == LooseReason.EndTime ? LangElement.Time : LangElement.Turns);
        PriceText.SetText(info.cost.ToString());
        QuantityText.SetText("+" + info.restoreValue);
        // The icon is hidden when the tier gives no bonus fish; its sprite name is "bonus_" plus
        // the bonus name in lower case.
        BonusIcon.gameObject.SetActive(info.additionalBonus != AdditionalMovesController.AdditionalBonus.None);
        BonusIcon.SetSprite("bonus_" + info.additionalBonus.ToString().ToLowerInvariant());
        FreeButton.gameObject.SetActive(_movesController.IsFreeAvailable());
        // The free text is filled even when the free button is hidden.
        FreeText.SetText(LangManager.GetText(LangElement.Free) + " +" + _movesController.GetFreeValue());
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        BuyButton.OnClickUIItem += OnBuyButtonPressed;
        FreeButton.OnClickUIItem += OnFreeButtonPressed;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        BuyButton.OnClickUIItem -= OnBuyButtonPressed;
        FreeButton.OnClickUIItem -= OnFreeButtonPressed;
    }

    protected override void tk2dOnCloseButtonPressed(tk2dUIItem item)
    {
        // The close button counts as giving up: the base closes the window, then the caller gets
        // Canceled.
        base.tk2dOnCloseButtonPressed(item);
        Finish(new EndMovesWindowResut { Type = EndMovesWindowResutType.Canceled });
    }

    /// <summary>
    /// Without enough coins the window stays and an offer or the bank opens.
    /// </summary>
    private void OnBuyButtonPressed(tk2dUIItem obj)
    {
        // The tier is read again at the press rather than kept from Init.
        AdditionalMovesController.MovesInfo info = _movesController.GetCurrentInfo();
        if (UserDataHolder.CheckCoins(info.cost))
        {
            UserDataHolder.BuyMoves(info.cost);
            // The purchase is reported after the coins are spent.
            _movesController.ReportPurchase();
            SendPurchaseAnalytics(info);
            CloseWithEvent();
            Finish(new EndMovesWindowResut
            {
                Type = EndMovesWindowResutType.Purchase,
                Quantity = info.restoreValue,
                AdditionalBonus = info.additionalBonus
            });
        }
        else
        {
            OffersShowController.Instance.TryShowOfferOrBankWindow(BankWindowReason.OpenStore, null);
        }
    }

    private void OnFreeButtonPressed(tk2dUIItem obj)
    {
        _movesController.ReportFreeUsed();
        CloseWithEvent();
        Finish(new EndMovesWindowResut { Type = EndMovesWindowResutType.Free, Quantity = _movesController.GetFreeValue() });
    }

    private void Finish(EndMovesWindowResut result)
    {
        if (_callback != null)
        {
            // The callback is cleared before it is called, so any later Finish, from another
            // button or the close, does nothing.
            Action<EndMovesWindowResut> callback = _callback;
            _callback = null;
            callback(result);
        }
    }

    private void SendPurchaseAnalytics(AdditionalMovesController.MovesInfo info)
    {
        AnalyticsSender analyticsSender = AppController.GetAnalyticsSender();
        AnalyticsEvent analyticsEvent = new AnalyticsEvent();
        analyticsEvent.event_id = "3.3";
        // The event name follows how the level was lost, time or moves.
        analyticsEvent.event_name = _reason == LooseReason.EndTime ? "buy time" : "buy moves";
        analyticsEvent.event_category = "purchase";
        analyticsEvent.event_value = info.restoreValue;
        // The event takes the current inner transaction id, which is then increased, so the next
        // purchase event gets the next id.
        analyticsEvent.event_count = analyticsSender.GetInnerTransactionId();
        analyticsSender.IncreaseInnerTransactionId();
        analyticsEvent.coin_operations = info.cost;
        analyticsEvent.screen = "level";
        analyticsSender.SendEvent(analyticsEvent);
    }
}
