using UnityEngine;

public class ServerConfig : ScriptableObject
{
    /// <summary>
    /// Picks the built-in host when ServerUrl is empty. The socket connector always uses it.
    /// </summary>
    public ServerType ServerType;
    public ServerType ApplicationUpdateServerType;
    public bool IsSyncEnable = true;
    /// <summary>
    /// Game server address; when set it is used instead of the ServerType's host.
    /// </summary>
    public string ServerUrl;
}
