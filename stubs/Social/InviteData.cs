// Stand-in for the social-integration SDK: an invitation or app request to some friends.
public class InviteData
{
    public InviteData(string[] userIds, string message)
    {
        UserIds = userIds;
        Message = message;
    }

    public string[] UserIds { get; set; }

    public string Message { get; set; }
}
