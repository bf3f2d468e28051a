using System;

namespace ServerDataModel
{
    /// <summary>
    /// One level's result as the server keeps it; -1 marks a value the client does not have.
    /// </summary>
    [Serializable]
    public class Level
    {
        #region Keys

        private const string SCORE_KEY = "score";
        private const string STARS_KEY = "stars";
        private const string MOVES_KEY = "moves";
        private const string TIME_KEY = "time";

        #endregion

        public int score;
        public int stars;
        public int moves;
        public int time;

        public void ReadFromJsonObject(JsonObject.JSON jsonObject)
        {
            score = jsonObject.ToInt(SCORE_KEY);
            stars = jsonObject.ToInt(STARS_KEY);
            moves = jsonObject.ToInt(MOVES_KEY);
            time = jsonObject.ToInt(TIME_KEY);
        }
    }
}
