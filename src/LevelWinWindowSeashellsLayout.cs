/*
 * Win-window layout that shows as many seashells as the info reports, animates each one with its
 * own DOTween sequence, and prints the score. Each sequence does the following: it moves the
 * seashell to the local origin while the icon rotates to zero, then scales the icon to one with a
 * glow that rises and falls, then waits, then pops to the second scale and eases back to one, with
 * a sound inserted at soundsDelay. The arrays seashells, seashellsIcon, seashellsGlow,
 * seashellsParticle, seashellSounds and seashellAfterGlowInterval are all indexed by seashell
 * number. While the last sequence runs, IsAllowToCloseWindow returns false.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class LevelWinWindowSeashellsLayout : LevelWinWindowBaseLayout
{
    public Transform[] seashells;
    public Transform[] seashellsIcon;
    public tk2dSprite[] seashellsGlow;
    public ParticleSystem[] seashellsParticle;
    public ParticleSystem fireworkParticle;

    public SoundType[] seashellSounds;
    public SoundType allSeashellsSound;
    public AudioSource audioSource;

    //Animation config
    public float seashellMoveDuration = 1f;
    public float seashellFirstScaleDuration = 1f;
    public float[] seashellAfterGlowInterval;
    public float seashellGlowDuration = 1f;
    public float seashellSecondScaleValue = 1.2f;
    public float seashellSecondScaleDuration = 1f;
    public float seashellDelay = 1f;
    public float soundsDelay = 1f;
    public float startDelay = 1f;

    public TextMeshController score;

    private bool _isAnimationStarted = false;

    public override void Init(LevelWinLayoutBaseInfo info)
    {
        base.Init(info);
        // If the info is of another type, only the base initialization runs.
        LevelWinLayoutSeashellsInfo seashellsInfo = info as LevelWinLayoutSeashellsInfo;
        if (seashellsInfo != null)
        {
            int seashellsCount = seashellsInfo.seashells;
            // For example, a count of 2 with three slots shows slots 0 and 1 and hides slot 2.
            for (int i = 0; i < seashells.Length; i++)
            {
                if (i < seashellsCount)
                {
                    seashells[i].gameObject.SetActive(true);
                }
                else
                {
                    seashells[i].gameObject.SetActive(false);
                }
            }
            StartSeashellsAnimation(seashellsCount);

            score.SetText(seashellsInfo.score.ToString());
        }
    }
    public override bool IsAllowToCloseWindow()
    {
        // Closing is refused while the seashell animation is still running.
        return _isAnimationStarted == false;
    }


    private void StartSeashellsAnimation(int starsCount)
    {
        Sequence lastAnimation = null;
        for (int i = 0; i < starsCount; i++)
        {
            int index = i;
            Sequence animation = null;
            // Only when exactly three seashells are earned does the first sequence get the extra
            // action. It turns on the fireworks and plays the all-seashells sound as that
            // seashell's second scale starts.
            if (starsCount == 3 && i == 0)
            {
                animation = GetSingleStarAnimation(index, () =>
                {
                    fireworkParticle.gameObject.SetActive(true);
                    SoundManager.PlaySound(allSeashellsSound);
                });
            }
            else
            {
                animation = GetSingleStarAnimation(index);
            }
            // Staggers the starts. For example, with startDelay 1 and seashellDelay 0.5, seashells
            // 0, 1 and 2 start at 1, 1.5 and 2 seconds.
            animation.SetDelay(startDelay + seashellDelay * index);

            // Only the last created sequence is kept, and its completion alone clears the close
            // lock.
            lastAnimation = animation;
        }

        // With a count of zero no sequence exists, so the flag stays false and the window can
        // close at once.
        if (lastAnimation != null)
        {
            _isAnimationStarted = true;
            lastAnimation.OnComplete(() => _isAnimationStarted = false);
        }

    }

    private Sequence GetSingleStarAnimation(int index, Action beforeScaleAction = null)
    {
        Transform seashell = seashells[index];
        Transform seashellIcon = seashellsIcon[index];
        tk2dSprite seashellIconSprite = seashellIcon.GetComponent<tk2dSprite>();
        tk2dSprite seashellGlow = seashellsGlow[index];
        ParticleSystem seashellParticle = seashellsParticle[index];
        //Animation
        Sequence seashellExtensionTween = DOTween.Sequence();
        //Move
        Vector3 position = Vector3.zero;
        // Append starts a new step, and Join runs the icon rotation at the same time as the move.
        seashellExtensionTween.Append(seashell.DOLocalMove(position, seashellMoveDuration));
        seashellExtensionTween.Join(seashellIcon.DOLocalRotate(Vector3.zero, seashellMoveDuration));

        //First Scale        
        var firstScale = DOTween.To(() => seashellIconSprite.scale, x => seashellIconSprite.scale = x,
            Vector3.one, seashellFirstScaleDuration);
        // The seashell's particles stop once the icon reaches full scale.
        firstScale.OnComplete(() =>
        {
            seashellParticle.Stop();
        });
        seashellExtensionTween.Append(firstScale);

        //Glow
        var glow = DOTween.To(() => seashellGlow.color, x => seashellGlow.color = x, Color.white,
                seashellGlowDuration).SetLoops(2, LoopType.Yoyo);
        // The glow runs alongside the first scale. Two yoyo loops take it to white and back, which
        // lasts twice seashellGlowDuration.
        seashellExtensionTween.Join(glow);

        // The pause after the glow is set per seashell, so sequences can differ in total length.
        seashellExtensionTween.AppendInterval(seashellAfterGlowInterval[index]);

        //Second Scale
        var secondScale = DOTween.To(() => seashellIconSprite.scale, x => seashellIconSprite.scale = x,
            new Vector3(seashellSecondScaleValue, seashellSecondScaleValue, 1f), seashellSecondScaleDuration);
        if (beforeScaleAction != null)
        {
            // Runs the action when the pop step begins, not when the sequence is built.
            secondScale.OnStart(() => beforeScaleAction());
        }
        seashellExtensionTween.Append(secondScale);

        // Returns to scale one; OutBack overshoots slightly before settling.
        seashellExtensionTween.Append(DOTween.To(() => seashellIconSprite.scale, x => seashellIconSprite.scale = x,
                Vector3.one, seashellSecondScaleDuration).SetEase(Ease.OutBack));

        //Sound
        seashellExtensionTween.InsertCallback(soundsDelay, () => SoundManager.PlaySound(seashellSounds[index]));


        // The caller adds its start delay to this returned sequence.
        return seashellExtensionTween;
    }

}
