using System.Globalization;
using UnityEngine;

/// <summary>
/// Chest challenge state as saved to and loaded from JSON.
/// </summary>
public class CompleteChestsData
{
	private const string GET_CHEST_KEY = "get_chest";
	public const string REWARDS_KEY = "checkpoints";
	public const string TIMER_START_KEY = "start";
	private const string TIMER_LEFT_KEY = "left";
	
	public bool Success;
	public System.DateTime StartTime;
	public System.TimeSpan TimeLeft;
	public ChestCheckpointInfo[] Checkpoints;

	public CompleteChestsData()
	{
		StartTime = System.DateTime.UtcNow;
		
		Checkpoints = new ChestCheckpointInfo[0];
	}

	public CompleteChestsData(JsonObject.JSON json)
	{
		Success = json.ToBoolean(GET_CHEST_KEY);
		// A missing or unparsable start time falls back to now. Read in the invariant culture it is
		// written in, so a change of the device's culture keeps it.
		if (!System.DateTime.TryParse(json.ToString(TIMER_START_KEY), CultureInfo.InvariantCulture, DateTimeStyles.None, out StartTime))
		{
			StartTime = System.DateTime.UtcNow;
		}
		// The value is stored as whole seconds; the multiplier turns seconds into ticks.
		TimeLeft = new System.TimeSpan(json.ToInt(TIMER_LEFT_KEY) * 10000000L);

		JsonObject.JSON[] checkpointsRawData = json.ToArray<JsonObject.JSON>(CompleteChestsData.REWARDS_KEY);
		Checkpoints = new ChestCheckpointInfo[checkpointsRawData.Length];
		for (int i = 0; i < checkpointsRawData.Length; i++)
		{
			Checkpoints[i] = new ChestCheckpointInfo(checkpointsRawData[i]);
		}
	}

	public JsonObject.JSON ToJsonObject()
	{
		JsonObject.JSON result = new JsonObject.JSON();

		result.fields.Add(GET_CHEST_KEY, Success);
		// Written in the invariant culture, and read back with that culture in TryParse.
		result.fields.Add(TIMER_START_KEY, StartTime.ToString(CultureInfo.InvariantCulture));
		// TotalSeconds is a double, so saved values can have a fraction that ToInt reads back.
		result.fields.Add(TIMER_LEFT_KEY, TimeLeft.TotalSeconds);

		JsonObject.JSON[] checkpointsArray = new JsonObject.JSON[Checkpoints.Length];
		for (int i = 0; i < Checkpoints.Length; i++)
		{
			checkpointsArray[i] = Checkpoints[i].ToJsonObject();
		}
		result.fields.Add(CompleteChestsData.REWARDS_KEY, checkpointsArray);

		return result;
	}
}
