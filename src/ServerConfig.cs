using UnityEngine;

public class ServerConfig : ScriptableObject
{
    public ServerType ServerType;
    public ServerType ApplicationUpdateServerType;
    public bool IsSyncEnable = true;
}
