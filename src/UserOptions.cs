using JsonObject;

/// <summary>
/// Player settings kept apart from the progress: sound on/off and the chosen language.
/// </summary>
public class UserOptions
{
    public bool Sound = true;
    public LangType Language = LangType.EN;

    private const string SOUND_KEY = "sound";
    private const string LANGUAGE_KEY = "language";

    /// <summary>
    /// A missing key keeps the default above (sound on, English).
    /// </summary>
    public void ReadFromJson(JSON json)
    {
        if (json[SOUND_KEY] != null)
        {
            Sound = json.ToBoolean(SOUND_KEY);
        }
        if (json[LANGUAGE_KEY] != null)
        {
            Language = (LangType)json.ToInt(LANGUAGE_KEY);
        }
    }

    public string ToJsonString()
    {
        JSON json = new JSON();
        json.fields.Add(SOUND_KEY, Sound);
        json.fields.Add(LANGUAGE_KEY, (int)Language);
        return json.serialized;
    }
}
