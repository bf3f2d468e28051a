/*
 * A button that always writes the price into the localized _patternElement text through
 * string.Format, ignoring _isPriceOnButton.
 */
using UnityEngine;

public class PurchaseOfferButtonFormatted : PurchaseOfferButton
{
    [SerializeField]
    private LangElement _patternElement = LangElement.BuyFor;

    public override void RefreshPrice(string priceString)
    {
        _textMeshController.Text = string.Format(LangManager.GetText(_patternElement), priceString);
        _textMeshController.Commit();
    }
}
