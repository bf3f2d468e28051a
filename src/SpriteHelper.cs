/// <summary>
/// Sprite names of the reward icons (the same names as in ChestRewardInfoView).
/// </summary>
public static class SpriteHelper
{
    public static string GetRewardSpriteName(RewardType type)
    {
        switch (type)
        {
            case RewardType.Coins:
                return "coin";
            case RewardType.Hoop:
                return "hoop";
            case RewardType.Dolphin:
                return "dolphin";
            case RewardType.Tornado:
                return "whirlpool";
            case RewardType.Steps:
                return "moves";
            case RewardType.Unlim:
                return "pearl_infinity";
            default:
                return string.Empty;
        }
    }
}
