using UnityEngine;

/// <summary>
/// Класс, содержащий инфу о уровне обучения.
/// </summary>
public class TutorialLevelData
{
    /// <summary>
    ///     Сезон уровня.
    /// </summary>
    private int _season;

    /// <summary>
    ///     Номер уровня.
    /// </summary>
    private int _level;

    /// <summary>
    ///     Вид задания.
    /// </summary>
    private LevelType _sublevel;

    /// <summary>
    ///     Тип обучения.
    /// </summary>
    private FieldTutorialType _type;

    private SpecialSeasonMode _mode;

    #region Methods

    /// <summary>
    /// Задает параметры.
    /// </summary>
    /// <param name="readableLevelNumber">Номер уровня</param>
    /// <param name="type">Тип обучения</param>
    public TutorialLevelData(int readableLevelNumber, FieldTutorialType type, LevelType typeLevel = LevelType.Normal, SpecialSeasonMode mode = SpecialSeasonMode.None)
    {
        // Levels are numbered from 1 and grouped 40 per season, both parts from 0. Example: 1
        // gives season 0, level 0; 41 gives season 1, level 0; 80 gives season 1, level 39.
        _season = (readableLevelNumber - 1) / 40;
        _level = (readableLevelNumber - 1) % 40;
        _sublevel = typeLevel;
        _type = type;
        _mode = mode;
    }

    /// <summary>
    /// Есть ли обучение для данного уровня?
    /// </summary>
    /// <param name="season">Сезон уровня</param>
    /// <param name="level">Номер уровня</param>/// 
    /// <param name="sublevel">BigSub или Normal</param>
    /// <param name="mode">Специальный сезон</param>
    /// <returns>True - если данные уровни равны</returns>
    public bool IsHaveTutorial(int season, int level, LevelType sublevel, SpecialSeasonMode mode)
    {
        // A tutorial matches only when season, level, sublevel type and special mode are all
        // equal.
        if(_season == season && _level == level && _sublevel == sublevel && _mode == mode)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Ниже ли данный уровень?
    /// </summary>
    /// <param name="season">Сезон</param>
    /// <param name="level">Номер уровня</param>
    /// <returns>True - если если уровень ниже или равен заданным значениям.</returns>
    public bool IsBelowLevel(int season, int level)
    {
        // Compares season first, then level, inclusive; sublevel type and mode are ignored.
        if(_season < season)
        {
            return true;
        }
        else if(_season > season)
        {
            return false;
        }
        else
        {
            if(_level <= level)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Возвращает тип обучения.
    /// </summary>
    /// <returns>Тип обучения.</returns>
    public FieldTutorialType GetTutorialType()
    {
        return _type;
    }

    #endregion
}
