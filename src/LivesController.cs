using System;
using UnityEngine;

/// <summary>
/// What the lives timer counts down to: the next restored life, or the end of unlimited lives.
/// </summary>
public enum LivesTimerType
{
    Restore,
    Unlimited
}

/// <summary>
/// The player's lives: up to Constants.MAX_LIVES, one restored every Constants.LIVE_RESTORE_TIME
/// seconds by the clock (also while the game is closed), and periods of unlimited lives. Kept in
/// PlayerPrefs beside the user data. AppController adds it to its object, so Instance lives as
/// long as the program.
/// </summary>
public class LivesController : MonoBehaviour
{
    public static LivesController Instance { get; private set; }

    public event Action OnLivesCountChanged;
    public event Action<int> OnTimerTicked;
    public event Action<LivesTimerType> OnLivesTimerTypeChanged;

    private const string LIVES_KEY = "lives";
    private const string RESTORE_START_KEY = "lives_restore_start";
    private const string UNLIMITED_KEY = "unlimited";

    private int _lives;
    private DateTime _restoreStart;
    private DateTime _unlimitedEnd;
    private bool _wasUnlimited;
    private float _tickTimer;

    private void Awake()
    {
        Instance = this;
        _lives = PlayerPrefs.GetInt(LIVES_KEY, Constants.MAX_LIVES);
        _restoreStart = ReadTime(RESTORE_START_KEY, DateTime.Now);
        _unlimitedEnd = ReadTime(UNLIMITED_KEY, DateTime.MinValue);
        _wasUnlimited = IsUnlimitedLives();
        RestoreByTime();
    }

    private void Update()
    {
        _tickTimer += Time.deltaTime;
        if (_tickTimer < 1f)
        {
            return;
        }
        _tickTimer = 0f;

        bool unlimited = IsUnlimitedLives();
        if (unlimited != _wasUnlimited)
        {
            _wasUnlimited = unlimited;
            // A finished unlimited period counts the restore timer from now.
            _restoreStart = DateTime.Now;
            Save();
            FireTimerTypeChanged();
        }
        RestoreByTime();
        if (OnTimerTicked != null)
        {
            OnTimerTicked(GetTimer());
        }
    }

    /// <summary>
    /// While lives are unlimited the count is full.
    /// </summary>
    public int GetLivesCount()
    {
        if (IsUnlimitedLives())
        {
            return Constants.MAX_LIVES;
        }
        RestoreByTime();
        return _lives;
    }

    public bool IsUnlimitedLives()
    {
        return DateTime.Now < _unlimitedEnd;
    }

    /// <summary>
    /// Seconds left of unlimited lives, else until the next life, else 0 when lives are full.
    /// </summary>
    public int GetTimer()
    {
        DateTime now = DateTime.Now;
        if (now < _unlimitedEnd)
        {
            return (int)Math.Ceiling((_unlimitedEnd - now).TotalSeconds);
        }
        if (_lives >= Constants.MAX_LIVES)
        {
            return 0;
        }
        double left = Constants.LIVE_RESTORE_TIME - (now - _restoreStart).TotalSeconds;
        return Mathf.Max(0, (int)Math.Ceiling(left));
    }

    public void IncreaseLives(int count)
    {
        _lives = Mathf.Min(Constants.MAX_LIVES, _lives + count);
        Save();
        FireLivesCountChanged();
    }

    /// <summary>
    /// Taking a life from full starts the restore timer. Unlimited lives are not spent.
    /// </summary>
    public void DecreaseLives()
    {
        if (IsUnlimitedLives() || _lives <= 0)
        {
            return;
        }
        if (_lives >= Constants.MAX_LIVES)
        {
            _restoreStart = DateTime.Now;
        }
        _lives--;
        Save();
        FireLivesCountChanged();
    }

    /// <summary>
    /// Adds seconds to a running unlimited period, or starts one now.
    /// </summary>
    public void AddUnlimitedLivesPeriod(int seconds)
    {
        DateTime now = DateTime.Now;
        DateTime from = _unlimitedEnd > now ? _unlimitedEnd : now;
        _unlimitedEnd = from.AddSeconds(seconds);
        Save();
        if (!_wasUnlimited)
        {
            _wasUnlimited = true;
            FireTimerTypeChanged();
        }
        FireLivesCountChanged();
    }

    /// <summary>
    /// Adds the lives whose restore time has passed. Example: 2 lives, restore started 65 minutes
    /// ago: 4 lives, and the next one comes in 25 minutes.
    /// </summary>
    private void RestoreByTime()
    {
        if (_lives >= Constants.MAX_LIVES || IsUnlimitedLives())
        {
            return;
        }
        int restored = (int)((DateTime.Now - _restoreStart).TotalSeconds / Constants.LIVE_RESTORE_TIME);
        if (restored <= 0)
        {
            return;
        }
        _lives = Mathf.Min(Constants.MAX_LIVES, _lives + restored);
        _restoreStart = _restoreStart.AddSeconds(restored * Constants.LIVE_RESTORE_TIME);
        Save();
        FireLivesCountChanged();
    }

    private void Save()
    {
        PlayerPrefs.SetInt(LIVES_KEY, _lives);
        PlayerPrefs.SetString(RESTORE_START_KEY, _restoreStart.ToString(Constants.TIME_PATTERN));
        PlayerPrefs.SetString(UNLIMITED_KEY, _unlimitedEnd.ToString(Constants.TIME_PATTERN));
        PlayerPrefs.Save();
    }

    private static DateTime ReadTime(string key, DateTime fallback)
    {
        DateTime result;
        if (DateTime.TryParseExact(PlayerPrefs.GetString(key), Constants.TIME_PATTERN, null,
                System.Globalization.DateTimeStyles.None, out result))
        {
            return result;
        }
        return fallback;
    }

    private void FireLivesCountChanged()
    {
        if (OnLivesCountChanged != null)
        {
            OnLivesCountChanged();
        }
    }

    private void FireTimerTypeChanged()
    {
        if (OnLivesTimerTypeChanged != null)
        {
            OnLivesTimerTypeChanged(IsUnlimitedLives() ? LivesTimerType.Unlimited : LivesTimerType.Restore);
        }
    }
}
