/*
 * Map chest button that forwards its UI item's click as OnButtonClick carrying its serialized id,
 * and shows a timer string, rewriting the text only when it changes.
 */
using System;
using UnityEngine;

public class LevelBoostChest : MonoBehaviour
{
    public tk2dUIItem uiItem;

    public TextMeshController timer;

    [SerializeField]
    private int id;

    public event Action<int> OnButtonClick;

    private void OnEnable()
    {
        uiItem.OnClick += UiItem_OnClick;
    }

    private void OnDisable()
    {
        uiItem.OnClick -= UiItem_OnClick;
    }

    private void UiItem_OnClick()
    {
        if (OnButtonClick != null)
        {
            OnButtonClick(id);
        }
    }

    public void UpdateTimer(string value)
    {
        if (timer.Text != value)
        {
            timer.SetText(value);
        }
    }
}
