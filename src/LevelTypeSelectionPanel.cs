/*
 * Selector for a level's variants. Init takes the shared panel data, picks the starting type and
 * lays out the buttons. A click on a different type updates the selection, lays the buttons out
 * again and raises OnSelectionChange. Only available buttons are shown, placed according to how
 * many are available.
 */
using System;
using UnityEngine;

public class LevelTypeSelectionPanel : MonoBehaviour
{
    [SerializeField] protected LevelTypeButton[] _buttons;
    protected LevelType _selected;
    protected LevelTypePanelData _data;

    public event Action<LevelTypeSelectionPanel> OnSelectionChange;

    [SerializeField]
    protected Vector3 _buttonOffset;

    public virtual void Init(LevelTypePanelData data)
    {
        _data = data;
        _selected = _data.GetNextSelectedType();
        RefreshButtons();
    }

    private void OnEnable()
    {
        foreach (LevelTypeButton button in _buttons)
        {
            button.OnButtonPressed += OnButtonPressed;
        }
    }

    private void OnDisable()
    {
        foreach (LevelTypeButton button in _buttons)
        {
            button.OnButtonPressed -= OnButtonPressed;
        }
    }

    private void OnButtonPressed(LevelTypeButton sender)
    {
        // A press on the already selected type changes nothing and raises no event.
        if (_selected != sender.GetLevelType())
        {
            _selected = sender.GetLevelType();
            RefreshButtons();
            FireOnSelectionChangeEvent();
        }
    }

    protected virtual void RefreshButtons()
    {
        // All positions reuse the first button's depth.
        Vector3[] positions = GetButtonTargetPosition(_buttons[0].transform.localPosition.z, _data.GetAvaliableCount());
        for (int i = 0; i < _buttons.Length; i++)
        {
            _buttons[i].Init(_data, _selected);
            // Unavailable buttons are hidden and keep their old position; shown ones take the
            // position at their own index.
            _buttons[i].gameObject.SetActive(_buttons[i].IsAvaliable());
            if (_buttons[i].IsAvaliable())
            {
                _buttons[i].transform.localPosition = positions[i];
                _buttons[i].RefreshGrpahics();
            }
        }
    }

    protected Vector3[] GetButtonTargetPosition(float zPosition, int count)
    {
        Vector3[] result = new Vector3[_buttons.Length];
        // One button sits in the centre; with two, the first moves left by the offset's x. Any
        // other count, three included, puts buttons 0 and 1 left and right and button 2 in the
        // centre, and writing index 2 needs at least three buttons.
        switch (count)
        {
            case 1:
                result[0] = new Vector3(0, 0, zPosition);
                break;
            case 2:
                result[0] = new Vector3(-_buttonOffset.x, 0, zPosition);
                result[1] = new Vector3(0, 0, zPosition);
                break;
            default:
                result[0] = new Vector3(-_buttonOffset.x, 0, zPosition);               
                result[1] = new Vector3(_buttonOffset.x, 0, zPosition);
                result[2] = new Vector3(0, 0, zPosition);
                break;
        }
        return result;
    }

    /// <summary>
    /// Does nothing here; the animated panel uses it to switch to the full layout.
    /// </summary>
    public virtual void ReportRefreshReady()
    {
    }

    protected void FireOnSelectionChangeEvent()
    {
        if (OnSelectionChange != null)
        {
            OnSelectionChange(this);
        }
    }

    public LevelType GetSelected()
    {
        return _selected;
    }
}
