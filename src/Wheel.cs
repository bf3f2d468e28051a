/*
 * A collectable wheel that ignores damage. When collected, it reports itself to the task
 * controller once and destroys its object.
 */
using UnityEngine;

public class Wheel : CollectableItem {

	public Wheel () : base() {
        
	}

    override public void Damage(TilesDestroyer destroyer) {
        destroyer.OnSingleTileDamaged (this, false);
    }

	override public void Collect() {
		if (!_destroyed) {
			MyFieldController.TaskController.ReportWheelDestroyed (this);
			_destroyed = true;
		}

		Destroy(gameObject);
	}
}
