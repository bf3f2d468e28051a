using System.Collections.Generic;

/// <summary>
/// The friends' results on one level of one season.
/// </summary>
public class FriendsLevelScore
{
    public List<FriendProgress> Friends = new List<FriendProgress>();
    public int Season;
    public int Level;
}
