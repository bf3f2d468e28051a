/// <summary>
/// Holds two login-related flags and reads or writes them as a JsonObject.JSON, using the same two
/// keys in both directions.
/// </summary>
public class GameCenterData
{
    private const string WAS_LOGINED_BEFORE_KEY = "was_logined_before";
    private const string FIRST_AUTH_SHOWED = "first_auth_showed";

	public bool WasLoginedBefore;
	public bool FirstAuthShowed;

    public void ReadFromJson(JsonObject.JSON jsonObject)
    {
        WasLoginedBefore = jsonObject.ToBoolean(WAS_LOGINED_BEFORE_KEY);
        FirstAuthShowed = jsonObject.ToBoolean(FIRST_AUTH_SHOWED);
        
    }

    public JsonObject.JSON ToJsonObject()
    {
        JsonObject.JSON json = new JsonObject.JSON();
        
        // Each call builds a new JSON object, so each key is added only once per call.
        json.fields.Add(WAS_LOGINED_BEFORE_KEY, WasLoginedBefore);
        json.fields.Add(FIRST_AUTH_SHOWED, FirstAuthShowed);

        return json;
    }
}
