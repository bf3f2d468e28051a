/*
 * Parameters of FriendsServerMessage; JsonUtility writes them under these field names.
 */
using System;

[Serializable]
public class FriendsServerMessageParams
{
    public int level;
    public int season;
    public string ppid;
    public string type;
}
