using System;
using JsonObject;
using UnityEngine;

/// <summary>
/// The player's progress in the special season: its five levels' best scores and stars, when
/// the player started it, and its popups. Kept in PlayerPrefs under one key.
/// </summary>
public static class SpecialSeasonUserDataHolder
{
    private const string DATA_KEY = "special_season_user_data";

    private static int[] _scores;
    private static int[] _stars;
    private static string _startTime;
    private static string _motivationShowTime;
    private static bool _enterWindowClosed;
    private static bool _rewardToken;

    public static void StartBattle()
    {
        Load();
        if (string.IsNullOrEmpty(_startTime))
        {
            _startTime = DateTime.Now.ToString(Constants.TIME_PATTERN);
            Save();
        }
    }

    /// <summary>
    /// Keeps the best score and stars of a won level; the first win of a level opens the next. The
    /// win window shows a seashell a star.
    /// </summary>
    public static EndBattleResult EndBattle(LevelEndData data)
    {
        Load();
        EndBattleResult result = new EndBattleResult();
        result.IsSpecialSeason = true;
        if (data.IsWin)
        {
            result.levelWinData = data;
            result.SeashellCount = data.Stars;
            if (_scores[data.LevelNumber] == 0)
            {
                result.IsFirstWin = true;
                result.IsNewLevel = data.LevelNumber + 1 < Constants.SPECIAL_SEASON_LEVELS;
            }
            _scores[data.LevelNumber] = Mathf.Max(_scores[data.LevelNumber], data.Points);
            _stars[data.LevelNumber] = Mathf.Max(_stars[data.LevelNumber], data.Stars);
            Save();
        }
        return result;
    }

    public static int GetScoreForLevel(int level)
    {
        Load();
        return _scores[level];
    }

    public static int GetStarsForLevel(int level)
    {
        Load();
        return _stars[level];
    }

    /// <summary>
    /// The first level without a score, or SPECIAL_SEASON_LEVELS when all are won.
    /// </summary>
    public static int GetOpenedLevel()
    {
        Load();
        int level = 0;
        while (level < Constants.SPECIAL_SEASON_LEVELS && _scores[level] > 0)
        {
            level++;
        }
        return level;
    }

    /// <summary>
    /// When the player played the season's first level, or null before that.
    /// </summary>
    public static DateTime? GetStartTime()
    {
        Load();
        if (string.IsNullOrEmpty(_startTime))
        {
            return null;
        }
        return DateTime.ParseExact(_startTime, Constants.TIME_PATTERN, null);
    }

    /// <summary>
    /// The time ran out: the levels start over.
    /// </summary>
    public static void ResetProgress()
    {
        Load();
        _scores = new int[Constants.SPECIAL_SEASON_LEVELS];
        _stars = new int[Constants.SPECIAL_SEASON_LEVELS];
        _startTime = string.Empty;
        Save();
    }

    /// <summary>
    /// Once every SPECIAL_SEASON_MOTIVATION_TIMER days, and not after the reward was taken.
    /// </summary>
    public static bool IsCanShowMotivationWindow()
    {
        Load();
        if (_rewardToken)
        {
            return false;
        }
        if (string.IsNullOrEmpty(_motivationShowTime))
        {
            return true;
        }
        DateTime shown = DateTime.ParseExact(_motivationShowTime, Constants.TIME_PATTERN, null);
        return (DateTime.Now - shown).TotalDays >= Constants.SPECIAL_SEASON_MOTIVATION_TIMER;
    }

    public static void OnMotivationWindowShow()
    {
        Load();
        _motivationShowTime = DateTime.Now.ToString(Constants.TIME_PATTERN);
        Save();
    }

    public static bool IsEnterWindowClosed()
    {
        Load();
        return _enterWindowClosed;
    }

    public static void OnEnterWindowClosed()
    {
        Load();
        _enterWindowClosed = true;
        Save();
    }

    public static bool IsRewardToken()
    {
        Load();
        return _rewardToken;
    }

    public static void ReportRewardToken()
    {
        Load();
        _rewardToken = true;
        Save();
    }

    /// <summary>
    /// Read from PlayerPrefs at every access, as the prefs are the store of record.
    /// </summary>
    private static void Load()
    {
        _scores = new int[Constants.SPECIAL_SEASON_LEVELS];
        _stars = new int[Constants.SPECIAL_SEASON_LEVELS];
        string text = PlayerPrefs.GetString(DATA_KEY, string.Empty);
        if (string.IsNullOrEmpty(text))
        {
            _startTime = string.Empty;
            _motivationShowTime = string.Empty;
            _enterWindowClosed = false;
            _rewardToken = false;
            return;
        }
        JSON json = new JSON(text);
        int[] scores = json.ToArray<int>("scores");
        int[] stars = json.ToArray<int>("stars");
        Array.Copy(scores, _scores, Mathf.Min(scores.Length, _scores.Length));
        Array.Copy(stars, _stars, Mathf.Min(stars.Length, _stars.Length));
        _startTime = json.ToString("start_time");
        _motivationShowTime = json.ToString("motivation_show_time");
        _enterWindowClosed = json.ToBoolean("enter_window_closed");
        _rewardToken = json.ToBoolean("reward_token");
    }

    private static void Save()
    {
        JSON json = new JSON();
        json.fields.Add("scores", _scores);
        json.fields.Add("stars", _stars);
        json.fields.Add("start_time", _startTime);
        json.fields.Add("motivation_show_time", _motivationShowTime);
        json.fields.Add("enter_window_closed", _enterWindowClosed);
        json.fields.Add("reward_token", _rewardToken);
        PlayerPrefs.SetString(DATA_KEY, json.serialized);
        PlayerPrefs.Save();
    }
}
