/*
 * A seahorse with a counter; once the counter is brought to zero, the next hit destroys it. Each
 * sneeze coroutine subscribes to the Spine completion event, plays a one-shot clip at double
 * speed, and waits until OnEndAnimation sets the completion flag. That handler switches back to
 * the looping idle clip at normal speed and runs the stored callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Spine;
using Spine.Unity;

public class Seahorse : BaseItem
{
    private const string IDLE_ANIMATION_KEY = "idle";
    private const string NO_SNEEZE_ANIMATION_KEY = "no_sneeze";
    private const string SNEEZE_ANIMATION_KEY = "sneeze";

    [SerializeField] private TextMeshController counterMesh;
    [SerializeField] private SkeletonAnimation skeletonAnimation;

    private bool _destroyed;
    private System.Action _callback;

    private int _counter = 1;
    public int Counter
    {
        get { return _counter; }
        set
        {
            // The counter is never stored below zero, and each change updates and commits the
            // counter text. Example: a counter of 1 decreased by 3 shows 0.
            _counter = Mathf.Max(0, value);
            counterMesh.Text = _counter.ToString();
            counterMesh.Commit();
        }
    }

    /// <summary>
    /// Holds the last key passed to ChangeAnimation, so OnEndAnimation knows which clip has ended.
    /// </summary>
    private string currentAnimationName = IDLE_ANIMATION_KEY;
    /// <summary>
    /// Окончание текущей анимации
    /// </summary>
    private bool _animationComplete = true;

    protected override void Start()
    {
        base.Start();
    }

    public void DecreaseCounter(int count = 1)
    {
        Counter -= count;
    }

    public bool CheckIsComplete()
    {
        return (_counter <= 0);
    }

    public IEnumerator PlayNoSneezeAnimation(System.Action callback = null)
    {
        // The handler is removed after the wait, so later completions of the looping idle clip do
        // not run it.
        skeletonAnimation.state.Complete += OnEndAnimation;
        _animationComplete = false;
        _callback = callback;

        skeletonAnimation.loop = false;
        ChangeAnimation(NO_SNEEZE_ANIMATION_KEY);

        // The coroutine resumes only after OnEndAnimation has run the callback and set the flag,
        // so a caller waiting on this coroutine continues after the callback.
        while (!_animationComplete)
        {
            yield return null;
        }

        skeletonAnimation.state.Complete -= OnEndAnimation;
    }

    public IEnumerator PlaySneezeAnimation(System.Action callback = null)
    {
        skeletonAnimation.state.Complete += OnEndAnimation;
        _animationComplete = false;
        _callback = callback;

        skeletonAnimation.loop = false;
        ChangeAnimation(SNEEZE_ANIMATION_KEY);

        while (!_animationComplete)
        {
            yield return null;
        }

        skeletonAnimation.state.Complete -= OnEndAnimation;
    }

    private void OnEndAnimation(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        // Completion of any other clip, such as the looping idle, only sets the flag.
        switch (currentAnimationName)
        {
            case NO_SNEEZE_ANIMATION_KEY:
                skeletonAnimation.loop = true;
                ChangeAnimation(IDLE_ANIMATION_KEY);
                if (_callback != null)
                {
                    _callback();
                }
                break;
            case SNEEZE_ANIMATION_KEY:
                skeletonAnimation.loop = true;
                ChangeAnimation(IDLE_ANIMATION_KEY);
                if (_callback != null)
                {
                    _callback();
                }
                break;
            default:
                break;
        }
        _animationComplete = true;
    }

    private void ChangeAnimation(string newAnimationKey)
    {
        // Idle runs at time scale 1 and both sneeze clips run at 2. Unknown keys keep the current
        // scale but are still applied.
        switch (newAnimationKey)
        {
            case IDLE_ANIMATION_KEY:
                skeletonAnimation.timeScale = 1;
                break;
            case SNEEZE_ANIMATION_KEY:
                skeletonAnimation.timeScale = 2;
                break;
            case NO_SNEEZE_ANIMATION_KEY:
                skeletonAnimation.timeScale = 2;
                break;
            default:
                break;
        }
        currentAnimationName = newAnimationKey;
        skeletonAnimation.AnimationName = newAnimationKey;
    }

    /// <summary>
    /// Only a hit landing while the counter is exactly zero destroys the seahorse, and it is
    /// reported once. Later hits report non-destroying to the destroyer that made them.
    /// </summary>
    override public void Damage(TilesDestroyer destroyer) {
        if (_destroyed)
        {
            destroyer.OnSingleTileDamaged(this, false);
            return;
        }

        _currentDestroyer = destroyer;

        bool isCanDestroy;
        // A counter above zero makes the hit non-destroying.
        if (_counter == 0)
        {
            isCanDestroy = true;
            MyFieldController.TaskController.ReportSeahorseDestroyed(this);
            _destroyed = true;
        }
        else
        {
            isCanDestroy = false;
        }

        _currentDestroyer.OnSingleTileDamaged(this, isCanDestroy);
    }
}
