using System;
using UnityEngine;

/// <summary>
/// Announces the level challenge once per challenge, with its time left.
/// </summary>
public class ChestMotivationWindow : WindowWithClose
{
    [SerializeField]
    private TextMeshController _timerText;

    public void Init(string timer, Action<WindowWithClose> callback)
    {
        UpdateTimer(timer);
        if (callback != null)
        {
            OnWindowDestroy += callback;
        }
    }

    public void UpdateTimer(string timer)
    {
        _timerText.SetText(timer);
    }
}
