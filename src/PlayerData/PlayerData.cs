/*
 * Holds the player's saved state: counters, reward timestamps, tutorial flags and per-level
 * progress across 67 seasons. The state round-trips through a JSON string. ToJsonString builds one
 * object whose "seasons" array nests each Season's "levels" and "bonus_levels" arrays of Level
 * objects. ReadFormJson walks the same keys back into an existing instance. Because it writes into
 * the Season and Level objects the constructor already allocated, a UserData must be constructed
 * before it is read, and seasons missing from the JSON keep their constructor defaults.
 */
using UnityEngine;
using JsonObject;

public class UserData {

	/// <summary>
	/// Fixed at 67 entries by the constructor; ReadFormJson fills entries in place and never
	/// resizes the array.
	/// </summary>
	public PlayerData.Season[] Seasons;

	public int Hoops;
	public int Dolphins;
	public int Tornados;
	public int Coins;
	public int DayGift;
	/// <summary>
	/// Time fields are kept as plain strings and are not parsed anywhere in this class; the
	/// constructor fills SpecialActionTime using TIME_PATTERN.
	/// </summary>
	public string DailyBonusVistTime;
	public string CrossPromoTime;
	public string SpecialActionTime;

	public bool FistActionPurchased;
	public bool DailyGiftToken;
	public bool CrossPromoToken;

	public bool TutorialSelectionComplete;
	public bool TutorialNormalModeComplete;
	public bool TutorialJarModeComplete;
	public bool TutorialTimeModeComplete;

	public float TotalPurchased;

	public int ExtraMovesGift;

	public bool CrossPromoGoodiesToken;

	public string PrevOfferStartTime;
	public string LastOfferPurchaseTime;

	public int DailyBonusNumber;
	public string DailyBonusRemoteTime;

	public int ScratchTickets;

	public string LastHappyHourRewardDateTime;
	public int HappyHourCount;
	public int HappyHourStrick;

	public string LastPatchNoteVersion;
	public bool PatchNoteWaitForReward;
	
	/// <summary>
	/// Neither JSON method reads or writes this flag, so every instance starts with it set to true,
	/// including one that was just loaded.
	/// </summary>
	public bool PopupReady = true;

	private const string LIVES_KEY = "lives";
	private const string UNLIMITED_KEY = "unlimited";

	private const string SEASONS_KEY = "seasons";

	private const string COINS_KEY = "coins";

	private const string HOOP_KEY = "hoops";
	private const string DOLPHINS_KEY = "dolphins";
	private const string TORNADOS_KEY = "tornados";

	private const string VISIT_TIME_KEY = "visit_time";
	private const string CROSSPROMO_TIME_KEY = "crosspromo_time";
	private const string DAY_GIFT_KEY = "day_gift";

	private const string GIFT_TOKEN_KEY = "gift_token";
	private const string CROSSPROMO_TOKEN_KEY = "crosspromo_token";

	private const string EXTRA_MOVES_GIFT_KEY = "extra_moves_gift";

	private const string ACTION_TIME_KEY = "special_action_time";

	private const string FIRST_ACTION_PURCHASED_KEY = "frist_action_purchased";
	private const string TOTAL_PURCHASED_KEY = "total_purchased";
	
	/// <summary>
	/// Same format the constructor uses for SpecialActionTime; for example, it yields text like
	/// "2020.01.31 18:05:09".
	/// </summary>
	public const string TIME_PATTERN = "yyyy.MM.dd HH:mm:ss";

	private const string TUTORIAL_SELECTION_COMPLETE_KEY = "tutorial_selection";
	private const string TUTORIAL_NORMAL_MODE_COMPLETE_KEY = "tutorial_normal";
	private const string TUTORIAL_JAR_MODE_COMPLETE_KEY = "tutorial_jar";
	private const string TUTORIAL_TIME_MODE_COMPLETE_KEY = "tutorial_time";

	private const string CROSSPROMO_GOODIES_TOKEN_KEY = "crosspromo_goodies_token";

	private const string PREV_OFFER_START = "prev_offer_time";
	private const string LAST_OFFER_PURCHASE_TIME = "last_offer_purchase_time";

	private const string DAILY_BONUS_NUMBER = "daily_bonus_number";
	private const string DAILY_BONUS_REMOTE_TIME = "daily_bonus_remote_time";

	private const string SCRATCH_TICKETS_KEY = "scratch_tickets";

	private const string LAST_HAPPY_HOUR_REWARD_TIME = "last_happy_hour_reward_time";
	private const string HAPPY_HOUR_COUNT = "happy_hour_count";
	private const string HAPPY_HOUR_STRICK = "happy_hour_strick";

	private const string LAST_PATCH_NOTE_VERSION = "last_patch_note_version";
	private const string PATCH_NOTE_WAIT_FOR_REWARD = "patch_note_wait_for_reward";

	/// <summary>
	/// Fresh-player defaults: 500 coins, 3 of each booster and 1 scratch ticket. Every season and
	/// level object is allocated up front, so later code can index into them without null checks.
	/// </summary>
	public UserData()
	{
		this.Hoops = 3;
		this.Dolphins = 3;
		this.Tornados = 3;

		DailyBonusVistTime = string.Empty;
		SpecialActionTime = System.DateTime.Now.ToString(TIME_PATTERN);
		ExtraMovesGift = 0;

		Seasons = new PlayerData.Season[67];

		Coins = 500;

		DayGift = 0;

		CrossPromoToken = false;
		CrossPromoTime = string.Empty;

		// Only season 0 starts opened. SyncHelper.ChangeUserProgress opens the others as progress
		// is merged.
		for (int i = 0; i < Seasons.Length; i++)
		{
			Seasons[i] = new PlayerData.Season();
			if (i == 0) Seasons[i].IsOpened = true;
		}
		ScratchTickets = 1;
	}
	
	/// <summary>
	/// Overwrites every persisted field from the JSON text. Seasons are updated in place rather
	/// than replaced.
	/// </summary>
	public void ReadFormJson(string inputJson)
	{
		JsonObject.JSON jsonObject = new JSON(inputJson);
		
		Coins = jsonObject.ToInt(COINS_KEY);
		
		// A stored coin count below zero is loaded as 0; for example, -20 becomes 0.
		if (Coins <= 0)
			Coins = 0;

		DailyBonusVistTime = jsonObject.ToString(VISIT_TIME_KEY);
		CrossPromoTime = jsonObject.ToString(CROSSPROMO_TIME_KEY);

		Hoops = jsonObject.ToInt(HOOP_KEY);
		Dolphins = jsonObject.ToInt(DOLPHINS_KEY);
		Tornados = jsonObject.ToInt(TORNADOS_KEY);
		
		DayGift = jsonObject.ToInt(DAY_GIFT_KEY);

		DailyGiftToken = jsonObject.ToBoolean(GIFT_TOKEN_KEY);
		CrossPromoToken = jsonObject.ToBoolean(CROSSPROMO_TOKEN_KEY);

		SpecialActionTime = jsonObject.ToString(ACTION_TIME_KEY);

		ExtraMovesGift = jsonObject.ToInt(EXTRA_MOVES_GIFT_KEY);

		FistActionPurchased = jsonObject.ToBoolean(FIRST_ACTION_PURCHASED_KEY);
		TotalPurchased = jsonObject.ToFloat(TOTAL_PURCHASED_KEY);
		
		TutorialSelectionComplete = jsonObject.ToBoolean(TUTORIAL_SELECTION_COMPLETE_KEY);
		TutorialNormalModeComplete = jsonObject.ToBoolean(TUTORIAL_NORMAL_MODE_COMPLETE_KEY);
		TutorialJarModeComplete = jsonObject.ToBoolean(TUTORIAL_JAR_MODE_COMPLETE_KEY);
		TutorialTimeModeComplete = jsonObject.ToBoolean(TUTORIAL_TIME_MODE_COMPLETE_KEY);

		PrevOfferStartTime = jsonObject.ToString(PREV_OFFER_START);
		LastOfferPurchaseTime = jsonObject.ToString(LAST_OFFER_PURCHASE_TIME);


		JSON[] seasons = jsonObject.ToArray<JSON>(SEASONS_KEY);

		// Entries beyond the 67 allocated seasons are ignored. If the JSON has fewer, for example
		// 10, seasons 10 to 66 keep their current values.
		for (int i = 0; i < seasons.Length; i++)
		{
			if (i + 1 > Seasons.Length) break;
			Seasons[i].ReadFormJson(seasons[i]);
		}

		CrossPromoGoodiesToken = jsonObject.ToBoolean(CROSSPROMO_GOODIES_TOKEN_KEY);
		
		DailyBonusNumber = jsonObject.ToInt(DAILY_BONUS_NUMBER);
		DailyBonusRemoteTime = jsonObject.ToString(DAILY_BONUS_REMOTE_TIME);

		// When indexing the key returns null, the constructor's default of 1 ticket is used
		// instead of reading the key.
		if (jsonObject[SCRATCH_TICKETS_KEY] == null)
		{
			ScratchTickets = 1;
		}
		else
		{
			ScratchTickets = jsonObject.ToInt(SCRATCH_TICKETS_KEY);
		}

		LastHappyHourRewardDateTime = jsonObject.ToString(LAST_HAPPY_HOUR_REWARD_TIME);
		HappyHourCount = jsonObject.ToInt(HAPPY_HOUR_COUNT); 
		HappyHourStrick = jsonObject.ToInt(HAPPY_HOUR_STRICK);

		LastPatchNoteVersion = jsonObject.ToString(LAST_PATCH_NOTE_VERSION);
		PatchNoteWaitForReward = jsonObject.ToBoolean(PATCH_NOTE_WAIT_FOR_REWARD);
	}
	
	/// <summary>
	/// Writes the same keys that ReadFormJson reads, plus every season with all 40 levels and 6
	/// bonus levels, even those with no progress.
	/// </summary>
	public string ToJsonString()
	{
		JsonObject.JSON jsonObject = new JSON();
		
		JsonObject.JSON[] seasons = new JSON[Seasons.Length];
		for (int i = 0; i < Seasons.Length; i++)
		{
			seasons[i] = Seasons[i].ToJsonObject();
		}
		
		jsonObject.fields.Add(SEASONS_KEY, seasons);
		
		jsonObject.fields.Add(COINS_KEY, Coins);
		
		jsonObject.fields.Add(HOOP_KEY, Hoops);
		jsonObject.fields.Add(DOLPHINS_KEY, Dolphins);
		jsonObject.fields.Add(TORNADOS_KEY, Tornados);
		
		jsonObject.fields.Add(VISIT_TIME_KEY, DailyBonusVistTime);
		jsonObject.fields.Add(CROSSPROMO_TIME_KEY, CrossPromoTime);

		jsonObject.fields.Add(DAY_GIFT_KEY, DayGift);

		jsonObject.fields.Add(GIFT_TOKEN_KEY, DailyGiftToken);
		jsonObject.fields.Add(CROSSPROMO_TOKEN_KEY, CrossPromoToken);

		jsonObject.fields.Add(EXTRA_MOVES_GIFT_KEY, ExtraMovesGift);

		jsonObject.fields.Add(ACTION_TIME_KEY, SpecialActionTime);

		jsonObject.fields.Add(FIRST_ACTION_PURCHASED_KEY, FistActionPurchased);
		jsonObject.fields.Add(TOTAL_PURCHASED_KEY, TotalPurchased);

		jsonObject.fields.Add(TUTORIAL_SELECTION_COMPLETE_KEY, TutorialSelectionComplete);
		jsonObject.fields.Add(TUTORIAL_NORMAL_MODE_COMPLETE_KEY, TutorialNormalModeComplete);
		jsonObject.fields.Add(TUTORIAL_JAR_MODE_COMPLETE_KEY, TutorialJarModeComplete);
		jsonObject.fields.Add(TUTORIAL_TIME_MODE_COMPLETE_KEY, TutorialTimeModeComplete);

		jsonObject.fields.Add(CROSSPROMO_GOODIES_TOKEN_KEY, CrossPromoGoodiesToken);

		jsonObject.fields.Add(LAST_OFFER_PURCHASE_TIME, LastOfferPurchaseTime);
		jsonObject.fields.Add(PREV_OFFER_START, PrevOfferStartTime);

		jsonObject.fields.Add(DAILY_BONUS_NUMBER, DailyBonusNumber);
		jsonObject.fields.Add(DAILY_BONUS_REMOTE_TIME, DailyBonusRemoteTime);

		jsonObject.fields.Add(SCRATCH_TICKETS_KEY, ScratchTickets);

		jsonObject.fields.Add(LAST_HAPPY_HOUR_REWARD_TIME, LastHappyHourRewardDateTime);
		jsonObject.fields.Add(HAPPY_HOUR_COUNT, HappyHourCount); 
		jsonObject.fields.Add(HAPPY_HOUR_STRICK, HappyHourStrick);

		jsonObject.fields.Add(LAST_PATCH_NOTE_VERSION, LastPatchNoteVersion);
		jsonObject.fields.Add(PATCH_NOTE_WAIT_FOR_REWARD, PatchNoteWaitForReward);
		
		return jsonObject.serialized;
	}

}

namespace PlayerData {
	/// <summary>
	/// One season's progress. It has 40 regular and 6 bonus levels, allocated in the constructor,
	/// plus whether the season is opened.
	/// </summary>
	public class Season
	{
		public Level[] Levels;
		public Level[] BonusLevels;

		public bool IsOpened;
			
		private const string LEVELS_KEY = "levels";
		private const string BONUS_LEVELS_KEY = "bonus_levels";

		private const string OPENED_KEY = "is_opened";
		private const string PAID_KEY = "is_paid";

		public Season()
		{
			Levels = new Level[40];

			BonusLevels = new Level[6];

			for (int i = 0; i < Levels.Length; i++)
			{
				Levels[i] = new Level();
			}

			for (int i = 0; i < BonusLevels.Length; i++)
			{
				BonusLevels[i] = new Level();
			}
		}

		/// <summary>
		/// Reads level entries by position into the pre-allocated Level objects. Levels beyond the
		/// JSON array's length keep their current values.
		/// </summary>
		public void ReadFormJson(JsonObject.JSON inputJson)
		{
			JsonObject.JSON[] levels = inputJson.ToArray<JSON>(LEVELS_KEY);
			JsonObject.JSON[] bonusLevels = inputJson.ToArray<JSON>(BONUS_LEVELS_KEY);

			for(int i = 0; i < levels.Length; i++)
			{
				Levels[i].ReadFromJsonObject(levels[i]);
			}

			for (int i = 0; i < bonusLevels.Length; i++)
			{
				BonusLevels[i].ReadFromJsonObject(bonusLevels[i]);
			}

			// Read after the level arrays and independent of them.
			IsOpened = inputJson.ToBoolean(OPENED_KEY);
		}

		/// <summary>
		/// Produces the object that UserData.ToJsonString places in its "seasons" array and that
		/// ReadFormJson later consumes.
		/// </summary>
		public JsonObject.JSON ToJsonObject()
		{
			JsonObject.JSON jsonObject = new JSON();

			JsonObject.JSON[] levels = new JSON[Levels.Length];
			JsonObject.JSON[] bonusLevels = new JSON[BonusLevels.Length];

			for (int i = 0; i < Levels.Length; i++)
			{
				levels[i] = Levels[i].ToJsonObject();
			}

			for (int i = 0; i < BonusLevels.Length; i++)
			{
				bonusLevels[i] = BonusLevels[i].ToJsonObject();
			}

			jsonObject.fields.Add(OPENED_KEY, IsOpened);
			jsonObject.fields.Add(LEVELS_KEY, levels);
			jsonObject.fields.Add(BONUS_LEVELS_KEY, bonusLevels);

			return jsonObject;
		}
	}


	/// <summary>
	/// Best results and attempt counts for one level. All fields start at 0, and SyncHelper treats
	/// a level with no positive moves, stars, time or score as having no progress.
	/// </summary>
	public class Level
	{
		public int Moves;
		public int Score;
		public int Time;
		public int Stars;
		
		private const string MOVES_KEY = "moves";
		private const string SCORE_KEY = "score";
		private const string STARS_KEY = "stars";
		private const string TIME_KEY = "time";

		private const string NORMAL_ATTEMPTS_KEY = "normal_att";
		private const string JAR_ATTEMPTS_KEY = "jar_att";
		private const string TIME_ATTEMPTS_KEY = "time_att";

		public int NormalAttempts;
		public int JarAttempts;
		public int TimeAttempts;

		public Level()
		{

		}
		
		public JsonObject.JSON ToJsonObject()
		{
			JsonObject.JSON jsonObject = new JSON();
			
			jsonObject.fields.Add(MOVES_KEY, Moves);
			jsonObject.fields.Add(SCORE_KEY, Score);
			jsonObject.fields.Add(STARS_KEY, Stars);
			jsonObject.fields.Add(TIME_KEY, Time);
			jsonObject.fields.Add(NORMAL_ATTEMPTS_KEY, NormalAttempts);
			jsonObject.fields.Add(JAR_ATTEMPTS_KEY, JarAttempts);
			jsonObject.fields.Add(TIME_ATTEMPTS_KEY, TimeAttempts);
			
			return jsonObject;
		}
		
		/// <summary>
		/// Each of the seven fields is read under the same key that ToJsonObject writes.
		/// </summary>
		public void ReadFromJsonObject(JsonObject.JSON jsonObject)
		{
			Moves = jsonObject.ToInt(MOVES_KEY);
			Score = jsonObject.ToInt(SCORE_KEY);
			Stars = jsonObject.ToInt(STARS_KEY);
			Time = jsonObject.ToInt(TIME_KEY);

			NormalAttempts = jsonObject.ToInt(NORMAL_ATTEMPTS_KEY);
			JarAttempts = jsonObject.ToInt(JAR_ATTEMPTS_KEY);
			TimeAttempts = jsonObject.ToInt(TIME_ATTEMPTS_KEY);
		}

		/// <summary>
		/// Sum of the three attempt counters; for example, 2 + 1 + 4 gives 7.
		/// </summary>
		public int GetTotalAttempts()
		{
			return NormalAttempts + JarAttempts + TimeAttempts;
		}
	}
}
