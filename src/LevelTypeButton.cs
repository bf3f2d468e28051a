/*
 * One button of the level-type selector, bound to a single LevelType. Init records whether the
 * button is selected and passed, RefreshGrpahics swaps the active or inactive sprite, and a click
 * raises OnButtonPressed with the button itself so the panel can change the selection.
 */
using System;
using UnityEngine;

public class LevelTypeButton : MonoBehaviour
{
    [SerializeField] protected tk2dUIItem _button;
    [SerializeField] protected LevelType _type;
    [SerializeField] protected tk2dBaseSprite _sprite;
    [SerializeField] private GameObject[] _activeIcons;
    private bool _selected = false;
    private bool _passed = false;
    protected LevelTypePanelData _data;
    public event Action<LevelTypeButton> OnButtonPressed;

    #region api

    public virtual void Init(LevelTypePanelData data, LevelType selected)
    {
        // Selection is only a comparison with the panel's chosen type; the button keeps no
        // selection of its own.
        _selected = selected == _type;
        _passed = data.IsLevelPassed(_type);
        _data = data;
        RefreshIcon();
    }

    public virtual void RefreshGrpahics()
    {
        if (_selected)
        {
            _sprite.SetSprite("btn_sublevel_active");
        }
        else
        {
            _sprite.SetSprite("btn_sublevel_inactive");
        }
        RefreshIcon();
    }

    #endregion

    #region mono

    protected virtual void OnEnable()
    {
        _button.OnClickUIItem += OnTk2dButtonPressed;
    }

    protected virtual void OnDisable()
    {
        _button.OnClickUIItem -= OnTk2dButtonPressed;
    }

    #endregion

    protected virtual void OnTk2dButtonPressed(tk2dUIItem obj)
    {
        if (OnButtonPressed != null)
        {
            OnButtonPressed(this);
        }
    }

    private void RefreshIcon()
    {
        for (int i = 0; i < _activeIcons.Length; i++)
        {
            _activeIcons[i].SetActive(IsIconActive(i));
        }
    }

    /// <summary>
    /// By default, every decoration icon follows the passed flag; subclasses can choose per index.
    /// </summary>
    protected virtual bool IsIconActive(int index)
    {
        return _passed;
    }

    public bool IsAvaliable()
    {
        // Availability and passed state are read live from the shared panel data, so Init must run
        // first.
        return _data.IsLevelAvaliable(_type);
    }

    public bool IsPassed()
    {
        return _data.IsLevelPassed(_type);
    }

    public LevelType GetLevelType()
    {
        return _type;
    }
}
