using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A sea anemone: a fixed cell. After it is hit it puts stars on free plain fish at the next
/// mechanics pass: ACTINIA_STARS_SIMPLE after a hit from a neighbouring match,
/// ACTINIA_STARS_FORCED after a direct hit (line, cross or booster). It is never destroyed.
/// </summary>
public class Actinia : BaseItem
{
    private const float PARTICLE_TIME = 0.5f;

    private int _starsToCreate;
    private List<Fish> _targets = new List<Fish>();

    public override void Damage(TilesDestroyer tilesDestroyer)
    {
        _starsToCreate = Mathf.Max(_starsToCreate, Constants.ACTINIA_STARS_FORCED);
        tilesDestroyer.OnSingleTileDamaged(this, false);
    }

    public override void DamageAsNearItem(TilesDestroyer destroyer)
    {
        _starsToCreate = Mathf.Max(_starsToCreate, Constants.ACTINIA_STARS_SIMPLE);
        destroyer.OnSingleTileDamaged(this, false);
    }

    /// <summary>
    /// Picks the fish for the stars among the candidates; a fish picked by one actinia leaves the
    /// list, so two actinias never star the same fish.
    /// </summary>
    public void CreateStars(List<Fish> candidates)
    {
        _targets = new List<Fish>();
        while (_starsToCreate > 0 && candidates.Count > 0)
        {
            Fish fish = candidates[Random.Range(0, candidates.Count)];
            candidates.Remove(fish);
            _targets.Add(fish);
            _starsToCreate--;
        }
        _starsToCreate = 0;
    }

    /// <summary>
    /// Lets the stars fly to their fish, then lights them.
    /// </summary>
    public IEnumerator WaitParticles()
    {
        if (_targets.Count == 0)
        {
            yield break;
        }
        yield return new WaitForSeconds(PARTICLE_TIME);
        foreach (Fish fish in _targets)
        {
            if (fish != null && fish.gameObject.activeSelf)
            {
                fish.SetStarState(true);
            }
        }
        _targets.Clear();
    }
}
