/*
 * Stores user data, options, social data and per-offer data as JSON strings in PlayerPrefs, each
 * under its own key. Offer entries append the offer id to a fixed prefix, so each offer keeps its
 * own entry. Each Read method builds a fresh object and fills it from the stored text. A missing
 * or empty key falls back to an empty JSON, which leaves the object's defaults in place. Each
 * Write saves PlayerPrefs straight away.
 */
using JsonObject;
using UnityEngine;

/// <summary>
/// Keeps the saved objects as JSON strings in PlayerPrefs, one key each. Reading a key that was
/// never written gives the object's defaults.
/// </summary>
public static class PlayerPrefsSaver
{
    private const string USER_DATA_KEY = "user_data";
    private const string USER_OPTIONS_KEY = "user_options";
    private const string SOCIAL_DATA_KEY = "social_data";
    /// <summary>
    /// This is a prefix that gets the offer id appended, so offer "x" is stored under
    /// "offer_user_data_x".
    /// </summary>
    private const string OFFER_DATA_KEY = "offer_user_data_";
    private const string SPECIAL_SEASON_OFFER_DATA_KEY = "special_season_offer_user_data_";

    public static UserData ReadUserData()
    {
        UserData data = new UserData();
        string json = PlayerPrefs.GetString(USER_DATA_KEY);
        // A first start keeps the constructor's defaults (500 coins, 3 of each booster).
        if (!string.IsNullOrEmpty(json))
        {
            // User data is read from the raw string, unlike the other types, which go through
            // ReadJson.
            data.ReadFormJson(json);
        }
        return data;
    }

    public static void WriteUserData(UserData data)
    {
        Write(USER_DATA_KEY, data.ToJsonString());
    }

    public static UserOptions ReadUserOptions()
    {
        UserOptions options = new UserOptions();
        options.ReadFromJson(ReadJson(USER_OPTIONS_KEY));
        return options;
    }

    public static void WriteUserOptions(UserOptions options)
    {
        Write(USER_OPTIONS_KEY, options.ToJsonString());
    }

    public static SocialData ReadSocialData()
    {
        SocialData data = new SocialData();
        data.ReadFromJson(ReadJson(SOCIAL_DATA_KEY));
        return data;
    }

    public static void WriteSocialData(SocialData data)
    {
        Write(SOCIAL_DATA_KEY, data.ToJsonString());
    }

    /// <summary>
    /// The type is built with new T() and then filled, so the offer data class needs a
    /// parameterless constructor.
    /// </summary>
    public static T GetUserOfferData<T>(string offerId) where T : BaseUserOfferData, new()
    {
        T data = new T();
        data.ReadFromJson(ReadJson(OFFER_DATA_KEY + offerId));
        return data;
    }

    public static void WriteUserOfferData(string offerId, BaseUserOfferData data)
    {
        Write(OFFER_DATA_KEY + offerId, data.ToJsonObject().serialized);
    }

    public static SpecialSeasonOfferUserData ReadSpecialSeasonOfferData(string offerId)
    {
        SpecialSeasonOfferUserData data = new SpecialSeasonOfferUserData();
        data.ReadFromJson(ReadJson(SPECIAL_SEASON_OFFER_DATA_KEY + offerId));
        return data;
    }

    public static void WriteSpecialSeasonOfferUserData(string offerId, SpecialSeasonOfferUserData data)
    {
        Write(SPECIAL_SEASON_OFFER_DATA_KEY + offerId, data.ToJsonObject().serialized);
    }

    /// <summary>
    /// Both branches return a new JSON object, so the ReadFromJson callers never get null, even for
    /// a key that was never written.
    /// </summary>
    private static JSON ReadJson(string key)
    {
        string json = PlayerPrefs.GetString(key);
        return string.IsNullOrEmpty(json) ? new JSON() : new JSON(json);
    }

    private static void Write(string key, string json)
    {
        PlayerPrefs.SetString(key, json);
        // Calling Save after every write puts the value on disk at once, rather than leaving it
        // until the application quits.
        PlayerPrefs.Save();
    }
}
