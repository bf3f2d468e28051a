/*
 * Stamps game analytics events with device, build, level, social profile and environment data,
 * then forwards each event to every registered worker. Init must run first: it builds the worker
 * list, reads the Android id, asks the id bridge for a device token through a callback, and loads
 * or stores the install time. AddSocialData and SetSuperUser store state that AddTrackerMetadata
 * reads at send time, so they affect only later events. Counters for event ids, games, tries and
 * transactions persist in PlayerPrefs. Static fields and helpers carry transaction reasons,
 * prices, labels and level data between screens.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class AnalyticsSender : MonoBehaviour 
{


    #region PullWorkers
    /// <summary>
    /// Created by Init; SendEvent forwards each event to these workers in the order they were
    /// added, so calling SendEvent before Init fails on a null list.
    /// </summary>
    private List<IAnalyticsWorker> _workers;

    /// <summary>
    /// PlayerPrefs keys for the persistent counters; renaming a key makes existing installs start
    /// that counter again from its default.
    /// </summary>
    private const string EVENT_ID_KEY = "event_id";
    private const string GAMES_COUNT_KEY = "games_count";
    private const string NORMAL_TRIES_KEY = "normal_tries";
    private const string JAR_TRIES_KEY = "jar_tries";
    private const string TIME_TRIES_KEY = "time_tries";
    #endregion


    #region current game values
    public FieldReplayReason FReplayReason;
    #endregion

    #region Economyics

    private const string INNER_TRANSACTION_ID_KEY = "inner_transaction_id";
    private const string OUT_TRANSACTION_ID_KEY = "out_transaction_id";
    private const string VIRAL_ID_KEY = "viral_id";

    /// <summary>
    /// Holds the first-run time string, so later launches report the same install time.
    /// </summary>
    private const string INSTALL_TIME_KEY = "install_time";

    private const string CONSUMED_RES_KEY = "consumed_res";

    public static TransactionReason Reason;

    #endregion

    #region adsessions

    public static bool AdSesstionReported = false;

    #endregion



    #region deviceInfo

    /// <summary>
    /// Init calls IdBridge.Init and reads ids from it, so it must be assigned before Init runs on
    /// any player other than Windows.
    /// </summary>
    public DeviceIdBridge IdBridge;

    private string android_id;
    /// <summary>
    /// Set by OnDeviceIdToken; while it is null or empty, events fall back to
    /// SystemInfo.deviceUniqueIdentifier.
    /// </summary>
    private string device_id;
    public string bundle_version;
    private string install_time;
    #endregion


    #region SocialInfo
    /// <summary>
    /// Null until AddSocialData runs; the social fields on events are filled only once it is set.
    /// </summary>
    private SocialProfile _profile;
    private int app_friends;
    private int inv_friends;
    private int all_friends;

    #endregion


    #region GeneralAplicationInfo
    /// <summary>
    /// Chooses the environment label, "sandbox" when true and "production" otherwise.
    /// </summary>
    public bool Sandbox;
    public string EventTrackerAppAndroid;
    public string EventTrackerAppIOS;
    #endregion

    #region LevelInfo

    /// <summary>
    /// When null, AddTrackerMetadata leaves max_level unset on the event.
    /// </summary>
    public static OpenedLevelData OLevelData;

    #endregion

    /// <summary>
    /// Reported as device_root "rooted" when true and an empty string when false.
    /// </summary>
    private bool _superUser;

    /// <summary>
    /// Overwritten with the readable level number each time a non-bonus game event is stamped.
    /// </summary>
    private int prevNotBonusLevel;

    public void Init()
    {
        _workers = new List<IAnalyticsWorker>();
        // On the Windows player the list stays empty and the ids and install time stay null, so
        // events are still stamped but sent nowhere.
        if(Application.platform == RuntimePlatform.WindowsPlayer)
        {
            return;
        }
        var trackerWorker = new CustomAnalyticsWorker(new CustomWorkerAnalyticsInitData 
            {
                AndroidAppId = EventTrackerAppAndroid, 
                IosAppId = EventTrackerAppIOS
            });
        _workers.Add(trackerWorker);
        // The bridge is initialised before the Android id is read, and that id must exist before
        // the AppsFlyer worker is built with it.
        IdBridge.Init();
        android_id = IdBridge.GetAndroidID(); 
        _workers.Add(new AppsflyerAnalyticsWorker(android_id));

        // The device token arrives through OnDeviceIdToken; events sent before the callback runs
        // use the fallback identifier.
        IdBridge.Getidfv_gadid(OnDeviceIdToken);
        // The first run stores the current local time with a dotted year-month-day date and a
        // 24-hour time; every later run reads back that stored string.
        if(!PlayerPrefs.HasKey(INSTALL_TIME_KEY))
        {
            install_time = DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss");
            PlayerPrefs.SetString(INSTALL_TIME_KEY, install_time);
        }
        else
        {
            install_time = PlayerPrefs.GetString(INSTALL_TIME_KEY);
        }
    }

    public void SetSuperUser(bool superUser)
    {
        _superUser = superUser;
    }

    void OnDeviceIdToken(string id)
    {
        device_id = id;
    }

    /// <summary>
    /// Overwrites fields on the passed event in place; SendEvent calls it before any worker sees
    /// the event.
    /// </summary>
    void AddTrackerMetadata(AnalyticsEvent ev)
    {
        var app = AppController.GetInstance();

        if(Sandbox)
        {
            ev.environment = "sandbox";
        }
        else
        {
            ev.environment = "production";
        }
        if(!string.IsNullOrEmpty(device_id))
        {
            ev.idfv_gadid = device_id;    
        } 
        else
        {
            ev.idfv_gadid = SystemInfo.deviceUniqueIdentifier;
        }
        ev.android_id = android_id;
        ev.app_version = bundle_version;
        ev.device_language = Application.systemLanguage.ToString();     
        ev.device_manufacturer = SystemInfo.deviceModel;
        ev.device_model = SystemInfo.deviceModel;
        // Any reachability other than NotReachable, whether carrier data or local network, counts
        // as 1.
        ev.device_network = Application.internetReachability == NetworkReachability.NotReachable ? 0 : 1;
        // For example a 1080 by 1920 screen gives "1080x1920".
        ev.screen_resolution = Screen.width.ToString() + "x" + Screen.height.ToString();
        ev.os_version = SystemInfo.operatingSystem;
        ev.location_star_total = UserDataHolder.GetStarsForSeason(app.currentSeason);
        if(OLevelData != null)
        {
            // Worked example: OpenedSeason 2 and OpenedLevel 5 give 2 * 40 + 5 + 1 = 86.
            ev.max_level = OLevelData.OpenedSeason * 40 + OLevelData.OpenedLevel + 1;
        }
        // Game count, level and label are set only while the scene named "game" is loaded;
        // elsewhere the event keeps whatever values it already had.
        if(Application.loadedLevelName == "game")
        {
            // Creates the games counter at 1 on first use.
            ev.game_count = GetGamesCount();
            if(app.currentLevelVersion != LevelType.Bonus)
            {
                prevNotBonusLevel = app.GetCurrentReadableLevelNubmer();
                ev.level = app.GetCurrentReadableLevelNubmer();
            }
            else
            {   
                // Bonus levels report the zero-based currentLevel plus one, so currentLevel 0
                // gives level 1.
                ev.level = (app.currentLevel + 1);
                ev.level = (app.currentLevel + 1);
            }
			// These one-letter labels are what the AppsFlyer worker checks; its last-level win and
			// lose events need label "a".
			switch(app.currentLevelVersion)
			{
			case LevelType.Normal:
				ev.level_label = "a";
				break;
			case LevelType.Jar:
				ev.level_label = "b";
				break;
			case LevelType.Time:
				ev.level_label = "c";
				break;
			case LevelType.Bonus:
				ev.level_label = "s";
				break;
			default:
				ev.level_label = "z";
				break;
			}
        }
        ev.install_time = install_time;
        if(_profile != null)
        {
            ev.uid = _profile.Uid;
            ev.user_friends_app = app_friends;
            ev.user_friends_invitable = inv_friends;
            ev.user_friends_total = all_friends;
            ev.user_city_app = _profile.City;
            ev.user_age_app = _profile.Age;
            ev.user_country_app = _profile.Country;
            // Sex codes 0, 1 and 2 map to "z", "f" and "m"; any other code leaves user_gender_app
            // unchanged.
            switch(_profile.Sex)
            {
                case 0:
                ev.user_gender_app = "z";
                break;

                case 1:
                ev.user_gender_app = "f";
                break;

                case 2: 
                ev.user_gender_app = "m";
                break;
            }
        }
        if(_superUser)
        {
            ev.device_root = "rooted";
        }
        else
        {
            ev.device_root = string.Empty;
        }

        // A bonus level with no special mode gives "super " plus the one-based season, so
        // currentSeason 2 gives "super 3".
        if(app.SpecialMode == SpecialSeasonMode.None)
        {
            if(app.currentLevelVersion == LevelType.Bonus)
            {
                ev.location_mode = "super " + (app.currentSeason + 1).ToString();
            }
            else
            {
                ev.location_mode = "default";
            }
        }
        else
        {
            ev.location_mode = "special";
        }

        ev.auth_platform = AppController.GetInstance().SocialWorker.GetCurrentSocialPrefix();
    }

    /// <summary>
    /// Stores the profile and friend counts for later events; the total is the sum, so 12 in-app
    /// and 30 invitable friends give 42.
    /// </summary>
    public void AddSocialData(SocialProfile profile, int inAppFriendsCount, int invFriendsCount)
    {
        _profile = profile;
        app_friends = inAppFriendsCount;
        inv_friends = invFriendsCount;
        all_friends = app_friends + inv_friends;   
    }

    private string _socialPrefix;
    public void ChangeSocialPrefix(string prefix)
    {
        _socialPrefix = prefix;
    }

    /// <summary>
    /// The same stamped instance goes to each worker in turn.
    /// </summary>
    public void SendEvent(AnalyticsEvent @event)
    {
        AddTrackerMetadata(@event);
        foreach(var worker in _workers)
        {
            worker.SendObject(@event);
        }
    }

    #region WorkWithVariables
    /// <summary>
    /// The first call stores and returns 0; each later call returns the stored value plus one and
    /// saves it, giving 0, 1, 2 and so on.
    /// </summary>
    public int GetEventID()
    { 
        int value = 0;
        if (PlayerPrefs.HasKey(EVENT_ID_KEY))
        {
            value = PlayerPrefs.GetInt(EVENT_ID_KEY) + 1;
        }
        PlayerPrefs.SetInt(EVENT_ID_KEY, value);
        return value;
    }

    /// <summary>
    /// A missing key is written as 1 and 1 is returned; otherwise the stored value is returned
    /// unchanged.
    /// </summary>
    public int GetGamesCount()
    {
        if (PlayerPrefs.HasKey(GAMES_COUNT_KEY))
        {
            return PlayerPrefs.GetInt(GAMES_COUNT_KEY);
        }
        else
        {
            PlayerPrefs.SetInt(GAMES_COUNT_KEY, 1);
            return 1;
        }
    }
    /// <summary>
    /// On a fresh install the first call moves the counter from 1 to 2, because the getter creates
    /// it at 1.
    /// </summary>
    public void IncreaseGamesCount()
    {
        var gameCount = GetGamesCount();
        ++gameCount;
        PlayerPrefs.SetInt(GAMES_COUNT_KEY, gameCount);
    }

    /// <summary>
    /// Same pattern as the games counter: a missing key starts at 1 and is saved.
    /// </summary>
    public int GetNormalModeTriesCount()
    {
        if (PlayerPrefs.HasKey(NORMAL_TRIES_KEY))
        {
            return PlayerPrefs.GetInt(NORMAL_TRIES_KEY);
        }
        else
        {
            PlayerPrefs.SetInt(NORMAL_TRIES_KEY, 1);
            return 1;
        }

    }

    public void IncreaseNormalModeTriesCount()
    {
        int tryCount = GetNormalModeTriesCount();
        ++tryCount;
        PlayerPrefs.SetInt(NORMAL_TRIES_KEY, tryCount);
    }


    #region Economyics

    /// <summary>
    /// The transaction and viral counters all follow the same rule: a missing key is saved as 1,
    /// and the matching Increase method stores the current value plus one.
    /// </summary>
    public int GetInnerTransactionId()
    {
        if(PlayerPrefs.HasKey(INNER_TRANSACTION_ID_KEY))
        {
            return PlayerPrefs.GetInt(INNER_TRANSACTION_ID_KEY);
        }
        else
        {
            PlayerPrefs.SetInt(INNER_TRANSACTION_ID_KEY, 1);
            return 1;
        }
    }

    public void IncreaseInnerTransactionId()
    {
        var id = GetInnerTransactionId();
        ++id;
        PlayerPrefs.SetInt(INNER_TRANSACTION_ID_KEY, id);
    }

    public int GetOutTransactionId()
    {
        if(PlayerPrefs.HasKey(OUT_TRANSACTION_ID_KEY))
        {
            return PlayerPrefs.GetInt(OUT_TRANSACTION_ID_KEY);
        }
        else
        {
            PlayerPrefs.SetInt(OUT_TRANSACTION_ID_KEY, 1);
            return 1;
        }
    }

    public void IncreaseOutTransactionId()
    {
        var id = GetOutTransactionId();
        ++id;
        PlayerPrefs.SetInt(OUT_TRANSACTION_ID_KEY, id);
    }


    public int GetViralId()
    {
        if(PlayerPrefs.HasKey(VIRAL_ID_KEY))
        {
            return PlayerPrefs.GetInt(VIRAL_ID_KEY);
        }
        else
        {
            PlayerPrefs.SetInt(VIRAL_ID_KEY, 1);
            return 1;
        }
    }

    /// <summary>
    /// Increases the viral identifier by 1.
    /// </summary>
    public void IncreaseViralId()
    {
        var id = GetViralId();
        ++id;
        PlayerPrefs.SetInt(VIRAL_ID_KEY, id);
    }


    /// <summary>
    /// Unlike the other getters, a missing key returns 1 without saving it; the key first appears
    /// when IncreaseConsumeId stores 2.
    /// </summary>
    public int GetConsumeId()
    {
        if(PlayerPrefs.HasKey(CONSUMED_RES_KEY))
        {
            return PlayerPrefs.GetInt(CONSUMED_RES_KEY);
        }
        else
        {
            return 1;
        }
    }

    public void IncreaseConsumeId()
    {
        var id = GetConsumeId();
        ++id;
        PlayerPrefs.SetInt(CONSUMED_RES_KEY, id);
    }




    public static string TransactionPrevScreen = "deferred transaction";

    /// <summary>
    /// Offer data for the purchase type wins first; without it, the three listed action types give
    /// "regular offer" and every other type gives "bank".
    /// </summary>
    public static string GetTransactionStart(PurchaseType type)
    {
        OfferData targetOfferData = OfferUserDataHolder.GetOfferDataForPurchaseType(type);

        if(targetOfferData != null)
        {
            return targetOfferData.GetAnalyticsName();
        }
        else if (type == PurchaseType.Action3 || type == PurchaseType.Action4 || type == PurchaseType.ActionVip2)
        {
            return "regular offer";
        }
        else 
        {
            return "bank";
        }
    }

    
    /// <summary>
    /// Finds a TaskController in the scene and leaves the event unchanged when there is none. Time
    /// levels use the time limit and moves levels the move limit; for example a limit of 25 with a
    /// current count of 7 gives value2 18 and value4 25.
    /// </summary>
    public void ApplyTaskValues(AnalyticsEvent aEvent)
    {
        TaskController tController = GameObject.FindObjectOfType(typeof(TaskController)) as TaskController;
        if (tController != null)
        {
            var app = AppController.GetInstance();
            TaskData tData = tController.GetCurrentTask();
            if (app.currentLevelVersion == LevelType.Time)
            {
                aEvent.value2 = tData.Terms.Time - tController.GetCurrentTime();
                aEvent.value4 = tData.Terms.Time;
            }
            else
            {
                aEvent.value2 = tData.Terms.Moves - tController.GetCurrentMoves();
                aEvent.value4 = tData.Terms.Moves;
            }
        }
    }
    #endregion

    #endregion

    /// <summary>
    /// Simple and Action cost 0 coins on purpose; reasons without a case also return 0, but they
    /// log an error.
    /// </summary>
    public static int GetTransactionReasonCoinsPrice(TransactionReason reason)
    {
        switch(reason)
        {
            case TransactionReason.Hoop:
            return 300;
            case TransactionReason.Dolphin:
            return 400;
            case TransactionReason.Tornado:
            return 500;
            case TransactionReason.Lives:
            return 300;
            case TransactionReason.MakeWord:
            return 100;
            case TransactionReason.Moves:
            return 300;
            case TransactionReason.Season:
            return 750;
            case TransactionReason.Simple:
            return 0;
            case TransactionReason.Action:
            return 0;
            case TransactionReason.ScratchTicket:
            return 500;
            default:
            Debug.LogError("cannot find price for transaction reason: " + reason);
            return 0;
        }
    }

    /// <summary>
    /// Several item reasons share one label; a reason without a case logs an error and returns an
    /// empty string.
    /// </summary>
    public static string GetTransactionReasonLabel(TransactionReason reason)
    {
        switch(reason)
        {
            case TransactionReason.Hoop:
            case TransactionReason.Dolphin:
            case TransactionReason.Tornado:
            case TransactionReason.ScratchTicket:
            return "get coins for item";

            case TransactionReason.Lives:
            return "get coins for attempts";

            case TransactionReason.Moves:
            return "get coins for moves";

            case TransactionReason.Season:
            return "get coins for season unlock";

            case TransactionReason.Simple:
            return "get coins";

            case TransactionReason.UnlimitedMap:
            return "get attempts unlim - block start from map";

            case TransactionReason.UnlimitedRetry:
            return "get attempts unlim - block retry level";

            case TransactionReason.UnlimitedStore:
            return "get attempts unlim - open store click";
            
            case TransactionReason.Action:
            return "get coins by offer";

            case TransactionReason.OfferItems:
            return "get coins for items offer";

            case TransactionReason.MakeWord:
            return "get coins for word";

            default:
            Debug.LogError("cannot find label ror transaction reason: " + reason);
            return string.Empty;
        }
    }

    public static string LevelStartQuestLabel = string.Empty;
}
