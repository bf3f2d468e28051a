/// <summary>
/// A boot: falls to the bottom and counts for the boot goal there. Hits don't destroy it.
/// </summary>
public class Boot : CollectableItem
{
    public override void Damage(TilesDestroyer destroyer)
    {
        destroyer.OnSingleTileDamaged(this, false);
    }

    public override void Collect()
    {
        if (!_destroyed)
        {
            MyFieldController.TaskController.ReportBootDestroyed(this);
            _destroyed = true;
        }
        Destroy(gameObject);
    }
}
