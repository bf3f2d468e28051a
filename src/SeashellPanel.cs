/*
 * Shows the first N seashell objects and hides the rest; for example, 2 with four objects shows
 * indices 0 and 1. The base Init ignores newMode, reports the animation as always ready, and lets
 * subclasses raise OnAnimationFinished.
 */
using System;
using UnityEngine;

public class SeashellPanel : MonoBehaviour
{
    [SerializeField]
    protected GameObject[] _seashellsGameObject;

    protected int _seashells;
    public event Action OnAnimationFinished;

    public virtual void Init(int seashells, bool newMode = false)
    {
        _seashells = seashells;
        RefreshSeashellsNow(seashells);
    }

    protected void RefreshSeashellsNow(int seashells)
    {
        for (int i = 0; i < _seashellsGameObject.Length; i++)
        {
            _seashellsGameObject[i].SetActive(i < seashells);
        }
    }

    protected void FireOnAnimationFinishedEvent()
    {
        if (OnAnimationFinished != null)
        {
            OnAnimationFinished();
        }
    }

    public virtual bool IsAnimationReady()
    {
        return true;
    }
}
