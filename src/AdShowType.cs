/// <summary>
/// What a rewarded video pays: the 50 free coins, or a reward its caller gives itself.
/// </summary>
public enum AdShowType
{
    Coins,
    CustomReward
}
