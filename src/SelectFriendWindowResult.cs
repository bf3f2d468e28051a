using System.Collections.Generic;

/// <summary>
/// Outcome of SelectFriendWindow: whether the invites went out, and to whom.
/// </summary>
public class SelectFriendWindowResult
{
    public bool Success;
    public List<SocialProfile> Selected = new List<SocialProfile>();
}
