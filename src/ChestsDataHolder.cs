using System;
using System.Text;
using JsonObject;
using UnityEngine;

public class ChestsDataHolder
{
    const int SECRET_KEY = 54;
    const string COMPLETE_CHESTS_DATA_KEY = "CompleteChestsData";


    public CompleteChestsData Data;

    /// <summary>
    /// On first run the defaults are written, so the key exists from then on.
    /// </summary>
    public ChestsDataHolder()
    {
        if(PlayerPrefs.HasKey(COMPLETE_CHESTS_DATA_KEY))
        {
            Data = new CompleteChestsData(new JSON(Decrypt(PlayerPrefs.GetString(COMPLETE_CHESTS_DATA_KEY))));
        }
        else
        {
            Data = new CompleteChestsData();
            //Not sure about writing defaults, leave it just in case
            WriteData();
        }
    }

    public void WriteData()
    {
        PlayerPrefs.SetString(COMPLETE_CHESTS_DATA_KEY, Encrypt(Data.ToJsonObject().serialized));
        PlayerPrefs.Save();
    }

    //We need to somehow still save the waitToTakeReward status if we read new data
    public void ReadFromJsonObject(JSON json)
    {
        var newData = new CompleteChestsData(json);

        DateTime currDataTime = Data.StartTime + Data.TimeLeft;
        DateTime newDataTime = newData.StartTime + newData.TimeLeft;
        //Do not replace WaitToTakeReward if we read the same config
        bool configsAreTheSame = Mathf.Abs((float)(newDataTime - currDataTime).TotalMinutes) <= 5f;
        if (configsAreTheSame)
        {
            // Only waitToTakeReward is carried over, by id; new checkpoints with no old match keep
            // their parsed value.
            foreach (var newCheckpoint in newData.Checkpoints)
            {
                var oldCheckpoint = GetChestCheckpointData(newCheckpoint.id);
                if (oldCheckpoint != null)
                {
                    newCheckpoint.waitToTakeReward = oldCheckpoint.waitToTakeReward;
                }
            }
        }

        // Must come after the loop, since GetChestCheckpointData searches the old Data.
        Data = newData;
    }

    /// <summary>
    /// Turns negative once the end time has passed.
    /// </summary>
    public TimeSpan GetLeftTime()
    {
        return Data.StartTime + Data.TimeLeft - DateTime.UtcNow;
    }

    public ChestCheckpointInfo GetChestCheckpointData(int id)
    {
        foreach (var chestCheckpointInfo in Data.Checkpoints)
        {
            if(chestCheckpointInfo.id == id)
                return chestCheckpointInfo;
        }
        return null;
    }

    public void ConsumeChestRewardTaken(int id)
    {
        var checkpoint = Array.Find(Data.Checkpoints, x => x.id == id);
        if(checkpoint != null)
        {
            checkpoint.isRewardTaken = true;
            checkpoint.waitToTakeReward = false;
        }
    }

    /* Instead of writing this data as plain text, 
     * we will encrypt and decrypt it to prevent possible changes on the rewards 
     * at the real point of time
     */

    static string Encrypt(string input)
	{
		string code = EncryptOrDecrypt(input, SECRET_KEY);
		string b64code = Convert.ToBase64String (Encoding.UTF8.GetBytes(code));
		return b64code;
	}
	static string Decrypt(string input)
	{
		var debase64data = Encoding.UTF8.GetString(Convert.FromBase64String(input));
		string savedata = EncryptOrDecrypt(debase64data, SECRET_KEY);
		return savedata;
	}

	/// <summary>
	/// XOR with the same key twice restores the text, so one routine serves both directions. Base64
	/// over UTF-8 keeps the result storable as a PlayerPrefs string.
	/// </summary>
	static string EncryptOrDecrypt(string text, int key)
	{
		StringBuilder outSb = new StringBuilder();
		for (int i = 0; i < text.Length; i++)
		{
			int c = Convert.ToInt32(text[i]);
			c ^= key;
			outSb.Append(char.ConvertFromUtf32(c));
		}
		return outSb.ToString();
	}
}
