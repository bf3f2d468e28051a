/*
 * A boss drawn as a sprite that changes with its remaining lives, with a health bar clipped and
 * tinted by the fraction of lives left. Damage and drop animations stop the idle helper and drive
 * its scale from a curve over a timer running from 0 to 1. They then restore scale 1 and resume
 * idle. Damage plays a hurt or a death sound depending on whether lives remain.
 */
using DG.Tweening;
using UnityEngine;

public class Octopus : BaseBoss {

    public tk2dSpriteAnimator Animator;
    public OctopusAnimationHelper IdleAnimationHelper;

    public AnimationCurve DamagedCurve;
    public AnimationCurve DropCurve;

    public Octopus() : base(0) {
    }

    public Octopus(int maxLives) : base(maxLives) {
        MaxLives = maxLives;
        CurLives = maxLives;
        RefreshHPBar();
    }

    public override void DamageBoss() {
        base.DamageBoss();
        if (CurLives > 0) {
            SoundManager.PlaySound(SoundType.game_boss_damage);
        } else {
            SoundManager.PlaySound(SoundType.game_boss_death);
        }

        RefreshSpriteWithHealth();
    }

    private void RefreshHPBar() {
        float curLivesNormal = (float)CurLives / (float)MaxLives;
        // Example: 3 of 4 lives clips the bar to 75% width and tints it three quarters of the way
        // from the first bar colour to the second.
        HPBar.ClipRect = new Rect(0f, 0f, curLivesNormal, 1f);
        HPBar.color = Color.Lerp(BarColors[0], BarColors[1], curLivesNormal);
    }

    public override void PlayDamageAnimation() {
        IdleAnimationHelper.Stop();
        base.PlayDamageAnimation();
        IdleAnimationHelper.PrepareForceScale();
    }

    /// <summary>
    /// Reuses the damage animation and adds a throw sound.
    /// </summary>
    public override void PlayTossAnimation() {
        IdleAnimationHelper.Stop();
        base.PlayDamageAnimation();
        IdleAnimationHelper.PrepareForceScale();
        SoundManager.PlaySound(SoundType.game_boss_throw);
    }

    protected override void DamagedAnimationUpdate() {
        if (_damagedTimer < 1f) {
            _damagedTimer += Time.deltaTime * _damageSpeed;

            IdleAnimationHelper.ForceScale(DamagedCurve.Evaluate(_damagedTimer));
        } else {
            _damagedTimer = 0;
            IdleAnimationHelper.ForceScale(1); 
            _mode = AnimationMode.Idle;
            
            IdleAnimationHelper.Play();
        }
    }

    protected override void DropAnimationUpdate() {
        if (_dropTimer < 1f) {
            _dropTimer += Time.deltaTime * _damageSpeed;
            IdleAnimationHelper.ForceScale(DropCurve.Evaluate(_dropTimer));
        } else {
            _dropTimer = 0;
            IdleAnimationHelper.ForceScale(1);
            _mode = AnimationMode.Idle;
            

            IdleAnimationHelper.Play();
        }
    }

    private void RefreshSpriteWithHealth() {
        // More than 70% of lives shows the first sprite and more than 30% the second; otherwise
        // the third. For example, 3 of 10 lives is exactly 0.3 and shows the third.
        float hpPercent = (float)CurLives / (float)MaxLives;
        if (hpPercent > 0.7f) {
            MainSprite.SetSprite("octopus_01");
        } else if (hpPercent > 0.3f) {
            MainSprite.SetSprite("octopus_02");
        } else {
            MainSprite.SetSprite("octopus_03");
        }
    }
}
