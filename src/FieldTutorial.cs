using System;
using UnityEngine;

/// <summary>
/// A tutorial on the playing field: its steps are shown one at a time, the current one while the
/// tutorial is shown; CloseButton ends it.
/// </summary>
public abstract class FieldTutorial : MonoBehaviour
{
    public enum ShowTutorialResult
    {
        Shown,
        Hidden
    }

    public FieldTutorialStep[] Steps;
    public tk2dUIItem CloseButton;

    protected int _currentStep;

    public event Action OnTutorialEnded;

    public bool IsStarted { get; private set; }

    /// <summary>
    /// The steps stay hidden until the tutorial starts.
    /// </summary>
    protected virtual void Awake()
    {
        foreach (FieldTutorialStep step in Steps)
        {
            step.Root.SetActive(false);
        }
    }

    protected virtual void OnEnable()
    {
        CloseButton.OnClickUIItem += OnCloseButtonClick;
    }

    protected virtual void OnDisable()
    {
        CloseButton.OnClickUIItem -= OnCloseButtonClick;
    }

    public void StartTutorial()
    {
        IsStarted = true;
        _currentStep = 0;
        RefreshCurrentStep(ShowTutorialResult.Shown);
    }

    /// <summary>
    /// The next step; after the last one the tutorial ends.
    /// </summary>
    public void NextStep()
    {
        _currentStep++;
        if (_currentStep >= Steps.Length)
        {
            EndTutorial();
        }
        else
        {
            RefreshCurrentStep(ShowTutorialResult.Shown);
        }
    }

    /// <summary>
    /// Hides the steps while the player acts, without ending the tutorial.
    /// </summary>
    public void Hide()
    {
        RefreshCurrentStep(ShowTutorialResult.Hidden);
    }

    protected virtual void RefreshCurrentStep(ShowTutorialResult result)
    {
        for (int i = 0; i < Steps.Length; i++)
        {
            Steps[i].Root.SetActive(result == ShowTutorialResult.Shown && i == _currentStep);
        }
    }

    protected virtual void EndTutorial(tk2dUIItem obj = null)
    {
        foreach (FieldTutorialStep step in Steps)
        {
            step.Root.SetActive(false);
        }
        if (IsStarted)
        {
            IsStarted = false;
            if (OnTutorialEnded != null)
            {
                OnTutorialEnded();
            }
        }
    }

    private void OnCloseButtonClick(tk2dUIItem obj)
    {
        EndTutorial(obj);
    }
}
