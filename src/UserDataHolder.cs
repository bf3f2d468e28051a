/*
 * Keeps the player's saved progress and wallet in one static UserData record. LoadUserData reads
 * the record through PlayerPrefsSaver, and most mutating methods edit it and then call
 * WriteUserData to save it. Level progress is stored per season in Levels and BonusLevels arrays.
 * Their Score, Moves and Time fields also mark whether the normal, jar and time variants are
 * passed, and EndBattle feeds wins into them and refreshes cached pointers to the next bonus level
 * and sublevel. Coin and booster changes are announced through static events. Offers, the daily
 * bonus, cross promo and happy hour compare stored timestamp strings with the current time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

#region Data

/// <summary>
/// One item won on the scratch plate. ConsumeScratchReward applies only the Coins, Hoop, Dolphin
/// and Tornado types and ignores any other rewardType.
/// </summary>
public class ScratchRewardInfo
{
	public RewardType rewardType;
	public int        amount;
}

#endregion


public class UserDataHolder
{
	/// <summary>
	/// These events carry no arguments, so subscribers read the new values back through the
	/// getters. Some callers raise them before WriteUserData and some after.
	/// </summary>
	public static event Action OnCoinsChanged;
	public static event Action OnBoostersChanged;
	/// <summary>
	/// Raised through FireOnOffersStatusChanges when an offer starts, when it is re-evaluated after
	/// its hour runs out, and after an offer purchase.
	/// </summary>
	public static event Action OnOfferStatusChanges;
	/// <summary>
	/// Raised on every IncreaseTimers call, after the offer timer has advanced.
	/// </summary>
	public static event Action OnTimersChanged;

	#region Tutorial

	/// <summary>
	///     return true when tutorial have been already shown
	/// </summary>
	public static bool IsSelectionTutorialComplete()
	{
		// Dereferences _userData directly, so LoadUserData must have run first.
		return _userData.TutorialSelectionComplete;
	}

	/// <summary>
	///     Report that tutorial have been shown
	/// </summary>
	public static void ReportSelectionTutorialCompleted()
	{
		_userData.TutorialSelectionComplete = true;
		WriteUserData();
	}

	/// <summary>
	///     return true when tutorial have been already shown
	/// </summary>
	public static bool IsNormalModeCompleted()
	{
		// Winning level 0 of season 0 in a mode counts as having seen that mode's tutorial, even
		// if the flag was never stored.
		if (IsLevelPassed(0, 0, LevelType.Normal))
		{
			return true;
		}

		return _userData.TutorialNormalModeComplete;
	}

	/// <summary>
	///     Report that tutorial for normal mode have been shown
	/// </summary>
	public static void ReportNormalModeTutorialComplete()
	{
		_userData.TutorialNormalModeComplete = true;
		WriteUserData();
	}

	/// <summary>
	///     return true when tutorial for jar mode have been already shown
	/// </summary>
	public static bool IsJarModeCompleted()
	{
		if (IsLevelPassed(0, 0, LevelType.Jar))
		{
			return true;
		}

		return _userData.TutorialJarModeComplete;
	}

	/// <summary>
	///     Report that tutorial for jar mode have been shown
	/// </summary>
	public static void ReportJarModeTutorialComplete()
	{
		_userData.TutorialJarModeComplete = true;
		WriteUserData();
	}

	/// <summary>
	///     return true when tutorial for time mode have been already shown
	/// </summary>
	public static bool IsTimeModeTutorialComplete()
	{
		if (IsLevelPassed(0, 0, LevelType.Time))
		{
			return true;
		}

		return _userData.TutorialTimeModeComplete;
	}

	/// <summary>
	///     Report that tutorial for time mode have been shown
	/// </summary>
	public static void ReportTimeModeTutorialComplete()
	{
		_userData.TutorialTimeModeComplete = true;
		WriteUserData();
	}

	#endregion

	/// <summary>
	/// Null until LoadUserData runs. Only GetStarsForSeason, GetCoins, GetBonus and
	/// CheckIsPatchNoteAvailable guard against null; every other member throws if it is called
	/// earlier.
	/// </summary>
	private static UserData         _userData;
	public static  UserOptions      Options;
	public static  Vector3          PreviousMapPosition;
	public static  int              PreviousSeason = -1;
	/// <summary>
	/// The three offer flags are chosen by purchase tier: TotalPurchased of 0 gives the first,
	/// below 20 gives the second, and otherwise vip. They live only in memory and are rebuilt from
	/// PrevOfferStartTime by CalcualteTimeOffer.
	/// </summary>
	private static bool             _firstOffer;
	private static bool             _secondOffer;
	private static bool             _vipOffer;
	/// <summary>
	/// Seconds since the current offer started. CalcualteTimeOffer seeds it from wall-clock time
	/// and IncreaseOfferTimer advances it until 3600.
	/// </summary>
	private static float            _offerTimer;
	/// <summary>
	/// Battles counted since launch, capped at 3. A new offer can start only after it reaches 3.
	/// </summary>
	private static int              _offerSessionCounter;
	/// <summary>
	/// True when no offer was ever started or the last one started 24 hours ago or more, meaning a
	/// new offer may begin.
	/// </summary>
	private static bool             _isTimeReady;
	/// <summary>
	/// Cycles 0,1,2,3,0 with one step per battle, so IsCanShowOfferWindow is true on every fourth
	/// battle.
	/// </summary>
	private static int              _offerGamesCount;
	/// <summary>
	/// These cached scan results are filled by CalculateAvailableBonusLevel and
	/// CalculateUnpassedSublevel. The code treats a negative season as "nothing found".
	/// </summary>
	private static LevelData        _firstUnpassedBonusLevel;
	private static LevelData        _firstAvailableBonusLevel;
	private static LevelData        _firstUnpassedSublevel;

	#region Offers

	public static bool GetFirstAction()
	{
		return _firstOffer;
	}

	public static bool GetSecondAction()
	{
		return _secondOffer;
	}

	public static bool GetVipAction()
	{
		return _vipOffer;
	}

	public static bool IsAnyOfferAvaliable()
	{
		return _firstOffer || _secondOffer || _vipOffer;
	}

	public static float GetOfferTimer()
	{
		return _offerTimer;
	}

	/// <summary>
	/// Rebuilds the offer state from the stored start time. Example: an offer started 1800 s ago
	/// with no offer purchase in the last 24 h gets its tier flag set again, and the timer resumes
	/// at 1800. Between 1 and 24 hours after the start, all flags are cleared. From 24 hours on, or
	/// if nothing was ever started, a new offer is allowed. While IsLastOfferReady is false, or the
	/// start lies in the future, the flags are left as they are and _isTimeReady stays false.
	/// </summary>
	public static void CalcualteTimeOffer()
	{
		_isTimeReady = false;
		if (!string.IsNullOrEmpty(_userData.PrevOfferStartTime))
		{
			if (IsLastOfferReady())
			{
				DateTime curent   = DateTime.Now;
				// ParseExact throws FormatException if the stored string does not match the
				// pattern. The null provider means the current culture is used.
				DateTime previous = DateTime.ParseExact(_userData.PrevOfferStartTime, "yyyy.MM.dd HH:mm:ss", null);
				TimeSpan span     = curent - previous;
				if (span.TotalSeconds > 0)
				{
					if (span.TotalHours < 24)
					{
						if (span.TotalSeconds < 3600)
						{
							if (_userData.TotalPurchased == 0)
							{
								_firstOffer = true;
							}
							else if (_userData.TotalPurchased < 20)
							{
								_secondOffer = true;
							}
							else
							{
								_vipOffer = true;
							}

							// Resuming from the real elapsed time keeps the offer's countdown
							// anchored to its original start across restarts.
							_offerTimer = (float)span.TotalSeconds;
						}
						else
						{
							_firstOffer  = false;
							_secondOffer = false;
							_vipOffer    = false;
						}
					}
					else
					{
						_isTimeReady = true;
					}
				}
			}
		}
		else
		{
			_isTimeReady = true;
		}

		// A new offer needs all three conditions: the time window allows it, three battles have
		// been played this session, and none is active already.
		if (_isTimeReady && _offerSessionCounter >= 3 && !IsAnyOfferAvaliable())
		{
			TryStartOffers();
		}
	}

	/// <summary>
	/// Picks the tier from TotalPurchased and stamps the start time used by CalcualteTimeOffer. It
	/// does not call WriteUserData, so the stamp is only saved with the next write.
	/// </summary>
	private static void TryStartOffers()
	{
		if (_userData.TotalPurchased == 0)
		{
			_firstOffer = true;
		}
		else if (_userData.TotalPurchased < 20)
		{
			_secondOffer = true;
		}
		else
		{
			_vipOffer = true;
		}

		_userData.PrevOfferStartTime = DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss");
		_offerTimer                  = 0.0f;
		FireOnOffersStatusChanges();
	}

	public static void FireOnOffersStatusChanges()
	{
		if (OnOfferStatusChanges != null)
		{
			OnOfferStatusChanges();
		}
	}

	/// <summary>
	/// Called once per battle by EndBattleNormal, win or loss. The first two calls raise the
	/// counter to 1 and 2. The third and later calls hold it at 3 and may start an offer if the
	/// time window is open.
	/// </summary>
	public static void IncreaseOfferSessionCounter()
	{
		if (_offerSessionCounter < 2)
		{
			_offerSessionCounter++;
		}
		else
		{
			_offerSessionCounter = 3;
			if (!IsAnyOfferAvaliable())
			{
				if (_isTimeReady)
				{
					TryStartOffers();
				}
			}
		}

		// Example: starting from 0, successive calls give 1, 2, 3 and then wrap to 0.
		if (_offerGamesCount < 3)
		{
			_offerGamesCount++;
		}
		else
		{
			_offerGamesCount = 0;
		}
	}

	/// <summary>
	/// True if no offer was ever bought, or the purchase was more than 24 hours ago. A purchase
	/// within the last day, or a timestamp in the future, gives false.
	/// </summary>
	private static bool IsLastOfferReady()
	{
		if (string.IsNullOrEmpty(_userData.LastOfferPurchaseTime))
		{
			return true;
		}
		else
		{
			DateTime curent   = DateTime.Now;
			DateTime previous = DateTime.ParseExact(_userData.LastOfferPurchaseTime, "yyyy.MM.dd HH:mm:ss", null);
			TimeSpan span     = curent - previous;
			if (span.TotalHours > 0)
			{
				if (span.TotalHours > 24)
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Each call adds one while an offer is active. Once the count reaches 3600, CalcualteTimeOffer
	/// re-derives the flags from wall-clock time, which clears them if the offer started more than
	/// an hour ago.
	/// </summary>
	public static void IncreaseOfferTimer()
	{
		if (IsAnyOfferAvaliable())
		{
			if (_offerTimer < 3600)
			{
				_offerTimer++;
			}
			else
			{
				CalcualteTimeOffer();
				FireOnOffersStatusChanges();
			}
		}
	}

	/// <summary>
	/// Stamping LastOfferPurchaseTime before recalculating makes IsLastOfferReady false for the
	/// next 24 hours, so CalcualteTimeOffer cannot start a new offer right away.
	/// </summary>
	private static void ReportOfferPurchsed()
	{
		_firstOffer                  = false;
		_secondOffer                 = false;
		_vipOffer                    = false;
		_userData.LastOfferPurchaseTime = DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss");
		CalcualteTimeOffer();
		FireOnOffersStatusChanges();
	}

	public static bool IsCanShowOfferWindow()
	{
		return _offerGamesCount == 3;
	}

	#endregion

	/// <summary>
	/// Advances the offer timer first, so OnTimersChanged listeners see the updated value.
	/// </summary>
	public static void IncreaseTimers()
	{
		IncreaseOfferTimer();

		if (OnTimersChanged != null)
		{
			OnTimersChanged();
		}
	}

	/// <summary>
	/// Finds the level the player should be on next and counts stars per opened season. It also
	/// opens any season whose previous season has a score on level 39, and saves only if it opened
	/// one. Example: with season 0 levels 0–4 scored, the result is level 5 of season 0. If the
	/// last level of a season is scored and the next season is open, the result is level 0 of that
	/// season. The result is also handed to AnalyticsSender.
	/// </summary>
	public static OpenedLevelData GetOpenedLevel()
	{
		int             openedLevel    = 0;
		int             openedSeason   = 0;
		OpenedLevelData data           = new OpenedLevelData();

		// An unscored first level returns season 0, level 0 without opening seasons or filling
		// Conches.
		if (_userData.Seasons[0].Levels[0].Score == 0)
		{
			openedLevel  = 0;
			openedSeason = 0;
		}
		else
		{
			bool hasChanges = false;
			for (int i = 0; i < _userData.Seasons.Length; i++)
			{
				if (_userData.Seasons[i].IsOpened == false)
				{
					// Season 0 is always opened; any later season opens once the previous season's
					// level 39 has a score.
					if (i == 0 || _userData.Seasons[i - 1].Levels[39].Score > 0)
					{
						_userData.Seasons[i].IsOpened = true;
						hasChanges                    = true;
					}
				}
				if (_userData.Seasons[i].IsOpened)
				{
					int conches = 0;
					for (int j = 0; j < _userData.Seasons[i].Levels.Length; j++)
					{
						if (_userData.Seasons[i].Levels[j].Score != 0)
						{
							int nextIndex       = j + 1;
							int nextSesonIndex  = i + 1;

							if (nextIndex < _userData.Seasons[i].Levels.Length)
							{
								openedLevel  = nextIndex;
								openedSeason = i;
							}
							else if (nextSesonIndex < _userData.Seasons.Length && _userData.Seasons[nextSesonIndex].IsOpened)
							{
								openedLevel  = 0;
								openedSeason = nextSesonIndex;
							}
							else
							{
								// When the next season is missing or still closed, the last scored
								// level itself stays the opened level.
								openedLevel  = j;
								openedSeason = i;
							}

							conches += _userData.Seasons[i].Levels[j].Stars;
						}
					}
					data.Conches[i] = conches;
				}
			}

			if (hasChanges)
			{
				WriteUserData();
			}
		}

		data.OpenedLevel               = openedLevel;
		data.OpenedSeason              = openedSeason;
		AnalyticsSender.OLevelData = data;
		return data;
	}

	/// <summary>
	/// Integer division, e.g. level 85 gives season 2.
	/// </summary>
	public static int GetSeasonNumberFromLevel(int levelNumber)
	{
		return levelNumber / 40;
	}

	/// <summary>
	/// The type is read from stored Stars and Moves. Example: Stars 1 gives Normal, and Stars 3
	/// with Moves 0 gives Jar. Stars 3 with Moves 5 gives Time, because the second check overrides
	/// the first.
	/// </summary>
	public static LevelType GetOpenedLevelType(int season, int level)
	{ 
		LevelType result = LevelType.Normal;
		if (_userData.Seasons[season].Levels[level].Stars > 1)
		{
			result = LevelType.Jar;
		}
		if (_userData.Seasons[season].Levels[level].Moves > 0 && _userData.Seasons[season].Levels[level].Stars > 2)
		{
			result = LevelType.Time;
		}
		return result;
	}


	public static bool IsSeasonOpened(int season)
	{
		return _userData.Seasons[season].IsOpened;
	}

	public static int GetSeashellsForLevel(int season, int level)
	{
		return GetStarsForLevel(season, level);
	}

	/// <summary>
	/// The season's conch total is the plain sum of level stars. CalculateAvailableBonusLevel
	/// compares it with GetConchesForBonusLevel.
	/// </summary>
	public static int GetConchesForSeason(int season)
	{
		int result = 0;
		for (int i = 0; i < _userData.Seasons[season].Levels.Length; i++)
		{
			result += GetSeashellsForLevel(season, i);
		}
		return result;
	}

	public static int GetStarsForLevel(int season, int level)
	{
		return _userData.Seasons[season].Levels[level].Stars;
	}

	/// <summary>
	/// Safe before LoadUserData, returning 0. Only positive star values are summed.
	/// </summary>
	public static int GetStarsForSeason(int season)
	{
		if (_userData == null)
		{
			return 0;
		}
		int result = 0;
		for (int i = 0; i < _userData.Seasons[season].Levels.Length; i++)
		{
			if (_userData.Seasons[season].Levels[i].Stars > 0)
			{
				result += _userData.Seasons[season].Levels[i].Stars;
			}
		}
		return result;
	}

	/// <summary>
	///     Check that we can show normal score
	/// </summary>
	public static bool IsLevelPlayedBefore(int season, int level, LevelType type)
	{
		switch (type)
		{
			case LevelType.Normal:
				return _userData.Seasons[season].Levels[level].NormalAttempts > 1;
			case LevelType.Jar:
				return _userData.Seasons[season].Levels[level].JarAttempts > 1;
			case LevelType.Time:
				return _userData.Seasons[season].Levels[level].TimeAttempts > 1;
			case LevelType.Bonus:
				return _userData.Seasons[season].BonusLevels[level].NormalAttempts > 1;
		}

		return false;
	}

	public static int GetLevelAttempt(int season, int level, LevelType type)
	{
		switch (type)
		{
			case LevelType.Normal:
				return _userData.Seasons[season].Levels[level].NormalAttempts;
			case LevelType.Jar:
				return _userData.Seasons[season].Levels[level].JarAttempts;
			case LevelType.Time:
				return _userData.Seasons[season].Levels[level].TimeAttempts;
			case LevelType.Bonus:
				return _userData.Seasons[season].BonusLevels[level].NormalAttempts;
		}

		// Types without a case report 1 attempt.
		return 1;
	}

	public static int GetLevelAttemptsTotal(int season, int level)
	{
		return _userData.Seasons[season].Levels[level].GetTotalAttempts();
	}

	/// <summary>
	/// The normal variant counts as passed by Score, jar by Moves and time by Time, matching how
	/// EndBattleNormal stores at least 1 for a jar or time win. Bonus returns false here.
	/// </summary>
	public static bool IsLevelPassed(int season, int level, LevelType type = LevelType.Normal)
	{
		switch (type)
		{
			case LevelType.Normal:
				return _userData.Seasons[season].Levels[level].Score > 0;
			case LevelType.Jar:
				return _userData.Seasons[season].Levels[level].Moves > 0;
			case LevelType.Time:
				return _userData.Seasons[season].Levels[level].Time > 0;
		}

		return false;
	}

	public static int GetScoreForLevel(int season, int level)
	{
		return _userData.Seasons[season].Levels[level].Score;
	}

	/// <summary>
	/// Counts scored levels at indices 9, 19, 29 and 39 in every season, up to four per season.
	/// These are the same indices EndBattleNormal flags as FriendSecured.
	/// </summary>
	public static int GetSeafriendsCount()
	{
		int result = 0;
		for (int i = 0; i < _userData.Seasons.Length; i++)
		{
			if (_userData.Seasons[i].Levels[9].Score > 0)
			{
				result++;
			}
			if (_userData.Seasons[i].Levels[19].Score > 0)
			{
				result++;
			}
			if (_userData.Seasons[i].Levels[29].Score > 0)
			{
				result++;
			}
			if (_userData.Seasons[i].Levels[39].Score > 0)
			{
				result++;
			}
		}
		return result;
	}

	public static bool GetChestState(int season, int level)
	{
		return _userData.Seasons[season].BonusLevels[level].Score != 0;
	}

	/// <summary>
	/// Conches needed to unlock a bonus level: level 0 needs 20 and level 5 needs 120.
	/// </summary>
	public static int GetConchesForBonusLevel(int level)
	{
		return (level + 1) * 20;
	}

	/// <summary>
	/// Scans opened seasons from startSeason and stops at the first closed one. It records the
	/// first unscored bonus level as unpassed. It stops at the first unscored bonus level whose
	/// conch cost the season's stars cover, which becomes the available one. Example: with 30
	/// stars, bonus level 1 (cost 40) is recorded as unpassed but the scan continues. With 45 stars
	/// it would be returned as available.
	/// </summary>
	private static void CalculateAvailableBonusLevel(int startSeason = 0)
	{
		// EndBattleNormal may pass -1 from an empty previous result, which is clamped to season 0
		// here.
		startSeason = Mathf.Max(0, startSeason);
		_firstUnpassedBonusLevel = new LevelData();
		_firstUnpassedBonusLevel.type = LevelType.Bonus;
		_firstAvailableBonusLevel = new LevelData();
		_firstAvailableBonusLevel.type = LevelType.Bonus;
		for (int i = startSeason; i < _userData.Seasons.Length; i++)
		{
			if (!_userData.Seasons[i].IsOpened)
			{
				return;
			}
			for (int j = 0; j < _userData.Seasons[i].BonusLevels.Length; j++)
			{
				PlayerData.Level bonusLevel = _userData.Seasons[i].BonusLevels[j];
				if (bonusLevel.Score == 0)
				{
					if (_firstUnpassedBonusLevel.season == -1)
					{
						_firstUnpassedBonusLevel.season = i;
						_firstUnpassedBonusLevel.level = j;
					}
					if (GetConchesForBonusLevel(j) <= GetConchesForSeason(i))
					{
						_firstAvailableBonusLevel.season = i;
						_firstAvailableBonusLevel.level = j;
						return;
					}
				}
			}
		}
	}

	/// <summary>
	/// Walks opened seasons in level order and stops with no result at the first level lacking a
	/// normal score. For each scored level, a missing jar win (Moves 0) is picked before a missing
	/// time win (Time 0).
	/// </summary>
	private static void CalculateUnpassedSublevel(int startSeason = 0)
	{
		_firstUnpassedSublevel = new LevelData();
		for (int i = startSeason; i < _userData.Seasons.Length; i++)
		{
			if (!_userData.Seasons[i].IsOpened)
			{
				break;
			}
			for (int j = 0; j < _userData.Seasons[i].Levels.Length; j++)
			{
				PlayerData.Level level = _userData.Seasons[i].Levels[j];
				if (level.Score == 0)
				{
					return;
				}
				bool isFind = false;
				if (level.Moves == 0)
				{
					isFind = true;
					_firstUnpassedSublevel.type = LevelType.Jar;
				}
				else if (level.Time == 0)
				{
					isFind = true;
					_firstUnpassedSublevel.type = LevelType.Time;
				}

				if (isFind)
				{
					_firstUnpassedSublevel.season = i;
					_firstUnpassedSublevel.level = j;
					return;
				}
			}
		}
	}

	/// <summary>
	/// Reads the cache filled by CalculateAvailableBonusLevel. False when no season was found.
	/// </summary>
	public static bool TryGetFirstAvailableBonusLevel(out int season, out int level)
	{
		season = _firstAvailableBonusLevel.season;
		level = _firstAvailableBonusLevel.level;
		return season >= 0;
	}

	/// <summary>
	/// Reads the cache from CalculateUnpassedSublevel. When season is negative, level and levelType
	/// are whatever that scan left.
	/// </summary>
	public static bool TryGetNextUnpassedSublevel(out int season, out int level, out LevelType levelType)
	{
		season = _firstUnpassedSublevel.season;
		level = _firstUnpassedSublevel.level;
		levelType = _firstUnpassedSublevel.type;
		return season >= 0;
	}

	public static int GetScratchTickets()
	{
		return _userData.ScratchTickets;
	}

	/// <summary>
	/// Deducts 500 coins without checking the balance itself. CheckCoins is the balance test
	/// available to callers.
	/// </summary>
	public static void UseScratchTicketWithCoins()
	{
		_userData.Coins -= 500;
		WriteUserData();
		FireOnCoinsChangedEvent();
	}

	/// <summary>
	/// The ticket count stops at zero, but the record is written even when nothing changed.
	/// </summary>
	public static void UseScratchTicket()
	{
		if (_userData.ScratchTickets > 0)
		{
			_userData.ScratchTickets--;
		}
		WriteUserData();
	}

	/// <summary>
	///     Consume reward from date from scratch plate
	/// </summary>
	public static void ConsumeScratchReward(ScratchRewardInfo[] data)
	{
		// Rewards add up across the array, so two coin items of 100 give 200.
		foreach (ScratchRewardInfo rewardInfo in data)
		{
			switch (rewardInfo.rewardType)
			{
				case RewardType.Coins:
					_userData.Coins += rewardInfo.amount;
					break;
				case RewardType.Hoop:
					_userData.Hoops += rewardInfo.amount;
					break;
				case RewardType.Dolphin:
					_userData.Dolphins += rewardInfo.amount;
					break;
				case RewardType.Tornado:
					_userData.Tornados += rewardInfo.amount;
					break;
			}
		}
		WriteUserData();
		FireOnCoinsChangedEvent();
		FireOnBoostersChangedEvent();
	}

	public static int GetCoins()
	{
		if (_userData != null)
		{
			return _userData.Coins;
		}
		return 0;
	}

	/// <summary>
	/// Safe before LoadUserData, returning 0.
	/// </summary>
	public static int GetBonus(BonusTypes type)
	{
		if (_userData != null)
		{
			switch (type)
			{
				case BonusTypes.Dolphin:
					return _userData.Dolphins;
				case BonusTypes.Hoop:
					return _userData.Hoops;
				case BonusTypes.Tornado:
					return _userData.Tornados;
				default:
					return 0;
			}
		}
		return 0;
	}

	/// <summary>
	/// Only spends GetBonusPrice coins; the booster counts are not changed here.
	/// </summary>
	public static void UseBonusWithCoins(BonusTypes type)
	{
		int coins = GetBonusPrice(type);
		_userData.Coins -= coins;
		WriteUserData();
		FireOnCoinsChangedEvent();
	}

	public static int GetBonusPrice(BonusTypes type)
	{
		switch (type)
		{
			case BonusTypes.Hoop:
				return 300;
			case BonusTypes.Dolphin:
				return 400;
			case BonusTypes.Tornado:
				return 500;
			default:
				return 0;
		}
	}

	/// <summary>
	/// Counts stop at zero. The record is saved and OnBoostersChanged fires even if nothing was
	/// decremented.
	/// </summary>
	public static void UseBonus(BonusTypes type)
	{
		switch (type)
		{
			case BonusTypes.Dolphin:
				if (_userData.Dolphins > 0)
				{
					_userData.Dolphins--;
				}
				break;
			case BonusTypes.Hoop:
				if (_userData.Hoops > 0)
				{
					_userData.Hoops--;
				}
				break;
			case BonusTypes.Tornado:
				if (_userData.Tornados > 0)
				{
					_userData.Tornados--;
				}
				break;
		}
		WriteUserData();
		FireOnBoostersChangedEvent();
	}

	/// <summary>
	/// The coins charged come from BonusPackageDataHolder's CoinsPrice, not from
	/// GetBonusPackagePrice. Here both events fire before the write.
	/// </summary>
	public static void BuyBonusPackage(BonusPackageType type)
	{
		BonusPackageData data = BonusPackageDataHolder.GetDataForPackage(type);
		foreach (KeyValuePair<BonusTypes, int> bonus in data.Rewards)
		{
			switch (bonus.Key)
			{
				case BonusTypes.Dolphin:
					_userData.Dolphins += bonus.Value;
					break;
				case BonusTypes.Hoop:
					_userData.Hoops += bonus.Value;
					break;
				case BonusTypes.Tornado:
					_userData.Tornados += bonus.Value;
					break;
			}
		}
		_userData.Coins -= data.CoinsPrice;
		FireOnCoinsChangedEvent();
		FireOnBoostersChangedEvent();
		WriteUserData();
	}

	/// <summary>
	/// The offer data, boosters, coin cost and purchase report are all keyed by the package type's
	/// enum name string.
	/// </summary>
	public static void BuyBonusPackageOffer(BonusPackageType type)
	{
		OfferData inGameOfferData = OfferUserDataHolder.GetOfferDataForPurchaseName(type.ToString());
		var       rewards         = inGameOfferData.GetBoostersForItemName(type.ToString());

		foreach (KeyValuePair<BonusTypes, int> bonus in rewards)
		{
			switch (bonus.Key)
			{
				case BonusTypes.Dolphin:
					_userData.Dolphins += bonus.Value;
					break;
				case BonusTypes.Hoop:
					_userData.Hoops += bonus.Value;
					break;
				case BonusTypes.Tornado:
					_userData.Tornados += bonus.Value;
					break;
			}
		}

		_userData.Coins -= inGameOfferData.GetCoinsForItemName(type.ToString());
		OfferUserDataHolder.ReportOfferPurchased(type.ToString());

		FireOnCoinsChangedEvent();
		FireOnBoostersChangedEvent();
		WriteUserData();
	}

	public static int GetBonusPackagePrice(BonusPackageType type)
	{
		int result = 0;
		switch (type)
		{
			case BonusPackageType.Package1:
				result = 3200;
				break;
			case BonusPackageType.Package2:
				result = 4300;
				break;
			case BonusPackageType.Package3:
				result = 5300;
				break;
			// Any package type without its own case is priced like Package3.
			default:
				result = 5300;
				break;
		}
		return result;
	}

	public static void BuyMoves(int cost)
	{
		_userData.Coins -= cost;
		WriteUserData();
		FireOnCoinsChangedEvent();
	}

	public static void BuyEchinusSteps()
	{
		_userData.Coins -= 200;
		WriteUserData();
		FireOnCoinsChangedEvent();
	}

	public static void RestoreLives()
	{
		// Adds five lives and charges 300 coins without checking the balance.
		LivesController.Instance.IncreaseLives(5);
		_userData.Coins -= 300;
		WriteUserData();
		FireOnCoinsChangedEvent();
	}

	public static bool CheckCoins(int price)
	{
		return _userData.Coins >= price;
	}

	public static bool CheckBonus(BonusTypes type)
	{
		switch (type)
		{
			case BonusTypes.Dolphin:
				return _userData.Dolphins > 0;
			case BonusTypes.Hoop:
				return _userData.Hoops > 0;
			case BonusTypes.Tornado:
				return _userData.Tornados > 0;
		}
		return false;
	}

	#region Data

	/// <summary>
	/// The record must be read before the recalculations that use it. The daily bonus and cross
	/// promo steps may write it back, and the offer state and both level caches are then rebuilt
	/// from it.
	/// </summary>
	public static void LoadUserData()
	{
		_userData = PlayerPrefsSaver.ReadUserData();

		CalculateDailyBonus();
		CalculateCrossPromo();
		CalcualteTimeOffer();

		CalculateAvailableBonusLevel();
		CalculateUnpassedSublevel();
	}

	public static void WriteUserData()
	{
		PlayerPrefsSaver.WriteUserData(_userData);
	}

	#endregion

	public static EndBattleResult EndBattle(LevelEndData data)
	{
		BackLiveAtWin(data);
		// The life refund happens before the win is recorded by either the normal or the
		// special-season path.
		return AppController.GetInstance().SpecialMode == SpecialSeasonMode.None ? EndBattleNormal(data) : SpecialSeasonUserDataHolder.EndBattle(data);
	}

	private static void BackLiveAtWin(LevelEndData data)
	{
		if (data.IsWin)
		{
			// A win refunds one life only while the count is below 5.
			if (LivesController.Instance.GetLivesCount() < 5) // If the player has max lives, don't increment
			{
				LivesController.Instance.IncreaseLives(1);
			}
		}
	}

	private static EndBattleResult EndBattleNormal(LevelEndData data)
	{
		EndBattleResult result = new EndBattleResult();

		// Counted for every finished battle, win or loss, so offer pacing follows battles, not
		// wins.
		IncreaseOfferSessionCounter();
		if (data.IsWin)
		{
			result.levelWinData = data;
			if (data.Season == 0 && data.LevelNumber == 0)
			{
				switch (data.Type)
				{
					case LevelType.Normal:
						ReportNormalModeTutorialComplete();
						break;
					case LevelType.Jar:
						ReportJarModeTutorialComplete();
						break;
					case LevelType.Time:
						ReportTimeModeTutorialComplete();
						break;
				}
			}
			if (data.Type != LevelType.Bonus)
			{
				result.IsBonusLevel = false;

				switch (data.Type)
				{
					case LevelType.Normal:
						// A zero Score before this win marks the first normal win of the level,
						// which earns a seashell and may open the next level.
						if (_userData.Seasons[data.Season].Levels[data.LevelNumber].Score == 0)
						{
							result.IsFirstWin = true;
							int nextLevel = data.LevelNumber + 1;
							if (nextLevel < _userData.Seasons[data.Season].Levels.Length)
							{
								if (_userData.Seasons[data.Season].Levels[nextLevel].Score == 0)
								{
									result.IsNewLevel = true;
								}
							}
							else
							{
								// Winning the last level of a season opens the next season.
								// IsNewSeason is set only if that season's first level is still
								// unscored.
								int nextSeason = data.Season + 1;
								if (nextSeason < _userData.Seasons.Length)
								{
									_userData.Seasons[nextSeason].IsOpened = true;
									if (_userData.Seasons[nextSeason].Levels[0].Score == 0)
									{
										result.IsNewSeason = true;
									}
								}
							}
							result.Seashell = true;
							if (data.LevelNumber == 9 || data.LevelNumber == 19 || data.LevelNumber == 29
							    || data.LevelNumber == 39)
							{
								result.FriendSecured = true;
							}
						}
						// Best stars and best score are kept separately, so a replay can raise one
						// without the other.
						if (data.Stars > _userData.Seasons[data.Season].Levels[data.LevelNumber].Stars)
						{
							_userData.Seasons[data.Season].Levels[data.LevelNumber].Stars = data.Stars;
						}
						if (data.Points > _userData.Seasons[data.Season].Levels[data.LevelNumber].Score)
						{
							_userData.Seasons[data.Season].Levels[data.LevelNumber].Score = data.Points;
						}
						break;
					case LevelType.Jar:
						if (_userData.Seasons[data.Season].Levels[data.LevelNumber].Moves == 0)
						{
							result.Seashell = true;
						}
						// A jar win with 0 moves left is stored as 1, because Moves > 0 is what
						// marks the jar variant passed.
						if (data.Moves == 0)
						{
							data.Moves = 1;
						}
						if (data.Moves > _userData.Seasons[data.Season].Levels[data.LevelNumber].Moves)
						{
							_userData.Seasons[data.Season].Levels[data.LevelNumber].Moves = data.Moves;
						}
						break;
					case LevelType.Time:
						if (_userData.Seasons[data.Season].Levels[data.LevelNumber].Time == 0)
						{
							result.Seashell = true;
						}

						// As with moves, a time win of 0 is stored as 1 so that Time > 0 marks the
						// level passed.
						if (data.Time == 0)
						{
							data.Time = 1;
						}
						if (data.Time > _userData.Seasons[data.Season].Levels[data.LevelNumber].Time)
						{
							_userData.Seasons[data.Season].Levels[data.LevelNumber].Time = data.Time;
						}
						break;
				}
				result.SeashellCount = data.Stars;

				// The sublevel cache is recomputed, starting at the won season, only when it is
				// empty or points into that same season.
				if (_firstUnpassedSublevel.season < 0 || data.Season == _firstUnpassedSublevel.season)
				{
					CalculateUnpassedSublevel(data.Season);
				}
			}
			else
			{

				result.IsBonusLevel = true;

				// Bonus rewards are granted only on the first win, while the stored Score is 0.
				if (_userData.Seasons[data.Season].BonusLevels[data.LevelNumber].Score == 0)
				{
					result.Treasure = true;

					RewardNodeItem[] rewards = GetBonusLevelReward(data.LevelNumber);

					foreach (RewardNodeItem reward in rewards)
					{
						switch (reward.Type)
						{
							case RewardType.Coins:
								_userData.Coins += reward.Quantity;
								break;
							case RewardType.Hoop:
								_userData.Hoops += reward.Quantity;
								break;
							case RewardType.Dolphin:
								_userData.Dolphins += reward.Quantity;
								break;
							case RewardType.Tornado:
								_userData.Tornados += reward.Quantity;
								break;
							case RewardType.Steps:
								// Steps replace any pending ExtraMovesGift instead of adding to
								// it. Unlim quantities are minutes, so 30 becomes 1800 seconds.
								_userData.ExtraMovesGift = reward.Quantity;
								break;
							case RewardType.Unlim:
								LivesController.Instance.AddUnlimitedLivesPeriod(reward.Quantity * 60);
								break;
						}
					}
				}

				if (data.Points > _userData.Seasons[data.Season].BonusLevels[data.LevelNumber].Score)
				{
					_userData.Seasons[data.Season].BonusLevels[data.LevelNumber].Score = data.Points;
				}

				// Unlike the score, which keeps the best, stars, moves and time of a bonus level
				// are overwritten on each win.
				_userData.Seasons[data.Season].BonusLevels[data.LevelNumber].Stars = data.Stars;
				_userData.Seasons[data.Season].BonusLevels[data.LevelNumber].Moves = data.Moves;
				_userData.Seasons[data.Season].BonusLevels[data.LevelNumber].Time = data.Time;
			}

			// Rescans from the season of the first unpassed bonus level; -1 is clamped to 0
			// inside.
			CalculateAvailableBonusLevel(_firstUnpassedBonusLevel.season);
			WriteUserData();
		}

		// Only the first-time bonus treasure changes coins in this method, so the coins event is
		// raised just then.
		if (result.Treasure)
		{
			FireOnCoinsChangedEvent();
		}

		return result;
	}

	private static void CalculateCrossPromo()
	{
		// Both promo tokens reset once at least 1440 minutes have passed since CrossPromoTime, or
		// immediately if no time is stored. The record is written on every call.
		if (!string.IsNullOrEmpty(_userData.CrossPromoTime))
		{
			DateTime now     = DateTime.Now;
			DateTime current = DateTime.ParseExact(_userData.CrossPromoTime, "yyyy.MM.dd HH:mm:ss", null);
			TimeSpan span    = now - current;
			if (span.TotalMinutes >= 1 * 24 * 60)
			{
				_userData.CrossPromoToken       = false;
				_userData.CrossPromoGoodiesToken = false;

				_userData.CrossPromoTime = DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss");
			}
		}
		else
		{
			_userData.CrossPromoToken       = false;
			_userData.CrossPromoGoodiesToken = false;
			_userData.CrossPromoTime         = DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss");
		}

		WriteUserData();
	}

	public static void RefreshDataAfterUnpause()
	{
		CalculateDailyBonus();
		CalculateCrossPromo();
		CalcualteTimeOffer();
		// PopupReady is set in memory only; nothing here writes the record.
		_userData.PopupReady=true;
	}

	public static void StartBattle()
	{
		// With zero lives nothing happens: no life is spent and no analytics or special-season
		// hook runs.
		if (LivesController.Instance.GetLivesCount() > 0)
		{
			LivesController.Instance.DecreaseLives();
			if (AppController.GetInstance().currentLevelVersion == LevelType.Normal)
			{
				AppController.GetAnalyticsSender().IncreaseNormalModeTriesCount();
			}
			if (AppController.GetInstance().SpecialMode != SpecialSeasonMode.None)
			{
				SpecialSeasonUserDataHolder.StartBattle();
			}
		}
	}

	public static void IncreaseAttemtps()
	{
		// The counter is chosen by AppController's current season, level and version. The change
		// is not written here and is saved with the next WriteUserData.
		AppController controller = AppController.GetInstance();
		switch (controller.currentLevelVersion)
		{
			case LevelType.Normal:
				_userData.Seasons[controller.currentSeason].Levels[controller.currentLevel].NormalAttempts++;
				break;
			case LevelType.Jar:
				_userData.Seasons[controller.currentSeason].Levels[controller.currentLevel].JarAttempts++;
				break;
			case LevelType.Time:
				_userData.Seasons[controller.currentSeason].Levels[controller.currentLevel].TimeAttempts++;
				break;
			case LevelType.Bonus:
				_userData.Seasons[controller.currentSeason].BonusLevels[controller.currentLevel].NormalAttempts++;
				break;
		}
	}

	#region Date time

	public static void ResetDailyBonus()
	{
		_userData.DailyGiftToken = false;
		// Both times are set exactly 24 hours back. The strict "more than 24 hours" checks then
		// pass as soon as any further time elapses.
		_userData.DailyBonusVistTime  = (DateTime.Now - new TimeSpan(0, 24 * 60, 0)).ToString("yyyy.MM.dd HH:mm:ss");
		_userData.DailyBonusRemoteTime = (DateTime.Now - new TimeSpan(0, 24 * 60, 0)).ToString("yyyy.MM.dd HH:mm:ss");
		
		WriteUserData();
	}

	#endregion

	#region Purchase

	public static void AddPurchase(PurchaseType type)
	{
		Debug.Log(type + " purchased");
		int coins = GetCoinsFromPurchaseType(type);
		Dictionary<BonusTypes, int> boosters = GetBoostersFromPurchaseType(type);

		// An Unlimited purchase adds no coins or boosters here.
		if (type != PurchaseType.Unlimited)
		{
			_userData.Coins += coins;
			if(boosters.ContainsKey(BonusTypes.Hoop))
			{
				_userData.Hoops += boosters[BonusTypes.Hoop];
			}
			if(boosters.ContainsKey(BonusTypes.Dolphin))
			{
				_userData.Dolphins += boosters[BonusTypes.Dolphin];
			}
			if(boosters.ContainsKey(BonusTypes.Tornado))
			{
				_userData.Tornados += boosters[BonusTypes.Tornado];
			}
			WriteUserData();
			FireOnCoinsChangedEvent();
			FireOnBoostersChangedEvent();
		}
	}

	/// <summary>
	///     Execute when Facebook player login for the first time
	/// </summary>
	public static void OnSucessLoginedFirstTime()
	{
		_userData.Coins += 1000;
		WriteUserData();
		FireOnCoinsChangedEvent();
	}

	/// <summary>
	///     Execute when player watching end successfull view a video ad
	/// </summary>
	public static void GiveAdReward()
	{
		_userData.Coins += 50;
		WriteUserData();
		FireOnCoinsChangedEvent();
	}

	/// <summary>
	/// Adds the given count without a range check, so a negative value would subtract coins.
	/// </summary>
	public static void GiveAdRewardFromDailyBonusWindow(int coinsCount)
	{
		_userData.Coins += coinsCount;
		WriteUserData();
		FireOnCoinsChangedEvent();
	}

	/// <summary>
	/// Fixed packages come from the table. Other types are looked up first in offer data and then
	/// in special-season offers, where only a positive amount counts. If both give nothing, the
	/// method logs and returns 600.
	/// </summary>
	public static int GetCoinsFromPurchaseType(PurchaseType type)
	{
		switch (type)
		{
			case PurchaseType.CoinsPackage1:
				return 600;
			case PurchaseType.CoinsPackage2:
				return 1200;
			case PurchaseType.CoinsPackage3:
				return 7800;
			case PurchaseType.CoinsPackage4:
				return 26000;
			case PurchaseType.ActionFirst:
				return 2600;
			case PurchaseType.ActionSecond:
				return 4200;
			case PurchaseType.ActionVip:
				return 60000;
			case PurchaseType.Action39:
				return 8000;
			case PurchaseType.CoinsPackage5:
				return 700;
			case PurchaseType.CoinsPackage6:
				return 3500;
			case PurchaseType.CoinsPackage7:
				return 10500;
			case PurchaseType.CoinsPackage8:
				return 25000;
			case PurchaseType.Action3:
				return 700;
			case PurchaseType.Action4:
				return 3500;
			case PurchaseType.ActionVip2:
				return 25000;
			case PurchaseType.CristmasSale:
				return 5000;
			case PurchaseType.CristmasSaleBonus:
				return 5500;
			case PurchaseType.PatricOffer:
				return 4500;
			case PurchaseType.PatricOfferShared:
				return 5500;
			case PurchaseType.CoinsPackage9:
				return 7500;
			case PurchaseType.CoinsPackage10:
				return 300;
			case PurchaseType.CoinsPackage11:
				return 1600;
			case PurchaseType.CoinsPackage12:
				return 3300;
			case PurchaseType.CoinsPackage13:
				return 7000;
			case PurchaseType.CoinsPackage14:
				return 19000;
			default:
				OfferData inGameOfferData = OfferUserDataHolder.GetOfferDataForPurchaseType(type);
				if (inGameOfferData != null)
				{
					return inGameOfferData.GetCoinsForItemName(type.ToString());
				}

				int specialSeasonCoins = SpecialSeasonOfferDataHolder.GetCoinsForPurchaseType(type);
				if (specialSeasonCoins > 0)
				{
					return specialSeasonCoins;
				}

				Debug.Log("[Critical Error]: The coins for purchase is not defined");
				return 600;
		}
	}

	public static Dictionary<BonusTypes, int> GetBoostersFromPurchaseType(PurchaseType type)
	{
		// Types without offer data get an empty dictionary, so AddPurchase adds no boosters for
		// them.
		OfferData data = OfferUserDataHolder.GetOfferDataForPurchaseType(type);
		if (data != null)
		{
			return data.GetBoostersForItemName(type.ToString());
		}
		else
		{
			return new Dictionary<BonusTypes, int>();
		}
	}

	#endregion

	#region Options

	public static void LoadOptions()
	{
		Options = PlayerPrefsSaver.ReadUserOptions();
	}

	public static void SaveOptions()
	{
		PlayerPrefsSaver.WriteUserOptions(Options);
	}

	#endregion

	#region Events

	private static void FireOnCoinsChangedEvent()
	{
		if (OnCoinsChanged != null)
		{
			OnCoinsChanged();
		}
	}

	private static void FireOnBoostersChangedEvent()
	{
		if (OnBoostersChanged != null)
		{
			OnBoostersChanged();
		}
	}

	#endregion

	/// <summary>
	/// The next level is the following one in the same season. After a season's last level, it is
	/// level 0 of the next season if that season exists and is open, with the season capped at 66.
	/// Otherwise the current position is returned. Example: the last level of season 3 with season
	/// 4 closed returns season 3 and the same level, with IsLastSeason false.
	/// </summary>
	public static NextLevelData GetNextLevel(int currentSeason, int currentLevel)
	{
		NextLevelData result = new NextLevelData();
		int nextLevel = currentLevel + 1;
		if (nextLevel < _userData.Seasons[currentSeason].Levels.Length)
		{
			result.NextLevel = nextLevel;
			result.NextSeason = currentSeason;
		}
		else
		{
			int nextSeason = currentSeason + 1;
			result.IsLastSeason = nextSeason >= _userData.Seasons.Length;
			if (!result.IsLastSeason && _userData.Seasons[nextSeason].IsOpened)
			{
				result.NextLevel = 0;
				result.NextSeason = Mathf.Min(nextSeason, 66);
			}
			else
			{
				result.NextLevel = currentLevel;
				result.NextSeason = currentSeason;
			}
		}
		return result;
	}

	public static RewardNodeItem[] GetBonusLevelReward(int bonusLevelIndex)
	{
		// The index is cast to the enum. Anything outside 0..5 reaches the default case and
		// throws.
		switch ((BonusLevelsRewards)bonusLevelIndex)
		{
			case BonusLevelsRewards.Coins_100_Steps_5:
				return new[]
				{
					new RewardNodeItem {Type = RewardType.Coins, Quantity = 100},
					new RewardNodeItem {Type = RewardType.Steps, Quantity = 5}
				};
			case BonusLevelsRewards.Coins_150_Unlim_30:
				return new[]
				{
					new RewardNodeItem {Type = RewardType.Coins, Quantity = 150},
					new RewardNodeItem {Type = RewardType.Unlim, Quantity = 30}
				};
			case BonusLevelsRewards.Coins_200_Tornado_1:
				return new[]
				{
					new RewardNodeItem {Type = RewardType.Coins, Quantity = 200},
					new RewardNodeItem {Type = RewardType.Tornado, Quantity = 1}
				};
			case BonusLevelsRewards.Coins_250_Hoop_1_Unlim_60:
				return new[]
				{
					new RewardNodeItem {Type = RewardType.Coins, Quantity = 250},
					new RewardNodeItem {Type = RewardType.Hoop, Quantity = 1},
					new RewardNodeItem {Type = RewardType.Unlim, Quantity = 60}
				};
			case BonusLevelsRewards.Coins_300_Dolphin_1:
				return new[]
				{
					new RewardNodeItem {Type = RewardType.Coins, Quantity = 300},
					new RewardNodeItem {Type = RewardType.Dolphin, Quantity = 1}
				};
			case BonusLevelsRewards.Coins_500_Dolphin_1_Unlim_120:
				return new[]
				{
					new RewardNodeItem {Type = RewardType.Coins, Quantity = 500},
					new RewardNodeItem {Type = RewardType.Dolphin, Quantity = 1},
					new RewardNodeItem {Type = RewardType.Unlim, Quantity = 120}
				};
			default:
				throw new Exception("Incorrect bonus level index: " + bonusLevelIndex + ". Correct values [0..5]");
		}
	}

	public static CrossPromoShowData GetCrossPromoShowData()
	{
		return new CrossPromoShowData(_userData.PopupReady);
	}

	public static void ReportPopUpShowed()
	{
		// Changed in memory only; the record is not written here.
		_userData.PopupReady = false;
	}

	public static void ConsumeCrossPromo(CrossPromoType type)
	{
		switch (type)
		{
			case CrossPromoType.FunnyFarm:
				_userData.CrossPromoToken = true;
				break;
			case CrossPromoType.Goodies:
				_userData.CrossPromoGoodiesToken = true;
				break;
		}
		WriteUserData();
	}

	/// <summary>
	/// One-shot: returns the pending extra moves and clears them, so a second call returns 0.
	/// </summary>
	public static int ConsumeEverydayGiftMoves()
	{
		if (_userData.ExtraMovesGift > 0)
		{
			int n = _userData.ExtraMovesGift;
			_userData.ExtraMovesGift = 0;
			WriteUserData();
			return n;

		}
		return 0;
	}

	public static void OpenSeason(int season)
	{
		_userData.Seasons[season].IsOpened = true;
		WriteUserData();
	}

	/// <summary>
	/// Takes the price of a season (SEASON_PRICE coins); the caller opens the season.
	/// </summary>
	public static void PaySeasonPrice()
	{
		// Spends Constants.SEASON_PRICE without a balance check and does not open the season
		// itself.
		_userData.Coins -= Constants.SEASON_PRICE;
		WriteUserData();
		FireOnCoinsChangedEvent();
	}

	public static void ReportPurchaseForAction(float price, PurchaseType type)
	{
		// Until ActionFirst is bought, only that purchase sets the flag. Every later purchase
		// stamps SpecialActionTime.
		if (_userData.FistActionPurchased)
		{
			_userData.SpecialActionTime = DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss");
		}
		else
		{
			if (type == PurchaseType.ActionFirst)
			{
				_userData.FistActionPurchased = true;
			}
		}

		// Only these purchase types end the time-limited offer and start its 24-hour block.
		if (type == PurchaseType.Action3 || type == PurchaseType.Action4
			|| type == PurchaseType.ActionVip2
			|| type == PurchaseType.CristmasSale || type == PurchaseType.CristmasSaleBonus)
		{
			ReportOfferPurchsed();
		}

		OfferUserDataHolder.ReportOfferPurchased(type);
		SpecialSeasonOfferDataHolder.ReportOfferPurchased(type);
		// TotalPurchased feeds the offer tier thresholds of 0 and 20 used by TryStartOffers and
		// CalcualteTimeOffer.
		_userData.TotalPurchased += price;
		WriteUserData();
	}

	public static void OnQuestRewardCompleted()
	{
		_userData.Coins += 300;
		FireOnCoinsChangedEvent();
		WriteUserData();
	}

	public static void OnRequestSended()
	{
		_userData.Coins += 10;
		FireOnCoinsChangedEvent();
		WriteUserData();
	}

	public static void RefreshUserProgress(SyncHelper helper, ServerDataModel.SocialPlayerData remoteData)
	{
		helper.ChangeUserProgress(_userData, remoteData);

		// A negative syncCoins leaves the local coins unchanged, while a value of 0 or more
		// replaces them.
		if (remoteData.data.player.syncCoins >= 0)
		{
			_userData.Coins = remoteData.data.player.syncCoins;
			FireOnCoinsChangedEvent();
		}
		WriteUserData();
	}

	public static void PrepareMessage(SyncHelper sh, UserChangeType changeType, AuthenticationMessage message)
	{
		UserData data = _userData;
		sh.PrepareMessage(data, message.@params);
	}

	public static void ResetProgress()
	{
		// Creates 67 fresh seasons with only season 0 open, matching the cap of 66 used in
		// GetNextLevel. Coins and boosters are left untouched.
		_userData.Seasons = new PlayerData.Season[67];
		for (int i = 0; i < _userData.Seasons.Length; i++)
		{
			_userData.Seasons[i] = new PlayerData.Season();
			if (i == 0)
			{
				_userData.Seasons[i].IsOpened = true;
			}
		}

		_userData.TutorialSelectionComplete = false;
		_userData.TutorialNormalModeComplete = false;
		_userData.TutorialJarModeComplete = false;
		_userData.TutorialTimeModeComplete = false;
		WriteUserData();
	}

	public static void ConsumeCristmasSaleBonus()
	{
		_userData.Coins += 500;
		WriteUserData();
	}

	private static void CalculateDailyBonus()
	{
		if (!string.IsNullOrEmpty(_userData.DailyBonusVistTime))
		{
			DateTime now     = DateTime.Now;
			DateTime current = DateTime.ParseExact(_userData.DailyBonusVistTime, "yyyy.MM.dd HH:mm:ss", null);
			TimeSpan span    = now - current;
			// More than 24 hours since the stored visit clears the gift token and restamps the
			// visit. A first run only records the visit time.
			if (span.TotalMinutes > 24 * 60)
			{
				_userData.DailyGiftToken = false;
				_userData.DailyBonusVistTime  = DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss");
				WriteUserData();
			}
		}
		else
		{
			_userData.DailyBonusVistTime = DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss");
			WriteUserData();
		}
	}

	public static int GetDailyBonusNumber()
	{
		return _userData.DailyBonusNumber;
	}

	public static void ConsumeDailyBonus(RewardData data)
	{
		_userData.DailyGiftToken = true;
		// The bonus day index cycles through 0..13, so after index 13 the next one is 0.
		if (_userData.DailyBonusNumber + 1 < 14)
		{
			_userData.DailyBonusNumber++;
		}
		else
		{
			_userData.DailyBonusNumber = 0;
		}
		
		foreach (KeyValuePair<RewardType, int> pair in data.GetRewards())
		{
			switch (pair.Key)
			{
				case RewardType.Coins:
					_userData.Coins += pair.Value;
					break;
				case RewardType.Hoop:
					_userData.Hoops += pair.Value;
					break;
				case RewardType.Dolphin:
					_userData.Dolphins += pair.Value;
					break;
				case RewardType.Tornado:
					_userData.Tornados += pair.Value;
					break;
				// Steps replace any pending ExtraMovesGift, while ScratchTicket adds to the ticket
				// count.
				case RewardType.Steps:
					_userData.ExtraMovesGift = pair.Value;
					break;
				case RewardType.ScratchTicket:
					_userData.ScratchTickets += pair.Value;
					break;
			}
		}
		_userData.DailyBonusRemoteTime = DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss");
		_userData.DailyBonusVistTime  = DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss");
		WriteUserData();
		FireOnCoinsChangedEvent();
		FireOnBoostersChangedEvent();
	}

	public static bool IsDailyBonusToken()
	{
		return _userData.DailyGiftToken;
	}

	public static bool IsDailyBonusAvaliableRemote(DateTime time)
	{
		if (string.IsNullOrEmpty(_userData.DailyBonusRemoteTime))
		{
			return true;
		}
		DateTime current = DateTime.ParseExact(_userData.DailyBonusRemoteTime, "yyyy.MM.dd HH:mm:ss", null);
		// Compares against a caller-supplied time, not the local clock. A missing stamp counts as
		// available.
		TimeSpan span    = time - current;
		if (span.TotalMinutes > 24 * 60)
		{
			return true;
		}
		return false;
	}

	#region Special Seasons Offers

	public static void AddSpecialSeasonReward()
	{
		_userData.Coins   += 500;
		_userData.Hoops++;
		_userData.Dolphins++;
		_userData.Tornados++;
		FireOnCoinsChangedEvent();
		FireOnBoostersChangedEvent();
		Debug.Log("AddMarchReward");
		WriteUserData();
	}

	public static void BuyMakeWord2016OfferChip()
	{
		_userData.Coins -= 100;
		WriteUserData();
		FireOnCoinsChangedEvent();
	}

	#endregion

	#region Happy Hour

	public static string GetLastHappyHourRewardTaken()
	{
		return _userData.LastHappyHourRewardDateTime;
	}

	public static void GetHappyHourNextCountersValues(DateTime now, out int count, out int strick)
	{
		count  = _userData.HappyHourCount + 1;
		strick = GetHappyHourNextStrick(now);
	}

	/// <summary>
	/// Compares calendar days by stripping the time of day from both dates. Example: a reward on
	/// the 1st checked on the 2nd gives 1 day, so the streak grows by one. Checked on the 3rd, it
	/// gives 2 days and the streak restarts at 1. The stamp is parsed with DateTime.Parse in the
	/// current culture.
	/// </summary>
	public static int GetHappyHourNextStrick(DateTime now)
	{
		if (!string.IsNullOrEmpty(_userData.LastHappyHourRewardDateTime))
		{
			DateTime lastReward      = DateTime.Parse(_userData.LastHappyHourRewardDateTime);
			int      days            = (now.Subtract(now.TimeOfDay) - lastReward.Subtract(lastReward.TimeOfDay)).Days;
			bool     isTodayRewarded = days > 1;
			if (isTodayRewarded)
			{
				return 1;
			}
			else
			{
				return _userData.HappyHourStrick + 1;
			}
		}
		else
		{
			return 1;
		}
	}

	public static void GetHappyHourReward(int unlimitedSecondsReward, DateTime currentDateTime)
	{
		LivesController.Instance.AddUnlimitedLivesPeriod(unlimitedSecondsReward);
		_userData.HappyHourCount++;
		// The streak is computed from the previous reward stamp before it is overwritten.
		_userData.HappyHourStrick             = GetHappyHourNextStrick(currentDateTime);
		_userData.LastHappyHourRewardDateTime = currentDateTime.ToString();
		WriteUserData();
	}

	#endregion

	public static void GetLevelBoostReward(ChestCheckpointInfo checkpointInfo)
	{
		foreach (KeyValuePair<ChestRewardType, int> reward in checkpointInfo.rewards)
		{
			switch (reward.Key)
			{
				case ChestRewardType.Coins:
					_userData.Coins += reward.Value;
					break;
				case ChestRewardType.Hoop:
					_userData.Hoops += reward.Value;
					break;
				case ChestRewardType.Dolphin:
					_userData.Dolphins += reward.Value;
					break;
				case ChestRewardType.Tornado:
					_userData.Tornados += reward.Value;
					break;
				case ChestRewardType.Moves:
					// Unlike the bonus-level and daily rewards, chest moves add to the pending
					// ExtraMovesGift. No events are raised here.
					_userData.ExtraMovesGift += reward.Value;
					break;
				case ChestRewardType.Unlim:
					LivesController.Instance.AddUnlimitedLivesPeriod(reward.Value*60);
					break;
			}
		}
		WriteUserData();
	}

	public static bool CheckIsPatchNoteAvailable()
	{
		string currVersion = AppController.GetInstance().AnalyticsSender.bundle_version;

		if (_userData != null)
		{
			// Acts only the first time a new bundle version is seen. It records the version and
			// arms the reward only if season 2, level 0 is passed, so repeated calls with the same
			// version keep the earlier decision.
			if (string.IsNullOrEmpty(_userData.LastPatchNoteVersion) || !_userData.LastPatchNoteVersion.Equals(currVersion))
			{
				_userData.LastPatchNoteVersion = currVersion;
				if (IsLevelPassed(2, 0, LevelType.Normal))
				{
					_userData.PatchNoteWaitForReward = true;
				}
				else
				{
					_userData.PatchNoteWaitForReward = false;
				}
				WriteUserData();
			}
		}

		return _userData != null && _userData.PatchNoteWaitForReward;
	}

	public static void ConsumePatchNoteReward()
	{
		// Pays 700 coins and disarms the reward; CheckIsPatchNoteAvailable re-arms it only for a
		// later version.
		_userData.Coins += 700;
		_userData.PatchNoteWaitForReward = false;
		FireOnCoinsChangedEvent();
		WriteUserData();
	}
}
