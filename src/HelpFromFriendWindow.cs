/*
 * This window closes itself at once if GetHelperFriend returns false for the given season.
 */
using Facebook.Unity;
using UnityEngine;

public class HelpFromFriendWindow : BaseFriendHelpWindow
{
    public void Init(int season)
    {
		if ( !GetHelperFriend(season) )
			OnWindowClose();
    }
}
