/// <summary>
/// What the friend selection is for: its mode, the button that opened it and the message sent
/// with the invites.
/// </summary>
public class SelectFriendData
{
    public SelectFriend.WindowMode Mode;
    public SelectFriendSource Source;
    public string Message;

    public SelectFriendData(SelectFriend.WindowMode mode, SelectFriendSource source)
    {
        Mode = mode;
        Source = source;
    }
}
