/*
 * A grid enemy with a life counter that loses a life when cells next to it are destroyed in a
 * combo, can be stunned, and records which sides it was hit from so it can be pushed away. Damage
 * runs through PerformDamage, which either removes the crab through the field controller or stores
 * the hit cells and push sides. IsNeedToPush and GetSidesPushedFrom expose those sides, and PushTo
 * or CancelPush reset them. Each turn PreStep must run before Step: it counts down the stun, and
 * Step then resets per-turn damage and clears an expired stun.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using System;

public class Crab : MovingItem
{
    [SerializeField] private tk2dSpriteAnimator anim;
    private Vector3 MoveTarget;
    /// <summary>
    /// Change lives through SetLives so the LivesText display stays in step with this value.
    /// </summary>
    private int _lives;
    public TextMeshController LivesText;
    public int TurnsStunned;
    public bool IsStunned;

    /// <summary>
    /// Hits taken since the last Step; when _damageLimit is on, only the first two hits in a turn
    /// count.
    /// </summary>
    private int _damagesCount;
    private bool _damageLimit;

    /// <summary>
    /// Cells that hit the crab plus its own cell, kept until ClearHittedCoords; GetAllPossibleMoves
    /// rejects any direction whose ray crosses one of them.
    /// </summary>
    private List<ItemCoords> _unavailableCoords;
    /// <summary>
    /// Filled without duplicates by AddLightningCoords and emptied by ClearHittedCoords.
    /// </summary>
    private List<ItemCoords> _lightningCoords;

    private bool _isBonusUsed;

    private List<MovingSide> _pushFrom;
    /// <summary>
    /// Set after the first non-lethal hit so later hits do not recompute _pushFrom until PushTo or
    /// CancelPush clears it.
    /// </summary>
    private bool _pushSidesCounted;

    /// <summary>
    /// False while a push tween runs, so hits during the move are ignored.
    /// </summary>
    private bool _canDamage = true;

    const string DESTROY_ANIMATION_NAME = "CrabDestroy";
    const string STUNNED_ANIMATION_NAME = "CrabStunned";
    const string DAMAGE_ANIMATION_NAME = "CrabDamage";
    const string STAY_ANIMATION_NAME = "CrabStay";
    const string WALK_ANIMATION_NAME = "CrabWalk";

    protected override void Start()
    {
        base.Start();
        _pushFrom = new List<MovingSide>();
        _unavailableCoords = new List<ItemCoords>();
        _lightningCoords = new List<ItemCoords>();
    }

    private void OnEnable()
    {
        anim.AnimationCompleted += AnimationCompleted;
    }

    private void OnDisable()
    {
        anim.AnimationCompleted -= AnimationCompleted;
    }

    public void SetDamageLimit(bool isOn)
    {
        _damageLimit = isOn;
    }

    /// <summary>
    /// The damage clip falls back to the idle clip, and the GameObject is destroyed only once the
    /// destroy clip has finished.
    /// </summary>
    private void AnimationCompleted(tk2dSpriteAnimator SpriteAnimator, tk2dSpriteAnimationClip SpriteAnimationClip)
    {
        if(SpriteAnimationClip.name == DAMAGE_ANIMATION_NAME)
        {                       
            SpriteAnimator.Play(STAY_ANIMATION_NAME);
        }
        else if(SpriteAnimationClip.name == DESTROY_ANIMATION_NAME)
        {                      
            GameObject.Destroy(gameObject);
        }
    }
    
    public override void Damage(TilesDestroyer destroyer)
    {
        StartCoroutine(PerformDamage(destroyer));
    }

    /// <summary>
    /// Nothing is yielded before the end, so all of this runs at once inside StartCoroutine.
    /// </summary>
    IEnumerator PerformDamage(TilesDestroyer destroyer)
    {
        if (_canDamage)
        {
            _isBonusUsed = MyFieldController.IsBonusUsed;

            // With the limit on, a third hit in one turn (_damagesCount already 2) is ignored.
            if (_damagesCount < 2 || !_damageLimit)
            {
                List<ItemCoords> hitted = GetHitCoords();
                _damagesCount++;
                SetLives(_lives - 1);
                
                if (_lives <= 0)
                {
                    MyFieldController.ReleaseCrab(this);
                    // When the task controller returns true the object is destroyed at once;
                    // otherwise any stun is cleared and the destroy clip plays, and
                    // AnimationCompleted removes the object.
                    bool answer = MyFieldController.TaskController.ReportCrabDestroyed(this);
                    if (!answer)
                    {
                        if (IsStunned)
                        {
                            if (anim.IsPlaying(STUNNED_ANIMATION_NAME))
                            {
                                anim.Stop();
                            }

                            TurnsStunned = 0;
                            IsStunned = false;
                        }
                        anim.Play(DESTROY_ANIMATION_NAME);
                    }
                    else
                    {
                        Destroy(gameObject);
                    }
                    
                }
                else
                {
                    CheckStunned();
                    if (!_pushSidesCounted)
                    {
                        _pushFrom.Clear();
                        _unavailableCoords.AddRange(hitted);
                        // Each hit cell in the same row or column gives the side it came from,
                        // e.g. crab at (3,4) hit from (2,4) adds Left. The same side can be added
                        // more than once.
                        foreach (ItemCoords coords in _unavailableCoords)
                        {
                            if (Coords.I > coords.I && Coords.J == coords.J)
                                _pushFrom.Add(MovingSide.Left);
                            if (Coords.I < coords.I && Coords.J == coords.J)
                                _pushFrom.Add(MovingSide.Right);
                            if (Coords.I == coords.I && Coords.J > coords.J)
                                _pushFrom.Add(MovingSide.Up);
                            if (Coords.I == coords.I && Coords.J < coords.J)
                                _pushFrom.Add(MovingSide.Down);
                        }
                        // The crab's own cell is added after the sides are worked out, so it adds
                        // no side itself.
                        _unavailableCoords.Add(Coords);
                        _pushSidesCounted = true;
                    }
                    AnimateDamage();

                    
                }
            }
        }
        yield break;
    }

    public void AddLightningCoords(ItemCoords coords)
    {
        if (!_lightningCoords.Contains(coords))
            _lightningCoords.Add(coords);
    }

    private List<ItemCoords> GetHitCoords()
    {
        List<ItemCoords> hitted = new List<ItemCoords>();
        foreach (ItemCoords item in MyFieldController.DestroyedThisCombo)
        {
            // A cell counts as a hit only if it is a direct four-way neighbour: one index equal
            // and the other off by one.
            if (Coords.J == item.J && (Coords.I == item.I + 1 || Coords.I == item.I - 1) ||
                Coords.I == item.I && (Coords.J == item.J + 1 || Coords.J == item.J - 1))
                hitted.Add(item);
        }
        
        return hitted;
    }

    private void CheckStunned()
    {
        // A second hit in the same turn always stuns; otherwise a stun needs a neighbouring cell
        // from a cross or long combo.
        if (_damagesCount > 1)
        {
            Stun();
            return;
        }

        List<ItemCoords> longAndCross = new List<ItemCoords>(MyFieldController.DestroyedThisComboCross);
        longAndCross.AddRange(MyFieldController.DestroyedThisComboLong);
        foreach (ItemCoords item in longAndCross)
        {
            if (Coords.J == item.J && (Coords.I == item.I + 1 || Coords.I == item.I - 1) ||
                Coords.I == item.I && (Coords.J == item.J + 1 || Coords.J == item.J - 1))
            {
                Stun();
                break;
            }
        }
    }

    public void Stun()
    {
        // The stun lasts one turn: PreStep lowers this to 0 and the next Step clears IsStunned.
        TurnsStunned = 1;
        IsStunned = true;
    }

    public void PreStep()
    {
        TurnsStunned--;
    }

    public void Step()
    {
        // Resets damage state for the new turn; a crab that is not stunned goes back to the idle
        // clip.
        _canDamage = true;
        _damagesCount = 0;
        if (TurnsStunned <= 0)
        {
            TurnsStunned = 0;
            IsStunned = false;
        }
        if (!IsStunned)
            anim.Play(STAY_ANIMATION_NAME);
    }

    protected override void OnMoveFinished()
    {
        base.OnMoveFinished();
        anim.Play(STAY_ANIMATION_NAME);
    }

    public override void DamageAsCenter(TilesDestroyer destroyer)
    {
        // Only releases the crab from the field controller; lives and the GameObject stay as they
        // are.
        Debug.Log("Crab damaged as center");

        MyFieldController.ReleaseCrab(this);
    }

    public int GetLives()
    {
        return _lives;
    }

    public void SetLives(int count)
    {
        _lives = count;
        LivesText.Text = count.ToString();
        LivesText.Commit();
    }

    
    public List<ItemCoords> GetAllPossibleMoves()
    {
        List<ItemCoords> possibleCoords = new List<ItemCoords>();
        
        possibleCoords = new List<ItemCoords>() { new ItemCoords(1, 0), new ItemCoords(-1, 0), new ItemCoords(0, 1), new ItemCoords(0, -1) };
       
        // Runs backwards so RemoveAt does not skip the next direction.
        for (int i = possibleCoords.Count - 1; i >= 0; i--)
        {
            bool fillCells = true;
            ItemCoords itemCoords = possibleCoords[i];
            ItemCoords checkCoords = new ItemCoords(Coords.I + itemCoords.I, Coords.J + itemCoords.J);
            int j = 1;
            // Walks the ray to the edge of the 8x8 board, e.g. from (5,2) in direction (1,0) it
            // checks (6,2) and (7,2), then stops at I = 8. A direction is kept only if no
            // unavailable cell lies on the ray.
            while (checkCoords.I < 8 && checkCoords.I >= 0 && checkCoords.J < 8 && checkCoords.J >= 0)
            {
                if (_unavailableCoords.Contains(checkCoords))
                {
                    fillCells = false;
                    break;
                }
                j += 1;
                itemCoords.I = possibleCoords[i].I * j;
                itemCoords.J = possibleCoords[i].J * j;
                checkCoords.I = Coords.I + itemCoords.I;
                checkCoords.J = Coords.J + itemCoords.J;
            }
            if (fillCells == false)
            {
                possibleCoords.RemoveAt(i);
            }
        }
        return possibleCoords;
    }

    public void ClearHittedCoords()
    {
        _unavailableCoords.Clear();
        _lightningCoords.Clear();
    }

    public bool CanStepOn(BaseItem item)
    {
        bool answer = true;
        // Only a fish or a lifebuoy can be stepped on, and not if it is already on a crab, in a
        // conch off sand, or, for a fish, in oil.
        if(!(item is Fish) && !(item is Lifebuoy))
            answer = false;
        else
        {
            Fish fish = item as Fish;
            if(fish != null)
            {
                if (fish.IsOnCrab() || fish.IsInOil() || (fish.IsInConch() && !fish.IsOnSand()))
                    answer = false;
            }
            Lifebuoy lifebuoy = item as Lifebuoy;
            if (lifebuoy != null)
            {
                if (lifebuoy.IsOnCrab() || (lifebuoy.IsInConch() && !lifebuoy.IsOnSand()))
                    answer = false;
            }
        }

        return answer;
    }

    public bool IsNeedToPush()
    {
        // A push is needed only after sides were counted, at least one side exists, and the crab
        // is not stunned.
        return _pushSidesCounted && _pushFrom.Count > 0 && !IsStunned;
    }

    public MovingSide[] GetSidesPushedFrom()
    {
        return _pushFrom.ToArray();
    }

    public void PushTo(ItemCoords coords)
    {
        _pushSidesCounted = false;
        // Coords change at once, before the tween reaches the new position.
        Coords = coords;
        MoveTarget = GetLocalPosition(coords);
        StartMoveAsync();
    }

    public void CancelPush()
    {
        _pushSidesCounted = false;
        _canDamage = true;
    }

    public void StartMoveAsync()
    {        
        _canDamage = false;
        // This is a distance, so duration = distance / 600, e.g. 300 units give 0.5 s.
        float velocity = (_transform.localPosition - MoveTarget).magnitude;
        float duration = velocity / 600;
        anim.Play(WALK_ANIMATION_NAME);

        // Damage is turned back on only when the tween completes.
        _transform.DOLocalMove(MoveTarget, duration).OnComplete(() =>
        {
            anim.Play(STAY_ANIMATION_NAME);
            _canDamage = true;
        });
    }

    protected override void Update()
    {
        if (_isNeedMove)
        {
            float mag = (_transform.localPosition - _localPosTarget).sqrMagnitude;

            // sqrMagnitude is compared, so the snap happens within 0.1 units of the target.
            if (mag > 0.01f)
            {
                // Moves at a fixed 750 * 0.4 = 300 units per second.
                _transform.localPosition = Vector3.MoveTowards(_transform.localPosition, _localPosTarget, Time.deltaTime * 750 * 0.4f);
            }
            else
            {
                _transform.localPosition = _localPosTarget;
                _isNeedMove = false;
                OnMoveFinished();
            }
        }
    }

    public void AnimateWalk()
    {
        anim.Play(WALK_ANIMATION_NAME);
    }

    public void AnimateDamage()
    {
        // A stunned crab shows the stun clip, which AnimationCompleted does not replace with the
        // idle clip.
        if (IsStunned)
        {
            anim.Play(STUNNED_ANIMATION_NAME);
        }
        else
        {
            anim.Play(DAMAGE_ANIMATION_NAME);
        }
    }
}
