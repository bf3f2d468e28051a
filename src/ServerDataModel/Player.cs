namespace ServerDataModel
{
    /// <summary>
    /// The player record of the sync reply: merged progress, the coin balance to take and whether
    /// the first sign-in reward was already given.
    /// </summary>
    public class Player
    {
        #region Keys

        private const string SEASONS_KEY = "seasons";
        private const string LEVELS_KEY = "levels";
        private const string BONUS_LEVELS_KEY = "bonus_levels";
        private const string SYNC_COINS_KEY = "syncCoins";
        private const string AUTH_REWARD_KEY = "isAlreadyGotAuthReward";

        #endregion

        public Season[] seasons;
        /// <summary>
        /// Coins to set on the client; -1 (also when the key is missing) keeps the local balance.
        /// </summary>
        public int syncCoins;
        public bool isAlreadyGotAuthReward;

        public Player()
        {
            seasons = new Season[0];
            syncCoins = -1;
        }

        public void ReadFromJsonObject(JsonObject.JSON jsonObject)
        {
            var seasonsArray = jsonObject.ToArray<JsonObject.JSON>(SEASONS_KEY);
            seasons = new Season[seasonsArray.Length];
            for (int i = 0; i < seasonsArray.Length; i++)
            {
                seasons[i] = new Season();
                seasons[i].levels = ReadLevels(seasonsArray[i].ToArray<JsonObject.JSON>(LEVELS_KEY));
                seasons[i].bonus_levels = ReadLevels(seasonsArray[i].ToArray<JsonObject.JSON>(BONUS_LEVELS_KEY));
            }

            syncCoins = jsonObject[SYNC_COINS_KEY] != null ? jsonObject.ToInt(SYNC_COINS_KEY) : -1;
            isAlreadyGotAuthReward = jsonObject.ToBoolean(AUTH_REWARD_KEY);
        }

        private static Level[] ReadLevels(JsonObject.JSON[] levelsArray)
        {
            var levels = new Level[levelsArray.Length];
            for (int i = 0; i < levelsArray.Length; i++)
            {
                levels[i] = new Level();
                levels[i].ReadFromJsonObject(levelsArray[i]);
            }
            return levels;
        }
    }
}
