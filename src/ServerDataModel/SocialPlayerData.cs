/*
 * Parses the sign-in and sync reply text into its request id, its success flag and the nested data
 * object that ReadFromJson fills.
 */
namespace ServerDataModel
{
    /// <summary>
    /// Reply to the sign-in and sync request.
    /// </summary>
    public class SocialPlayerData
    {
        #region Keys

        private const string REQUESTID_KEY = "requestId";
        private const string SUCCESS_KEY = "success";
        private const string DATA_KEY = "data";

        #endregion

        public int requestId;
        public bool success;
        public Data data;

        public SocialPlayerData()
        {
            // Made here so data is never null, even before ReadFromJson runs; parsing fills this
            // object in place.
            data = new Data();
        }

        public void ReadFromJson(string jsonString)
        {
            JsonObject.JSON jsonObject = new JsonObject.JSON(jsonString);

            requestId = jsonObject.ToInt(REQUESTID_KEY);
            success = jsonObject.ToBoolean(SUCCESS_KEY);
            data.ReadFromJsonObject(jsonObject.ToJSON(DATA_KEY));
        }
    }
}
