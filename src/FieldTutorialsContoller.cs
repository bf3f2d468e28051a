/*
 * Init picks the level's tutorial and subscribes to its end. The goals panel receives
 * StartTutorial through OnTaskPanelFinished. Field events then reach the chosen tutorial: swaps,
 * finished steps, and booster selection and use either advance its step or hide it. A booster
 * tutorial also keeps BonusesController in tutorial mode while it runs, and OnTutorialEnded undoes
 * that and clears the running flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the field tutorials: the swap on the first level and each booster on the level that
/// unlocks it, while that level is not yet passed. The tutorial starts when the goals panel has
/// gone; while it runs, hints and shuffles wait (GetTutorialState is false).
/// </summary>
public class FieldTutorialsContoller : MonoBehaviour
{
    public FieldBoosterTutorial SwapTutorial;
    public FieldBoosterTutorial HoopTutorial;
    public FieldBoosterTutorial DolphinTutorial;
    public FieldBoosterTutorial TornadoTutorial;
    public BonusesController BonusesController;

    /// <summary>
    /// Each level value is built as the Constants value plus one; TutorialLevelData.IsHaveTutorial
    /// decides how it matches the season, level, type and mode.
    /// </summary>
    private static readonly List<TutorialLevelData> TUTORIALS = new List<TutorialLevelData>
    {
        new TutorialLevelData(1, FieldTutorialType.Swap),
        new TutorialLevelData(Constants.TUTORIAL_HOOP + 1, FieldTutorialType.Hoop),
        new TutorialLevelData(Constants.TUTORIAL_DOLPHIN + 1, FieldTutorialType.Dolphin),
        new TutorialLevelData(Constants.TUTORIAL_TORNADO + 1, FieldTutorialType.Tornado)
    };

    private FieldBoosterTutorial _tutorial;
    private FieldTutorialType _type;
    /// <summary>
    /// Set by Init and cleared only by the tutorial's end event, so it is already true before
    /// StartTutorial and hints wait while the goals panel is up.
    /// </summary>
    private bool _isRunning;

    /// <summary>
    /// Reading this gives a delegate to StartTutorial, which the goals panel calls when it is done.
    /// </summary>
    public Action OnTaskPanelFinished
    {
        get { return StartTutorial; }
    }

    public TutorialInitResult Init(float zoomFactor, int season, int level, LevelType type, SpecialSeasonMode mode)
    {
        TutorialInitResult result = new TutorialInitResult();
        // Scales the tutorial overlays with the field's zoom.
        transform.localScale = new Vector3(zoomFactor, zoomFactor, zoomFactor);
        foreach (TutorialLevelData data in TUTORIALS)
        {
            // A level that is already passed gets no tutorial when it is replayed.
            if (data.IsHaveTutorial(season, level, type, mode) && !UserDataHolder.IsLevelPassed(season, level, type))
            {
                result.IsTutorial = true;
                result.Type = data.GetTutorialType();
                _type = result.Type;
                _tutorial = GetTutorial(_type);
                // Removed again in OnTutorialEnded.
                _tutorial.OnTutorialEnded += OnTutorialEnded;
                _isRunning = true;
            }
        }
        return result;
    }

    /// <summary>
    /// True when no tutorial holds the field.
    /// </summary>
    public bool GetTutorialState()
    {
        return !_isRunning;
    }

    public void ReportSwapEnded()
    {
        // Hides the swap hint after the player's swap without moving the step; ReportStepFinished
        // then shows the next step.
        if (IsShown(FieldTutorialType.Swap))
        {
            _tutorial.Hide();
        }
    }

    public void ReportStepFinished()
    {
        if (IsShown(FieldTutorialType.Swap))
        {
            _tutorial.NextStep();
        }
    }

    public void OnBonusSelected()
    {
        // Selecting a booster advances the booster tutorial to its next step.
        if (IsShown(FieldTutorialType.Hoop) || IsShown(FieldTutorialType.Dolphin) || IsShown(FieldTutorialType.Tornado))
        {
            _tutorial.NextStep();
        }
    }

    public void OnBonuseUseStarted()
    {
        // Hides the steps while the booster's effect plays; OnBonusUseEnded shows the next one.
        if (_isRunning && _type != FieldTutorialType.Swap)
        {
            _tutorial.Hide();
        }
    }

    public void OnBonusUseEnded()
    {
        // If the tutorial has already ended, for example through the close button, no step is
        // advanced.
        if (_isRunning && _type != FieldTutorialType.Swap && _tutorial.IsStarted)
        {
            _tutorial.NextStep();
        }
    }

    private bool IsShown(FieldTutorialType type)
    {
        // IsStarted is false before StartTutorial and after the tutorial ends, so reports from
        // those times are ignored.
        return _isRunning && _type == type && _tutorial.IsStarted;
    }

    /// <summary>
    /// A booster tutorial lets the player use the booster once for free.
    /// </summary>
    private void StartTutorial()
    {
        // With no tutorial chosen for this level, the panel callback does nothing.
        if (!_isRunning)
        {
            return;
        }
        if (_type != FieldTutorialType.Swap)
        {
            BonusesController.StartTutorialMode();
        }
        _tutorial.StartTutorial();
    }

    private void OnTutorialEnded()
    {
        // EndTutorial raises this event only while IsStarted is true, so this cleanup runs once
        // per started tutorial.
        _tutorial.OnTutorialEnded -= OnTutorialEnded;
        _isRunning = false;
        if (_type != FieldTutorialType.Swap)
        {
            BonusesController.EndTutorialMode();
        }
    }

    private FieldBoosterTutorial GetTutorial(FieldTutorialType type)
    {
        switch (type)
        {
            case FieldTutorialType.Hoop:
                return HoopTutorial;
            case FieldTutorialType.Dolphin:
                return DolphinTutorial;
            case FieldTutorialType.Tornado:
                return TornadoTutorial;
            default:
                // Swap is the default case, so any type not listed here maps to SwapTutorial.
                return SwapTutorial;
        }
    }
}
