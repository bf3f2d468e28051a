/*
 * Fills a pooled scroll area with a small leaderboard. Friends are sorted by descending score, up
 * to three top places are assigned, and the player is added as the first row. _data is reused
 * between calls. _maxCount is set to the final row count, so InitArea and GetDataObject see
 * exactly these rows.
 */
using System.Collections.Generic;
using UnityEngine;

public class MiniTopController : ScrollableAreaWithPool
{
    private List<SocialArea.MiniTopPersonData> _data;

    public virtual void RefreshMiniTop(List<FriendProgress> items, SocialProfile player, int score)
    {
        if (_data != null)
        {
            _data.Clear();
        }
        else
        {
            // The first allocation uses the current _maxCount as the capacity.
            _data = new List<SocialArea.MiniTopPersonData>(_maxCount);    
        }

        int inputDataSize = items.Count;
        for (int i = 0; i < inputDataSize; i++)
        {
            _data.Add(new SocialArea.MiniTopPersonData(items[i]));
        }

        _data.Sort();
        SocialArea.MiniTopPersonData playerData = null;

        if (player != null)
        {
            playerData = new SocialArea.MiniTopPersonData(player, score);
        }
        // Places are assigned before the player is inserted, so the player competes with the three
        // best friends. For friends at 500, 400 and 300 and a player at 450, the places go to 500,
        // the player and 400, and 300 gets none.
        ApplyPlaces(playerData);

        if (playerData != null)
        {
            // The player always appears in the first row, whatever the score.
            _data.Insert(0, playerData);
        }

        _maxCount = _data.Count;

        InitArea();
    }

    private void ApplyPlaces(SocialArea.MiniTopPersonData player)
    {
        int topInitialCount = Mathf.Min(_data.Count, 3);
        // GetRange copies the references, so setting Place on topPlayers changes the items in
        // _data.
        List<SocialArea.MiniTopPersonData> topPlayers = _data.GetRange(0, topInitialCount);

        if (player != null)
        {
            topPlayers.Add(player);
            topPlayers.Sort();
        }

        int topCount = Mathf.Min(topPlayers.Count, 3);
        for (int i = 0; i < topCount; i++)
        {
            topPlayers[i].Place = i + 1;
        }
    }

    protected override object GetDataObject(int index)
    {
        // Each row is given as a one-element list holding its person.
        if (index < _maxCount)
        {
            return new List<SocialArea.PersonDispalyData>()
            {
                _data[index]
            };
        }
        return null;
    }
}
