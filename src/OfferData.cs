/*
 * Reads one offer's settings from its JSON on top of the base offer's purchase data, and answers
 * what the offer gives and when it may be shown. ReadFromJson has to run first, because every
 * getter returns a value it stored and IsOfferAvaliable compares a time against the start and end
 * dates it parsed. Coins and boosters for a package are looked up by item id in the base's
 * PurchaseInfo list. A package's booster counts are matched to booster types by their position,
 * through a fixed order.
 */
using System;
using System.Collections.Generic;
using JsonObject;

/// <summary>
/// One offer of the offers data: its packages, priority, the checkpoint level that unlocks it, its
/// dates and its auto-disable period (shown for auto_disable_days out of every auto_enable_days).
/// </summary>
public class OfferData : OfferWithPurchaseData
{
    public const string DATE_FORMAT = "yyyy.MM.dd HH:mm:ss";

    private const string PRIORITY_KEY = "priority";
    private const string CHECKPOINT_SEASON_KEY = "checkpoint_season";
    private const string CHECKPOINT_LEVEL_KEY = "checkpoint_level";
    private const string AUTO_DISABLE_DAYS_KEY = "auto_disable_days";
    private const string AUTO_ENABLE_DAYS_KEY = "auto_enable_days";
    private const string DAYS_TIMEOUT_KEY = "days_timeout";
    private const string START_TIME_KEY = "start_time";
    private const string END_TIME_KEY = "end_time";
    private const string SPECIAL_REWARD_WINDOW_KEY = "special_reward_window";

    /// <summary>
    /// Maps a package's Boosters array by index: index 0 is the hoop, 1 the dolphin, 2 the tornado.
    /// </summary>
    private static readonly BonusTypes[] BoosterOrder = { BonusTypes.Hoop, BonusTypes.Dolphin, BonusTypes.Tornado };

    private int _priority;
    private float _autoDisableDays;
    private int _autoEnableDays;
    private int _daysTimeout;
    private DateTime _startTime;
    private DateTime _endTime;
    private string _specialRewardWindow;

    public int CheckpointSeason { get; private set; }
    public int CheckpointLevel { get; private set; }

    /// <summary>
    /// Dates are local "yyyy.MM.dd HH:mm:ss"; a missing one leaves that side open.
    /// </summary>
    public override void ReadFromJson(JSON json)
    {
        // The base offer's fields are read before this offer's own keys.
        base.ReadFromJson(json);
        _priority = json.ToInt(PRIORITY_KEY);
        CheckpointSeason = json.ToInt(CHECKPOINT_SEASON_KEY);
        CheckpointLevel = json.ToInt(CHECKPOINT_LEVEL_KEY);
        _autoDisableDays = json.ToFloat(AUTO_DISABLE_DAYS_KEY);
        _autoEnableDays = json.ToInt(AUTO_ENABLE_DAYS_KEY);
        _daysTimeout = json.ToInt(DAYS_TIMEOUT_KEY);
        // A missing start becomes MinValue and a missing end becomes MaxValue, so an offer without
        // dates is open from the beginning and never ends by date.
        _startTime = ReadDate(json, START_TIME_KEY, DateTime.MinValue);
        _endTime = ReadDate(json, END_TIME_KEY, DateTime.MaxValue);
        _specialRewardWindow = json.ToString(SPECIAL_REWARD_WINDOW_KEY);
    }

    private static DateTime ReadDate(JSON json, string key, DateTime missing)
    {
        string text = json.ToString(key);
        if (string.IsNullOrEmpty(text))
        {
            return missing;
        }
        // A date written in another layout makes ParseExact throw, and the read stops there
        // instead of using the fallback.
        return DateTime.ParseExact(text, DATE_FORMAT, System.Globalization.CultureInfo.InvariantCulture);
    }

    public int GetOfferPriority()
    {
        return _priority;
    }

    public float GetAutoDisableDays()
    {
        return _autoDisableDays;
    }

    public int GetAutoEnableDays()
    {
        return _autoEnableDays;
    }

    /// <summary>
    /// Days the offer stays hidden after it was bought.
    /// </summary>
    public int GetDaysTimeout()
    {
        return _daysTimeout;
    }

    public DateTime GetEndTime()
    {
        return _endTime;
    }

    public string GetSpecialRewardWindow()
    {
        return _specialRewardWindow;
    }

    public bool IsOfferAvaliable(DateTime time)
    {
        // The start time counts as inside the window and the end time does not, so the offer is
        // already unavailable at its end time. An inactive offer is never available.
        return Active && time >= _startTime && time < _endTime;
    }

    public bool IsHaveItem(string itemName)
    {
        return HasPurchaseName(itemName);
    }

    public int GetCoinsForItemName(string itemName)
    {
        OfferDataPurchaseInfo info = PurchaseInfo.Find(x => x.ItemId == itemName);
        // An item id no package has gives 0 coins.
        return info != null ? info.Coins : 0;
    }

    public Dictionary<BonusTypes, int> GetBoostersForItemName(string itemName)
    {
        Dictionary<BonusTypes, int> boosters = new Dictionary<BonusTypes, int>();
        OfferDataPurchaseInfo info = PurchaseInfo.Find(x => x.ItemId == itemName);
        if (info != null)
        {
            // Only positions present in both arrays are paired: a package with two counts gets the
            // hoop and the dolphin, and any counts past the third are ignored.
            for (int i = 0; i < info.Boosters.Length && i < BoosterOrder.Length; i++)
            {
                boosters.Add(BoosterOrder[i], info.Boosters[i]);
            }
        }
        // An unknown item id gives an empty dictionary rather than null.
        return boosters;
    }
}
