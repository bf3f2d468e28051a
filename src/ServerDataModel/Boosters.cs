/*
 * Holds three booster counts read from a JSON object under the keys pitchfork, plow and tornado;
 * each field is overwritten on every read.
 */
namespace ServerDataModel
{
    public class Boosters
    {
        public int pitchfork;
        public int plow;
        public int tornado;

        private const string PITCHFORK_KEY = "pitchfork";
        private const string PLOW_KEY = "plow";
        private const string TORNADO_KEY = "tornado";

        public void ReadFromJsonObject(JsonObject.JSON jsonObject)
        {
            pitchfork = jsonObject.ToInt(PITCHFORK_KEY);
            plow = jsonObject.ToInt(PLOW_KEY);
            tornado = jsonObject.ToInt(TORNADO_KEY);
        }
    }
}
