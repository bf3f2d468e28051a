using UnityEngine;

/// <summary>
/// A row of the field's background tiles, a tile per column; a hole hides its tile.
/// </summary>
public class BackgroundCellLine : MonoBehaviour
{
    public GameObject[] Item;
}
