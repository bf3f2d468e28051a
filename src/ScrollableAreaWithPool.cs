using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A list that makes its rows from one row prefab and keeps them for reuse: row i shows the data
/// object of index i, rows past _maxCount are hidden. Subclasses give the data objects.
/// </summary>
public abstract class ScrollableAreaWithPool : MonoBehaviour
{
    [SerializeField]
    protected ScrollableAreaNamedPersonItem _itemPrefab;

    [SerializeField]
    protected float _itemHeight;

    protected int _maxCount;

    private readonly List<ScrollableAreaNamedPersonItem> _pool = new List<ScrollableAreaNamedPersonItem>();

    protected abstract object GetDataObject(int index);

    protected void InitArea()
    {
        while (_pool.Count < _maxCount)
        {
            ScrollableAreaNamedPersonItem item = Instantiate(_itemPrefab, transform);
            item.transform.localPosition = new Vector3(0, -_itemHeight * _pool.Count, 0);
            _pool.Add(item);
        }

        for (int i = 0; i < _pool.Count; i++)
        {
            bool used = i < _maxCount;
            _pool[i].gameObject.SetActive(used);
            if (used)
            {
                _pool[i].Refresh(GetDataObject(i));
            }
        }
    }
}
