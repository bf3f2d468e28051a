using System;
using UnityEngine;

/// <summary>
/// The timed action offer: the package's coins, its price beside the old price, and the time left.
/// Buying goes to the store; the callback runs when the window closes.
/// </summary>
public class ActionWindow : WindowWithClose
{
    [SerializeField]
    private tk2dUIItem _buyButton;

    [SerializeField]
    private TextMeshController _coins;

    [SerializeField]
    private TextMeshController _price;

    [SerializeField]
    private TextMeshController _oldPrice;

    [SerializeField]
    private TextMeshController _timer;

    private PurchaseType _type;
    private Action _callback;

    public void Init(PurchaseType type, Action callback)
    {
        _type = type;
        _callback = callback;

        PaymentController payment = AppController.GetInstance().PaymentController;
        _coins.SetText(UserDataHolder.GetCoinsFromPurchaseType(type).ToString());
        _price.SetText(payment.GetPriceForPackage(type));
        _oldPrice.SetText(payment.GetOldPrice(type).ToString("0.00"));
        RefreshTimer();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        _buyButton.OnClickUIItem += OnBuyButtonPressed;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        _buyButton.OnClickUIItem -= OnBuyButtonPressed;
    }

    private void Update()
    {
        RefreshTimer();
    }

    /// <summary>
    /// The offer lasts an hour; UserDataHolder counts the seconds gone.
    /// </summary>
    private void RefreshTimer()
    {
        int left = Mathf.Max(0, Constants.MAX_OFFER_TIMER - Mathf.FloorToInt(UserDataHolder.GetOfferTimer()));
        _timer.SetText(TimerHelper.FormatTimer(new TimeSpan(0, 0, left)));
    }

    private void OnBuyButtonPressed(tk2dUIItem item)
    {
        AppController.GetInstance().PaymentController.PurchaseItem(_type);
        CloseWithEvent();
    }

    protected override void CloseWithEvent()
    {
        base.CloseWithEvent();
        if (_callback != null)
        {
            _callback();
        }
    }
}
