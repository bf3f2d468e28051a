/*
 * Plays the octopus boss's reset animation: the body squashes, a bomb flies to a target and
 * explodes, and then idle bobbing resumes. ResetSpecialSeasonWithAnimation stops the idle helper,
 * zeroes the timer and enters PrepareForDrop. From there Update runs a three-state machine.
 * PrepareForDropUpdate scales the main sprite from two curves until the timer reaches 1.
 * FlyBombUpdateUpdate then moves and shrinks the bomb until it is within 1 unit of the target,
 * emits explosion particles, runs the stored callback and restarts the helper.
 */
using System;
using DG.Tweening;
using UnityEngine;


public class MapOctopus : BaseSpecialSeasonMapBoss
{
    private enum AnimationMode
    {
        Idle,
        PrepareForDrop,
        BombFly
    }

    private OctopusAnimationHelper _animationHelper;
    [SerializeField]private Transform _bombParent;
    [SerializeField]private Transform _bombTarget;
    [SerializeField]private Vector2 _targetScale;
    [SerializeField]private ParticleSystem _explode;
    [SerializeField] private AnimationCurve _prepareX;
    [SerializeField] private AnimationCurve _prepareY;

    private tk2dSlicedSprite _mainSprite;
    private tk2dSprite _bombSprite;
    private ExplodeShaker _shaker;
    private Transform _fire;
    private Vector3 _defaultFirePosition;

    private AnimationMode _mode;
    private float _timer;

    /// <summary>
    /// The null check on _animationHelper makes this run once, so repeat calls are cheap. _fire is
    /// taken as the bomb's first child, and its starting local position is saved so
    /// FlyBombUpdateUpdate can rescale it.
    /// </summary>
    protected override void FindComponents()
    {
        if (_animationHelper == null)
        {
            _animationHelper = GetComponent<OctopusAnimationHelper>();
            _bombSprite = _bombParent.GetComponent<tk2dSprite>();
            _fire = _bombParent.GetChild(0);
            _defaultFirePosition = _fire.localPosition;
            _mainSprite = GetComponent<tk2dSlicedSprite>();
            _shaker = GetComponent<ExplodeShaker>();
        }
    }

    private void Start()
    {
        FindComponents();
    }

    /// <summary>
    /// Needs FindComponents to have run so that _animationHelper is set before Stop is called on
    /// it.
    /// </summary>
    public override void ResetSpecialSeasonWithAnimation(Action callback)
    {
        base.ResetSpecialSeasonWithAnimation(callback);
        _animationHelper.Stop();
        _timer = 0f;
        _mode = AnimationMode.PrepareForDrop;
  
    }

    private void Update()
    {
        // Idle does nothing here; the idle motion comes from OctopusAnimationHelper once Play has
        // been called.
        if (_mode == AnimationMode.BombFly)
        {
            FlyBombUpdateUpdate();
        }
        else if(_mode == AnimationMode.PrepareForDrop)
        {
            PrepareForDropUpdate();
        }
    }

    /// <summary>
    /// _timer rises 5 per second, so the squash curves are sampled over 0..1 in about 0.2 s; each
    /// reset starts it again from 0.
    /// </summary>
    private void PrepareForDropUpdate()
    {
        // The last frame can sample slightly past 1. For example, a timer of 0.96 plus a 0.01 s
        // frame gives 1.01, which is evaluated before the switch to BombFly on the next frame.
        if (_timer < 1f)
        {
            _timer += Time.deltaTime*5f;
            _mainSprite.scale = new Vector2(_prepareX.Evaluate(_timer),_prepareY.Evaluate(_timer));
        }
        else
        {
            _mode = AnimationMode.BombFly;
        }
    }

    private void FlyBombUpdateUpdate()
    {
        // The bomb moves 750 units per second, about 12.5 per frame at 60 fps. MoveTowards never
        // overshoots, so the bomb lands on the target and the next frame finds dist below 1.
        var dist = (_bombParent.position - _bombTarget.position).magnitude;
        if (dist > 1f)
        {
            _bombParent.position = Vector3.MoveTowards(_bombParent.position, _bombTarget.position,
                Time.deltaTime*750f);
            _bombSprite.scale = Vector2.MoveTowards(_bombSprite.scale, _targetScale,
                Time.deltaTime * 5f);
            // The fire offset is multiplied by the bomb's current scale so the fire stays at the
            // same relative spot. For example, a default of (10, 20) at scale (0.5, 0.5) becomes
            // (5, 10).
            _fire.localPosition = new Vector3(_defaultFirePosition.x*_bombSprite.scale.x,
                _defaultFirePosition.y*_bombSprite.scale.y,_defaultFirePosition.z);
        }
        else
        {
            _mode = AnimationMode.Idle;
            // Two particles are emitted for the explosion; OnShakeEffectEnds runs once, after them.
            for (int i = 0; i < 2; i++)
            {
                // Each particle gets a random size from 500 to 700 and a random rotation, and its
                // remaining lifetime is set to the system's start lifetime so it plays its full
                // life.
                var parameter = new ParticleSystem.Particle
                {
                    position = _bombTarget.position,
                    size = UnityEngine.Random.Range(500f, 700f),
                    color = Color.white,
                    rotation = UnityEngine.Random.Range(0f, 359f),
                    startLifetime = _explode.startLifetime,
                    remainingLifetime = _explode.startLifetime
                };
                _explode.Emit(parameter);
            }
            // Runs in the same frame as the emission; the bomb is then hidden so it no longer
            // draws at the target.
            OnShakeEffectEnds();
            _bombParent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Invokes the callback held by the base class if one is set, then returns to Idle and resumes
    /// the helper's bobbing.
    /// </summary>
    private void OnShakeEffectEnds()
    {
        if (_callback != null)
        {
            _callback();
        }

        _mode = AnimationMode.Idle;
        _animationHelper.Play();
    }
}
