using UnityEngine;

/// <summary>
/// An object in a field cell: its cell, kind and field, its main sprite, and how it takes a hit.
/// Every hit ends in exactly one TilesDestroyer.OnSingleTileDamaged report.
/// </summary>
public abstract class BaseItem : MonoBehaviour
{
    public tk2dSprite MainSprite;
    public Transform MainGraphicsTransform;

    protected Transform _transform;
    protected TilesDestroyer _currentDestroyer;

    public ItemCoords Coords { get; set; }
    public ItemType Type { get; set; }
    public FieldController MyFieldController { get; private set; }

    /// <summary>
    /// True while the item lies under an octopus (boss) that covers its cell.
    /// </summary>
    public bool IsGrinchObject { get; private set; }

    public BaseItem()
    {
    }

    protected virtual void Start()
    {
        GetTransform();
    }

    protected void GetTransform()
    {
        if (_transform == null)
        {
            _transform = transform;
        }
    }

    /// <summary>
    /// Places the item in its cell under the parent.
    /// </summary>
    public void Init(ItemCoords coords, Transform parent, ItemType type, FieldController fieldController)
    {
        GetTransform();
        InitAtPosition(coords, GetLocalPosition(coords), parent, type, fieldController);
    }

    /// <summary>
    /// Gives the item its cell but puts it at another local position (above the field, to fall in,
    /// or in front of it).
    /// </summary>
    public void InitAtPosition(ItemCoords coords, Vector3 localPosition, Transform parent, ItemType type, FieldController fieldController)
    {
        GetTransform();
        Coords = coords;
        Type = type;
        MyFieldController = fieldController;
        _transform.parent = parent;
        _transform.localPosition = localPosition;
        gameObject.SetActive(true);
        RefreshGraphics();
    }

    /// <summary>
    /// Local position of a cell: 80 units a cell, column to the right, row downwards.
    /// </summary>
    public Vector3 GetLocalPosition(ItemCoords coords)
    {
        return new Vector3(coords.I * Constants.CELL_SIZE, -coords.J * Constants.CELL_SIZE, 0f);
    }

    public void SetOctopus(bool isUnderOctopus)
    {
        IsGrinchObject = isUnderOctopus;
        RefreshGraphics();
    }

    protected virtual void RefreshGraphics()
    {
    }

    /// <summary>
    /// A plain item takes the hit and stays.
    /// </summary>
    public virtual void Damage(TilesDestroyer tilesDestroyer)
    {
        tilesDestroyer.OnSingleTileDamaged(this, false);
    }

    public virtual void DamageAsCenter(TilesDestroyer destroyer)
    {
        Damage(destroyer);
    }

    public virtual void DamageAsNearItem(TilesDestroyer destroyer)
    {
        destroyer.OnSingleTileDamaged(this, false);
    }

    /// <summary>
    /// Whether a hit on this cell reaches the jar behind it.
    /// </summary>
    public virtual bool IsCanDamageBackField()
    {
        return true;
    }
}
