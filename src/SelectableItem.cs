/*
 * Lets a field item be picked with the mouse. In bonus selection mode, a click passes the item to
 * the field controller without touching the indicator. Otherwise, the indicator follows the
 * controller's answer. Dragging into the item with the left button held also reports it.
 * Subclasses narrow selection by overriding IsCanSelect.
 */
using UnityEngine;

public class SelectableItem : MovingItem {

    public GameObject SelectionIndicator;

    public SelectableItem() : base() {
    }

    void OnMouseDown() {
        if (MyFieldController.GetSelectionModeState()) {
            if (IsCanSelectByBonus()) {
                MyFieldController.OnItemSelect(this);
            }
        } else {
            if (IsCanSelect()) {
                bool needToSelect = MyFieldController.OnItemSelect(this);
                EnableSelectionIndicator(needToSelect);
            }
        }
    }

    void OnMouseUp() {
    }

    void OnMouseEnter() {
        if ((Input.GetMouseButton(0))
            && (IsCanSelect())){
            MyFieldController.OnSelectableItemMouseEnter(this);
        }
    }

    public virtual void EnableSelectionIndicator(bool isEnable) {
		SelectionIndicator.SetActive(isEnable);
    }

    protected virtual bool IsCanSelect() {
        return !MyFieldController.GetInputLockedState();
    }

    protected bool IsCanSelectByBonus() {
        return !MyFieldController.GetInputLockedState();
    }
}
