/*
 * Wraps a tk2d button and, on each click while enabled, raises OnButtonPressed with the
 * PurchaseType given to Init. It writes price text only when _isPriceOnButton is set, and
 * subclasses may override that.
 */
using UnityEngine;

public class PurchaseOfferButton : MonoBehaviour
{
    public event System.Action<PurchaseType>       OnButtonPressed;

    /// <summary>
    /// Holds the default PurchaseType value until Init assigns one.
    /// </summary>
    private PurchaseType _type;

    [SerializeField]
    private tk2dUIItem                      _button;
    [SerializeField]
    protected TextMeshController            _textMeshController;
    [SerializeField]
    private bool                            _isPriceOnButton = false;

    #region Unity Events

    private void OnEnable()
    {
        _button.OnClickUIItem += Ontk2dButtonPressed;
    }

    private void OnDisable()
    {
        _button.OnClickUIItem -= Ontk2dButtonPressed;
    }

    #endregion

    public void Init(PurchaseType type)
    {
        _type = type;
    }

    private void Ontk2dButtonPressed(tk2dUIItem obj)
    {
        if (OnButtonPressed != null)
        {
            OnButtonPressed(_type);
        }
    }

    public virtual void RefreshPrice(string priceString)
    {
        // When the price is not shown on this button, its text is left unchanged.
        if (!_isPriceOnButton)
        {
            return;
        }

        _textMeshController.Text = priceString;
        _textMeshController.Commit();
    }
}
