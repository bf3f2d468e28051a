using UnityEngine;

/// <summary>
/// A boss on a 2x2 block of the field (octopus, Lily): its lives, its health bar and the
/// hit/throw animations that its Update plays.
/// </summary>
public abstract class BaseBoss : BaseItem
{
    public enum AnimationMode
    {
        Idle,
        Damaged,
        Drop
    }

    public tk2dClippedSprite HPBar;
    public Color[] BarColors = new Color[] { Color.red, Color.green };

    [SerializeField] protected float _damageSpeed = 2f;

    protected AnimationMode _mode = AnimationMode.Idle;
    protected float _damagedTimer;
    protected float _dropTimer;

    public int MaxLives { get; set; }
    public int CurLives { get; set; }

    public BaseBoss(int maxLives)
    {
        MaxLives = maxLives;
        CurLives = maxLives;
    }

    public void SetMaxHP(int hp)
    {
        MaxLives = hp;
        CurLives = hp;
    }

    /// <summary>
    /// One hit takes one life (never below zero) and plays the hit animation.
    /// </summary>
    public virtual void DamageBoss()
    {
        if (CurLives > 0)
        {
            CurLives--;
        }
        PlayDamageAnimation();
    }

    public virtual void PlayDamageAnimation()
    {
        _damagedTimer = 0f;
        _mode = AnimationMode.Damaged;
    }

    public virtual void PlayTossAnimation()
    {
        _dropTimer = 0f;
        _mode = AnimationMode.Drop;
    }

    protected virtual void Update()
    {
        switch (_mode)
        {
            case AnimationMode.Damaged:
                DamagedAnimationUpdate();
                break;
            case AnimationMode.Drop:
                DropAnimationUpdate();
                break;
        }
    }

    protected abstract void DamagedAnimationUpdate();

    protected abstract void DropAnimationUpdate();
}
