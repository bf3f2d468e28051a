/*
 * Extends the base state controller with a three-valued state that also swaps a button object for
 * a completed marker.
 */
using UnityEngine;

public class UIStateCompleteController : UIStateController
{
    [SerializeField]
    protected GameObject Button;
    [SerializeField]
    protected GameObject Completed;

    protected UIElementCompleteState _state;

    /// <summary>
    /// Hides the base State and also forwards the value, cast by its number to UIElementState, to
    /// the base setter, so the click handler and colors update first; the button and marker are
    /// toggled afterwards.
    /// </summary>
    public new UIElementCompleteState State 
    { 
        get 
        {
            return _state;
        } 
        set 
        {
            _state = value;
            base.State = (UIElementState)value;

            switch (_state)
            {
                // Inactive and Active both show the button and hide the marker; only Completed
                // swaps them. Either object may be left unassigned.
                case UIElementCompleteState.Inactive:
                    {
                        if (Button != null)
                            Button.SetActive(true);
                        if (Completed != null)
                            Completed.SetActive(false);
                    }break;
                case UIElementCompleteState.Active:
                    {
                        if (Button != null)
                            Button.SetActive(true);
                        if (Completed != null)
                            Completed.SetActive(false);
                    }break;
                case UIElementCompleteState.Completed:
                    {
                        if (Button != null)
                            Button.SetActive(false);
                        if (Completed != null)
                            Completed.SetActive(true);
                    }break;
                default:
                    break;
            }
        }
    }

}
