/*
 * Builds and sends the view and take events of the daily bonus window, using the reward's first
 * item. Both events map the reward type to a label and write the quantity into one of three int
 * fields by ref. The view event puts coins and boosters into value3 and value5, while the take
 * event uses coin_operations and item_operations, and steps go to event_value in both. The day is
 * reported as day + 1.
 */
using System;
public class DailyBonusWindowAnalytics
{
	public void SendWindowView(RewardData reward, int day)
	{
		AnalyticsEvent analyticsEvent = new AnalyticsEvent();
		analyticsEvent.event_id = "10.10";
		analyticsEvent.event_name = "app daily bonus";
		analyticsEvent.event_category = "screen view";
		RewardNodeItem rewardNodeItem = reward.ToNodeItems()[0];
		analyticsEvent.event_label = GetLabelAndValues(rewardNodeItem.Type, rewardNodeItem.Quantity, ref analyticsEvent.value3, ref analyticsEvent.value5, ref analyticsEvent.event_value);
		analyticsEvent.value4 = day + 1;
		analyticsEvent.screen = "daily bonus";
		AppController.GetInstance().AnalyticsSender.SendEvent(analyticsEvent);
	}

	public void SendBonusTake(RewardData reward, int day)
	{
		AnalyticsEvent analyticsEvent = new AnalyticsEvent();
		analyticsEvent.event_id = "10.11";
		analyticsEvent.event_name = "app daily bonus";
		analyticsEvent.event_category = "app gift";
		RewardNodeItem rewardNodeItem = reward.ToNodeItems()[0];
		analyticsEvent.event_label = GetLabelAndValues(rewardNodeItem.Type, rewardNodeItem.Quantity, ref analyticsEvent.coin_operations, ref analyticsEvent.item_operations, ref analyticsEvent.event_value);
		analyticsEvent.value4 = day + 1;
		analyticsEvent.screen = "daily bonus";
		AppController.GetInstance().AnalyticsSender.SendEvent(analyticsEvent);
	}

	/// <summary>
	/// Only the field matching the type is written. For example, Tornado with quantity 2 gives "get
	/// tornado" and boosters = 2. ScratchTicket sets only the label, and any other type returns an
	/// empty label.
	/// </summary>
	private string GetLabelAndValues(RewardType type, int quantity, ref int coins, ref int boosters, ref int steps)
	{
		string result = string.Empty;
		switch (type)
		{
		case RewardType.Coins:
			result = "get coins";
			coins = quantity;
			break;
		case RewardType.Dolphin:
			result = "get dolphin";
			boosters = quantity;
			break;
		case RewardType.Hoop:
			result = "get net";
			boosters = quantity;
			break;
		case RewardType.Tornado:
			result = "get tornado";
			boosters = quantity;
			break;
		case RewardType.Steps:
			result = "get moves";
			steps = quantity;
			break;
		case RewardType.ScratchTicket:
			result = "get scratch ticket";
			break;
		}
		return result;
	}
}
