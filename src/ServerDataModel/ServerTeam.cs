/*
 * Turns JSON replies from the server into plain data objects, with each class reading its fields
 * through a JsonObject.JSON wrapper under fixed key constants. FriendProgressRoot,
 * UnlimitedLivesResponce and BaseResponce take a raw JSON string and build the wrapper themselves.
 * Data, FriendsLastLevel, FriendData and FriendLevelData take a wrapper that has already been
 * parsed. Parents pass nested objects to their children's read methods, so a single call fills the
 * whole tree. Constructors create nested objects ahead of time, so reads fill them in place, while
 * arrays are rebuilt on every read.
 */
using UnityEngine;

namespace ServerDataModel
{
    /// <summary>
    /// Root of a sync reply, made of the player, friends' last levels and a success flag.
    /// </summary>
    public class Data
    {
        #region Keys

        /// <summary>
        /// These strings must match the JSON field names exactly, or the read finds nothing under
        /// that key.
        /// </summary>
        private const string PLAYER_KEY = "player";
        private const string SYNC_SUCCESS_KEY = "sync_success";
        private const string FRIENDS_LAST_LEVELS_KEY = "friends_last_levels";

        #endregion

        #region Properties

        public Player player;
        public FriendsLastLevel[] friends_last_levels;
        public bool sync_success;

        #endregion

        /// <summary>
        /// Creating player here lets ReadFromJsonObject call into it without a null check, and
        /// friends_last_levels starts empty rather than null.
        /// </summary>
        public Data()
        {
            player = new Player();
            friends_last_levels = new FriendsLastLevel[0];
        }

        public void ReadFromJsonObject(JsonObject.JSON jsonObject)
        {
            sync_success = jsonObject.ToBoolean(SYNC_SUCCESS_KEY);
            // The existing Player instance is updated in place, so any reference to it held
            // elsewhere sees the new values.
            player.ReadFromJsonObject(jsonObject.ToJSON(PLAYER_KEY));

            var friendsArray = jsonObject.ToArray<JsonObject.JSON>(FRIENDS_LAST_LEVELS_KEY);
            // A fresh array is built to the incoming length, so with three entries in the JSON the
            // array has length 3 and earlier entries are dropped.
            friends_last_levels = new FriendsLastLevel[friendsArray.Length];
            for (int i = 0; i < friendsArray.Length; i++)
            {
                friends_last_levels[i] = new FriendsLastLevel();
                friends_last_levels[i].ReadFromJsonObject(friendsArray[i]);
            }
        }
    }

    /// <summary>
    /// One friend's most recent level state, kept as flat fields read from one JSON object.
    /// </summary>
    public class FriendsLastLevel
    {
        #region Keys

        private const string ISLOST_KEY = "isLost";
        private const string ISSTUCK_KEY = "isStuck";
        private const string LEVEL_KEY = "level";
        private const string PPID_KEY = "ppid";
        private const string SCORE_KEY = "score";
        private const string SEASON_KEY = "season";
        private const string STARS_KEY = "stars";

        #endregion

        #region Properties

        public bool isLost;
        public bool isStuck;
        public int level;
        public string ppid;
        public int score;
        public int season;
        public int stars;

        #endregion

        /// <summary>
        /// Every field is overwritten on each call, so a reused instance keeps no old values.
        /// </summary>
        public void ReadFromJsonObject(JsonObject.JSON jsonObject)
        {
            isLost = jsonObject.ToBoolean(ISLOST_KEY);
            isStuck = jsonObject.ToBoolean(ISSTUCK_KEY);
            level = jsonObject.ToInt(LEVEL_KEY);
            ppid = jsonObject.ToString(PPID_KEY);
            score = jsonObject.ToInt(SCORE_KEY);
            season = jsonObject.ToInt(SEASON_KEY);
            stars = jsonObject.ToInt(STARS_KEY);
        }
    }

    /// <summary>
    /// Result figures for one friend's level, read by FriendData from its nested "data" object.
    /// </summary>
    public class FriendLevelData
    {
        #region Keys

        private const string SCORE_KEY = "score";
        private const string STARS_KEY = "stars";
        private const string TIME_KEY = "time";
        private const string MOVES_KEY = "moves";

        #endregion

        #region Properties

        public int score;
        public int stars;
        public int time;
        public int moves;

        #endregion

        /// <summary>
        /// Named ReadFromJson, yet it takes an already-parsed object, unlike the root classes'
        /// method of that name, which takes a string.
        /// </summary>
        public void ReadFromJson(JsonObject.JSON jsonObject)
        {
            score = jsonObject.ToInt(SCORE_KEY);
            stars = jsonObject.ToInt(STARS_KEY);
            time = jsonObject.ToInt(TIME_KEY);
            moves = jsonObject.ToInt(MOVES_KEY);
        }
    }
    public class FriendData
    {
        #region Keys

        private const string DATA_KEY = "data";
        private const string PPID_KEY = "ppid";

        #endregion

        #region Properties

        public string ppid;
        public FriendLevelData data;

        #endregion


        /// <summary>
        /// Creates data up front so that ReadFromJsonObject can fill it in place.
        /// </summary>
        public FriendData()
        {
            data = new FriendLevelData();
        }

        public void ReadFromJsonObject(JsonObject.JSON jsonObject)
        {
            ppid = jsonObject.ToString(PPID_KEY);
            data.ReadFromJson(jsonObject.ToJSON(DATA_KEY));
        }
    }

    /// <summary>
    /// Reply to a friend-progress request; friendData stays null until ReadFromJson runs, since
    /// there is no constructor.
    /// </summary>
    public class FriendProgressRoot
    {
        #region Keys

        private const string SUCCESS_KEY = "success";
        private const string FRIENDDATA_KEY = "data";
        private const string REQUESTID_KEY = "requestId";
        private const string SERVERTIMER_KEY = "serverTimer";

        #endregion

        #region Properties
        public bool success;
        public FriendData[] friendData;
        public int requestId;
        public int serverTimer;
        #endregion

        public void ReadFromJson(string jsonString)
        {
            JsonObject.JSON jsonObject = new JsonObject.JSON(jsonString);

            success = jsonObject.ToBoolean(SUCCESS_KEY);
            requestId = jsonObject.ToInt(REQUESTID_KEY);
            serverTimer = jsonObject.ToInt(SERVERTIMER_KEY);

            // Here "data" holds an array of friend objects, while in UnlimitedLivesResponce the
            // same key holds a single object.
            var dataArray = jsonObject.ToArray<JsonObject.JSON>(FRIENDDATA_KEY);
            friendData = new FriendData[dataArray.Length];
            // The loop bound equals dataArray.Length because the array was just sized from it.
            for (int i = 0; i < friendData.Length; i++)
            {
                friendData[i] = new FriendData();
                friendData[i].ReadFromJsonObject(dataArray[i]);
            }
        }
    }

    public class UnlimitedLivesResponce
    {
        #region Keys

        private const string SUCCESS_KEY = "success";
        private const string DATA_KEY = "data";
        private const string REQUESTID_KEY = "requestId";
        private const string SERVERTIMER_KEY = "serverTimer";

        #endregion

        #region Properties
        public bool success;
        public UnlimitedLivesData data;
        public int requestId;
        public int serverTimer;

        #endregion
        /// <summary>
        /// Creates data up front, since ReadFromJson fills it rather than replacing it.
        /// </summary>
        public UnlimitedLivesResponce()
        {
            data = new UnlimitedLivesData();
        }

        public void ReadFromJson(string jsonString)
        {
            JsonObject.JSON jsonObject = new JsonObject.JSON(jsonString);

            success = jsonObject.ToBoolean(SUCCESS_KEY);
            data.ReadFromJsonObject(jsonObject.ToJSON(DATA_KEY));
            requestId = jsonObject.ToInt(REQUESTID_KEY);
            serverTimer = jsonObject.ToInt(SERVERTIMER_KEY);
        }
    }

    /// <summary>
    /// Reads only the shared requestId and success fields, using inline key literals that match the
    /// other classes' constants.
    /// </summary>
    public class BaseResponce
    {
        public int requestId;
        public bool success; 

        public void ReadFromJson(string json)
        {
            JsonObject.JSON jsonObject = new JsonObject.JSON(json);
            requestId = jsonObject.ToInt("requestId");
            success = jsonObject.ToBoolean("success");
        }
    }
}
