using System;
using UnityEngine;

/// <summary>
/// Sign-in and sync request: the player's identity, friends and progress. The method is set by
/// the worker that sends it.
/// </summary>
[Serializable]
public class AuthenticationMessage
{
    public string method;
    public AuthenticationMessageParams @params = new AuthenticationMessageParams();

    public string ToJsonString()
    {
        return JsonUtility.ToJson(this);
    }
}
