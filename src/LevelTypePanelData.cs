/*
 * Holds which of three level variants are passed, plus the level's seashells, and works out from
 * them which variant buttons to show and which to select.
 */
using UnityEngine;

public class LevelTypePanelData
{
    private bool[] _passed;
    private int _stars;
    private int _passedCount;
    private bool _newMode;
    private bool _selectFirstIfAllPassed;

    public LevelTypePanelData(int seashells, bool isLevelPassed, bool newMode = false)
    {
        _passed = new bool[3];
        _newMode = newMode;

        // Only two states arise here: none passed, or all three.
        _passedCount = isLevelPassed ? 3 : 0;

        for (int i = 0; i < _passedCount; i++)
        {
            _passed[i] = true;
        }

        _stars = seashells;
    }

    public bool IsLevelAvaliable(LevelType type)
    {
        // A type is available when the one before it is passed; the type with value 0 has none
        // before it, so it is always available.
        int index = ((int) type - 1);
        if (index < 0)
        {
            return true;
        }
        return _passed[index];
    }

    public bool IsLevelPassed(LevelType type)
    {
        return _passed[(int) type];
    }

    public int GetStars()
    {
        return _stars;
    }

    public int GetPassedCount()
    {
        return _passedCount;
    }

    public int GetAvaliableCount()
    {
        // Passed count plus one, capped at three: 0 passed gives 1, and 3 passed gives 3.
        return Mathf.Min(_passedCount + 1, _passed.Length);
    }

    public LevelType GetNextSelectedType()
    {
        // Picks the type after the highest passed one, clamped to 2; with all three passed that is
        // 2, or Normal after SelectFirstIfNeed.
        int maxPassed = 0;
        for (int i = 0; i < _passed.Length; i++)
        {
            if (_passed[i])
                maxPassed = i + 1;
        }

        if (maxPassed == 3 && _selectFirstIfAllPassed)
            return LevelType.Normal;

        maxPassed = Mathf.Clamp(maxPassed, 0, 2);

        return (LevelType) maxPassed;
    }

    public bool IsNewMode()
    {
        return _newMode;
    }

    public void SelectFirstIfNeed()
    {
        _selectFirstIfAllPassed = true;
    }
}
