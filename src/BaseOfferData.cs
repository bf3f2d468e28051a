/// <summary>
/// Holds an offer's active flag and analytics name, both set only through the overridable
/// ReadFromJson.
/// </summary>
public class BaseOfferData
{
	private string _analyticsName;

	public bool Active { get; private set; }
	public BaseOfferData()
	{
	}

	public virtual void ReadFromJson(JsonObject.JSON jsonObject)
	{
		Active = jsonObject.ToBoolean("active");
		_analyticsName = jsonObject.ToString("analytics_name");
	}

	/// <summary>
	/// Returns null until ReadFromJson has run.
	/// </summary>
	public virtual string GetAnalyticsName()
	{
		return _analyticsName;
	}
}
