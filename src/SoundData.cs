using UnityEngine;

/// <summary>
/// One sound of the field or map: its type and clip, set on the scene's controller.
/// </summary>
[System.Serializable]
public class SoundData
{
    public SoundType Type;
    public AudioClip Clip;
}
