using System;

/// <summary>
/// Body of an HTTP request to the game server: the message JSON as a string and its signature
/// (Crc32 of the message with the secret key). Written with JsonUtility, so the field names are
/// the keys.
/// </summary>
[Serializable]
public class SerializedHTTPQuery
{
    public string message;
    public uint code;

    public SerializedHTTPQuery(string message, uint code)
    {
        this.message = message;
        this.code = code;
    }
}
