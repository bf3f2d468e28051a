/*
 * A payment offer window for one package. It shows the package price as a rounded value followed
 * by the currency code, and it closes itself once the offer's auto-disable timer runs out. That
 * timer is checked every second while the window is enabled.
 */
using System.Collections;
using UnityEngine;

public class PaperBoat2016OfferWindow : PaymentOfferWindow
{
    [SerializeField]
    private TextMeshController _price;

    public override void Init(BaseOfferWindowInitData data, System.Action callback)
    {
        base.Init(data, callback);

        PaymentController paymentController = AppController.GetInstance().PaymentController;
        // For example, a value of 4.999 with code USD is rounded to 2 places and gives "5USD",
        // with no space between them.
        string price = string.Format("{0}{1}", System.Math.Round(paymentController.GetPriceValueForPackage(PurchaseType.PaperBoat2016), 2), paymentController.GetCurrencyCodeForPackage(PurchaseType.PaperBoat2016));
        _price.SetText(price);

        StartCoroutine(TimerCoroutine());
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        StopAllCoroutines();
    }

    protected override void CloseWithEvent()
    {
        base.CloseWithEvent();

        // Runs the callback passed to Init, if one was given, after the base close logic.
        if (_callback != null)
        {
            _callback();
        }
    }

    private IEnumerator TimerCoroutine()
    {
        while (true)
        {
            UpdateTimer();
            yield return new WaitForSeconds(1f);
        }
    }

    private void UpdateTimer()
    {
        System.TimeSpan time = OfferUserDataHolder.GetAutoDisableTimerToEnd(_data.OfferId);
        // Closing goes through the close-button handler, the same path a user tap takes.
        if (time.TotalSeconds <= 0)
        {
            tk2dOnCloseButtonPressed(_closeButton);
        }
    }
}
