/*
 * A coloured petard with a hit counter; its animations are named by key plus colour.
 * DecreaseCounter lowers the counter and plays the hit animation. StartFire stores the items to
 * destroy; when the start-fire clip ends, it flies the graphic upward and reports each target to
 * the field controller as the petard passes above it. Once the flight has finished, the next
 * Damage reports the petard to the task controller and tells the destroyer it was the last hit.
 * Earlier hits are reported as non-destroying.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class Petard : BaseItem
{
    private const float TARGET_MOVING_Y = 400;
    private const string IDLE_ANIMATION_KEY = "PetardIdle";
    private const string HIT_ANIMATION_KEY = "PetardActive";
    private const string START_FIRE_ANIMATION_KEY = "PetardStartingFire";

    [SerializeField] private GameObject _counterObject;
    [SerializeField] private TextMeshController _counterText;
    private tk2dSpriteAnimator _animator;
    private BaseItem[,] _mainField;

    private List<BaseItem> _itemsToDestroy;
    private bool _allowToDestroy;

    /// <summary>
    /// Starting at -1 makes the assignment in Init differ for any other counter, so Init always
    /// sets the counter text, even for 0.
    /// </summary>
    private int _counter = -1;
    public PetardColor Color { get; private set; }
    public int Counter
    {
        get { return _counter; }
        set
        {
            if (_counter != value)
            {
                _counter = value;
                _counterText.SetText(value.ToString());
            }
        }
    }

    public void Init(PetardColor color, int counter, ItemCoords coords, Transform parent, ItemType type, FieldController fieldController, BaseItem[,] mainField)
    {
        Init(coords, parent, type, fieldController);

        _mainField = mainField;
        _animator = MainSprite.GetComponent<tk2dSpriteAnimator>();
        _itemsToDestroy = new List<BaseItem>();

        Counter = counter;
        Color = color;

        StartAnimation(IDLE_ANIMATION_KEY);
    }

    private void StartAnimation(string key, System.Action callback = null)
    {
        string animationKey = key;
        string colorKey = Color.ToString();

        _animator.Play(string.Format("{0}{1}", animationKey, colorKey));

        // While the counter is above zero, finishing a clip starts the idle clip before running
        // the callback. At zero, no idle clip is started.
        if (_counter > 0)
        {
            _animator.AnimationCompleted = delegate (tk2dSpriteAnimator x, tk2dSpriteAnimationClip y)
            {
                StartAnimation(IDLE_ANIMATION_KEY);
                if (callback != null)
                {
                    callback();
                }
            };
        }
        else
        {
            _animator.AnimationCompleted = delegate (tk2dSpriteAnimator x, tk2dSpriteAnimationClip y)
            {
                if (callback != null)
                {
                    callback();
                }
            };
        }
    }

    public void DecreaseCounter(int value, System.Action callback = null)
    {
        // Clamped at zero. Example: a counter of 2 hit for 3 becomes 0, so no hit animation plays
        // and the callback is not run.
        Counter = Mathf.Max((_counter - value), 0);

        if (_counter > 0)
        {
            StartAnimation(HIT_ANIMATION_KEY, callback);
        }
    }

    public void StartFire(List<BaseItem> itemsToDestroy, System.Action callback = null)
    {
        // The petard itself is removed from the list so it never reports a collision with itself.
        _itemsToDestroy = new List<BaseItem>(itemsToDestroy.FindAll(x => x != this));
        StartAnimation(START_FIRE_ANIMATION_KEY, () => { AnimatedMovingPetard(callback); });
    }

    /// <summary>
    /// Flies to y = 400 in the parent's space, converted into the space of the graphic's local
    /// position. The duration is distance / 1125. Example: 450 units takes 0.4 s.
    /// </summary>
    private void AnimatedMovingPetard(System.Action callback = null)
    {
        _counterObject.SetActive(false);

        float speed = 1125;

        Vector3 targetPosition = _transform.parent.TransformPoint(new Vector3(0, TARGET_MOVING_Y, 0));

        targetPosition = MainGraphicsTransform.parent.InverseTransformPoint(targetPosition);
        float value = targetPosition.y;

        float duration = (value - MainGraphicsTransform.localPosition.y) / speed;
        Tweener tween = MainGraphicsTransform.DOLocalMoveY(value, duration).SetEase(Ease.InQuad);
        tween.OnComplete(() => { OnMoveAnimationComplete(callback); });
        tween.OnUpdate(() => { DetectItemsCollision(); });
    }

    private void DetectItemsCollision()
    {
        // An item counts as passed once its world y is below the graphic's. Each item is removed
        // after it is reported, so it is reported at most once per flight.
        List<BaseItem> items = _itemsToDestroy.FindAll(x => x.transform.position.y < MainGraphicsTransform.position.y);

        if (items != null)
        {
            foreach (BaseItem item in items)
            {
                _itemsToDestroy.Remove(item);
                MyFieldController.ReportPetardCollides(item);
            }
        }
    }

    private void OnMoveAnimationComplete(System.Action callback = null)
    {
        _allowToDestroy = true;

        if (callback != null)
        {
            callback();
        }
    }


    public override void Damage(TilesDestroyer destroyer)
    {
        bool isLastHit = false;
        _currentDestroyer = destroyer;

        // The flag is cleared after use, so only the first hit after a finished flight destroys
        // the petard.
        if (_allowToDestroy)
        {
            isLastHit = true;
            MyFieldController.TaskController.ReportPetardDestroyed(this);
            _allowToDestroy = false;
        }

        _currentDestroyer.OnSingleTileDamaged(this, isLastHit);
    }

    void OnMouseUp()
    {
    }
}
