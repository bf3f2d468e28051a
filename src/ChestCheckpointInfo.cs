/*
 * Holds one chest checkpoint of a timed event: where it sits (season, level), its id, its reward
 * state flags and an amount per reward type, and converts it to and from JSON. The JSON
 * constructor reads reward entries by their name string through GetRewardType, and ToJsonObject
 * writes them back through GetRewardKey, so the two switches must stay exact inverses for a round
 * trip to keep every reward.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChestCheckpointInfo
{
    public int season;
    public int level;
    public int id;

    public bool waitToTakeReward;
    public bool isRewardTaken;

    /// <summary>
    /// Holds at most one amount per reward type, so duplicate entries in the source JSON are summed
    /// into one.
    /// </summary>
    public Dictionary<ChestRewardType, int> rewards;

    private const string ID_KEY = "id";

    /// <summary>
    /// These are the wire names of the reward types in each reward entry's name field, and both
    /// GetRewardType and GetRewardKey map through them.
    /// </summary>
    private const string COINS_REWARD_KEY = "coins";
    private const string HOOP_REWARD_KEY = "pitchfork";
    private const string DOLPHIN_REWARD_KEY = "plow";
    private const string TORNADO_REWARD_KEY = "tornado";
    private const string MOVES_REWARD_KEY = "moves";
    private const string UNLIM_REWARD_KEY = "unlim_lives";

    private const string REWARD_TYPE_KEY = "name";
    private const string REWARD_AMOUNT_KEY = "count";
    private const string REWARDS_KEY = "rewards";

    private const string SEASON_KEY = "season";
    private const string LEVEL_KEY = "level";

    private const string IS_REWARD_TAKEN = "isRewardTaken";
    private const string WAIT_TO_TAKE_REWARD = "waitToTakeReward";

    /// <summary>
    /// Creates an empty checkpoint with numbers at zero, both flags false and no rewards, but the
    /// dictionary exists so callers can add to it.
    /// </summary>
    public ChestCheckpointInfo()
    {
        rewards = new Dictionary<ChestRewardType, int>();
    }

    public ChestCheckpointInfo(JsonObject.JSON json)
    {
        season = json.ToInt(SEASON_KEY);
        level = json.ToInt(LEVEL_KEY);
        id = json.ToInt(ID_KEY);
        isRewardTaken = json.ToBoolean(IS_REWARD_TAKEN);
        waitToTakeReward = json.ToBoolean(WAIT_TO_TAKE_REWARD);

        rewards = new Dictionary<ChestRewardType, int>();
        JsonObject.JSON[] rewardsArray = json.ToArray<JsonObject.JSON>(REWARDS_KEY);

        // Each element is an object with a name and a count.
        foreach (JsonObject.JSON reward in rewardsArray)
        {
            string rewardKey = reward.ToString(REWARD_TYPE_KEY);
            try
            {
                // An unknown name throws here and lands in the catch, so that entry is logged and
                // skipped while the rest still load.
                ChestRewardType rewardType = GetRewardType(rewardKey);
                if (!rewards.ContainsKey(rewardType))
                {
                    rewards.Add(rewardType, reward.ToInt(REWARD_AMOUNT_KEY));
                }
                else
                {
                    // Repeated types add up, so entries coins 50 and coins 25 give rewards[Coins]
                    // = 75.
                    rewards[rewardType] += reward.ToInt(REWARD_AMOUNT_KEY);
                }
            }
            catch (System.Exception exc)
            {
                Debug.LogException(exc);
            }
        }
    }

    private ChestRewardType GetRewardType(string key)
    {
        switch (key)
        {
            case COINS_REWARD_KEY:
                return ChestRewardType.Coins;

            case HOOP_REWARD_KEY:
                return ChestRewardType.Hoop;

            case DOLPHIN_REWARD_KEY:
                return ChestRewardType.Dolphin;

            case TORNADO_REWARD_KEY:
                return ChestRewardType.Tornado;

            case MOVES_REWARD_KEY:
                return ChestRewardType.Moves;

            case UNLIM_REWARD_KEY:
                return ChestRewardType.Unlim;

            // Throwing keeps an unrecognised key from becoming a wrong reward type, and the
            // constructor catches it per entry.
            default:
                throw new System.Exception("Incorrect Chest reward type key: " + key);
        }
    }

    private string GetRewardKey(ChestRewardType type)
    {
        switch (type)
        {
            case ChestRewardType.Coins:
                return COINS_REWARD_KEY;

            case ChestRewardType.Hoop:
                return HOOP_REWARD_KEY;

            case ChestRewardType.Dolphin:
                return DOLPHIN_REWARD_KEY;

            case ChestRewardType.Tornado:
                return TORNADO_REWARD_KEY;

            case ChestRewardType.Moves:
                return MOVES_REWARD_KEY;

            case ChestRewardType.Unlim:
                return UNLIM_REWARD_KEY;

            default:
                throw new System.Exception("Unexpected ChestRewardType: " + type.ToString());
        }
    }

    public JsonObject.JSON ToJsonObject()
    {
        JsonObject.JSON jsonObject = new JsonObject.JSON();

        jsonObject.fields.Add(ID_KEY, id);
        jsonObject.fields.Add(SEASON_KEY, season);
        jsonObject.fields.Add(LEVEL_KEY, level);
        jsonObject.fields.Add(WAIT_TO_TAKE_REWARD, waitToTakeReward);
        jsonObject.fields.Add(IS_REWARD_TAKEN, isRewardTaken);

        // The array is sized from the dictionary, so each reward type gets one entry and i ends at
        // rewards.Count.
        JsonObject.JSON[] rewardArray = new JsonObject.JSON[rewards.Count];
        int i = 0;
        foreach (KeyValuePair<ChestRewardType, int> reward in rewards)
        {
            rewardArray[i] = new JsonObject.JSON();
            // If GetRewardKey throws, the error is logged and the entry stays in the array as an
            // object without fields.
            try
            {
                rewardArray[i].fields.Add(REWARD_TYPE_KEY, GetRewardKey(reward.Key));
                rewardArray[i].fields.Add(REWARD_AMOUNT_KEY, reward.Value);
            }
            catch (System.Exception exc)
            {
                Debug.LogException(exc);
            }
            ++i;
        }

        jsonObject.fields.Add(REWARDS_KEY, rewardArray);

        return jsonObject;
    }
}
