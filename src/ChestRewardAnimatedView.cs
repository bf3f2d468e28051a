/*
 * Shows one chest reward as an icon plus an "x{amount}" label, picking the icon's sprite from the
 * reward type. ShowText and HideText toggle the label separately from the icon.
 */
using UnityEngine;

public class ChestRewardAnimatedView : MonoBehaviour
{
    public tk2dSprite icon;
    public TextMeshController amountText;

    private const string COINS_SPRITE_KEY = "coin";
    private const string HOOP_SPRITE_KEY = "hoop";
    private const string DOLPHIN_SPRITE_KEY = "dolphin";
    private const string TORNADO_SPRITE_KEY = "tornado";
    private const string MOVES_SPRITE_KEY = "moves";
    private const string UNLIM_SPRITE_KEY = "pearl";

    public void Init(ChestRewardType rewardType, int amount)
    {
        // A reward type with no mapped key yields an empty name, so the icon keeps whatever sprite
        // it already had. The label is still set, e.g. amount 3 gives "x3".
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
            // The empty string tells Init to skip the sprite change instead of passing an unknown
            // name to SetSprite.
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Only the label's GameObject is toggled; the icon stays visible.
    /// </summary>
    public void ShowText() => amountText.gameObject.SetActive(true);

    public void HideText() => amountText.gameObject.SetActive(false);
}
