/// <summary>
/// An in-app friend with a score on a level or the overall level reached on the map.
/// </summary>
public class FriendProgress
{
    public SocialProfile profile;
    public int Score;
    public int Level;
}
