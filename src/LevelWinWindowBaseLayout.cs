/*
 * Default win-window layout: Init ignores its info and closing is always allowed; subclasses
 * override both.
 */
using UnityEngine;

public class LevelWinWindowBaseLayout : MonoBehaviour
{
    public virtual void Init(LevelWinLayoutBaseInfo info)
    {
    }

    public virtual bool IsAllowToCloseWindow()
    {
        return true;
    }
}

/// <summary>
/// Empty base type for the data passed to a layout's Init.
/// </summary>
public class LevelWinLayoutBaseInfo
{
}
