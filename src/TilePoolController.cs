using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the field's fish: hidden copies of FishPrefab under this object, handed out for new fish
/// and taken back when a fish is destroyed.
/// </summary>
public class TilePoolController : MonoBehaviour
{
    public GameObject FishPrefab;

    private readonly Stack<MovingItem> _free = new Stack<MovingItem>();

    public void Prepare(int count)
    {
        for (int i = 0; i < count; i++)
        {
            ReleaseItem(CreateItem());
        }
    }

    public BaseItem GetFreeItem()
    {
        MovingItem item = _free.Count > 0 ? _free.Pop() : CreateItem();
        item.Activate();
        return item;
    }

    public void ReleaseItem(MovingItem item)
    {
        item.Deactivate(transform);
        _free.Push(item);
    }

    private MovingItem CreateItem()
    {
        GameObject go = Instantiate(FishPrefab);
        return go.GetComponent<MovingItem>();
    }
}
