using System;

/// <summary>
/// Parameters of the sign-in and sync request. The arrays start empty because SyncHelper grows
/// them from their current length.
/// </summary>
[Serializable]
public class AuthenticationMessageParams
{
    public string first_name;
    public string last_name;
    public string type;
    public string ppid;
    public string mobile_platform;
    public string[] friends = new string[0];
    public ServerDataModel.Season[] seasons = new ServerDataModel.Season[0];
    public bool[] unlocked_levels = new bool[0];
}
