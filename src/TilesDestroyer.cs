/*
 * Breaks tiles on an 8×8 board and counts them, so that one callback fires when a whole blast is
 * done. StartDestroyAnimation and PrepareDestroySequence first walk the matched items. Through
 * AddToDamageList they expand super tiles into lines and diagonals and add the back-field tiles
 * under items. Every added entry raises the _tilesToDestoy target before any Damage call is made.
 * StartDestroyAnimation damages everything at once. PrepareDestroySequence instead stores one
 * slice per main item, to be damaged later through DamageItemInSequence or
 * DamageAllItemsInSequence and closed with EndDamageSequence. OnSingleTileDamaged and PureDestroy
 * advance _destroyedTiles, and when it equals the target the deferred items are released and the
 * shared _callback runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


/// <summary>
/// Ломает тайлы.
/// </summary>
public class TilesDestroyer
{
    //*********************************************************************
    //Fields

    /// <summary>
    /// Главное поле.
    /// </summary>
    private BaseItem[,] _mainField;

    /// <summary>
    /// Задний фон.
    /// </summary>
    private BaseItem[,] _backField;

    /// <summary>
    /// Контроллер пулов.
    /// </summary>
    private TilePoolController _poolController;

    /// <summary>
    /// Контроллер игрового поля.
    /// </summary>
    private FieldController _fieldController;

    /// <summary>
    /// Сколько всего должно сломаться тайлов.
    /// </summary>
    private int _tilesToDestoy;

    /// <summary>
    /// Сколько тайлов уже сломалось.
    /// </summary>
    private int _destroyedTiles;

    /// <summary>
    /// Метод обратного вызова, когда анимация закончится.
    /// </summary>
    private Action _callback;

    /// <summary>
    /// Происходит анимация или нет.
    /// </summary>
    private bool _isAnimated;

    /// <summary>
    /// Список того, что нужно уничтожить.
    /// </summary>
    private List<BaseItem> itemToRelease;

    /// <summary>
    /// Список вызванных рыб.
    /// </summary>
    private List<BaseItem> _invokedRunFishes;

    /// <summary>
    /// Режим последовательного взрыва.
    /// </summary>
    private bool _sequenceMode;

    /// <summary>
    /// Список объектов последовательности.
    /// </summary>
    private List<ItemSequenceData> _sequenceDataList;
    /// <summary>
    /// Super tiles whose line or star effect has already been expanded in the current blast. It is
    /// created once in the constructor and cleared only when OnSingleTileDamaged completes a blast.
    /// Its job is to stop AddToDamageList from recursing forever when a super tile's line contains
    /// itself or another super tile that reaches back.
    /// </summary>
    private List<BaseItem> _hittedSuperTiles;

    #region Methods

    /// <summary>
    /// Конструктор.
    /// </summary>
    /// <param name="fieldController">Контроллер игровго поля</param>
    /// <param name="mainField">Главное поле</param>
    /// <param name="backField">Задний фон</param>
    public TilesDestroyer(FieldController fieldController, BaseItem[,] mainField, BaseItem[,] backField)
    {
        _mainField = mainField;
        _backField = backField;
        // The pool controller is read once here, and PureDestroy and OnSingleTileDamaged return
        // fish through it. itemToRelease and _sequenceDataList are not created here; they are
        // built anew by the start methods for each blast.
        _poolController = fieldController.PoolController;
        _fieldController = fieldController;
        _hittedSuperTiles = new List<BaseItem>();
    }

    /// <summary>
    /// Добавляет в список элемент по координатам.
    /// </summary>
    /// <param name="coords">Координаты</param>
    /// <param name="listToAdd">Список для добавлеия</param>
    /// <returns></returns>
    public int GetSingleAndRun(ItemCoords coords, List<BaseItem> listToAdd)
    {
        // Unlike AddItemAndRunFish, this path does not consult an invoked-fish list, so every call
        // on a run fish that is not on sand pulls another batch of random colour items. The
        // coordinates are not bounds-checked and must lie inside both arrays.
        int count = 0;

        // A main-field item takes priority, and the back-field tile at the same cell is added only
        // when the main cell is empty. Example: a run fish not on sand, where GetRandomColorItems
        // returns 3, gives a count of 3 + 1 = 4.
        if (_mainField[coords.I, coords.J] != null)
        {
            listToAdd.Add(_mainField[coords.I, coords.J]);
            if (_mainField[coords.I, coords.J].Type == ItemType.RunFish && !((Fish)_mainField[coords.I, coords.J]).IsOnSand())
            {
                count += _fieldController.GetRandomColorItems(listToAdd);
            }
            count++;
        }
        else if (_backField[coords.I, coords.J] != null)
        {
            listToAdd.Add(_backField[coords.I, coords.J]);
            count++;
        }

        return count;
    }

    /// <summary>
    /// Подготовливает список для взрыва с выстрелом рыбами.
    /// </summary>
    /// <param name="itemsList">Список элементов</param>
    /// <param name="onDestroyAnimationEnds">Метод обратного вызова когда анимация закончится</param>
    public void PrepareDestroySequence(List<BaseItem> itemsList, Action onDestroyAnimationEnds)
    {
        // These resets start a new blast, and the target count begins at zero so it can grow as
        // AddToDamageList walks the items below.
        _isAnimated = true;
        _callback = onDestroyAnimationEnds;
        _destroyedTiles = 0;
        _tilesToDestoy = 0;
        _sequenceDataList = new List<ItemSequenceData>();
        itemToRelease = new List<BaseItem>();
        // Run fishes that are already in the input are seeded as invoked, so the AddItemAndRunFish
        // check skips them when a line expansion meets them again. As a result they never pull
        // random colour items themselves.
        _invokedRunFishes = itemsList.FindAll(x => x != null && x.Type == ItemType.RunFish);
        // Sequence mode keeps IsAnimated true after the count completes in OnSingleTileDamaged,
        // until EndDamageSequence clears it.
        _sequenceMode = true;

        List<BaseItem> centers = new List<BaseItem>();
        List<BaseItem> damages = new List<BaseItem>();
        List<BaseItem> nears = new List<BaseItem>();

        foreach (BaseItem item in itemsList)
        {
            // Each item's share of the shared lists is cut out by index. Example: if damages held
            // 5 entries before this item and AddToDamageList appends 3, then indices 5 to 7 become
            // this item's DamageList.
            int firstDamageItem = damages.Count;
            int firstCenterItem = centers.Count;
            int firstNearItem = nears.Count;

            // Both asCenter and getNear are false here, and every recursive call inside
            // AddToDamageList passes false too. So in this path CenterList and NearList always
            // stay empty, and only DamageList is filled.
            AddToDamageList(item, damages, centers, nears, false, false, _invokedRunFishes);

            ItemSequenceData sequenceData = new ItemSequenceData();
            sequenceData.MainItem = item;
            sequenceData.DamageList = new List<BaseItem>();
            sequenceData.CenterList = new List<BaseItem>();
            sequenceData.NearList = new List<BaseItem>();

            for (int i = firstDamageItem; i < damages.Count; i++)
            {
                sequenceData.DamageList.Add(damages[i]);
            }

            for (int i = firstCenterItem; i < centers.Count; i++)
            {
                sequenceData.CenterList.Add(centers[i]);
            }

            for (int i = firstNearItem; i < nears.Count; i++)
            {
                sequenceData.NearList.Add(nears[i]);
            }

            // One entry is added per input item, including duplicates. DamageItemInSequence finds
            // only the first entry whose MainItem matches.
            _sequenceDataList.Add(sequenceData);
        }
    }

    /// <summary>
    /// Взорвать итем в случае последовательности.
    /// </summary>
    /// <param name="itemInSequence">Итем к взрыву</param>
    public void DamageItemInSequence(BaseItem itemInSequence)
    {
        // The lookup is by reference, and an item with no entry is silently ignored. Entries are
        // kept after damage, so the same slice can be damaged again by a later call here or by
        // DamageAllItemsInSequence.
        ItemSequenceData itemData = _sequenceDataList.Find(x => x.MainItem == itemInSequence);

        if (itemData != null)
        {
            // The order matches StartDestroyAnimation: plain damage first, then centres, then near
            // items.
            foreach (BaseItem item in itemData.DamageList)
            {
                item.Damage(this);
            }

            foreach (BaseItem item in itemData.CenterList)
            {
                item.DamageAsCenter(this);
            }

            foreach (BaseItem item in itemData.NearList)
            {
                item.DamageAsNearItem(this);
            }
        }
    }

    /// <summary>
    /// Взрывает итем в последовательности.
    /// </summary>
    /// <param name="sequenceData">Итем который взрывать</param>
    private void DamageInSequence(ItemSequenceData sequenceData)
    {
        // This body is the same as the one in DamageItemInSequence but takes the entry directly,
        // so DamageAllItemsInSequence can run through every slice in the order the items were
        // prepared.
        foreach (BaseItem item in sequenceData.DamageList)
        {
            item.Damage(this);
        }

        foreach (BaseItem item in sequenceData.CenterList)
        {
            item.DamageAsCenter(this);
        }

        foreach (BaseItem item in sequenceData.NearList)
        {
            item.DamageAsNearItem(this);
        }
    }

    /// <summary>
    /// Взорвать все итемы в последовательности.
    /// </summary>
    public void DamageAllItemsInSequence()
    {
        foreach (ItemSequenceData itemSequenceData in _sequenceDataList)
        {
            DamageInSequence(itemSequenceData);
        }
    }

    /// <summary>
    /// Закончить взрыв последоватьности.
    /// </summary>
    public void EndDamageSequence()
    {
        // This is the only place sequence mode is cleared. While the mode is on,
        // OnSingleTileDamaged still invokes the callback but leaves _isAnimated set.
        _isAnimated = false;
        _sequenceMode = false;
    }

    /// <summary>
    /// Взорвать с выстрелом лягушкой.
    /// </summary>
    /// <param name="items"></param>
    /// <param name="onDestroyAnimationEnds"></param>
    public void PureDestroyItems(List<BaseItem> items, Action onDestroyAnimationEnds, bool emitBubbles = true)
    {
        // Here the target is simply the list size, because no expansion takes place. _isAnimated
        // is not touched, and neither itemToRelease nor _hittedSuperTiles is used.
        _callback = onDestroyAnimationEnds;
        _tilesToDestoy = items.Count;
        _destroyedTiles = 0;
        // With an empty list PureDestroy never runs, so this is the only way the callback fires.
        // Example: with 3 items, the third PureDestroy makes the count equal 3 and invokes the
        // callback.
        if (items.Count == 0 && _callback != null)
        {
            _callback.Invoke();
        }

        foreach (BaseItem item in items)
        {
            PureDestroy(item, emitBubbles);
        }
    }

    /// <summary>
    /// Ищет все рыбы в информации о собранных фигурках.
    /// </summary>
    /// <param name="comboInfoContainer">Информация о собранных фигурках</param>
    /// <returns>Список рыб</returns>
    private List<BaseItem> FindRunFishesInComboInfoContainer(ComboInfoContainer comboInfoContainer)
    {
        // Run fishes are gathered from all nine combination groups. A fish that belongs to several
        // combinations appears more than once, which does no harm because the list is only checked
        // with Contains.
        List<BaseItem> list = new List<BaseItem>();

        foreach (var item in comboInfoContainer.SameColor)
        {
            list.AddRange(FindRunFishesInComboInfo(item));
        }

        foreach (var item in comboInfoContainer.LongHorizontal)
        {
            list.AddRange(FindRunFishesInComboInfo(item));
        }

        foreach (var item in comboInfoContainer.LongVertical)
        {
            list.AddRange(FindRunFishesInComboInfo(item));
        }

        foreach (var item in comboInfoContainer.Crosses)
        {
            list.AddRange(FindRunFishesInComboInfo(item));
        }

        foreach (var item in comboInfoContainer.SixStarsHorizontal)
        {
            list.AddRange(FindRunFishesInComboInfo(item));
        }

        foreach (var item in comboInfoContainer.SixStarsVertical)
        {
            list.AddRange(FindRunFishesInComboInfo(item));
        }

        foreach (var item in comboInfoContainer.EightStars)
        {
            list.AddRange(FindRunFishesInComboInfo(item));
        }

        foreach (var item in comboInfoContainer.SuperLong)
        {
            list.AddRange(FindRunFishesInComboInfo(item));
        }

        foreach (var item in comboInfoContainer.Simple)
        {
            list.AddRange(FindRunFishesInComboInfo(item));
        }

        return list;
    }

    /// <summary>
    /// Ищет все рыбы в информации о фигурке.
    /// </summary>
    /// <param name="combinationInfo">Информация о фигурке</param>
    /// <returns>Список рыб</returns>
    private List<BaseItem> FindRunFishesInComboInfo(CombinationInfo combinationInfo)
    {
        List<BaseItem> list = new List<BaseItem>();
        // The centre is checked on its own because it may not be among Items. Null entries are
        // skipped.
        if (combinationInfo.Center != null && combinationInfo.Center.Type == ItemType.RunFish)
        {
            list.Add(combinationInfo.Center);
        }

        list.AddRange(combinationInfo.Items.FindAll(x => x != null && x.Type == ItemType.RunFish));
        return list;
    }

    /// <summary>
    /// Начинает анимацию разрушения итема.
    /// </summary>
    /// <param name="comboInfoContainer">Контэйнер с информацией о собранных фигурках</param>
    /// <param name="onDestoyAnimationEnds">Метод обратного вызова, когда анимация закончится</param>
    public void StartDestroyAnimation(ComboInfoContainer comboInfoContainer, Action onDestoyAnimationEnds)
    {
        // The target is rebuilt from zero while the combinations are walked. All gathering is done
        // before the first Damage call below, so the target is final before any damage is counted.
        _isAnimated = true;
        _destroyedTiles = 0;
        _tilesToDestoy = 0;
        _callback = onDestoyAnimationEnds;
        List<BaseItem> centers = new List<BaseItem>();
        List<BaseItem> damages = new List<BaseItem>();
        List<BaseItem> nears = new List<BaseItem>();
        itemToRelease = new List<BaseItem>();
        // Seeding the matched run fishes means a line expansion that reaches one of them adds it
        // without pulling random colour items.
        _invokedRunFishes = FindRunFishesInComboInfoContainer(comboInfoContainer);

        // Same-colour items use getNear false, so they never add their orthogonal neighbours.
        // Every other group below passes true.
        foreach (CombinationInfo combination3 in comboInfoContainer.SameColor)
        {
            AddToDamageList(combination3.Center, damages, centers, nears, false, false, _invokedRunFishes);
            foreach (BaseItem item in combination3.Items)
            {
                AddToDamageList(item, damages, centers, nears, false, false, _invokedRunFishes);
            }
        }

        foreach (CombinationInfo combination3 in comboInfoContainer.Simple)
        {
            AddToDamageList(combination3.Center, damages, centers, nears, false, true, _invokedRunFishes);
            foreach (BaseItem item in combination3.Items)
            {
                AddToDamageList(item, damages, centers, nears, false, true, _invokedRunFishes);
            }
        }

        // The centre is added as a blast centre before ChangeSuperType runs. During gathering, its
        // own expansion therefore follows the super type it had before this match. The cast
        // requires the centre of these groups to be a Fish.
        foreach (CombinationInfo combination3 in comboInfoContainer.LongHorizontal)
        {
            AddToDamageList(combination3.Center, damages, centers, nears, true, true, _invokedRunFishes);
            ((Fish)combination3.Center).ChangeSuperType(FigureType.LongHorizontal, true, false);
            foreach (BaseItem item in combination3.Items)
            {
                AddToDamageList(item, damages, centers, nears, false, true, _invokedRunFishes);
            }
        }

        foreach (CombinationInfo combination3 in comboInfoContainer.LongVertical)
        {
            AddToDamageList(combination3.Center, damages, centers, nears, true, true, _invokedRunFishes);
            ((Fish)combination3.Center).ChangeSuperType(FigureType.LongVertical, true, false);
            foreach (BaseItem item in combination3.Items)
            {
                AddToDamageList(item, damages, centers, nears, false, true, _invokedRunFishes);
            }
        }

        foreach (CombinationInfo combination3 in comboInfoContainer.SuperLong)
        {
            AddToDamageList(combination3.Center, damages, centers, nears, true, true, _invokedRunFishes);
            ((Fish)combination3.Center).ChangeSuperType(FigureType.SuperLong, true, false);
            foreach (BaseItem item in combination3.Items)
            {
                AddToDamageList(item, damages, centers, nears, false, true, _invokedRunFishes);
            }
        }

        foreach (CombinationInfo combination3 in comboInfoContainer.Crosses)
        {
            AddToDamageList(combination3.Center, damages, centers, nears, true, true, _invokedRunFishes);
            ((Fish)combination3.Center).ChangeSuperType(FigureType.Cross, true, false);
            foreach (BaseItem item in combination3.Items)
            {
                AddToDamageList(item, damages, centers, nears, false, true, _invokedRunFishes);
            }
        }

        // For six- and eight-star combinations the centre goes into the plain damage list, not the
        // centre list, and its super type is not changed here.
        foreach (CombinationInfo combination3 in comboInfoContainer.SixStarsHorizontal)
        {
            AddToDamageList(combination3.Center, damages, centers, nears, false, true, _invokedRunFishes);
            foreach (BaseItem item in combination3.Items)
            {
                AddToDamageList(item, damages, centers, nears, false, true, _invokedRunFishes);
            }
        }

        foreach (CombinationInfo combination3 in comboInfoContainer.SixStarsVertical)
        {
            AddToDamageList(combination3.Center, damages, centers, nears, false, true, _invokedRunFishes);
            foreach (BaseItem item in combination3.Items)
            {
                AddToDamageList(item, damages, centers, nears, false, true, _invokedRunFishes);
            }
        }

        foreach (CombinationInfo combination3 in comboInfoContainer.EightStars)
        {
            AddToDamageList(combination3.Center, damages, centers, nears, false, true, _invokedRunFishes);
            foreach (BaseItem item in combination3.Items)
            {
                AddToDamageList(item, damages, centers, nears, false, true, _invokedRunFishes);
            }
        }

        // Duplicates are kept: an item gathered twice gets two Damage calls and counts twice
        // toward the target.
        foreach (BaseItem item in damages)
        {
            item.Damage(this);
        }

        foreach (BaseItem item in centers)
        {
            item.DamageAsCenter(this);
        }

        foreach (BaseItem item in nears)
        {
            item.DamageAsNearItem(this);
        }

        // Crabs are pushed once, after every Damage, DamageAsCenter and DamageAsNearItem call has
        // been issued.
        _fieldController.PushAllCrabs();
    }

    /// <summary>
    /// Adds the item and returns 1, or 1 + n when it is a run fish not yet in invokedRunFishes and
    /// GetRandomColorItems adds n items. The fish is recorded before the pull, so one shared list
    /// lets each run fish pull only once.
    /// </summary>
    private int AddItemAndRunFish(BaseItem item, List<BaseItem> listToAdd, List<BaseItem> invokedRunFishes)
    {
        int count = 0;
        listToAdd.Add(item);
        if (item.Type == ItemType.RunFish && !invokedRunFishes.Contains(item))
        {
            invokedRunFishes.Add(item);
            count += _fieldController.GetRandomColorItems(listToAdd);
        }
        count++;
        return count;
    }

    /// <summary>
    /// Добавляет в список вертикаль.
    /// </summary>
    /// <param name="centerCoords">Центр крестика</param>
    /// <param name="listToAdd">Список, куда добавить</param>
    /// <param name="isCoralCalc">Считать коралловые рифы</param>
    /// <param name="goUp">Идти вверх</param>
    /// <param name="goDown">Идти вниз</param>
    /// <param name="addCenter">Добавлять центр</param>
    /// <param name="invokedRunFishes">Вызванные убегающие рыбки</param>
    /// <returns>Количество добавлений</returns>
    public int GetVerticalAndRun(ItemCoords centerCoords, List<BaseItem> listToAdd, bool isCoralCalc = true, bool goUp = true,
        bool goDown = true, bool addCenter = true, List<BaseItem> invokedRunFishes = null)
    {
        // When no list is passed, a fresh one is made for each call, so duplicate pulls are
        // prevented only within that single call.
        int count = 0;
        if (invokedRunFishes == null)
        {
            invokedRunFishes = new List<BaseItem>();
        }
        BaseItem itemInCenter = _mainField[centerCoords.I, centerCoords.J];

        // A coral at the centre cancels the whole column and returns 0, but only when isCoralCalc
        // is set.
        if (isCoralCalc && itemInCenter != null && itemInCenter.Type == ItemType.Coral)
        {
            return count;
        }

        if (addCenter && IsCanTakeInLine(itemInCenter))
        {
            count += AddItemAndRunFish(itemInCenter, listToAdd, invokedRunFishes);
        }

        if (goDown)
        {
            // The board size of 8 is fixed here. goDown walks toward larger J, and goUp walks
            // toward smaller J.
            for (int j = centerCoords.J + 1; j < 8; j++)
            {
                itemInCenter = _mainField[centerCoords.I, j];

                // A coral ends the scan in that direction. Cells that are empty or cannot be taken
                // are skipped without stopping it. Example: with the centre at (3,2) and a coral
                // at (3,5), this loop collects J = 3 and 4, and the loop below collects J = 1 and
                // 0.
                if (isCoralCalc && itemInCenter != null && itemInCenter.Type == ItemType.Coral)
                {
                    break;
                }

                if (IsCanTakeInLine(itemInCenter))
                {
                    count += AddItemAndRunFish(itemInCenter, listToAdd, invokedRunFishes);
                }
            }
        }

        if (goUp)
        {
            for (int j = centerCoords.J - 1; j >= 0; j--)
            {
                itemInCenter = _mainField[centerCoords.I, j];

                if (isCoralCalc && itemInCenter != null && itemInCenter.Type == ItemType.Coral)
                {
                    break;
                }

                if (IsCanTakeInLine(itemInCenter))
                {
                    count += AddItemAndRunFish(itemInCenter, listToAdd, invokedRunFishes);
                }
            }
        }

        return count;
    }

    /// <summary>
    /// Добавляет в список горизонталь.
    /// </summary>
    /// <param name="centerCoords">Центр крестика</param>
    /// <param name="listToAdd">Список, куда добавить</param>
    /// <param name="isCoralCalc">Считать коралловые рифы</param>
    /// <param name="addCenter">Добавлять центр</param>
    /// <param name="invokedRunFishes">Вызванные убегающие рыбки</param>
    /// <returns>Количество добавлений</returns>
    public int GetHorizontalAndRun(ItemCoords centerCoords, List<BaseItem> listToAdd, bool isCoralCalc = true,
        bool addCenter = true, List<BaseItem> invokedRunFishes = null)
    {
        // Works the same way as GetVerticalAndRun, but along I, and always scans both directions.
        int count = 0;
        if (invokedRunFishes == null)
        {
            invokedRunFishes = new List<BaseItem>();
        }
        BaseItem itemInCenter = _mainField[centerCoords.I, centerCoords.J];

        if (isCoralCalc && itemInCenter != null && itemInCenter.Type == ItemType.Coral)
        {
            return count;
        }

        if (addCenter && IsCanTakeInLine(itemInCenter))
        {
            count += AddItemAndRunFish(itemInCenter, listToAdd, invokedRunFishes);
        }

        for (int i = centerCoords.I + 1; i < 8; i++)
        {
            itemInCenter = _mainField[i, centerCoords.J];

            if (isCoralCalc && itemInCenter != null && itemInCenter.Type == ItemType.Coral)
            {
                break;
            }

            if (IsCanTakeInLine(itemInCenter))
            {
                count += AddItemAndRunFish(itemInCenter, listToAdd, invokedRunFishes);
            }
        }

        for (int i = centerCoords.I - 1; i >= 0; i--)
        {
            itemInCenter = _mainField[i, centerCoords.J];

            if (isCoralCalc && itemInCenter != null && itemInCenter.Type == ItemType.Coral)
            {
                break;
            }

            if (IsCanTakeInLine(itemInCenter))
            {
                count += AddItemAndRunFish(itemInCenter, listToAdd, invokedRunFishes);
            }
        }

        return count;
    }

    /// <summary>
    /// Добавляет в список диагонали.
    /// </summary>
    /// <param name="centerCoords">Центр крестика</param>
    /// <param name="listToAdd">Список, куда добавить</param>
    /// <param name="isCoralCalc">Считать коралловые рифы</param>
    /// <param name="addCenter">Добавлять центр</param>
    /// <param name="invokedRunFishes">Вызванные убегающие рыбки</param>
    /// <returns>Количество добавлений</returns>
    public int GetDiagonalsAndRun(ItemCoords centerCoords, List<BaseItem> listToAdd, bool isCoralCalc = true, bool addCenter = true, List<BaseItem> invokedRunFishes = null)
    {
        // Four diagonal rays are cast from the centre, each stopped at the board edge or at a
        // coral when isCoralCalc is set.
        int count = 0;
        int iCoords = centerCoords.I;
        int jCoords = centerCoords.J;
        if (invokedRunFishes == null)
        {
            invokedRunFishes = new List<BaseItem>();
        }
        BaseItem itemInCenter = _mainField[iCoords, jCoords];

        if (isCoralCalc && itemInCenter != null && itemInCenter.Type == ItemType.Coral)
        {
            return count;
        }

        if (addCenter && IsCanTakeInLine(itemInCenter))
        {
            count += AddItemAndRunFish(itemInCenter, listToAdd, invokedRunFishes);
        }

        //to right down
        for (int i = 1; (iCoords = centerCoords.I + i) < 8 && (jCoords = centerCoords.J + i) < 8; i++)
        {
            itemInCenter = _mainField[iCoords, jCoords];

            if (isCoralCalc && itemInCenter != null && itemInCenter.Type == ItemType.Coral)
            {
                break;
            }
            if (IsCanTakeInLine(itemInCenter))
            {
                count += AddItemAndRunFish(itemInCenter, listToAdd, invokedRunFishes);
            }
        }

        //to up left
        iCoords = centerCoords.I;
        jCoords = centerCoords.J;
        // The resets before each ray are overwritten by the loop condition on its first test, so
        // each ray starts from the centre plus one step.
        for (int i = 1; (iCoords = centerCoords.I - i) >= 0 && (jCoords = centerCoords.J - i) >= 0; i++)
        {
            itemInCenter = _mainField[iCoords, jCoords];

            if (isCoralCalc && itemInCenter != null && itemInCenter.Type == ItemType.Coral)
            {
                break;
            }

            if (IsCanTakeInLine(itemInCenter))
            {
                count += AddItemAndRunFish(itemInCenter, listToAdd, invokedRunFishes);
            }
        }

        //to up right
        iCoords = centerCoords.I;
        jCoords = centerCoords.J;
        for (int i = 1; (iCoords = centerCoords.I + i) < 8 && (jCoords = centerCoords.J - i) >= 0; i++)
        {
            itemInCenter = _mainField[iCoords, jCoords];

            if (isCoralCalc && itemInCenter != null && itemInCenter.Type == ItemType.Coral)
            {
                break;
            }

            if (IsCanTakeInLine(itemInCenter))
            {
                count += AddItemAndRunFish(itemInCenter, listToAdd, invokedRunFishes);
            }

        }

        //to down left
        iCoords = centerCoords.I;
        jCoords = centerCoords.J;
        for (int i = 1; (iCoords = centerCoords.I - i) >= 0 && (jCoords = centerCoords.J + i) < 8; i++)
        {
            itemInCenter = _mainField[iCoords, jCoords];

            if (isCoralCalc && itemInCenter != null && itemInCenter.Type == ItemType.Coral)
            {
                break;
            }

            if (IsCanTakeInLine(itemInCenter))
            {
                count += AddItemAndRunFish(itemInCenter, listToAdd, invokedRunFishes);
            }
        }

        return count;
    }

    /// <summary>
    /// Добавить крестик из рыб.
    /// </summary>
    /// <param name="centerCoords">Центр крестика</param>
    /// <param name="listToAdd">Список, куда добавить</param>
    /// <returns>Количество добавленных в список элементов</returns>
    public int GetLittleCross(ItemCoords centerCoords, List<BaseItem> listToAdd)
    {
        // Only the four orthogonal neighbours are taken, without the centre and without a coral
        // check. AddToDamageList adds the returned count straight to the destroy target.
        int count = 0;

        count += GetItemWithDelta(centerCoords, 1, 0, listToAdd);
        count += GetItemWithDelta(centerCoords, -1, 0, listToAdd);
        count += GetItemWithDelta(centerCoords, 0, 1, listToAdd);
        count += GetItemWithDelta(centerCoords, 0, -1, listToAdd);

        return count;
    }

    /// <summary>
    /// Добавить крестик из рыб.
    /// </summary>
    /// <param name="centerCoords">Центр крестика</param>
    /// <param name="listToAdd">Список, куда добавить</param>
    public void GetLittleCrossFish(ItemCoords centerCoords, List<Fish> listToAdd)
    {
        GetItemWithDeltaFish(centerCoords, 1, 0, listToAdd);
        GetItemWithDeltaFish(centerCoords, -1, 0, listToAdd);
        GetItemWithDeltaFish(centerCoords, 0, 1, listToAdd);
        GetItemWithDeltaFish(centerCoords, 0, -1, listToAdd);
    }

    /// <summary>
    /// Получить элемент со смещением.
    /// </summary>
    /// <param name="center">Центр крестика</param>
    /// <param name="iDelta">Число, которое прибавить к координате I (столбец)</param>
    /// <param name="jDelta">Число, которое прибавить к координате J (строка)</param>
    /// <param name="listToAdd">Список, куда добавить</param>
    /// <returns>Количество</returns>
    private int GetItemWithDelta(ItemCoords center, int iDelta, int jDelta, List<BaseItem> listToAdd)
    {
        // The bounds check comes before the array access, so centres on an edge simply yield fewer
        // neighbours.
        int x = center.I + iDelta;
        int y = center.J + jDelta;
        int count = 0;

        // The accepted set is narrower than IsCanTakeInLine: collectables and petards are left
        // out. A run fish taken here does not pull random colour items.
        if (x >= 0 && x < 8 && y >= 0 && y < 8 && _mainField[x, y] != null)
            if (IsFish(_mainField[x, y].Type) || IsTurtle(_mainField[x, y].Type) || _mainField[x, y].Type == ItemType.RunFish || _mainField[x, y].Type == ItemType.Actinia || _mainField[x, y] is Lifebuoy)
            {
                listToAdd.Add(_mainField[x, y]);
                count++;
            }

        return count;
    }

    /// <summary>
    /// Получить элемент со смещением, если рыба.
    /// </summary>
    /// <param name="center">Центр крестика</param>
    /// <param name="iDelta">Число, которое прибавить к координате I (столбец)</param>
    /// <param name="jDelta">Число, которое прибавить к координате J (строка)</param>
    /// <param name="listToAdd">Список, куда добавить</param>
    private void GetItemWithDeltaFish(ItemCoords center, int iDelta, int jDelta, List<Fish> listToAdd)
    {
        int x = center.I + iDelta;
        int y = center.J + jDelta;

        // Membership is decided by the Fish class, not by ItemType, so it follows the runtime type
        // of the object.
        if (x >= 0 && x < 8 && y >= 0 && y < 8 && _mainField[x, y] != null && _mainField[x, y] is Fish)
        {
            listToAdd.Add(_mainField[x, y] as Fish);
        }
    }

    /// <summary>
    /// Проверяет, можно ли добавить в линию
    /// </summary>
    public bool IsCanTakeInLine(BaseItem item)
    {
        // Used for every cell on line and diagonal scans. Null cells give false, so empty cells
        // are skipped without ending a scan.
        return item != null && (IsFish(item.Type) ||
                    item.Type == ItemType.RunFish ||
                    item.Type == ItemType.Turtle ||
                    item.Type == ItemType.Actinia ||
                    item is CollectableItem ||
                    (item is Lifebuoy) ||
                    item.Type == ItemType.Petard);
    }

    /// <summary>
    /// Рыба ли?
    /// </summary>
    /// <param name="type">Тип</param>
    /// <returns>True - если рыба</returns>
    private bool IsFish(ItemType type)
    {
        // This relies on Fish1 to Fish7 being contiguous values of the enum. RunFish is not
        // counted as a fish here.
        if (type >= ItemType.Fish1 && type <= ItemType.Fish7)
            return true;
        return false;
    }

    private bool IsTurtle(ItemType type)
    {
        return type == ItemType.Turtle;
    }

    private bool IsFishOrRun(ItemType type)
    {
        // Decides in OnSingleTileDamaged which released items go back to the pool.
        if ((type >= ItemType.Fish1 && type <= ItemType.Fish7) || type == ItemType.RunFish)
            return true;
        return false;
    }

    /// <summary>
    /// Добавить в список взрыва
    /// </summary>
    /// <param name="item">Добавляемый элемент</param>
    /// <param name="listToDamage">Список итемов для взрыва</param>
    /// <param name="centers">Список центров взрыва</param>
    /// <param name="nearItems">Спискок Итемов рядом со взрывом</param>
    /// <param name="asCenter">При добавлении считать его центром?</param>
    /// <param name="getNear">Взрывать ли при записи объекты около выбранного? Используется когда итем уже есть в списке</param>
    /// <param name="invokedRunFishes">Список призванных рыбок</param>
    private void AddToDamageList(BaseItem item, List<BaseItem> listToDamage, List<BaseItem> centers, List<BaseItem> nearItems, bool asCenter = false, bool getNear = true, List<BaseItem> invokedRunFishes = null)
    {
        // The flag is set in both branches below.
        bool needToDamage = false;
        if (invokedRunFishes == null)
        {
            invokedRunFishes = new List<BaseItem>();
        }
        int hitCount = 0;

        // hitCount is measured before this addition, so it counts the earlier entries only. It is
        // 0 on the first add and 1 when a line expansion adds the super tile itself again. Only
        // fish and lifebuoys are counted.
        if (item is Fish || item is Lifebuoy)
        {
            hitCount = listToDamage.FindAll(x => x == item).Count;
        }

        // Every call raises the target by one, whether the item goes to the plain damage list or
        // to the centre list.
        if (!asCenter)
        {
            _tilesToDestoy++;
            listToDamage.Add(item);
            needToDamage = true;
        }
        else
        {
            needToDamage = true;
            centers.Add(item);
            _tilesToDestoy++;
        }

        // Collectables always offer the back-field tile under them. AddBackField still asks the
        // main-field item whether that tile may be damaged.
        if (item is CollectableItem)
        {
            AddBackField(listToDamage, item.Coords);
        }

        // The super-type expansion and the back-field damage for a fish both depend on
        // IsCanDamageBackField with the earlier hit count.
        if (item is Fish && ((Fish)item).IsCanDamageBackField(hitCount))
        {
            List<BaseItem> longHItems = new List<BaseItem>();
            List<BaseItem> longVItems = new List<BaseItem>();
            List<BaseItem> diagonalItem = new List<BaseItem>();

            switch (((Fish)item).GetSuperType())
            {
                case FigureType.LongHorizontal:
                    // The guard records the tile before the recursion begins. Line items are added
                    // with asCenter and getNear false, but another super tile in the line can
                    // still expand, which is how chain reactions spread.
                    if (!_hittedSuperTiles.Contains(item))
                    {
                        _hittedSuperTiles.Add(item);
                        // The centre is included, so the tile itself is re-added with a hit count
                        // of at least 1. The guard then stops it from expanding a second time.
                        GetHorizontalAndRun(item.Coords, longHItems, true, true, invokedRunFishes);
                        foreach (BaseItem item2 in longHItems)
                        {
                            AddToDamageList(item2, listToDamage, centers, nearItems, false, false, invokedRunFishes);
                        }
                    }
                    break;
                case FigureType.LongVertical:
                    if (!_hittedSuperTiles.Contains(item))
                    {
                        _hittedSuperTiles.Add(item);
                        GetVerticalAndRun(item.Coords, longVItems, true, true, true, true, invokedRunFishes);
                        foreach (BaseItem item2 in longVItems)
                        {
                            AddToDamageList(item2, listToDamage, centers, nearItems, false, false, invokedRunFishes);
                        }
                    }
                    break;
                case FigureType.Cross:
                    if (!_hittedSuperTiles.Contains(item))
                    {
                        _hittedSuperTiles.Add(item);
                        GetVerticalAndRun(item.Coords, longVItems, true, true, true, true, invokedRunFishes);
                        foreach (BaseItem item2 in longVItems)
                        {
                            AddToDamageList(item2, listToDamage, centers, nearItems, false, false, invokedRunFishes);
                        }

                        // The horizontal arm skips the centre because the vertical arm has already
                        // added it, so the cross centre is counted once from the arms.
                        GetHorizontalAndRun(item.Coords, longHItems, true, false, invokedRunFishes);
                        foreach (BaseItem item2 in longHItems)
                        {
                            AddToDamageList(item2, listToDamage, centers, nearItems, false, false, invokedRunFishes);
                        }
                    }
                    break;
                case FigureType.SixStarHorizontal:
                    if (!_hittedSuperTiles.Contains(item))
                    {
                        _hittedSuperTiles.Add(item);
                        // Star shapes include the centre with the diagonals, and their straight
                        // arms are taken without it.
                        GetDiagonalsAndRun(item.Coords, diagonalItem, true, true, invokedRunFishes);
                        foreach (BaseItem item2 in diagonalItem)
                        {
                            AddToDamageList(item2, listToDamage, centers, nearItems, false, false, invokedRunFishes);
                        }

                        GetHorizontalAndRun(item.Coords, longHItems, true, false, invokedRunFishes);
                        foreach (BaseItem item2 in longHItems)
                        {
                            AddToDamageList(item2, listToDamage, centers, nearItems, false, false, invokedRunFishes);
                        }
                    }
                    break;
                case FigureType.SixStarVertical:
                    if (!_hittedSuperTiles.Contains(item))
                    {
                        _hittedSuperTiles.Add(item);
                        GetDiagonalsAndRun(item.Coords, diagonalItem, true, true, invokedRunFishes);
                        foreach (BaseItem item2 in diagonalItem)
                        {
                            AddToDamageList(item2, listToDamage, centers, nearItems, false, false, invokedRunFishes);
                        }

                        // The extra false is addCenter, while goUp and goDown stay true.
                        GetVerticalAndRun(item.Coords, longVItems, true, true, true, false, invokedRunFishes);
                        foreach (BaseItem item2 in longVItems)
                        {
                            AddToDamageList(item2, listToDamage, centers, nearItems, false, false, invokedRunFishes);
                        }
                    }
                    break;
                case FigureType.EigthStar:
                    if (!_hittedSuperTiles.Contains(item))
                    {
                        _hittedSuperTiles.Add(item);
                        GetDiagonalsAndRun(item.Coords, diagonalItem, true, true, invokedRunFishes);
                        foreach (BaseItem item2 in diagonalItem)
                        {
                            AddToDamageList(item2, listToDamage, centers, nearItems, false, false, invokedRunFishes);
                        }

                        GetVerticalAndRun(item.Coords, longVItems, true, true, true, false, invokedRunFishes);
                        foreach (BaseItem item2 in longVItems)
                        {
                            AddToDamageList(item2, listToDamage, centers, nearItems, false, false, invokedRunFishes);
                        }

                        GetHorizontalAndRun(item.Coords, longHItems, true, false, invokedRunFishes);
                        foreach (BaseItem item2 in longHItems)
                        {
                            AddToDamageList(item2, listToDamage, centers, nearItems, false, false, invokedRunFishes);
                        }
                    }
                    break;
            }


            if (needToDamage)
            {
                // Passing the hit count lets the fish or lifebuoy above decide whether a repeated
                // hit may also reach the back field.
                AddBackField(listToDamage, item.Coords, hitCount);
            }
        }

        // Neighbours are added straight to nearItems and are not passed through this method, so
        // they never trigger super-type expansion or back-field damage.
        if (getNear && item is Fish && ((Fish)item).IsCanDamageNear())
        {
            _tilesToDestoy += GetLittleCross(item.Coords, nearItems);
        }
    }

    /// <summary>
    /// Добавляет задний фон
    /// </summary>
    /// <param name="listToAdd">Список для добавлеия</param>
    /// <param name="coords">Координаты заднего фона для добавления</param>
    /// <param name="alreadyHittedCount"></param>
    private void AddBackField(List<BaseItem> listToAdd, ItemCoords coords, int alreadyHittedCount = 0)
    {
        // The variable holds the main-field item at the cell. Its permission decides whether the
        // back-field tile below it is added.
        bool canDamage = false;
        BaseItem backItem = _mainField[coords.I, coords.J];
        if (backItem != null)
        {
            if (backItem is Fish)
            {
                canDamage = ((Fish)backItem).IsCanDamageBackField(alreadyHittedCount);
            }
            else if (backItem is Lifebuoy)
            {
                canDamage = (backItem as Lifebuoy).IsCanDamageBackField(alreadyHittedCount);
            }
            else
            {
                canDamage = backItem.IsCanDamageBackField();
            }
        }

        // The back tile is added only when both layers are occupied and the main item allows it.
        // Each addition raises the target by one.
        if (_backField[coords.I, coords.J] != null && backItem != null && canDamage)
        {
            _tilesToDestoy++;
            listToAdd.Add(_backField[coords.I, coords.J]);
        }
    }

    /// <summary>
    /// Обработка сломанного тайла выпивка с выстрелом лягушки.
    /// </summary>
    /// <param name="item">Сломанный тайл</param>
    private void PureDestroy(BaseItem item, bool emitBubbles = true)
    {
        // The count is raised before the removal work, so the check at the end sees this item.
        // Fish go back to the pool; any other item must be a MovingItem and is deactivated under
        // the field's transform.
        _destroyedTiles++;

        ClearMainField(item.Coords);
        if (item is Fish)
        {
            _poolController.ReleaseItem(item as MovingItem);
        }
        else
        {
            (item as MovingItem).Deactivate(_fieldController.transform);
        }
        if (emitBubbles)
        {
            _fieldController.ParticlesController.EmitBubbles(item.Coords);
        }

        // This fires once, when the count reaches the target set by PureDestroyItems.
        if (_callback != null && _tilesToDestoy == _destroyedTiles)
        {
            _callback.Invoke();
        }
    }

    /// <summary>
    /// Обработка сломанного тайла.
    /// </summary>
    /// <param name="item">Сломанный тайл</param>
    public void OnSingleTileDamaged(BaseItem item, bool destroyTile = true)
    {
        // The count rises even when destroyTile is false, so that report still moves the blast
        // toward completion.
        _destroyedTiles++;
        if (destroyTile)
        {
            // Bottom items are removed from the main field at once. All other items stay on the
            // board, deduplicated in itemToRelease, until the whole blast is done.
            if (_fieldController.IsBottomItem(item.Type))
            {
                ClearMainField(item.Coords);
            }
            else if (!itemToRelease.Contains(item))
            {
                itemToRelease.Add(item);
            }
        }

        // The check is for equality, so reports beyond the target do not run the release or the
        // callback again.
        if (_destroyedTiles == _tilesToDestoy)
        {
            // Clearing here lets super tiles expand again in the next blast.
            _hittedSuperTiles.Clear();
            foreach (BaseItem item2 in itemToRelease)
            {
                // Fish and run fish are removed from the grid and pooled. Jars only empty their
                // back-field cell and are not destroyed here. Eels are destroyed without clearing
                // the main field. Anything else is cleared from the main field and destroyed.
                if (IsFishOrRun(item2.Type))
                {
                    ClearMainField(item2.Coords);
                    _poolController.ReleaseItem(item2 as MovingItem);
                }
                else if (item2.Type == ItemType.Jar || item2.Type == ItemType.Jar2)
                {
                    _backField[item2.Coords.I, item2.Coords.J] = null;
                }
                else if (item2.Type == ItemType.Eel)
                {
                    UnityEngine.Object.Destroy(item2.gameObject);
                }
                else
                {
                    ClearMainField(item2.Coords);
                    UnityEngine.Object.Destroy(item2.gameObject);
                }
            }
            // In sequence mode the animation flag stays set until EndDamageSequence, even though
            // each completed count still invokes the callback.
            if (!_sequenceMode)
            {
                _isAnimated = false;
            }
            if (_callback != null)
            {
                _callback.Invoke();
            }
        }
    }

    /// <summary>
    /// Очищает элемент из главного поля.
    /// </summary>
    /// <param name="coords">Координаты элемента</param>
    private void ClearMainField(ItemCoords coords)
    {
        // Only the grid cell is emptied. The item's object is left to the caller to pool,
        // deactivate or destroy.
        _mainField[coords.I, coords.J] = null;
    }

    /// <summary>
    /// Анимируется ли разрушения.
    /// </summary>
    /// <returns>True - если анимируется.</returns>
    public bool IsAnimated()
    {
        // True from the start of StartDestroyAnimation or PrepareDestroySequence until a
        // non-sequence blast completes or EndDamageSequence runs. PureDestroyItems does not change
        // it.
        return _isAnimated;
    }

    #endregion Methods
}
