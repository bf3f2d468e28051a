/*
 * Collects fixed tuning values in one place: grid and motion sizes, point values, prices and
 * restore amounts, timers, purchase amounts, language and network tables. Most members are const,
 * so their values are fixed at compile time and copied into each place that uses them. The
 * collection fields are static readonly: they are built once before first use, and only the
 * reference is fixed, so their elements can still be changed. The two restore tables are built
 * from other constants, so editing one of those prices or amounts here also changes the matching
 * table entries.
 */
using UnityEngine;
using System.Collections.Generic;

public class Constants
{
    /// <summary>
    /// FIELD_SIZE cells of CELL_SIZE each span 8 * 80 = 640 units, the same number as VIRTUAL_WIDTH
    /// below.
    /// </summary>
    public const int CELL_SIZE = 80;
    public const int ITEM_SPEED = 750;
    public const int FIELD_SIZE = 8;
    
    public const int LONG_COUNT = 4;
    public const int SUPER_LONG_COUNT = 5;

    public const int BOOT_POINTS = 5000;
    public const int FISH_POINTS = 100;
    public const int FISH_TARGET_POINTS = 500;
    public const int JAR_POINTS = 1000;
    public const int TURTLE_POINTS = 5000;
    public const int CRAB_POINTS = 25000;
    public const int OCTOPUS_POINTS = 25000;
    public const int EEL_POINTS = 3000;
    public const int EEL2_POINTS = 4000;
    public const int PACKAGE_POINTS = 1000;
    public const int LIFEBUOY_POINTS = 500;
    public const int SEAHORSE_POINTS = 20000;
    public const int PETARD_POINTS = 2000;

    public const int BONUS_PRICE_HOOP = 300;
    public const int BONUS_PRICE_DOLPHIN = 400;
    /// <summary>
    /// This value is also the cost of the Cross tier in both restore tables below, just as
    /// MOVES_PRICE is the cost of their first tier.
    /// </summary>
    public const int BONUS_PRICE_TORNADO = 500;
    public const int MOVES_PRICE = 300;
    public const int ECHINUS_STEPS_PRICE = 200;
    public const int SEAWEED_POINTS = 500;


    public const int ECHINUS_STEPS_RESTORED = 5;
    public const int MOVES_RESTORED_FOR_COINS = 5;
    /// <summary>
    /// Four tiers, traced from the constants: 300 coins restores 5 with no bonus, 500 restores 5
    /// plus Cross, 700 restores 5 plus RunFish, and BONUS_PACKAGE_HOOP_PRICE (900) restores 10 plus
    /// RunFish. Using BONUS_PACKAGE_HOOP_PRICE before its declaration compiles because it is a
    /// const.
    /// </summary>
    public static readonly AdditionalMovesController.MovesInfo[] MOVES_RESTORE_FOR_COINS = new AdditionalMovesController.MovesInfo[]
    {
        new AdditionalMovesController.MovesInfo(){cost = MOVES_PRICE, restoreValue = MOVES_RESTORED_FOR_COINS, additionalBonus = AdditionalMovesController.AdditionalBonus.None},
        new AdditionalMovesController.MovesInfo(){cost = BONUS_PRICE_TORNADO, restoreValue = MOVES_RESTORED_FOR_COINS, additionalBonus = AdditionalMovesController.AdditionalBonus.Cross},
        new AdditionalMovesController.MovesInfo(){cost = 700, restoreValue = MOVES_RESTORED_FOR_COINS, additionalBonus = AdditionalMovesController.AdditionalBonus.RunFish},
        new AdditionalMovesController.MovesInfo(){cost = BONUS_PACKAGE_HOOP_PRICE, restoreValue = MOVES_RESTORED_FOR_COINS*2, additionalBonus = AdditionalMovesController.AdditionalBonus.RunFish}
    };
    public const int MOVES_RESTORED_SPECIAL = 5;

    public const int TIME_RESTORED_FOR_COINS = 30;
    /// <summary>
    /// Same costs and bonuses as the table above, but every tier restores TIME_RESTORED_FOR_COINS
    /// (30). This includes the 900-coin tier, which restores double in the other table.
    /// </summary>
    public static readonly AdditionalMovesController.MovesInfo[] TIME_RESTORE_FOR_COINS = new AdditionalMovesController.MovesInfo[]
    {
        new AdditionalMovesController.MovesInfo(){cost = MOVES_PRICE, restoreValue = TIME_RESTORED_FOR_COINS, additionalBonus = AdditionalMovesController.AdditionalBonus.None},
        new AdditionalMovesController.MovesInfo(){cost = BONUS_PRICE_TORNADO, restoreValue = TIME_RESTORED_FOR_COINS, additionalBonus = AdditionalMovesController.AdditionalBonus.Cross},
        new AdditionalMovesController.MovesInfo(){cost = 700, restoreValue = TIME_RESTORED_FOR_COINS, additionalBonus = AdditionalMovesController.AdditionalBonus.RunFish},
        new AdditionalMovesController.MovesInfo(){cost = BONUS_PACKAGE_HOOP_PRICE, restoreValue = TIME_RESTORED_FOR_COINS, additionalBonus = AdditionalMovesController.AdditionalBonus.RunFish}
    };

    public const int ACTINIA_STARS_SIMPLE = 3;
    public const int ACTINIA_STARS_FORCED = 5;
    public const int SCRATCH_TICKET_PRICE = 500;

    public const int MOVES_REQUEST = 3;
    public const int TIME_REQUEST = 15; 
    public const int HELPER_STEPS = 3;

    public const int MAX_LIVES = 5;

    public const int FRIEND_RESTORE_LIVES = 1;
    
    public const int MAX_LEVEL_IN_SEASON = 40;
    public const int MAX_BONUS_LEVEL_COUNT = 6;
    public const int MAX_SEASON_COUNT = 67;
    public const int CONCHES_TO_BOUNS = 20;
    public const int DEFAULT_COINS = 500;
    public const int DEFAULT_HOOP_AMOUNT = 3;
    public const int DEFAULT_DOLPHIN_AMOUNT = 3;
    public const int DEFAULT_TORNADO_AMOUNT = 3;
    
    /// <summary>
    /// Multiplied out, these are 1440 and 2880 minutes, or one and two days.
    /// </summary>
    public const int GIFT_MIN_MINUTES = 60 * 24;
    public const int GIFT_MAX_MINUTES = 60 * 48;
    public const int GIFT_DAYS = 14;

    public const int CROSSPROMO_MIN_MINUTES = 60 * 24;
    public const int CROSSPROMO_MIN_LEVEL = 5;

    public const int SEASON_PRICE = 750;

    /// <summary>
    /// 60 * 24 * 3 = 4320 minutes. The maximum below is 60 * 24 * 11 = 15840.
    /// </summary>
    public const int ACTION_TIME_MINUTES = 60*24*3;
    public const int ACTION_TIME_MINUTES_MAX = 60 * 24 * 11;

    public const int ACTION_VIP_MONEY = 20;
    public const int AUTH_REWARD = 1000;
    
    /// <summary>
    /// UNLIMITED_TIME equals 24 * SECONDS_IN_HOUR, and LIVE_RESTORE_TIME is half of
    /// SECONDS_IN_HOUR. Neither is written in terms of that constant, so changing one leaves the
    /// others as they are.
    /// </summary>
    public const int LIVE_RESTORE_TIME = 1800;
    public const int UNLIMITED_TIME = 86400;

    public const int COINS_1 = 600;
    public const int COINS_2 = 1200;
    public const int COINS_3 = 7800;
    public const int COINS_4 = 26000;

    public const int ACTION_1_COINS = 2600;
    public const int ACTION_2_COINS = 4200;
    public const int ACTION_VIP = 60000;
    public const int ACTION_39 = 8000;

    public const int COINS_5 = 700;   
    public const int COINS_6 = 3500;
    public const int COINS_7 = 10500;
    public const int COINS_8 = 25000;
    public const int COINS_9 = 7500;
    public const int COINS_10 = 300;
    public const int COINS_11 = 1600;
    public const int COINS_12 = 3300;
    public const int COINS_13 = 7000;
    public const int COINS_14 = 19000;

    public const int ACTION_3 = 700;
    public const int ACTION_4 = 3500;
    public const int ACTION_VIP_2 = 25000;   


    public const int ACTION_CRISTMAS_SALE = 5000;
    public const int ACTION_CRISTMAS_SALE_SHARED = 5500;


    public const int ACTION_VALENTINE_SALE = 4000;
    public const int ACTION_VALENTINE_SALE_SHARED = 5000;

    public const int PATRIC_SALE = 4500;
    public const int PATRIC_SALE_ADD = 1000;
    public const int PATRIC_SALE_SHARED = 5500;

    public const int LIVES_PRICE = 300;
    public const int PACKAGE_1 = 3200;
    public const int PACKAGE_2 = 4300;
    public const int PACKAGE_3 = 5300;

    public const int PACKAGE_1_SIZE = 5;
    public const int PACKAGE_2_SIZE = 6;
    public const int PACKAGE_3_SIZE = 7;

    public const int PACKAGE_1_NEW = 2100;
    public const int PACKAGE_2_NEW = 2400;
    public const int PACKAGE_3_NEW = 2500;

    public const int BONUS_PACKAGE_HOOP_AMOUNT = 3;
    public const int BONUS_PACKAGE_DOLPHIN_AMOUNT = 3;
    public const int BONUS_PACKAGE_TORNADO_AMOUNT = 3;

    /// <summary>
    /// The hoop price also sets the cost of the last tier in both restore tables above.
    /// </summary>
    public const int BONUS_PACKAGE_HOOP_PRICE = 900;
    public const int BONUS_PACKAGE_DOLPHIN_PRICE = 1200;
    public const int BONUS_PACKAGE_TORNADO_PRICE = 600;

    public const int DUMMY2_SCORE = 6000;

    public const int QUEST_COINS = 300;

    public const int REQUEST_MINUTES = 60 * 24;
	public const int MAX_REQUESTS = 20;
	public const int REQUEST_COINS = 10;

    public const int PATCH_NOTE_READABLE_OPENED_LEVEL_LIMIT = 41;

    public const int TUTORIAL_HOOP = 5;
    public const int TUTORIAL_DOLPHIN = 8;
    public const int TUTORIAL_TORNADO = 12;

    public const int LEVEL_SPECIAL_OFFER = 38;


    public const string APP_LINK_FB = "https://apps.facebook.com/mermaidgame/";
    public const string APP_LINK_VK = @"http://vk.com/appYOUR_VK_APP_ID";
    public const string APP_LINK_OK = @"http://ok.ru/game/mermaid";

    public const string RATE_URL = @"market://details?id=com.brileren.Mermaid";
    public const string RATE_URL_IOS = @"itms-apps://itunes.apple.com/app/idYOUR_APPLE_APP_ID";
    public const string APPLE_APP_ID = @"YOUR_APPLE_APP_ID";
    public const string APP_UPDATE_ANDROID_MARKET_LINK = @"https://play.google.com/store/apps/details?id=com.brileren.Mermaid&referrer=utm_source%3Dcp_gp%26utm_campaign%3Dupdate-new-version%26utm_medium%3Dcrosspromo";
    public const string APP_UPDATE_IOS_MARKET_LINK = @"https://itunes.apple.com/app/apple-store/idYOUR_APPLE_APP_ID?pt=YOUR_PROVIDER_TOKEN&mt=8&ct=cp_mob2mob_update-new-version";

    public const string EngCollectionName = "Eng";
    public const string RusCollectionName = "Ru";

    public const int AD_SESSIONS = 3;
    public const float AD_WINDOW_DELAY = 0.5f;
    public const int AD_REWARD = 50;

    public const int AD_LOADING_DELAY = 10;

    public const int AD_AUTOREQUESTS_LIMIT = 5;

#region AdIds
    
    public const string AD_ID_ANDROID = "YOUR_ADMOB_AD_UNIT_ID_ANDROID";
    public const string AD_ID_IOS = "YOUR_ADMOB_AD_UNIT_ID_IOS";
#endregion

    public const int APP_REQUEST_TIMEOUT = 24;

    /// <summary>
    /// Twelve entries. Because readonly fixes only the reference, code can still add or remove
    /// languages, and every reader sees the change.
    /// </summary>
    public static readonly List<LangType> AVALIABLE_LANGUAGES = new List<LangType>()
    {
        LangType.RU, LangType.EN, LangType.CN, LangType.DE, LangType.ES, LangType.PT, LangType.FR, LangType.JP, LangType.IT, LangType.TR, LangType.KR, LangType.AR
    };

    public const int LIVES_REQUEST_LIMIT = 5;
    public const int OFFER_SESSION = 3;
    public const int OFFER_TIMEOUT = 24;
    public const int MAX_OFFER_TIMER = 3600;

    public const int OFFER_GAMES_COUNT = 3;

    public const int SPECIAL_SEASON_LEVELS = 5;
    public const int SPECIAL_SEASON_TIMER_DAYS = 3;
    public const int SPECIAL_SEASON_MOTIVATION_TIMER = 1;
    public const int SPECIAL_SEASON_MOTIVATION_CLOSE_TIME = 4;
    public const int SPECIAL_SEASON_COINS_REWARD = 500;
    public const int SPECIAL_SEASON_BOOSTER_REWARD = 1;
    /// <summary>
    /// KeyValuePair is a struct with read-only properties, so unlike the collections here, this
    /// pair cannot be altered after initialization.
    /// </summary>
    public static readonly KeyValuePair<SpecialSeasonMode, string> SPECIAL_SEASON_MODE = new KeyValuePair<SpecialSeasonMode, string>(SpecialSeasonMode.Lily2016, "turtleLily");

    public const int MAKE_WORD_OPEN_CHIP_PRICE = 100;

    /// <summary>
    /// Custom DateTime format with a four-digit year, dots between the date parts and a 24-hour
    /// clock (HH). Exact parsing with it accepts only this layout.
    /// </summary>
    public const string TIME_PATTERN = "yyyy.MM.dd HH:mm:ss";

	/// <summary>
	/// Seven names in alphabetical order. Inserting a name shifts the index of each later one.
	/// </summary>
	public static readonly string[] COLOR_NAMES = {"blue", "green", "orange", "purple", "red", "white", "yellow" };

    public const float VIRTUAL_HEIGHT = 960f;
    public const float VIRTUAL_WIDTH = 640f;
    /// <summary>
    /// Evaluated at compile time from the two floats: 960 / 640 = 1.5. The ratio is height over
    /// width, so a layout taller than it is wide gives a value above 1.
    /// </summary>
    public const float VIRTUAL_ASPECT_RATIO = VIRTUAL_HEIGHT / VIRTUAL_WIDTH;

    public const int MINUTES_IN_HOUR = 60;
    public const int SECONDS_IN_MINUTE = 60;
    /// <summary>
    /// Written as 60 * 60 rather than built from the two constants above, so the three stay
    /// consistent only by hand.
    /// </summary>
    public const int SECONDS_IN_HOUR = 60 * 60;
    
    /// <summary>
    /// Display names for three network types. The indexer throws KeyNotFoundException for any other
    /// key, while TryGetValue returns false.
    /// </summary>
    public static readonly Dictionary<SocialNetworkType, string> NETWORK_NAMES = new Dictionary<SocialNetworkType, string> { { SocialNetworkType.Facebook, "Facebook" }, { SocialNetworkType.VK, "VK.com" }, { SocialNetworkType.OK, "OK.ru" } };

}
