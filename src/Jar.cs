/*
 * A breakable jar with one or two levels. Each hit lowers the level and, after a short delay,
 * plays a sound and particles. The jar is then either redrawn or, at level zero, hidden, reported
 * to the task controller once and destroyed. The tiles destroyer hears of every hit through
 * OnSingleTileDamaged, with true only for the breaking hit.
 */
using UnityEngine;
using System.Collections;

public class Jar : BaseItem {

    private int _level;
    private TilesDestroyer _tilesDestroyer;
    private bool _destoyReported;

    public Jar() : base() {

    }

    override protected void RefreshGraphics() {
        if (_level > 1) {
            MainSprite.SetSprite("jar_level_2");
        } else {
            MainSprite.SetSprite("jar_level_1");
        }
    }

    public void SetLevel(bool isDouble) {
        if (!isDouble) {
            _level = 1;
        } else {
            _level = 2;
        }
        RefreshGraphics();
    }

    public override void Damage(TilesDestroyer tilesDestroyer) {
        // At level zero or below, the hit goes straight back as non-destroying, with no animation
        // or level change.
        if (_level <= 0) {
            tilesDestroyer.OnSingleTileDamaged(this, false);
            return;
        }
        // Example: a double jar at level 2 drops to 1 and redraws as a level-1 jar. The next hit
        // takes it to 0 and breaks it.
        _level--;
        if (_level <= 0) {
            StartCoroutine(PlayAnimation(tilesDestroyer, true));
        } else {
            StartCoroutine(PlayAnimation(tilesDestroyer, false));
        }
    }

    private IEnumerator PlayAnimation(TilesDestroyer tilesDestroyer, bool isDestroy) {
        yield return new WaitForSeconds(0.1f);

        SoundManager.PlaySound(SoundType.Stone);

        if (isDestroy) {
            MyFieldController.ParticlesController.EmmitJar1(Coords);
            MainSprite.GetComponent<Renderer>().enabled = false;
        } else {
            MyFieldController.ParticlesController.EmmitJar2(Coords);
            RefreshGraphics();
        }

        tilesDestroyer.OnSingleTileDamaged(this, isDestroy);

        if (isDestroy) {
            if (!_destoyReported) {
                MyFieldController.TaskController.ReportJarDestroyed(this);
                _destoyReported = true;
            }
            Destroy(gameObject);
        }
    }
}
