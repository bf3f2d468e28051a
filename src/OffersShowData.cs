/*
 * Persists the last times an offer was shown at start or unpause and after a game, as JSON in one
 * PlayerPrefs string. OffersShowDataHolder loads it once on construction and rewrites the whole
 * record on WriteData.
 */
using UnityEngine;
using System;

public class OffersShowData
{
    private const string LAST_SHOW_TIME_FOR_COMMON_CONDITION_KEY = "LastShowTimeForCommonCondition";
    private const string LAST_SHOW_TIME_AFTER_GAME = "LastShowTimeAfterGame";
    public DateTime LastShowTimeForCommonCondition;
    public DateTime LastShowTimeAfterGame;

    public OffersShowData() {
        // Defaulting to a day ago lets both throttles in OffersShowController pass on first
        // launch.
        LastShowTimeForCommonCondition = DateTime.Now.AddDays(-1);
        LastShowTimeAfterGame = DateTime.Now.AddDays(-1);
    }

    public OffersShowData(JsonObject.JSON json) {
        // DateTime.Parse throws FormatException if a stored value is not a readable date.
        LastShowTimeForCommonCondition = DateTime.Parse(json.ToString(LAST_SHOW_TIME_FOR_COMMON_CONDITION_KEY));
        LastShowTimeAfterGame = DateTime.Parse(json.ToString(LAST_SHOW_TIME_AFTER_GAME));
    }

    public JsonObject.JSON ToJsonObject()
    {
        var json = new JsonObject.JSON();
        json.fields.Add(LAST_SHOW_TIME_FOR_COMMON_CONDITION_KEY, LastShowTimeForCommonCondition);
        json.fields.Add(LAST_SHOW_TIME_AFTER_GAME, LastShowTimeAfterGame);
        return json;
    }
}

public class OffersShowDataHolder
{
    public OffersShowData Data;

    private const string OFFERS_SHOW_DATA_KEY = "OffersShowData";

    public OffersShowDataHolder() {
        if (PlayerPrefs.HasKey(OFFERS_SHOW_DATA_KEY))
            Data = new OffersShowData(new JsonObject.JSON(PlayerPrefs.GetString(OFFERS_SHOW_DATA_KEY)));
        else
            Data = new OffersShowData();
    }

    public void WriteData() {
        PlayerPrefs.SetString(OFFERS_SHOW_DATA_KEY, Data.ToJsonObject().serialized);
        // Save flushes PlayerPrefs to disk immediately.
        PlayerPrefs.Save();
    }
}
