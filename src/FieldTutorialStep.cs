using UnityEngine;

/// <summary>
/// One step of a field tutorial: the overlay, hand and text shown under Root.
/// </summary>
public class FieldTutorialStep : MonoBehaviour
{
    public GameObject Root;
}
