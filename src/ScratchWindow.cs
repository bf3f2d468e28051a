using JsonObject;
using UnityEngine;

/// <summary>
/// The scratch card, opened from the map with the tickets left. Scratching takes a ticket, or without
/// one Constants.SCRATCH_TICKET_PRICE coins, and reveals one prize per slot, drawn from the
/// "scratch_rewards" table and given at once. Without a ticket or enough coins the bank opens.
/// </summary>
public class ScratchWindow : WindowWithClose
{
    private const string REWARDS_PATH = "scratch_rewards";

    [SerializeField]
    private tk2dUIItem _scratchButton;
    [SerializeField]
    private TextMeshController _ticketsText;
    [SerializeField]
    private DailyRewardNode[] _rewardNodes;

    private void Start()
    {
        _ticketsText.SetText(UserDataHolder.GetScratchTickets().ToString());
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        _scratchButton.OnClickUIItem += OnScratchButtonPressed;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        _scratchButton.OnClickUIItem -= OnScratchButtonPressed;
    }

    private void OnScratchButtonPressed(tk2dUIItem item)
    {
        if (UserDataHolder.GetScratchTickets() > 0)
        {
            UserDataHolder.UseScratchTicket();
        }
        else if (UserDataHolder.CheckCoins(Constants.SCRATCH_TICKET_PRICE))
        {
            UserDataHolder.UseScratchTicketWithCoins();
        }
        else
        {
            AnalyticsSender.Reason = TransactionReason.ScratchTicket;
            OffersShowController.Instance.TryShowOfferOrBankWindow(BankWindowReason.OpenStore, null);
            return;
        }
        _ticketsText.SetText(UserDataHolder.GetScratchTickets().ToString());
        UserDataHolder.ConsumeScratchReward(DrawRewards());
    }

    /// <summary>
    /// Draws a prize from the table for each slot and shows it there.
    /// </summary>
    private ScratchRewardInfo[] DrawRewards()
    {
        JSON[] table = new JSON(Resources.Load<TextAsset>(REWARDS_PATH).text).ToArray<JSON>("rewards");
        ScratchRewardInfo[] rewards = new ScratchRewardInfo[_rewardNodes.Length];
        for (int i = 0; i < rewards.Length; i++)
        {
            JSON drawn = table[Random.Range(0, table.Length)];
            rewards[i] = new ScratchRewardInfo();
            rewards[i].rewardType = (RewardType)System.Enum.Parse(typeof(RewardType), drawn.ToString("type"));
            rewards[i].amount = drawn.ToInt("amount");
            _rewardNodes[i].RefreshNode(new RewardNodeItem { Type = rewards[i].rewardType, Quantity = rewards[i].amount });
        }
        return rewards;
    }
}
