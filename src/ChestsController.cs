/*
 * A lazily created single instance turns a server response into stored chest event data, decides
 * which checkpoints the player's opened level has reached, and hands out their rewards.
 * ReadFromJson replaces the data through ChestsDataHolder, TryToGetReward flags checkpoints as
 * waiting, GetWaitingRewardIds lists them, and TakeReward grants one and marks it taken. Each step
 * that changes checkpoint data writes it to PlayerPrefs through the holder. OnChestsDataUpdated is
 * raised after a read, after flagging and after the motivation flag is set.
 */
using System;
using System.Collections.Generic;
using JsonObject;

public class ChestsController
{
	// Singleton implementation
    private static ChestsController _instance = null;
    public static ChestsController Instance
    {
        get
        {
            if(_instance == null)
            {
                _instance = new ChestsController();
            }
            return _instance;
        }
    }

    public System.Action OnChestsDataUpdated;

    /// <summary>
    /// Kept only in memory, so it is not part of the data saved by the holder.
    /// </summary>
    bool _isMotivationShowed;

    const string DATA_KEY = "data";
    const string LEVEL_BOOST_KEY = "level_boost";
    const string SUCCESS_KEY = "success";
    const string PLAYER_KEY = "player";

    ChestsDataHolder _dataHolder;

    ChestsController()
    {
        _dataHolder = new ChestsDataHolder();
        _isMotivationShowed = false;
        FireOnChestsDataUpdated();
    }

    public void ReadFromJson(string message)
    {
        var responseObject = new JSON(message);

        JSON boostObject = null;
        // Nothing is read or saved unless the response's success flag is true.
        if(responseObject.ToBoolean(SUCCESS_KEY))
        {
            var dataObject = responseObject.ToJSON(DATA_KEY);
            
            boostObject = dataObject.ToJSON(LEVEL_BOOST_KEY);
            // !important: must add string field 'start'
            boostObject.fields.Add("start", DateTime.UtcNow.ToString(System.Globalization.CultureInfo.InvariantCulture));

            var playerObject = dataObject.ToJSON(PLAYER_KEY);
            // !important: must add object array
            boostObject.fields.Add("checkpoints", playerObject.ToJSON(LEVEL_BOOST_KEY).ToArray<JsonObject.JSON>("checkpoints"));

            // The holder keeps the old waitToTakeReward flags when the new end time is within 5
            // minutes of the stored one.
            _dataHolder.ReadFromJsonObject(boostObject);
            _dataHolder.WriteData();
            FireOnChestsDataUpdated();
        }
    }

    public TimeSpan GetTimeLeft()
    {
        return _dataHolder.GetLeftTime();
    }

    public ChestCheckpointInfo GetChestCheckpointData(int id)
    {
        return _dataHolder.GetChestCheckpointData(id);
    }

    public bool IsMotivationShowed()
    {
        return _isMotivationShowed;
    }

    public void ReportMotivationShowed()
    {
        _isMotivationShowed = true;
        FireOnChestsDataUpdated();
    }

    // Returns true if rewards were got
    public bool TryToGetReward()
    {
        var openedLevelData = UserDataHolder.GetOpenedLevel();
        int season = openedLevelData.OpenedSeason;
        int level = openedLevelData.OpenedLevel;
            
        bool hasReward = false;
        foreach (var checkpointInfo in _dataHolder.Data.Checkpoints)
        {
            if(!checkpointInfo.isRewardTaken)
            {
                // Season and level are compared separately. A checkpoint at season 1, level 5 is
                // not flagged while the opened level is season 2, level 3, because 5 > 3.
                if(checkpointInfo.season <= season && checkpointInfo.level <= level)
                {
                    checkpointInfo.waitToTakeReward = true;
                    hasReward = true;
                }
            }
        }

        // Saving and the event happen whenever any untaken checkpoint qualified, even one that was
        // already waiting.
        if(hasReward)
        {
            _dataHolder.WriteData();
            FireOnChestsDataUpdated();
        }
        return hasReward;
    }

    public int[] GetWaitingRewardIds()
    {
        var result = new List<int>();
        foreach (var checkpointsData in _dataHolder.Data.Checkpoints)
        {
            if(checkpointsData.waitToTakeReward)
            {
                result.Add(checkpointsData.id);
            }
        }
        return result.ToArray();
    }

    public void TakeReward(int id)
    {
        // The reward is granted to the user before the checkpoint is marked taken and saved. No
        // update event is raised here.
        var chkData = _dataHolder.GetChestCheckpointData(id);
        UserDataHolder.GetLevelBoostReward(chkData);
        _dataHolder.ConsumeChestRewardTaken(id);
        
        _dataHolder.WriteData();
    }

    void FireOnChestsDataUpdated()
    {
        if(OnChestsDataUpdated != null)
            OnChestsDataUpdated();
    }
}
