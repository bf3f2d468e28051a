using UnityEngine;

/// <summary>
/// Marks an object that shakes with an explosion (the map's octopus); the shaking itself is the
/// engine's animation.
/// </summary>
public class ExplodeShaker : MonoBehaviour
{
}
