/*
 * A closable window with an extra button. That button closes this window, raises its destroy event
 * and then opens the BuyBonus window through the windows controller.
 */
using UnityEngine;

public class ShopOfferMotivationWindow : WindowWithClose
{
    public tk2dUIItem VisitShopButton;

    protected override void OnEnable()
    {
        base.OnEnable();
        VisitShopButton.OnClickUIItem += VisitShopButton_OnClickUIItem;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        VisitShopButton.OnClickUIItem -= VisitShopButton_OnClickUIItem;
    }

    private void VisitShopButton_OnClickUIItem(tk2dUIItem obj)
    {
        // This window is closed and reported destroyed before the next window is opened.
        OnWindowClose();
        FireOnWindowDestroyEvent();
        _windowsController.ShowWindow(WindowType.BuyBonus);
    }
}
