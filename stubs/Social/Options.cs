// Stand-in for the social-integration SDK (com.jalletia.socialworker): request options, the friends answer and the login steps.
using System.Collections.Generic;

namespace com.jalletia.socialworker
{
    public class LoginOptions
    {
        public SocialNetworkType SocialNetwork { get; set; }
    }

    public class GetFriendsOptions
    {
        /// <summary>True: only friends who play the game; false: all friends.</summary>
        public bool InApp { get; set; }
    }

    public class FriendsListResponse : BaseResponse
    {
        public List<SocialProfile> FriendsList { get; set; } = new List<SocialProfile>();
    }

    public enum LoginResponseStep
    {
        Login,
        GetInAppFriends,
        GetInvitableFriends,
        RefreshData
    }
}
