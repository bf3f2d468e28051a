using UnityEngine;

/// <summary>
/// Opened by BuyLivesHelper when the player has no life left (or taps the lives panel): a full
/// set of lives for Constants.LIVES_PRICE coins. Without enough coins the bank opens.
/// </summary>
public class BuyLivesWindow : WindowWithClose
{
    [SerializeField]
    private tk2dUIItem _buyButton;
    [SerializeField]
    private TextMeshController _priceText;

    private void Start()
    {
        _priceText.SetText(Constants.LIVES_PRICE.ToString());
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

    private void OnBuyButtonPressed(tk2dUIItem item)
    {
        if (UserDataHolder.CheckCoins(Constants.LIVES_PRICE))
        {
            UserDataHolder.RestoreLives();
            CloseWithEvent();
        }
        else
        {
            AnalyticsSender.Reason = TransactionReason.Lives;
            OffersShowController.Instance.TryShowOfferOrBankWindow(BankWindowReason.OpenStore, null);
        }
    }
}
