using System;
using UnityEngine;

/// <summary>
/// A level button of the special season's map. When the season is reset it plays its reset
/// animation and then reports the clip's name.
/// </summary>
[RequireComponent(typeof(tk2dUIItem))]
[RequireComponent(typeof(tk2dSpriteAnimator))]
public class SpecialSeasonPlayButtonWithAnimation : MonoBehaviour
{
    private const string RESET_CLIP = "Reset";

    public event Action<string> OnAnimationFinished;

    private tk2dSpriteAnimator _animator;

    private void Awake()
    {
        _animator = GetComponent<tk2dSpriteAnimator>();
        _animator.AnimationCompleted = OnAnimationCompleted;
    }

    public void ReportReset()
    {
        _animator.Play(RESET_CLIP);
    }

    private void OnAnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
    {
        if (OnAnimationFinished != null)
        {
            OnAnimationFinished(clip.name);
        }
    }
}
