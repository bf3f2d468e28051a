/*
 * Variant selector that, in new mode with some variants passed, first shows only the passed
 * buttons, laid out by passed count. It switches to the normal layout of available buttons when
 * ReportRefreshReady is called.
 */
using UnityEngine;

public class LevelTypeSelectionPanelAnimated : LevelTypeSelectionPanel
{
    public override void Init(LevelTypePanelData data)
    {
        _data = data;
        _selected = _data.GetNextSelectedType();
        // With nothing passed, or outside new mode, lay out as the base panel does.
        if (_data.GetPassedCount() == 0 || !_data.IsNewMode())
        {
            RefreshButtons();
        }
        else
        {
            RefreshButtonsPassed();
        }
    }

    protected void RefreshButtonsPassed()
    {
        Vector3[] positions = GetButtonTargetPosition(_buttons[0].transform.localPosition.z, _data.GetPassedCount());
        for (int i = 0; i < _buttons.Length; i++)
        {
            _buttons[i].Init(_data, _selected);
            _buttons[i].gameObject.SetActive(_buttons[i].IsPassed());
            if (_buttons[i].IsPassed())
            {
                _buttons[i].transform.localPosition = positions[i];
                _buttons[i].RefreshGrpahics();
            }
        }
    }

    public override void ReportRefreshReady()
    {
        RefreshButtons();
    }
}
