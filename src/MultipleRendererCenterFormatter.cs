using UnityEngine;

/// <summary>
/// Multiple renderer center formatter.
/// </summary>
public class MultipleRendererCenterFormatter : MonoBehaviour
{
	/// <summary>
	/// The local center.
	/// </summary>
	public float localCenter;
	/// <summary>
	/// The renderers.
	/// </summary>
	public Renderer[] allRenderers;
	/// <summary>
	/// The renderers parent.
	/// </summary>
	public Transform renderersParent;

	/// <summary>
	/// Formats the center.
	/// </summary>
	public void FormatCenter()
	{
		if (allRenderers == null || allRenderers.Length == 0)
		{
			return;
		}
		float minX = float.MaxValue;
		float maxX = float.MinValue;
		// These bounds are in world space, taking the widest x extent over all renderers.
		foreach(Renderer r in allRenderers)
		{
			Bounds b = r.bounds;
			if (b.min.x < minX)
			{
				minX = b.min.x;
			}
			if (b.max.x > maxX)
			{
				maxX = b.max.x;
			}
		}
		// The extent is converted into the parent's local space when there is a parent. Otherwise
		// world x is used as is.
		if (renderersParent.parent != null)
		{
			minX = renderersParent.parent.InverseTransformPoint(minX, 0, 0).x;
			maxX = renderersParent.parent.InverseTransformPoint(maxX, 0, 0).x;
		}
		// Example: min 2, max 6 gives a center of 4. With localCenter 1 the parent moves left by
		// 3.
		float center = (minX + maxX) * 0.5f;
		float newPosition = center - localCenter;
		Vector3 parentPosition = renderersParent.localPosition;
		parentPosition.x -= newPosition;
		renderersParent.localPosition = parentPosition;
	}
}
