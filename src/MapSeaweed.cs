/*
 * Seaweed boss reset: every play button is told to reset, and their finished-animation events are
 * counted down from the button count. The callback fires when the count reaches zero and no other
 * animation is pending. If the count reaches zero while blocked, AnoterAnimationReady fires the
 * callback instead. Event subscriptions follow OnEnable and OnDisable.
 */
using System;
using UnityEngine;
using System.Collections;


public class MapSeaweed : BaseSpecialSeasonMapBoss
{
    [SerializeField] private SpecialSeasonPlayButtonWithAnimation[] _buttons;
    private int target;
    private bool _anotherReady = true;

    public override void ResetSpecialSeasonWithAnimation(Action callback)
    {
        base.ResetSpecialSeasonWithAnimation(callback);
        foreach (var button in _buttons)
        {
            button.ReportReset();
        }
        target = _buttons.Length;
    }

    private void OnEnable()
    {
        foreach (var button in _buttons)
        {
            button.OnAnimationFinished += OnAnimationFinished;
        }
    }

    private void OnDisable()
    {
        foreach (var button in _buttons)
        {
            button.OnAnimationFinished -= OnAnimationFinished;
        }
    }

    private void OnAnimationFinished(string obj)
    {
        target--;
        // With 3 buttons, target goes 3, 2, 1, 0 and fires on the third event. Once the count is
        // below zero, later events do not fire it again.
        if (target == 0 && _anotherReady)
        {
            FireCallback();
        }
    }

    private IEnumerator Wait()
    {
        yield return new WaitForSeconds(1f);
        FireCallback();
    }

    public override void AnoterAnimationRequred()
    {
        _anotherReady = false;
    }

    public override void AnoterAnimationReady()
    {
        _anotherReady = true;
        // Fires only when every button has already finished; otherwise the last
        // OnAnimationFinished fires it.
        if (target == 0)
        {
            FireCallback();
        }
    }
}
