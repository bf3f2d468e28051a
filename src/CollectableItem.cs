/// <summary>
/// An item that falls with the fish and is collected when it reaches the bottom of its column.
/// </summary>
public abstract class CollectableItem : MovingItem
{
    public abstract void Collect();
}
