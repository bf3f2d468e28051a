/*
 * Thin wrapper over a tk2d button's sprite and label: it swaps the sprite by name, sets text and
 * recolours the text outline.
 */
using UnityEngine;

public class BaseButtonController : MonoBehaviour
{
    public tk2dUIItem uiItem;
    public tk2dBaseSprite sprite;
    public TextMeshController textMeshController;
    public GUILocalizedText guiLocalizedText;

    public const string YELLOW_BUTTON_KEY = "btn_yellow";
    public const string GREEN_BUTTON_KEY = "btn_green";

    public void ChangeSprite(string spriteKey)
    {
        sprite.SetSprite(spriteKey);
    }

    public void SetText(string text)
    {
        textMeshController.SetText(text);
    }

    public void SetText(LangElement text)
    {
        // With a localized-text component the language element is handed to it and re-rendered;
        // otherwise the element goes straight to the text mesh.
        if (guiLocalizedText != null)
        {
			guiLocalizedText.Element = text;
            guiLocalizedText.UpdateText(null);
        }
        else
        {
            textMeshController.SetText(text);
        }
    }

    public void SetOutlineColor(Color color)
    {
        textMeshController.EffectColor = color;
        textMeshController.RefreshEffectColor();
    }
}
