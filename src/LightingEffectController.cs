using UnityEngine;

/// <summary>
/// The lightning of a super fish from its cell: along the row, the column or both (and the
/// diagonals for the six- and eight-ray stars). Without art it keeps the rays it drew: their
/// lengths in cells by side (0 up, 1 right, 2 down, 3 left, 4..7 the diagonals from up-right on).
/// </summary>
public class LightingEffectController : MonoBehaviour
{
    public LightType Type;
    public int[] Rays = new int[0];

    /// <summary>
    /// Each ray is as long as clamp allows, cut at the coral that maxSize counts up to.
    /// </summary>
    public void Play(LightType type, int[] clamp, int[] maxSize)
    {
        Type = type;
        Rays = new int[clamp.Length];
        for (int i = 0; i < clamp.Length; i++)
        {
            Rays[i] = Mathf.Min(clamp[i], maxSize[i]);
        }
    }
}
