/// <summary>
/// A bottle: falls to the bottom and counts for the bottle goal there. Hits don't destroy it.
/// </summary>
public class Bottle : CollectableItem
{
    public override void Damage(TilesDestroyer destroyer)
    {
        destroyer.OnSingleTileDamaged(this, false);
    }

    public override void Collect()
    {
        if (!_destroyed)
        {
            MyFieldController.TaskController.ReportBottleDestroyed(this);
            _destroyed = true;
        }
        Destroy(gameObject);
    }
}
