using System;
using UnityEngine;

/// <summary>
/// Request for the friends' results on one level of one season.
/// </summary>
[Serializable]
public class FriendsServerMessage
{
    public string method = "player/friendsScore";
    public FriendsServerMessageParams @params = new FriendsServerMessageParams();

    public string ToJsonString()
    {
        return JsonUtility.ToJson(this);
    }
}
