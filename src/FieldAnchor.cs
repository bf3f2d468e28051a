/// <summary>
/// Anchor tile: damage just reports it to the destroyer as not removed; collecting reports it to
/// tasks once, then destroys its GameObject.
/// </summary>
public class FieldAnchor : CollectableItem
{
    public override void Damage(TilesDestroyer destroyer)
    {
        destroyer.OnSingleTileDamaged(this, false);
    }

    public override void Collect()
    {
        if (!_destroyed)
        {
            MyFieldController.TaskController.ReportAnchorDestroyed(this);
            _destroyed = true;
        }
        Destroy(gameObject);
    }
}
