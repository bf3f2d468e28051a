using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Counts the achievement progress of a level: levels started, pieces destroyed by type, wins and
/// stars. The counts are kept in PlayerPrefs; pieces are added in batches by SendItemsLoop, so a
/// cascade does not write once per piece.
/// </summary>
public class GameAchievementsHelper
{
    private const string KEY_PREFIX = "achievement_";
    private const string LEVELS_STARTED = "levels_started";
    private const string LEVELS_WON = "levels_won";
    private const string STARS = "stars";
    private const float SEND_PERIOD = 5f;

    private readonly Dictionary<ItemType, int> _destroyed = new Dictionary<ItemType, int>();

    public void ReportLevelStart()
    {
        Add(LEVELS_STARTED, 1);
    }

    public void OnTileDestroyed(ItemType type)
    {
        int count;
        _destroyed.TryGetValue(type, out count);
        _destroyed[type] = count + 1;
    }

    /// <summary>
    /// The pieces counted so far are stored with the result.
    /// </summary>
    public void EndBattle(EndBattleResult result)
    {
        SendItems();
        if (result.levelWinData.IsWin)
        {
            Add(LEVELS_WON, 1);
            Add(STARS, result.levelWinData.Stars);
        }
    }

    public IEnumerator SendItemsLoop()
    {
        while (true)
        {
            yield return new WaitForSeconds(SEND_PERIOD);
            SendItems();
        }
    }

    private void SendItems()
    {
        foreach (KeyValuePair<ItemType, int> pair in _destroyed)
        {
            Add(pair.Key.ToString(), pair.Value);
        }
        _destroyed.Clear();
    }

    private static void Add(string name, int count)
    {
        string key = KEY_PREFIX + name;
        PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key) + count);
    }
}
