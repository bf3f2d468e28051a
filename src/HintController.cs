/*
 * SetNewHintingItems replaces the hinted items after resetting the old ones' scale.
 * StartJumpAnimation begins a bounce that Update drives every frame, and StopJumpAnimation returns
 * the scale to 1.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the player a possible move: the hinted items bounce until the next move.
/// </summary>
public class HintController : MonoBehaviour
{
    private const float JUMP_SPEED = 6f;
    private const float JUMP_SCALE = 0.15f;

    private List<BaseItem> _items = new List<BaseItem>();
    private bool _isJumping;
    private float _timer;

    public void SetNewHintingItems(List<BaseItem> items)
    {
        StopJumpAnimation();
        // A copy, so later changes to the caller's list do not change the hint.
        _items = new List<BaseItem>(items);
    }

    public void StartJumpAnimation()
    {
        _isJumping = true;
        _timer = 0f;
    }

    public void StopJumpAnimation()
    {
        if (_isJumping)
        {
            SetScale(1f);
        }
        _isJumping = false;
    }

    private void Update()
    {
        if (_isJumping)
        {
            _timer += Time.deltaTime;
            // The scale swings between 1 and 1.15. The absolute sine repeats every pi/6, about
            // 0.52 s, and peaks first at about 0.26 s.
            SetScale(1f + JUMP_SCALE * Mathf.Abs(Mathf.Sin(_timer * JUMP_SPEED)));
        }
    }

    private void SetScale(float scale)
    {
        foreach (BaseItem item in _items)
        {
            // Null items, and items without a main sprite, are skipped.
            if (item != null && item.MainSprite != null)
            {
                item.MainSprite.scale = new Vector3(scale, scale, scale);
            }
        }
    }
}
