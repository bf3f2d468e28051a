/*
 * Seashell panel that, in new mode, shows every seashell except the newest. It flies a separate
 * sprite from a start point to that seashell's target, then reveals the real seashell and raises
 * OnAnimationFinished. Movement runs in Update. Speed is read from _speedCurve at the ratio of
 * remaining distance to starting distance, and rotation turns toward the target at 360 degrees per
 * second. IsAnimationReady is false during the flight.
 */
using UnityEngine;

public class SeashellPanelAnimated : SeashellPanel
{
    private const float MIN_SPEED = 100;

    [SerializeField]
    private Transform[] _startPositions;

    [SerializeField]
    private Transform[] _targets;

    [SerializeField]
    private Transform _animatedSeashell;

    [SerializeField]
    private AnimationCurve _speedCurve;

    private float _animSpeed = 100;

    private Transform _currentTarget;

    private Vector3 _targetPosition;

    private bool _isAnimated;

    private float _maxDistance;

    private int _index = 1;

    private float _glowTimer;

    private bool _glowAnimated;

    public override void Init(int seashells, bool newMode = false)
    {
        _seashells = seashells;
        if (newMode)
        {
            // For example, 3 seashells shows indices 0 and 1 at once and animates index 2.
            int previousPostion = seashells - 1;
            RefreshSeashellsNow(previousPostion);
            // With zero seashells, or an index past the targets, no flight runs; the seashells
            // that are shown stay as they are.
            if (previousPostion >= 0 && previousPostion < _targets.Length)
            {
                _index = previousPostion;
                StartAnimation();
            }
        }
        else
        {
            RefreshSeashellsNow(_seashells);
        }
    }

    private void StartAnimation()
    {
        // Keeps the animated sprite's own z, so only x and y come from the start and target
        // points.
        _animatedSeashell.position = ConvertAnimatedPosition(_startPositions[_index].position);
        _currentTarget = _targets[_index];
        _targetPosition = ConvertAnimatedPosition(_currentTarget.position);

        // Matches the flying sprite's scale to the seashell it stands for.
        Vector2 scale = _seashellsGameObject[_index].GetComponent<tk2dBaseSprite>().scale;
        _animatedSeashell.GetComponent<tk2dBaseSprite>().scale = scale;

        _isAnimated = true;

        // The starting distance is used later to scale the curve input to a value from 1 down to
        // 0.
        _maxDistance = (_animatedSeashell.position - _targetPosition).magnitude;

        _animatedSeashell.gameObject.SetActive(true);
    }

    private void Update()
    {
        if (_isAnimated)
        {
            float distance = (_animatedSeashell.position - _targetPosition).magnitude;
            // Arrival counts as within 0.1 units, and the sprite is not snapped onto the target.
            if (distance > 0.1f)
            {
                // Avoids dividing by zero; if the start equals the target, the previous
                // _animSpeed, initially 100, is used.
                if (_maxDistance > 0)
                {
                    // For example, halfway there gives a ratio of 0.5, and the curve's value at
                    // 0.5 becomes the speed in units per second.
                    _animSpeed = _speedCurve.Evaluate((distance/_maxDistance));
                }
                _animatedSeashell.position = Vector3.MoveTowards(_animatedSeashell.position, _targetPosition, Time.deltaTime * _animSpeed);
                _animatedSeashell.rotation = Quaternion.RotateTowards(_animatedSeashell.rotation, _currentTarget.rotation, Time.deltaTime * 360);
            }
            else
            {
                _isAnimated = false;
                _animatedSeashell.gameObject.SetActive(false);
                _seashellsGameObject[_index].gameObject.SetActive(true);
                FireOnAnimationFinishedEvent();
                _glowAnimated = true;
            }
        }

        // After arrival, _glowTimer counts up until it reaches one second, then the glow flag
        // turns off.
        if (_glowAnimated)
        {
            if (_glowTimer < 1)
            {
                _glowTimer += Time.deltaTime;
            }
            else
            {
                _glowAnimated = false;
            }
        }
    }

    private Vector3 ConvertAnimatedPosition(Vector3 input)
    {
        return new Vector3()
        {
            x = input.x,
            y = input.y,
            z = _animatedSeashell.position.z
        };
    }

    public override bool IsAnimationReady()
    {
        return !_isAnimated;
    }
}
