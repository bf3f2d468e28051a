/*
 * Caches the signed-in network's social data in one PlayerPrefs string so it can be shown before
 * the network answers. ReadData picks the network and loads the cache; the Get methods hand out
 * the held lists and score grid themselves; each Save method replaces part of the state and
 * rewrites the whole cache through Write. A profile of another network wipes the score grid, and
 * Clear wipes both memory and prefs.
 */
using System.Collections.Generic;
using JsonObject;
using UnityEngine;

namespace Assets.Scripts.Main.Managers
{
    /// <summary>
    /// Keeps the social data of the network signed in to in PlayerPrefs, so that a restart shows the
    /// friends, their progress and their level scores before the network answers again: the player's
    /// profile, the in-app and invitable friends, the friends' map progress and the friends' scores
    /// per level. Data saved for another network is not read back.
    /// </summary>
    public class SocialDataSaver
    {
        /// <summary>
        /// All cached data lives under this one key; Write overwrites it whole each time.
        /// </summary>
        private const string SOCIAL_CACHE_KEY = "social_cache";

        #region data keys
        private const string KEY_NETWORK = "network";
        private const string KEY_PROFILE = "profile";
        private const string KEY_APP_FRIENDS = "app_friends";
        private const string KEY_INVITABLE_FRIENDS = "invitable_friends";
        private const string KEY_PROGRESS = "progress";
        private const string KEY_SCORES = "scores";
        private const string KEY_UID = "uid";
        private const string KEY_FIRST_NAME = "first_name";
        private const string KEY_LAST_NAME = "last_name";
        private const string KEY_PICTURE = "picture_url";
        private const string KEY_CITY = "city";
        private const string KEY_COUNTRY = "country";
        private const string KEY_AGE = "age";
        private const string KEY_SEX = "sex";
        private const string KEY_LEVEL = "level";
        private const string KEY_SEASON = "season";
        private const string KEY_SCORE = "score";
        private const string KEY_FRIENDS = "friends";
        #endregion

        /// <summary>
        /// The network the cached data belongs to; written as an int and compared on read, so data
        /// of another network is ignored.
        /// </summary>
        private SocialNetworkType _network;
        private SocialProfile _userProfile;
        private List<SocialProfile> _appFriends = new List<SocialProfile>();
        private List<SocialProfile> _invitableFriends = new List<SocialProfile>();
        private List<FriendProgress> _friendsProgress = new List<FriendProgress>();
        /// <summary>
        /// Friends' scores indexed by season and level; unset cells stay null and Write skips them.
        /// </summary>
        private FriendsLevelScore[,] _friendsScores = new FriendsLevelScore[Constants.MAX_SEASON_COUNT, Constants.MAX_LEVEL_IN_SEASON];

        public void ReadData(SocialNetworkType network)
        {
            // Set even when nothing is loaded, so later saves are stamped with this network.
            _network = network;
            string saved = PlayerPrefs.GetString(SOCIAL_CACHE_KEY, string.Empty);
            // No network or no cache leaves the fields as they are.
            if (network == SocialNetworkType.None || string.IsNullOrEmpty(saved))
                return;

            JSON json = new JSON(saved);
            // A cache saved for another network is left unread and the current fields are kept;
            // the next Write overwrites it.
            if ((SocialNetworkType)json.ToInt(KEY_NETWORK) != network)
                return;

            // Write adds the profile key only when a profile exists, so it is checked first;
            // without it _userProfile stays as before.
            if (json[KEY_PROFILE] != null)
            {
                _userProfile = ReadProfile(json.ToJSON(KEY_PROFILE));
            }
            _appFriends = ReadProfiles(json.ToArray<JSON>(KEY_APP_FRIENDS));
            _invitableFriends = ReadProfiles(json.ToArray<JSON>(KEY_INVITABLE_FRIENDS));
            _friendsProgress = ReadProgress(json.ToArray<JSON>(KEY_PROGRESS));

            foreach (JSON scoreJson in json.ToArray<JSON>(KEY_SCORES))
            {
                // Built fresh for each entry so every cell holds its own object.
                var score = new FriendsLevelScore();
                score.Season = scoreJson.ToInt(KEY_SEASON);
                score.Level = scoreJson.ToInt(KEY_LEVEL);
                score.Friends = ReadProgress(scoreJson.ToArray<JSON>(KEY_FRIENDS));
                // Entries whose season or level lies beyond the grid, e.g. season
                // MAX_SEASON_COUNT, are dropped rather than stored.
                if (score.Season < Constants.MAX_SEASON_COUNT && score.Level < Constants.MAX_LEVEL_IN_SEASON)
                {
                    _friendsScores[score.Season, score.Level] = score;
                }
            }
        }

        /// <summary>
        /// Hands out the held lists themselves, so a caller's changes alter the cache in memory and
        /// reach the prefs at the next Write.
        /// </summary>
        public void GetSocialData(out List<FriendProgress> friendsProgress, out List<SocialProfile> appFriends, out List<SocialProfile> invitableFriends)
        {
            friendsProgress = _friendsProgress;
            appFriends = _appFriends;
            invitableFriends = _invitableFriends;
        }

        public FriendsLevelScore[,] GetFriendsScore()
        {
            return _friendsScores;
        }

        public SocialProfile GetUserProfile()
        {
            return _userProfile;
        }

        /// <summary>
        /// The profile also names the network the data belongs to.
        /// </summary>
        public void SaveUserProfile(SocialProfile profile)
        {
            // A profile from a different network starts a fresh score grid, since the old
            // network's scores no longer match; the friend lists are kept until SaveSocialData
            // replaces them. A null profile keeps the network and only drops the saved profile.
            if (profile != null && profile.NetworkType != _network)
            {
                _network = profile.NetworkType;
                _friendsScores = new FriendsLevelScore[Constants.MAX_SEASON_COUNT, Constants.MAX_LEVEL_IN_SEASON];
            }
            _userProfile = profile;
            Write();
        }

        public void SaveSocialData(List<FriendProgress> friendsProgress, List<SocialProfile> appFriends, List<SocialProfile> invitableFriends)
        {
            _friendsProgress = friendsProgress;
            _appFriends = appFriends;
            _invitableFriends = invitableFriends;
            Write();
        }

        public void SaveFriendsScore(FriendsLevelScore score)
        {
            // Each score replaces the cell of its season and level and rewrites the whole cache;
            // unlike ReadData, indexes are not range-checked here, so out-of-grid ones throw.
            _friendsScores[score.Season, score.Level] = score;
            Write();
        }

        public void Clear()
        {
            // Empties memory and deletes the prefs key; _network stays as it was.
            _userProfile = null;
            _appFriends = new List<SocialProfile>();
            _invitableFriends = new List<SocialProfile>();
            _friendsProgress = new List<FriendProgress>();
            _friendsScores = new FriendsLevelScore[Constants.MAX_SEASON_COUNT, Constants.MAX_LEVEL_IN_SEASON];
            PlayerPrefs.DeleteKey(SOCIAL_CACHE_KEY);
            PlayerPrefs.Save();
        }

        private void Write()
        {
            JSON json = new JSON();
            // Stored as the enum's int value; ReadData casts it back to compare.
            json.fields.Add(KEY_NETWORK, (int)_network);
            if (_userProfile != null)
            {
                json.fields.Add(KEY_PROFILE, WriteProfile(_userProfile));
            }
            json.fields.Add(KEY_APP_FRIENDS, WriteProfiles(_appFriends));
            json.fields.Add(KEY_INVITABLE_FRIENDS, WriteProfiles(_invitableFriends));
            json.fields.Add(KEY_PROGRESS, WriteProgress(_friendsProgress));

            var scores = new List<JSON>();
            // A foreach over the 2D array walks it row by row, so scores are written in season,
            // then level order.
            foreach (FriendsLevelScore score in _friendsScores)
            {
                if (score == null)
                    continue;
                JSON scoreJson = new JSON();
                scoreJson.fields.Add(KEY_SEASON, score.Season);
                scoreJson.fields.Add(KEY_LEVEL, score.Level);
                scoreJson.fields.Add(KEY_FRIENDS, WriteProgress(score.Friends));
                scores.Add(scoreJson);
            }
            json.fields.Add(KEY_SCORES, scores.ToArray());

            // Saved at once so the cache is on disk right after each change.
            PlayerPrefs.SetString(SOCIAL_CACHE_KEY, json.serialized);
            PlayerPrefs.Save();
        }

        private JSON WriteProfile(SocialProfile profile)
        {
            JSON json = new JSON();
            json.fields.Add(KEY_UID, profile.Uid);
            json.fields.Add(KEY_FIRST_NAME, profile.FirstName);
            json.fields.Add(KEY_LAST_NAME, profile.LastName);
            json.fields.Add(KEY_PICTURE, profile.PictureUrl);
            // Each profile carries its own network as an int as well.
            json.fields.Add(KEY_NETWORK, (int)profile.NetworkType);
            json.fields.Add(KEY_CITY, profile.City);
            json.fields.Add(KEY_COUNTRY, profile.Country);
            json.fields.Add(KEY_AGE, profile.Age);
            json.fields.Add(KEY_SEX, profile.Sex);
            return json;
        }

        private SocialProfile ReadProfile(JSON json)
        {
            var profile = new SocialProfile();
            profile.Uid = json.ToString(KEY_UID);
            profile.FirstName = json.ToString(KEY_FIRST_NAME);
            profile.LastName = json.ToString(KEY_LAST_NAME);
            profile.PictureUrl = json.ToString(KEY_PICTURE);
            profile.NetworkType = (SocialNetworkType)json.ToInt(KEY_NETWORK);
            profile.City = json.ToString(KEY_CITY);
            profile.Country = json.ToString(KEY_COUNTRY);
            profile.Age = json.ToInt(KEY_AGE);
            profile.Sex = json.ToInt(KEY_SEX);
            return profile;
        }

        /// <summary>
        /// Lists of any length, empty included, become arrays of the same length and order.
        /// </summary>
        private JSON[] WriteProfiles(List<SocialProfile> profiles)
        {
            var result = new JSON[profiles.Count];
            for (int i = 0; i < profiles.Count; i++)
            {
                result[i] = WriteProfile(profiles[i]);
            }
            return result;
        }

        /// <summary>
        /// Reverse of WriteProfiles; an empty array gives an empty list.
        /// </summary>
        private List<SocialProfile> ReadProfiles(JSON[] jsons)
        {
            var result = new List<SocialProfile>();
            foreach (JSON json in jsons)
            {
                result.Add(ReadProfile(json));
            }
            return result;
        }

        private JSON[] WriteProgress(List<FriendProgress> progress)
        {
            var result = new JSON[progress.Count];
            for (int i = 0; i < progress.Count; i++)
            {
                // A progress entry is a profile object with level and score added, so ReadProgress
                // can read the same object with ReadProfile.
                result[i] = WriteProfile(progress[i].profile);
                result[i].fields.Add(KEY_LEVEL, progress[i].Level);
                result[i].fields.Add(KEY_SCORE, progress[i].Score);
            }
            return result;
        }

        private List<FriendProgress> ReadProgress(JSON[] jsons)
        {
            var result = new List<FriendProgress>();
            foreach (JSON json in jsons)
            {
                var friend = new FriendProgress();
                friend.profile = ReadProfile(json);
                friend.Level = json.ToInt(KEY_LEVEL);
                friend.Score = json.ToInt(KEY_SCORE);
                result.Add(friend);
            }
            return result;
        }
    }
}
