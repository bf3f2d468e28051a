/*
 * Offers extra moves for 200 coins. Start sends the view event and fills the localized price text.
 * When the player has enough coins, a purchase buys the steps, closes the window and sends the
 * purchase event. Otherwise it opens the offer or bank window and the window stays open. The close
 * button marks the purchase as failed, and GetStatus lets the caller read the result.
 */
using UnityEngine;
public class EchinusWindow : WindowWithClose
{
	public tk2dUIItem PurchaseButton;

	/// <summary>
	/// This holds the enum's default value until the player buys or presses the close button.
	/// </summary>
	private EchinusLogicStatus _status;

	public TextMeshController PriceText;

	public TextWithSpriteFormatter formatter;

	private void Start()
	{
		OnViewWindowAnalytics();
		// The price of 200 is inserted into the localized format string, and the formatter then
		// lays out the text with its sprites.
		PriceText.Text = string.Format(LangManager.GetText(LangElement.EndMovesWindowMessage2), 200);
		PriceText.Commit();
		formatter.FormatText();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		PurchaseButton.OnClickUIItem += OnPurchaseButtonPressed;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		PurchaseButton.OnClickUIItem -= OnPurchaseButtonPressed;
	}

	protected override void tk2dOnCloseButtonPressed(tk2dUIItem item)
	{
		_status = EchinusLogicStatus.PurchaseFailed;
		base.tk2dOnCloseButtonPressed(item);
	}

	private void OnPurchaseButtonPressed(tk2dUIItem obj)
	{
		if (UserDataHolder.CheckCoins(200))
		{
			_status = EchinusLogicStatus.PurchaseSuccess;
			UserDataHolder.BuyEchinusSteps();
			FireOnWindowDestroyEvent();
			OnWindowClose();
			SendPurchaseAnalytics();
		}
		else
		{
			OffersShowController.Instance.TryShowOfferOrBankWindow(BankWindowReason.OpenStore, null);
		}
	}

	public EchinusLogicStatus GetStatus()
	{
		return _status;
	}

	private void SendPurchaseAnalytics()
	{
		AnalyticsSender analyticsSender = AppController.GetAnalyticsSender();
		AnalyticsEvent analyticsEvent = new AnalyticsEvent();
		analyticsEvent.event_id = "3.8";
		analyticsEvent.event_name = "buy sea urchin";
		analyticsEvent.event_category = "purchase";
		analyticsEvent.event_value = 5;
		// event_count takes the current inner transaction id, and the id is then incremented, so
		// each purchase event carries the next number.
		analyticsEvent.event_count = analyticsSender.GetInnerTransactionId();
		analyticsSender.IncreaseInnerTransactionId();
		analyticsEvent.coin_operations = 200;
		AddTaskToEvent(analyticsEvent);
		analyticsEvent.screen = "level";
		analyticsSender.SendEvent(analyticsEvent);
	}

	private void OnViewWindowAnalytics()
	{
		AnalyticsEvent analyticsEvent = new AnalyticsEvent();
		analyticsEvent.event_id = "3.9";
		analyticsEvent.event_name = "buy sea urchin";
		analyticsEvent.event_category = "screen view";
		analyticsEvent.event_label = "get moves for sea urchin";
		AddTaskToEvent(analyticsEvent);
		analyticsEvent.screen = "level";
		AppController.GetAnalyticsSender().SendEvent(analyticsEvent);
	}

	private void AddTaskToEvent(AnalyticsEvent aEvent)
	{
		// FindObjectOfType searches the scene on every call. Without a TaskController, value2 and
		// value4 keep their default values.
		TaskController taskController = FindObjectOfType(typeof(TaskController)) as TaskController;
		if (taskController != null)
		{
			aEvent.value2 = taskController.UsedSteps;
			aEvent.value4 = taskController.GetCurrentTask().Terms.Moves;
		}
	}
}
