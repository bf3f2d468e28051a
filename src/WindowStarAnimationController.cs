/*
 * Plays the star-award animation. StartAnimation stores the callback and star count, turns on one
 * glow per earned star and sets the animator's activated flag. EmmitPartcles bursts particles for
 * a star and lights it, and OnAimationEnds runs the stored callback.
 */
using System;
using UnityEngine;

public class WindowStarAnimationController : MonoBehaviour
{
    #region const

    private const string ACTIVATED = "activated";

    #endregion

    #region public properties

    public ParticleSystem[] ParicleSystems;
    public GameObject[] Glows;
    public Animator MainAnimator;
    public GameObject[] Stars;

    #endregion

    #region private members

    private Action _callback;
    private int _totalStars;

    #endregion

    #region unity events

    void Start ()
    {
	
    }

    #endregion

    #region public functions

    public void StartAnimation(int stars,Action callback)
    {
      // With zero stars the animation is skipped and the callback runs at once, without being
      // stored.
      if(stars==0)
      {
        callback();
        return;
      }
      _callback = callback;
      _totalStars = stars;
      for (int i = 0; i < Glows.Length; i++)
      {
        // Glows past the earned count are switched off, so a reused window shows no leftover glows
        // from an earlier run.
        if (i<stars)
          Glows[i].SetActive(true);
        else
          Glows[i].SetActive(false);
      }
      MainAnimator.SetBool(ACTIVATED,true);
    }

    public void EmmitPartcles(int i)
    {
      ParicleSystems[i].Emit(100);
      ActivateStar(i);
    }

    public void ActivateStar(int i)
    {
      // Indices past the earned count or past Stars are ignored, so a call for every index lights
      // only the stars that were earned.
      if(i < Stars.Length && i<_totalStars)
        Stars[i].SetActive(true);
    }
    #endregion

    #region public functions animations

    public void OnAimationEnds()
    {
      if(_callback!=null)
        _callback();
    }

    #endregion
}
