/// <summary>
/// Whether the cross-promotion popup may be shown now.
/// </summary>
public class CrossPromoShowData
{
    public bool PopupReady;

    public CrossPromoShowData(bool popupReady)
    {
        PopupReady = popupReady;
    }
}
