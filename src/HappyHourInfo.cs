/*
 * One happy-hour window, read from JSON as a start and an end time of day.
 */
using System;
using JsonObject;

public class HappyHourInfo
{
	const string START_TIME_KEY = "start";
	const string END_TIME_KEY = "end";

	public TimeSpan startTime, endTime;

	public HappyHourInfo()
	{ 
	}

	public HappyHourInfo(JSON json)
	{ 
		ReadFormJson (json);
	}

	public void ReadFormJson(JSON json)
	{ 
		try{
			startTime = TimeSpan.Parse(json.ToString(START_TIME_KEY));
			endTime = TimeSpan.Parse(json.ToString(END_TIME_KEY));
		}
		catch(Exception e)
		{
			// Parse errors are logged, not thrown, and any field not yet parsed keeps its prior
			// value, which is zero for a new instance.
			UnityEngine.Debug.LogError("[HappyHourInfo}: Error reading json: \n"+ e);
		}
	}

	public override string ToString ()
	{
		return string.Format ("[HappyHourInfo]: Start = {0}, End = {1}", startTime, endTime);
	}
}
