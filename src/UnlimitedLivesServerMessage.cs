using System;
using UnityEngine;

/// <summary>
/// Request for the unlimited lives the server holds for the player.
/// </summary>
[Serializable]
public class UnlimitedLivesServerMessage
{
    public string method = "player/unlimitedLives";
    public UnlimitedLivesServerMessageParams @params = new UnlimitedLivesServerMessageParams();

    public string ToJsonString()
    {
        return JsonUtility.ToJson(this);
    }
}
