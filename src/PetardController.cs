/*
 * Tracks the petards placed on the field, sums pending hits per petard colour, and spends them in
 * rounds. Init must run first because it creates the lists and the hit array. ActivatePetards
 * lowers the counters of petards in each colour that has hits and fires those that reach zero at
 * their column. It then waits for completion callbacks and the field's refill report, and starts
 * another round, stopping once a round finds no matching petard.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class PetardController
{
    private FieldController _fieldController;
    private TilesDestroyer _tilesDestroyer;
    private List<Petard> _allPetards;
    private List<BaseItem> _itemsToDestroy;
    /// <summary>
    /// Pending hit totals indexed by colour: AddPetardHitCount adds to them and ActivatePetards
    /// clears each colour it spends.
    /// </summary>
    private int[] _allHits;
    /// <summary>
    /// Outstanding animation callbacks for the current round; when a hit callback brings it to
    /// zero, the round is marked complete.
    /// </summary>
    private int _activatedPetardsCount;
    private bool _petardsActivationComplete;
    private bool _isPetardShot;

    /// <summary>
    /// Offset from ItemType numbers to colour indices, e.g. an item type numbered 1 maps to index
    /// 0.
    /// </summary>
    private const int DIFF = 1;

    private int _colorsCount = Enum.GetValues(typeof(PetardColor)).Length;

    public void Init(FieldController fieldController, TilesDestroyer tilesDestroyer)
    {
        _allPetards = new List<Petard>();
        _allHits = new int[_colorsCount];
        _itemsToDestroy = new List<BaseItem>();
        _fieldController = fieldController;
        _tilesDestroyer = tilesDestroyer;
    }

    public void GeneratePrefabs(LevelFieldData fieldData, Transform parent, FieldController fieldController, BaseItem[,] mainField)
    {
        // The level data is read as a fixed 8 by 8 grid, and a cell only gets a petard if its
        // counter is positive.
        for (int i = 0; i < 8; ++i)
        {
            for (int j = 0; j < 8; ++j)
            {
                if (fieldData.Petard[i, j] != null && fieldData.Petard[i, j].counter > 0)
                {
                    Petard petard = fieldController.FieldGenerator.GeneratePetard();
                    petard.Init(fieldData.Petard[i, j].kind, fieldData.Petard[i, j].counter, new ItemCoords(i, j),
                        parent, ItemType.Petard, fieldController, mainField);
                    mainField[i, j] = petard;
                    _allPetards.Add(petard);
                }
            }
        }
    }

    public void AddPetard(ItemCoords coords, PetardColor color, int counter, Transform parent, FieldController fieldController, BaseItem[,] mainField)
    {
        // Only an existing non-petard item is replaced, so an empty cell or an existing petard
        // leaves the field unchanged.
        if (mainField[coords.I, coords.J] != null && mainField[coords.I, coords.J].Type != ItemType.Petard)
        {
            Petard petard = fieldController.FieldGenerator.GeneratePetard();
            petard.Init(color, counter, coords, parent, ItemType.Petard, fieldController, mainField);
            mainField[coords.I, coords.J] = petard;
            _allPetards.Add(petard);
        }
    }

    public void RemovePetard(Petard petard)
    {
        _allPetards.Remove(petard);
    }

    private bool HitPetards(PetardColor color, int hitValue)
    {
        List<Petard> shootedPetards = new List<Petard>();
        List<Petard> petards = _allPetards.FindAll(x => x.Color == color);
        // Each petard of this colour adds one pending callback: a hit one's hit animation removes
        // it, and a petard that fires reports no hit, so its fire callback removes it.
        _activatedPetardsCount += petards.Count;
        foreach (var petard in petards)
        {
            petard.DecreaseCounter(hitValue, () =>
            {
                _activatedPetardsCount--;
                if (_activatedPetardsCount == 0)
                {
                    EndPetardFire();
                }
            });
            // The counter is read right after the decrease, and at zero or below this petard
            // fires.
            if (petard.Counter <= 0)
            {
                _isPetardShot = true;
                Petard newShootedPetard = petard;
                List<BaseItem> itemsToDestroy = new List<BaseItem>();
                // The column's items are gathered into a local list for this petard's fire effect
                // and also added to the round's shared destroy list.
                _tilesDestroyer.GetVerticalAndRun(petard.Coords, itemsToDestroy, false, true, false, true, null);
                _itemsToDestroy.AddRange(itemsToDestroy);
                newShootedPetard.StartFire(itemsToDestroy, () =>
                {
                    _activatedPetardsCount--;
                    newShootedPetard.Damage(_tilesDestroyer);
                });
                shootedPetards.Add(newShootedPetard);
            }
        }

        // Fired petards stop being tracked, so later rounds cannot hit them again.
        foreach (var shootedPetard in shootedPetards)
        {
            _allPetards.Remove(shootedPetard);
        }
        // The field controller receives everything gathered so far, with EndPetardFire as its
        // completion, so the round can also end from there.
        if (_itemsToDestroy.Count > 0)
        {
            _fieldController.StartPetardFire(_itemsToDestroy, EndPetardFire);
        }

        // True whenever a petard of this colour exists, even if none fired.
        return petards.Count > 0;
    }

    private void EndPetardFire()
    {
        _petardsActivationComplete = true;
    }

    public void AddPetardHitCount(ItemType itemType, int value)
    {
        // E.g. an item type numbered 3 adds to index 2; out-of-range types are ignored.
        int index = ((int)itemType) - DIFF;
        if(index >= 0 && index <  _allHits.Length)
        {
            _allHits[index] += value;
        }
    }

    public IEnumerator ActivatePetards()
    {
        // Per-round state is reset because this coroutine re-enters itself.
        _activatedPetardsCount = 0;
        _petardsActivationComplete = false;
        _isPetardShot = false;
        _itemsToDestroy = new List<BaseItem>();
        bool wasHit = false;
        for (int i = 0; i < _colorsCount; ++i)
        {
            if (_allHits[i] > 0)
            {
                bool hitResult = HitPetards((PetardColor)i, _allHits[i]);
                wasHit = wasHit || hitResult;
                _allHits[i] = 0;
            }
        }
        // No matching petards: the chain ends without sounds or waiting.
        if (!wasHit)
        {
            yield break;
        }
        SoundManager.PlaySound(SoundType.petard_count);
        if (_isPetardShot)
        {
            SoundManager.PlaySound(SoundType.petard_shoot);
        }
        while (!_petardsActivationComplete)
        {
            yield return null;
        }
        bool isItemsGenerated = false;
        // Waits until the field reports that its follow-up work has finished before hits gathered
        // meanwhile are spent.
        _fieldController.ReportPetardFinished(() => isItemsGenerated = true);
        while (!isItemsGenerated)
        {
            yield return null;
        }
        // The next round runs on the field controller's coroutine runner, and this call returns
        // only after it ends.
        yield return _fieldController.StartCoroutine(ActivatePetards());
    }
}
