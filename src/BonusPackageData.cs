using System.Collections.Generic;

/// <summary>
/// A booster package: its coin price and the boosters it gives.
/// </summary>
public class BonusPackageData
{
    public BonusPackageType Type;
    public int CoinsPrice;
    public Dictionary<BonusTypes, int> Rewards = new Dictionary<BonusTypes, int>();
}
