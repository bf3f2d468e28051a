/*
 * Moves level progress between the local UserData and server data models. PrepareMessage copies
 * local levels that have progress into an AuthenticationMessageParams, growing its seasons and
 * level arrays on demand. ChangeUserProgress merges a server snapshot into the local data by
 * keeping the larger value of each field, then opens the season that follows any season whose last
 * regular level has a score.
 */
using UnityEngine;

public class SyncHelper {
	
	/// <summary>
	/// Visits every season's regular levels, then its bonus levels, using the season and level
	/// index as positions in the message. It appends to whatever arrays serverParams already holds.
	/// </summary>
	public void PrepareMessage (UserData userData, AuthenticationMessageParams serverParams)
	{
		for (int i = 0; i < userData.Seasons.Length; i++) 
		{
			for (int j = 0; j < userData.Seasons[i].Levels.Length; j++)
			{
				AddLevel(userData.Seasons[i].Levels[j], serverParams, i, j);
			}
			for (int j = 0; j < userData.Seasons[i].BonusLevels.Length; j++)
			{
				AddLevel(userData.Seasons[i].BonusLevels[j], serverParams, i, j, true);
			}
			// Only opened seasons after the first add an entry, so every appended value is true.
			// Positions do not map to season indices: if seasons 1 and 3 are opened, two entries
			// are added.
			if (userData.Seasons[i].IsOpened && i > 0)
			{
				serverParams.unlocked_levels = AppendToUlocked(serverParams.unlocked_levels, userData.Seasons[i].IsOpened);
			}
		}
	}

	/// <summary>
	/// Arrays cannot grow in place, so each append copies the source into a new array one element
	/// longer.
	/// </summary>
	private bool[] AppendToUlocked(bool[] source, bool value)
	{
		bool[] newArray = new bool[source.Length + 1];
		System.Array.Copy(source, newArray, source.Length);
		newArray[source.Length] = value;
		return newArray;
	}

	/// <summary>
	/// Levels where every field is zero or less add nothing. Seasons, levels and bonus levels are
	/// appended until index i (and j) is inside the array, so earlier ones without progress get
	/// empty entries.
	/// </summary>
	private void AddLevel(PlayerData.Level level, AuthenticationMessageParams serverParams, int i, int j, bool bonus = false)
	{
		if (IsLocalLevelNotEmpty(level))
		{
			while (serverParams.seasons.Length - 1 < i)
			{
				serverParams.seasons = AppendSeason(serverParams.seasons, new ServerDataModel.Season());
			}
			if (!bonus)
			{
				while (serverParams.seasons[i].levels.Length - 1 < j)
				{
					serverParams.seasons[i].levels = AppendLevel(serverParams.seasons[i].levels, new ServerDataModel.Level());
				}
				if (serverParams.seasons[i].levels[j] == null)
				{
					serverParams.seasons[i].levels[j] = new ServerDataModel.Level();
				}
				
				AddDataToServerMessage(level, serverParams.seasons[i].levels[j]);
			}
			else
			{

				while (serverParams.seasons[i].bonus_levels.Length - 1 < j)
				{
					serverParams.seasons[i].bonus_levels = AppendLevel(serverParams.seasons[i].bonus_levels, new ServerDataModel.Level());
				}
				
				if (serverParams.seasons[i].bonus_levels[j] == null)
				{
					serverParams.seasons[i].bonus_levels[j] = new ServerDataModel.Level();
				}

				AddDataToServerMessage(level, serverParams.seasons[i].bonus_levels[j]);
			}

		}
	}

	/// <summary>
	/// A score is copied as is, but stars, moves or time at or below 0 are sent as -1. For example,
	/// a level with score 1200 and 0 stars sends stars = -1.
	/// </summary>
	private void AddDataToServerMessage(PlayerData.Level localLevel, ServerDataModel.Level remoteLevel)
	{
		remoteLevel.score = localLevel.Score;
		if (localLevel.Stars > 0) remoteLevel.stars = localLevel.Stars;
		else remoteLevel.stars = -1;

		if (localLevel.Moves > 0) remoteLevel.moves = localLevel.Moves;
		else remoteLevel.moves = -1;
		if (localLevel.Time > 0) remoteLevel.time = localLevel.Time;
		else remoteLevel.time = -1;
	}

	private bool IsLocalLevelNotEmpty(PlayerData.Level localLevel)
	{
		return (localLevel.Moves > 0 || localLevel.Stars > 0 || localLevel.Time > 0 || localLevel.Score > 0);
	}

	private ServerDataModel.Season[] AppendSeason(ServerDataModel.Season[] source, ServerDataModel.Season value)
	{
		ServerDataModel.Season[] newArray = new ServerDataModel.Season[source.Length + 1];
		System.Array.Copy(source, newArray, source.Length);
		newArray[source.Length] = value;
		return newArray;
	}

	private ServerDataModel.Level[] AppendLevel(ServerDataModel.Level[] source, ServerDataModel.Level value)
	{
		ServerDataModel.Level[] newArray = new ServerDataModel.Level[source.Length + 1];
		System.Array.Copy(source, newArray, source.Length);
		newArray[source.Length] = value;
		return newArray;
	}
	
	/// <summary>
	/// Each remote level found at the same season and level index is merged into the local level.
	/// Missing or null remote entries leave the local level untouched.
	/// </summary>
	public void ChangeUserProgress (UserData localData, ServerDataModel.SocialPlayerData remoteData)
	{
		int lastSeasonIndex = 0;

		for (int i = 0; i < localData.Seasons.Length; i++) 
		{
			for (int j = 0; j < localData.Seasons[i].Levels.Length; j++)
			{
					if (IsRemoteLevelExists(remoteData, i, j))
					{
						ChangeLocalLevel(localData.Seasons[i].Levels[j], remoteData.data.player.seasons[i].levels[j]);
						lastSeasonIndex = i + 1;
					}
					
					// Index 39 is the last of the 40 regular levels. The i < 66 check keeps i + 1
					// within the 67 seasons. The test uses the local score after the merge, so
					// progress from either side opens the next season.
					if (j == 39 && i < 66 && localData.Seasons[i].Levels[j].Score > 0)
					{
						localData.Seasons[i + 1].IsOpened = true;
					}
			}
			for (int j = 0; j < localData.Seasons[i].BonusLevels.Length; j++)
			{
					if (IsRemoteBonusLevelExists(remoteData, i, j))
					{
						ChangeLocalLevel(localData.Seasons[i].BonusLevels[j], remoteData.data.player.seasons[i].bonus_levels[j]);
					}
			}
		}
	}

	/// <summary>
	/// Merges field by field, keeping the higher value, so a remote -1 never replaces a local value
	/// of 0 or more.
	/// </summary>
	private void ChangeLocalLevel(PlayerData.Level localLevel, ServerDataModel.Level remoteLevel)
	{
		if (remoteLevel.score > localLevel.Score) localLevel.Score = remoteLevel.score;
		
		if (remoteLevel.moves > localLevel.Moves) localLevel.Moves = remoteLevel.moves;
		
		// Stars are capped at 3: with local 1 and remote 5, the local value becomes 3.
		if (remoteLevel.stars > localLevel.Stars)
		{
			if (remoteLevel.stars <= 3) localLevel.Stars = remoteLevel.stars;
			else localLevel.Stars = 3;
		}
		
		if (remoteLevel.time > localLevel.Time) localLevel.Time = remoteLevel.time;
	}

	/// <summary>
	/// Checks each link of the chain in order, so indexing never happens past a missing object or a
	/// too-short seasons or levels array.
	/// </summary>
	private bool IsRemoteLevelExists(ServerDataModel.SocialPlayerData playerData, int i, int j)
	{
		if (playerData != null && playerData.data != null
			&& playerData.data.player != null
			&& playerData.data.player.seasons != null
			&& playerData.data.player.seasons.Length > i
			&& playerData.data.player.seasons[i] != null
			&& playerData.data.player.seasons[i].levels.Length > j
			&& playerData.data.player.seasons[i].levels[j] != null
			) return true;
		return false;
	}

	private bool IsRemoteBonusLevelExists(ServerDataModel.SocialPlayerData playerData, int i, int j)
	{
		if (playerData != null 
		    && playerData.data != null
		    && playerData.data.player != null
		    && playerData.data.player.seasons != null
		    && playerData.data.player.seasons.Length > i
		    && playerData.data.player.seasons[i] != null
		    && playerData.data.player.seasons[i].bonus_levels.Length > j
		    && playerData.data.player.seasons[i].bonus_levels[j] != null
		    ) return true;
		return false;
	}
}
