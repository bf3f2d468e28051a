using UnityEngine;

namespace Com.Cytavik.Assets.Scripts
{
    /// <summary>
    /// Viral milestones of the social part, kept in PlayerPrefs: three friends met in the game, and
    /// the friend picked to help at a season gate.
    /// </summary>
    public static class ViralController
    {
        private const string THREE_FRIENDS_KEY = "viral_3_friends_in_game";
        private const string FRIEND_HELPER_KEY = "viral_friend_helper";

        public static void Report3FriendsInGame()
        {
            PlayerPrefs.SetInt(THREE_FRIENDS_KEY, 1);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// After a sign-out the friends are gone, and with them the milestone.
        /// </summary>
        public static void ReportClearFriends()
        {
            PlayerPrefs.SetInt(THREE_FRIENDS_KEY, 0);
            PlayerPrefs.Save();
        }

        public static string GetFriendHelper()
        {
            return PlayerPrefs.GetString(FRIEND_HELPER_KEY, string.Empty);
        }

        public static void SetFriendHelper(string uid)
        {
            PlayerPrefs.SetString(FRIEND_HELPER_KEY, uid);
            PlayerPrefs.Save();
        }

        public static void ClearFriendHelper()
        {
            PlayerPrefs.DeleteKey(FRIEND_HELPER_KEY);
            PlayerPrefs.Save();
        }
    }
}
