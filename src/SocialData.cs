/*
 * Holds a social-network login record and converts it to and from a JSON string, storing the enums
 * as ints.
 */
using UnityEngine;
using System;

public class SocialData
{
    public SocialNetworkType Type;
    public string UserId;
    public string AccessToken;
    public SocialNetworkType PrevType;
    public AuthRewardState authRewardState;

    #region data keys
    private const string KEY_TYPE = "Type";
    private const string KEY_USER_ID = "UserId";
    private const string KEY_ACCESS_TOKEN = "AccessToken";
    private const string KEY_PREV_TYPE = "PrevType";
    private const string KEY_AUTH_REWARD_STATE = "AuthRewardState";
    #endregion

    public void ReadFromJson(JsonObject.JSON json)
    {
        // Enums travel as ints, so the stored numbers must keep matching the enum members.
        Type = (SocialNetworkType)json.ToInt(KEY_TYPE);
        UserId = json.ToString(KEY_USER_ID);
        AccessToken = json.ToString(KEY_ACCESS_TOKEN);
        PrevType = (SocialNetworkType)json.ToInt(KEY_PREV_TYPE);

        // When the reward state key is absent it is inferred: a non-empty UserId means
        // AlreadyTaken, otherwise NeverLoginedBefore.
        if (json[KEY_AUTH_REWARD_STATE] != null)
        {
            authRewardState = (AuthRewardState)json.ToInt(KEY_AUTH_REWARD_STATE);
        }
        else
        {
            if (!String.IsNullOrEmpty(UserId))
            {
                authRewardState = AuthRewardState.AlreadyTaken;
            }
            else
            {
                authRewardState = AuthRewardState.NeverLoginedBefore;
            }
        }
    }

    public string ToJsonString()
    {
        var json = new JsonObject.JSON();
        
        json.fields.Add(KEY_TYPE, (int)Type);
        json.fields.Add(KEY_USER_ID, UserId);
        json.fields.Add(KEY_ACCESS_TOKEN, AccessToken);
        json.fields.Add(KEY_PREV_TYPE, (int)PrevType);
        // The reward state is always written, so a record saved here reads back without inference.
        json.fields.Add(KEY_AUTH_REWARD_STATE, (int)authRewardState);

        return json.serialized;
    }
}
