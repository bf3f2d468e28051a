/*
 * Loads offer definitions from the "offers" text resource into a static dictionary keyed by offer
 * id. Each definition is paired with per-user state that is read from and written back to
 * PlayerPrefsSaver. Init must run before any other member, because _data stays null until then.
 * GetActiveOffer picks the highest-priority offer among those whose checkpoint level is passed and
 * whose timing allows it. The Report methods change user state and then save every offer's state.
 * OfferWithPurchaseData parses an offer's purchase list, and PeriodUserOfferData restarts the
 * auto-disable window after the enable gap.
 */
using System.Collections.Generic;
using JsonObject;
using UnityEngine;
using System;

public class OfferUserDataHolder
{
    #region Datas

    private const string OFFER_DATA_PATH = "offers";

    /// <summary>
    /// Keys are offer_id strings from the resource; a duplicate id makes Init throw from
    /// Dictionary.Add.
    /// </summary>
    private static Dictionary<string, CompleteOfferData> _data;

    public static void Init()
    {
        _data = new Dictionary<string, CompleteOfferData>();
        string json = Resources.Load<TextAsset>(OFFER_DATA_PATH).text;
        JSON offers = new JSON(json);
        // The same "offers" constant names both the resource file and the array key inside it.
        JSON[] offersArray = offers.ToArray<JSON>(OFFER_DATA_PATH);
        foreach (JSON jOffer in offersArray)
        {
            string offerID = jOffer.ToString("offer_id");
            CompleteOfferData offerData = new CompleteOfferData();
            offerData.OfferData = new OfferData();
            offerData.OfferData.ReadFromJson(jOffer.ToJSON("data"));
            // The definition must be parsed first, because ReadData picks the user-data type from
            // its auto-disable and auto-enable days.
            offerData.UserData = ReadData(offerID, offerData.OfferData);
            bool needWriteData = false;
            // Each call reports whether it changed state, and both always run. The data is saved
            // once if either returned true.
            if (offerData.UserData.ReportOfferVisited(offerData.OfferData))
            {
                needWriteData = true;
            }
            if (offerData.UserData.ClearOldPreviousShows(DateTime.Now, 5))
            {
                needWriteData = true;
            }
            if (needWriteData)
            {
                PlayerPrefsSaver.WriteUserOfferData(offerID, offerData.UserData);
            }
            _data.Add(offerID, offerData);
        }
    }

    /// <summary>
    /// Auto-disable days &gt; 0 with auto-enable days &gt; 0 gives PeriodUserOfferData, and
    /// auto-disable days alone give AutoDisableUserOfferData. Otherwise it is BaseUserOfferData;
    /// for example, disable 3 and enable 0 gives AutoDisableUserOfferData.
    /// </summary>
    private static BaseUserOfferData ReadData(string offerId, OfferData offerData)
    {
        if (offerData.GetAutoDisableDays() > 0)
        {
            if (offerData.GetAutoEnableDays() > 0)
            {
                return PlayerPrefsSaver.GetUserOfferData<PeriodUserOfferData>(offerId);
            } else
            {
                return PlayerPrefsSaver.GetUserOfferData<AutoDisableUserOfferData>(offerId);
            }
        }
        return PlayerPrefsSaver.GetUserOfferData<BaseUserOfferData>(offerId);
    }

    /// <summary>
    /// Records a visit for every offer, saving when it changed state, before testing availability.
    /// Only a strictly higher priority replaces the choice, so among equal priorities the first in
    /// enumeration order wins. Returns an empty string when no offer is available.
    /// </summary>
    public static string GetActiveOffer()
    {
        KeyValuePair<string, CompleteOfferData> selectedOffer = new KeyValuePair<string, CompleteOfferData>();
        bool offerSelected = false;
        foreach (var completeOfferData in _data)
        {
            if (completeOfferData.Value.UserData.ReportOfferVisited(completeOfferData.Value.OfferData))
            {
                PlayerPrefsSaver.WriteUserOfferData(completeOfferData.Key, completeOfferData.Value.UserData);
            }
            if (IsOfferAvailable(completeOfferData.Key, DateTime.Now))
            {
                if (!offerSelected || completeOfferData.Value.OfferData.GetOfferPriority() > selectedOffer.Value.OfferData.GetOfferPriority())
                {
                    offerSelected = true;
                    selectedOffer = completeOfferData;
                }
            }
        }
        return offerSelected ? selectedOffer.Key : string.Empty;
    }

    /// <summary>
    /// Unknown ids give false, because CanShowInCheckpoint rejects them before the indexer is
    /// reached.
    /// </summary>
    public static bool IsOfferAvailable(string offerId, DateTime checkTime)
    {
        bool isAvailable = CanShowInCheckpoint(offerId) && _data.ContainsKey(offerId) && _data[offerId].IsOfferAvaliable(checkTime);
        return isAvailable;
    }

    /// <summary>
    /// Marks only the first offer, in enumeration order, whose items include the enum's name. It
    /// then saves all offers' user data even when none matched.
    /// </summary>
    public static void ReportOfferPurchased(PurchaseType type)
    {
        foreach (var completeOfferData in _data)
        {
            if (completeOfferData.Value.OfferData.IsHaveItem(type.ToString()))
            {
                completeOfferData.Value.UserData.ReportOfferPurchased(completeOfferData.Value.OfferData);
                break;
            }
        }
        WriteUserData();
    }

    /// <summary>
    /// Same as the PurchaseType overload, but it matches the raw purchase name.
    /// </summary>
    public static void ReportOfferPurchased(string purchaseName)
    {
        foreach (var completeOfferData in _data)
        {
            if (completeOfferData.Value.OfferData.IsHaveItem(purchaseName))
            {
                completeOfferData.Value.UserData.ReportOfferPurchased(completeOfferData.Value.OfferData);
                break;
            }
        }
        WriteUserData();
    }

    public static void ReportOfferShowed(string offerID, DateTime date)
    {
        if (_data.ContainsKey(offerID))
        {
            _data[offerID].UserData.AddOfferShowDateTime(date);
            WriteUserData();
        }
    }

    /// <summary>
    /// Unknown ids give -1 for both level and season.
    /// </summary>
    public static void GetCheckpointLevel(string offerId, out int level, out int season)
    {
        if (_data.ContainsKey(offerId))
        {
            _data[offerId].GetCheckpointLevel(out level, out season);
        } else
        {
            level = -1;
            season = -1;
        }
    }

    private static void WriteUserData()
    {
        foreach (var completeOfferData in _data)
        {
            PlayerPrefsSaver.WriteUserOfferData(completeOfferData.Key, completeOfferData.Value.UserData);
        }
    }

    /// <summary>
    /// An offer can show only once the player has passed its checkpoint level, in its season, as a
    /// Normal level.
    /// </summary>
    public static bool CanShowInCheckpoint(string offerId)
    {
        if (_data.ContainsKey(offerId))
        {
            int level;
            int season;
            GetCheckpointLevel(offerId, out level, out season);
            return UserDataHolder.IsLevelPassed(season, level, LevelType.Normal);
        }
        return false;
    }
    #endregion

    #region Public Method

    public static bool IsOfferShared(string offerId)
    {
        if (_data.ContainsKey(offerId))
        {
            return _data[offerId].UserData.IsOfferShared;
        }

        return false;
    }

    public static void ReportOfferShared(string offerId)
    {
        if (_data.ContainsKey(offerId))
        {
            _data[offerId].UserData.IsOfferShared = true;
            WriteUserData();
        }
    }

    public static bool IsOfferPurchased(string offerId)
    {
        if (_data.ContainsKey(offerId))
        {
            return _data[offerId].UserData.IsOfferPurchased;
        }

        return false;
    }

    public static OfferData GetOfferData(string offerId)
    {
        if (_data.ContainsKey(offerId))
        {
            return _data[offerId].OfferData;
        }
        return null;
    }

    public static CompleteOfferData GetCompleteOfferData(string offerId)
    {
        if (_data.ContainsKey(offerId))
        {
            return _data[offerId];
        }
        return null;
    }

    public static OfferData GetOfferDataForPurchaseType(PurchaseType type)
    {
        foreach (var completeOfferData in _data)
        {
            // Compares ItemId with the enum's name using case-sensitive Equals; the first matching
            // offer in enumeration order wins.
            if (completeOfferData.Value.OfferData.PurchaseInfo.Exists(x => x.ItemId.Equals(type.ToString())))
            {
                return completeOfferData.Value.OfferData; 
            }
        }
        return null;
    }

    public static OfferData GetOfferDataForPurchaseName(string purchaseName)
    {
        foreach (var completeOfferData in _data)
        {
            if (completeOfferData.Value.OfferData.HasPurchaseName(purchaseName))
            {
                return completeOfferData.Value.OfferData; 
            }
        }
        return null;
    }

    /// <summary>
    /// Requires a loaded offer id; an unknown id throws KeyNotFoundException.
    /// </summary>
    public static TimeSpan GetAutoDisableTimerToEnd(string offerId)
    {
        return _data[offerId].UserData.GetAutoDisableTimerToEnd(DateTime.Now, _data[offerId].OfferData, _data[offerId].OfferData.GetAutoDisableDays(), _data[offerId].OfferData.GetAutoEnableDays());
    }

    #endregion
}

public class OfferWithPurchaseData : BaseOfferData
{
    /// <summary>
    /// Rebuilt by each ReadFromJson, so earlier entries are replaced.
    /// </summary>
    public List<OfferDataPurchaseInfo> PurchaseInfo { get; private set;}

    public override void ReadFromJson(JSON jsonObject)
    {
        base.ReadFromJson(jsonObject);
        JSON[] jPurchases = jsonObject.ToArray<JSON>("purchase_info");
        PurchaseInfo = new List<OfferDataPurchaseInfo>();
        foreach (JSON jPurchaseInfo in jPurchases)
        {
            OfferDataPurchaseInfo purchaseInfo = new OfferDataPurchaseInfo();
            purchaseInfo.ReadFromJson(jPurchaseInfo);
            PurchaseInfo.Add(purchaseInfo);
        }
    }

    /// <summary>
    /// Uses an exact, case-sensitive comparison of ItemId with the given name.
    /// </summary>
    public bool HasPurchaseName(string itemName)
    {
        foreach (OfferDataPurchaseInfo purchase in PurchaseInfo)
        {
            if (purchase.ItemId == itemName)
            {
                return true;
            }
        }
        return false;
    }
}

public class PeriodUserOfferData : AutoDisableUserOfferData
{
    /// <summary>
    /// When the base visit changes nothing, the period is restarted once the timer from start
    /// exceeds the auto-enable days. For example, 8 days against 7 resets FirstVisitTime to now and
    /// returns true, so the caller saves.
    /// </summary>
    public override bool ReportOfferVisited(OfferData data)
    {
        if (!base.ReportOfferVisited(data))
        {
            if (GetAutoDisableTimerFromStart(DateTime.Now).TotalDays > data.GetAutoEnableDays())
            {
                FirstVisitTime = DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss");
                return true;
            }
            return false;
        } else
        {
            return true;
        }
    }

    public override void ReportOfferPurchased(OfferData data)
    {
        base.ReportOfferPurchased(data);
        // Moves FirstVisitTime forward by the remaining auto-disable time plus the days timeout.
        // For example, 2 days remaining and a timeout of 5 gives now + 7 days, written in the
        // format ReportOfferVisited uses.
        FirstVisitTime = (DateTime.Now + GetAutoDisableTimerToEnd(DateTime.Now, data, data.GetAutoDisableDays(), data.GetAutoEnableDays()) + new TimeSpan(data.GetDaysTimeout(), 0, 0, 0)).ToString("yyyy.MM.dd HH:mm:ss");
    }

}
