using System.Collections.Generic;

/// <summary>
/// A friend invitation: the friend selection it opens, or on OK the wall post it makes instead,
/// and afterwards how it went (wall post or not, how many friends were invited).
/// </summary>
public class FriendWindowData : PostWallData
{
    public SelectFriendData Data;
    public bool IsPostWall;
    public int Count;

    public FriendWindowData(SelectFriendData data, string message, string link, string picture)
        : base(message, link, picture)
    {
        Data = data;
    }

    /// <summary>
    /// The invitation with the selection's message, the game's links and the common picture.
    /// </summary>
    public static FriendWindowData GetDummy(SelectFriendData data)
    {
        var windowData = new FriendWindowData(data, data.Message, string.Empty, PostWallPictures.OK_COMMON_SHARE);
        windowData.LinkSet.Clear();
        InviteDataController.AddDefaultLinks(windowData.LinkSet);
        return windowData;
    }
}
