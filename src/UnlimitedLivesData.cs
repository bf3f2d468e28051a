using JsonObject;

/// <summary>
/// The "data" part of the game server's unlimited-lives answer.
/// </summary>
public class UnlimitedLivesData
{
    private const string SUCCESS_KEY = "success";
    private const string UNLIMITED_MINUTES_KEY = "unlimitedMinutes";

    public bool success;
    public int unlimitedMinutes;

    public void ReadFromJsonObject(JSON jsonObject)
    {
        success = jsonObject.ToBoolean(SUCCESS_KEY);
        unlimitedMinutes = jsonObject.ToInt(UNLIMITED_MINUTES_KEY);
    }
}
