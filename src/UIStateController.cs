/*
 * Switches a UI element between active and inactive looks by enabling or disabling its click
 * handler and rewriting the alpha of its sprites and text. Only the alpha channel changes, so any
 * tint set elsewhere is kept. Any other state value is stored but changes nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIStateController : MonoBehaviour
{
    [SerializeField]
    protected tk2dUIItem ClickHandler;
    [SerializeField]
    protected List<tk2dSprite> Sprites;
    [SerializeField]
    protected List<tk2dSlicedSprite> SlicedSprites;
    [SerializeField]
    protected TextMeshController TextController;
    /// <summary>
    /// Alpha given to the text mesh in the inactive state; the text effect is made fully
    /// transparent in that state.
    /// </summary>
    [SerializeField]
    protected float _activeTextAlphaColor = 0.5f;

    protected UIElementState _state;

    public UIElementState State
    {
        get { return _state; }
        set
        {
            _state = value;

            switch (_state)
            {
                case UIElementState.Inactive:
                    {
                        if (ClickHandler != null)
                            ClickHandler.enabled = false;
                        // Both lists are iterated without a null check, so they must be assigned;
                        // null entries inside them are skipped.
                        foreach (var item in Sprites)
                        {
                            if(item != null)
                                item.color = SetInactive(item.color);
                        }
                        foreach (var item in SlicedSprites)
                        {
                            if (item != null)
                                item.color = SetInactive(item.color);
                        }
                        if (TextController != null)
                        {
                            TextController.TextMesh.color = SetAlfa(TextController.TextMesh.color, _activeTextAlphaColor);
                            TextController.EffectColor = SetAlfa(TextController.EffectColor, 0);
                            // Called after EffectColor is assigned so the new alpha is applied to
                            // the effect.
                            TextController.RefreshEffectColor();
                        }
                    }break;
                case UIElementState.Active:
                    {
                        if (ClickHandler != null)
                            ClickHandler.enabled = true;
                        foreach (var item in Sprites)
                        {
                            if (item != null)
                                item.color = SetActive(item.color);
                        }
                        foreach (var item in SlicedSprites)
                        {
                            if (item != null)
                                item.color = SetActive(item.color);
                        }
                        if (TextController != null)
                        {
                            // Active restores alpha 1 for text and effect alike, so an effect
                            // hidden at alpha 0 becomes fully opaque again.
                            TextController.TextMesh.color = SetActive(TextController.TextMesh.color);
                            TextController.EffectColor = SetActive(TextController.EffectColor);
                            TextController.RefreshEffectColor();
                        }
                    }
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Inactive sprites keep their RGB and drop to alpha 0.3, while SetActive sets alpha 1.
    /// </summary>
    public static Color SetInactive(Color clr)
    {
        return SetAlfa(clr, 0.3f);
    }

    public static Color SetActive(Color clr)
    {
        return SetAlfa(clr, 1f);
    }

    /// <summary>
    /// Color is a struct, so the parameter is a copy and the caller's value is not changed.
    /// </summary>
    public static Color SetAlfa(Color clr, float a)
    {
        clr.a = a;
        return clr;
    }
}
