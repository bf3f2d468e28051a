/// <summary>
/// Keeps a hash and the season JSON as raw text; ReadFromJson sets both only when a season field
/// exists.
/// </summary>
public class BaseSpecialSeasonResponse
{
    public string hash;
    public string season;

    public BaseSpecialSeasonResponse()
    {
    }

    public void ReadFromJson(JsonObject.JSON jsonObject)
    {
        if (jsonObject.fields.ContainsKey("season"))
        {
            hash = jsonObject.ToString("hash");
            season = jsonObject.ToJSON("season").serialized;
        }
    }
}
