/*
 * Shows the user's coin count and opens the offer or bank flow on tap, keeping the label current
 * through the coin-change event while the panel is enabled.
 */
using UnityEngine;

public class CoinsPanelController : MonoBehaviour
{
	public TextMeshController CoinsText;

    public tk2dUIItem CoinsButton;

    void Start()
    {
        RefreshCoinsText();
    }

    void RefreshCoinsText()
    {
        CoinsText.Text = UserDataHolder.GetCoins().ToString();
        CoinsText.Commit ();
    }

    void OnEnable()
    {
        // These subscriptions are undone in OnDisable, so a disabled panel gets no updates and
        // handlers are never added twice. The refresh picks up changes made while the panel was
        // disabled.
        CoinsButton.OnClickUIItem += OnCoinsButtonPressed;
        UserDataHolder.OnCoinsChanged += OnCoinsChanged;
        RefreshCoinsText();

    }

    void OnDisable()
    {
        CoinsButton.OnClickUIItem -= OnCoinsButtonPressed;
        UserDataHolder.OnCoinsChanged -= OnCoinsChanged;
    }

    void OnCoinsButtonPressed(tk2dUIItem obj)
    {
        // Taps are ignored while the bank window is already open.
        if (AppController.GetInstance().WindowsController.IsWindowActive(WindowType.Bank))
            return;

        AnalyticsSender.Reason = TransactionReason.Simple;
        OffersShowController.Instance.TryShowOfferOrBankWindow(BankWindowReason.OpenStore, null);
    }

    void OnCoinsChanged()
    {
        RefreshCoinsText();
    }
}
