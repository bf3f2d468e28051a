/*
 * Maps a chest reward type to an icon and an "x{amount}" label, like the animated reward view, but
 * with its own sprite keys and no label toggling. Tornado and Unlim resolve to "whirlpool" and
 * "pearl_infinity" here, instead of "tornado" and "pearl".
 */
using UnityEngine;

public class ChestRewardInfoView : MonoBehaviour
{
    public tk2dSprite icon;
    public TextMeshController amountText;

    private const string COINS_SPRITE_KEY = "coin";
    private const string HOOP_SPRITE_KEY = "hoop";
    private const string DOLPHIN_SPRITE_KEY = "dolphin";
    private const string TORNADO_SPRITE_KEY = "whirlpool";
    private const string MOVES_SPRITE_KEY = "moves";
    private const string UNLIM_SPRITE_KEY = "pearl_infinity";

    public void Init(ChestRewardType rewardType, int amount)
    {
        // Unmapped types return an empty name, which leaves the icon's current sprite unchanged
        // while the label is still written.
        var spriteName = GetSpriteName(rewardType);
        if(!string.IsNullOrEmpty(spriteName))
        {
            icon.SetSprite(spriteName);
        }

        amountText.SetText($"x{amount}");
    }

    string GetSpriteName(ChestRewardType rewardType)
    {
        switch (rewardType)
        {
            case ChestRewardType.Coins:
                return COINS_SPRITE_KEY;
            case ChestRewardType.Hoop:
                return HOOP_SPRITE_KEY;
            case ChestRewardType.Dolphin:
                return DOLPHIN_SPRITE_KEY;
            case ChestRewardType.Tornado:
                return TORNADO_SPRITE_KEY;
            case ChestRewardType.Moves:
                return MOVES_SPRITE_KEY;
            case ChestRewardType.Unlim:
                return UNLIM_SPRITE_KEY;
            default:
                return string.Empty;
        }
    }
}
