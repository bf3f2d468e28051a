/*
 * Collects reward amounts in a dictionary keyed by reward type and turns them into node items for
 * display. The single-type constructor stores the amount as given. The mixed constructor passes
 * coins, each booster and steps through Add, which drops non-positive amounts and sums amounts
 * that share a type. ToNodeItems makes one item per type in the dictionary's enumeration order.
 */
using System.Collections.Generic;

/// <summary>
/// A reward made of coins, boosters and moves, kept per reward type.
/// </summary>
public class RewardData
{
    private readonly Dictionary<RewardType, int> _rewards = new Dictionary<RewardType, int>();

    public RewardData(RewardType type, int quantity)
    {
        // The amount is stored as given, so a zero count stays in the dictionary here, unlike in
        // the other constructor.
        _rewards.Add(type, quantity);
    }

    /// <summary>
    /// Types with a zero count are left out.
    /// </summary>
    public RewardData(int coins, Dictionary<BonusTypes, int> boosters, int steps)
    {
        Add(RewardType.Coins, coins);
        if (boosters != null)
        {
            foreach (KeyValuePair<BonusTypes, int> booster in boosters)
            {
                Add(GetRewardType(booster.Key), booster.Value);
            }
        }
        Add(RewardType.Steps, steps);
    }

    public Dictionary<RewardType, int> GetRewards()
    {
        // This returns the dictionary itself rather than a copy, so a caller's changes alter this
        // reward.
        return _rewards;
    }

    public List<RewardNodeItem> ToNodeItems()
    {
        List<RewardNodeItem> items = new List<RewardNodeItem>();
        foreach (KeyValuePair<RewardType, int> reward in _rewards)
        {
            items.Add(new RewardNodeItem() { Type = reward.Key, Quantity = reward.Value });
        }
        return items;
    }

    private void Add(RewardType type, int quantity)
    {
        if (quantity > 0)
        {
            int current;
            // For a type not seen yet, TryGetValue leaves current at 0, so amounts add up: Dolphin
            // 2 and then Dolphin 3 gives 5.
            _rewards.TryGetValue(type, out current);
            _rewards[type] = current + quantity;
        }
    }

    private static RewardType GetRewardType(BonusTypes type)
    {
        switch (type)
        {
            case BonusTypes.Hoop:
                return RewardType.Hoop;
            case BonusTypes.Dolphin:
                return RewardType.Dolphin;
            // Every booster other than Hoop and Dolphin falls here, so all such boosters sum into
            // the Tornado count.
            default:
                return RewardType.Tornado;
        }
    }
}
