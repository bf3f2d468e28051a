using Com.Cytavik.Assets.Scripts;
using UnityEngine;

/// <summary>
/// A window in which an in-app friend who has already passed the season helps the player on.
/// </summary>
public abstract class BaseFriendHelpWindow : WindowWithClose
{
    [SerializeField]
    protected TextMeshController _friendNameText;

    protected FriendProgress _helperFriend;

    /// <summary>
    /// Picks the friend kept as helper if still ahead, else the furthest friend past the season,
    /// remembers the pick and shows the name. False when no friend has passed the season.
    /// </summary>
    protected bool GetHelperFriend(int season)
    {
        _helperFriend = null;
        int seasonEnd = Constants.MAX_LEVEL_IN_SEASON * (season + 1);
        string helperUid = ViralController.GetFriendHelper();

        foreach (FriendProgress friend in AppController.GetInstance().SocialWorker.GetFriendsProgress())
        {
            if (friend.Level <= seasonEnd)
                continue;
            if (friend.profile.Uid == helperUid)
            {
                _helperFriend = friend;
                break;
            }
            if (_helperFriend == null || friend.Level > _helperFriend.Level)
            {
                _helperFriend = friend;
            }
        }

        if (_helperFriend == null)
            return false;

        ViralController.SetFriendHelper(_helperFriend.profile.Uid);
        _friendNameText.Text = _helperFriend.profile.FirstName;
        _friendNameText.Commit();
        return true;
    }
}
