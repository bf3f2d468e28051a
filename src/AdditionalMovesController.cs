/// <summary>
/// The offers of the end-moves window. Each purchase in the same level moves on to the next, dearer
/// tier of Constants.MOVES_RESTORE_FOR_COINS (or TIME_RESTORE_FOR_COINS on timed levels); the last
/// tier repeats. The free option is given once per level.
/// </summary>
public class AdditionalMovesController
{
    public enum AdditionalBonus
    {
        None,
        Cross,
        RunFish
    }

    public class MovesInfo
    {
        public int cost;
        public int restoreValue;
        public AdditionalBonus additionalBonus;
    }

    private static TaskController _level;
    private static int _purchases;
    private static bool _isFreeUsed;

    private readonly bool _isTime;

    /// <summary>
    /// Counts for the level that the given task controller plays; a new level starts from the
    /// first tier.
    /// </summary>
    public AdditionalMovesController(TaskController level, bool isTime)
    {
        if (_level != level)
        {
            _level = level;
            _purchases = 0;
            _isFreeUsed = false;
        }
        _isTime = isTime;
    }

    public MovesInfo GetCurrentInfo()
    {
        MovesInfo[] tiers = _isTime ? Constants.TIME_RESTORE_FOR_COINS : Constants.MOVES_RESTORE_FOR_COINS;
        return tiers[System.Math.Min(_purchases, tiers.Length - 1)];
    }

    public int GetFreeValue()
    {
        return _isTime ? Constants.TIME_REQUEST : Constants.MOVES_REQUEST;
    }

    public bool IsFreeAvailable()
    {
        return !_isFreeUsed;
    }

    public void ReportPurchase()
    {
        _purchases++;
    }

    public void ReportFreeUsed()
    {
        _isFreeUsed = true;
    }
}
