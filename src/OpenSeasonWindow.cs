/*
 * Shows a dialog that unlocks a season. Season 1 unlocks for free; any other season costs 750
 * coins, and if the player cannot pay, an offer or bank window opens instead. Init must run before
 * the button is clicked, because it stores the season that the click handler reads and lays out
 * the free or paid variant. Analytics events are sent when the window is set up and after each
 * successful unlock.
 */
using UnityEngine;

public class OpenSeasonWindow : WindowWithClose
{
    public tk2dUIItem ActionButton;
    public TextWithSpriteFormatterCentered ActionText;
    public tk2dSlicedSprite Background;
    public Transform PanelTransform;
    public GameObject FreeGroup;
    public GameObject ButtonCoin;
    public TextMeshController MapLabelTextMesh;
    /// <summary>
    /// Init reads these with index 0 for a paid season and index 1 for the first season, so each
    /// array needs at least two entries.
    /// </summary>
    public float[] BackgroudLength;
    public float[] PanelPosition;

    private int _season;
    private bool _purchased;

    /// <summary>
    /// Set to true only by the callback given to the offer or bank window, and reset to false by
    /// Init.
    /// </summary>
    public bool IsBankWasOpened { get; private set; }

    public void Init(int seasonToOpen)
    {
        IsBankWasOpened = false;
        _season = seasonToOpen;

        string actionText = string.Empty;

        int index = 0;

        bool isFirstSeason = _season == 1;
        if (isFirstSeason)
        {
            actionText = LangManager.GetText(LangElement.Free);
            MapLabelTextMesh.SetText(LangManager.GetText(LangElement.OpenSeasonWindowFirstMap));
            index = 1;
        }
        else
        {
            actionText = 750.ToString();
            MapLabelTextMesh.SetText(LangManager.GetText(LangElement.OpenSeasonWindow2Header));
            index = 0;
        }
        MapLabelTextMesh.ChangeFont(LangManager.GetCurrentFont());

        FreeGroup.SetActive(isFirstSeason);
        ButtonCoin.SetActive(!isFirstSeason);

        ActionText.SetText(actionText);
        // Only the height changes with the variant; the width keeps its current value.
        Background.dimensions = new Vector2(Background.dimensions.x, BackgroudLength[index]);

        PanelTransform.localPosition = new Vector3(PanelTransform.localPosition.x, PanelPosition[index], PanelTransform.localPosition.z);
        SendStartData(_season);
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // Subscribing here and unsubscribing in OnDisable keeps a single handler attached however
        // often the window is shown.
        ActionButton.OnClickUIItem += OnActionButtonPressed;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        ActionButton.OnClickUIItem -= OnActionButtonPressed;
    }

    private void OnActionButtonPressed(tk2dUIItem obj)
    {
        bool isFirstSeason = _season == 1;
        if (isFirstSeason)
        {
            UnlockSeasonAndCloseWindow();
            SendFreeUnlockData(_season);
        }
        else
        {
            // The 750 checked here is the same price Init displays and SendPurchaseData logs, so a
            // price change must update every one of them.
            if (UserDataHolder.CheckCoins(750))
            {
                UserDataHolder.PaySeasonPrice();
                UnlockSeasonAndCloseWindow();
                SendPurchaseData(_season);
            }
            else
            {
                AnalyticsSender.Reason = TransactionReason.Season;
                // The season stays locked and this window is not closed here; the callback only
                // records that the bank path was taken.
                OffersShowController.Instance.TryShowOfferOrBankWindow(BankWindowReason.Season, close =>
                {
                    IsBankWasOpened = true;
                });
            }
        }
    }

    /// <summary>
    /// Stays true once an unlock has happened, because Init does not clear it.
    /// </summary>
    public bool GetPurchasedState()
    {
        return _purchased;
    }

    private void UnlockSeasonAndCloseWindow()
    {
        // The season is opened and the flag is set before CloseWithEvent, so any handler reacting
        // to the close already sees the purchased state.
        UserDataHolder.OpenSeason(_season);
        _purchased = true;
        CloseWithEvent();
    }

    private void SendPurchaseData(int season)
    {
        AppController appController = AppController.GetInstance();
        AnalyticsEvent analyticsEvent = new AnalyticsEvent();

        analyticsEvent.event_name = "open episode";
        analyticsEvent.event_category = "purchase";
        analyticsEvent.screen = "season unlock";
        analyticsEvent.event_id = "7.9";
        // Each purchase event takes the current inner transaction id, and the id is then advanced
        // so the next purchase gets a new one.
        analyticsEvent.event_count = appController.AnalyticsSender.GetInnerTransactionId();
        appController.AnalyticsSender.IncreaseInnerTransactionId();

        analyticsEvent.value4 = season;
        analyticsEvent.value2 = 750;
        analyticsEvent.coin_operations = 750;

        appController.AnalyticsSender.IncreaseViralId();
        appController.AnalyticsSender.SendEvent(analyticsEvent);
    }

    private void SendStartData(int season)
    {
        AppController appController = AppController.GetInstance();
        AnalyticsEvent analyticsEvent = new AnalyticsEvent();

        analyticsEvent.event_name = "open episode";
        analyticsEvent.event_category = "screen view";
        analyticsEvent.screen = "season unlock";
        analyticsEvent.event_id = "7.7";

        analyticsEvent.value4 = season;
        analyticsEvent.value2 = 750;

        appController.AnalyticsSender.IncreaseViralId();
        appController.AnalyticsSender.SendEvent(analyticsEvent);
    }

    /// <summary>
    /// Unlike the other two senders, this one leaves the viral and transaction ids unchanged.
    /// </summary>
    private void SendFreeUnlockData(int season)
    {
        AnalyticsEvent analyticsEvent = new AnalyticsEvent();

        analyticsEvent.event_id = "7.15";
        analyticsEvent.event_name = "open episode";
        analyticsEvent.event_category = "screen view";
        analyticsEvent.event_label = "unlock free";
        analyticsEvent.value4 = season;

        analyticsEvent.screen = "season unlock";

        AppController.GetAnalyticsSender().SendEvent(analyticsEvent);
    }
}
