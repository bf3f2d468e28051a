/*
 * Init stores the package type, clears the bought flag and sets up the package button, whose
 * presses are handled only while the window is enabled. A press either buys the package and closes
 * the window, or leaves the window open and sends the player to an offer or the bank. The callback
 * runs when the window is destroyed, and GetIsBonusBought and GetBonusPackageType then tell which
 * package was offered and whether it was bought.
 */
using System;
using UnityEngine;

/// <summary>
/// Offers a booster package for coins when the player has none of that booster left. Without
/// enough coins the bank opens.
/// </summary>
public class BuyBonusWindow : WindowWithClose
{
    [SerializeField]
    private BonusPackageButton _packageButton;

    private BonusPackageType _packageType;
    private bool _isBonusBought;

    public void Init(BonusPackageType type, Action<WindowWithClose> callback)
    {
        _packageType = type;
        // Starts false so that closing without buying reports no purchase.
        _isBonusBought = false;
        _packageButton.Init(type);
        if (callback != null)
        {
            // The callback joins OnWindowDestroy, so it runs however the window closes; a null
            // callback adds nothing.
            OnWindowDestroy += callback;
        }
    }

    public BonusPackageType GetBonusPackageType()
    {
        return _packageType;
    }

    public bool GetIsBonusBought()
    {
        return _isBonusBought;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Subscribing here and unsubscribing in OnDisable means a disable and re-enable never
        // leaves two handlers on the button.
        _packageButton.OnButtonPressed += OnPackageButtonPressed;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        _packageButton.OnButtonPressed -= OnPackageButtonPressed;
    }

    private void OnPackageButtonPressed(BonusPackageButton button)
    {
        BonusPackageData data = BonusPackageDataHolder.GetDataForPackage(_packageType);
        // The price comes from the package data and is checked before anything is spent.
        if (UserDataHolder.CheckCoins(data.CoinsPrice))
        {
            UserDataHolder.BuyBonusPackage(_packageType);
            _isBonusBought = true;
            CloseWithEvent();
        }
        else
        {
            // The transaction reason is stored on AnalyticsSender before the offer or bank opens;
            // the window stays open.
            AnalyticsSender.Reason = GetTransactionReason(_packageType);
            OffersShowController.Instance.TryShowOfferOrBankWindow(BankWindowReason.OpenStore, null);
        }
    }

    /// <summary>
    /// The three-of-one packages map to their booster; Package1 to Package3, the mixes, fall to
    /// OfferItems.
    /// </summary>
    private static TransactionReason GetTransactionReason(BonusPackageType type)
    {
        switch (type)
        {
            case BonusPackageType.PackageHoopX3:
                return TransactionReason.Hoop;
            case BonusPackageType.PackageDolphinX3:
                return TransactionReason.Dolphin;
            case BonusPackageType.PackageTornadoX3:
                return TransactionReason.Tornado;
            default:
                return TransactionReason.OfferItems;
        }
    }
}
