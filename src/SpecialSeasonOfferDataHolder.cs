/*
 * Static registry of special-season offers keyed by offer_id, built by Init from a Resources JSON
 * file. Init keeps only active offers, loads each offer's saved user data, refreshes its start
 * time and writes it back when changed. The other members look up the available offer, elapsed and
 * remaining time, config and coin rewards, and record purchases. Init must run first, since _data
 * is null until then.
 */
using System.Collections.Generic;
using JsonObject;
using UnityEngine;


public class SpecialSeasonOfferDataHolder
{
    private const string OFFER_DATA_PATH = "SpecialSeasons/offers";
    private static Dictionary<string, SpecialSeasonCompleteOfferData> _data;
    /// <summary>
    /// IsLevelReplaysReady is true only on even values, so with the starting value of 1 it stays
    /// false until the counter changes.
    /// </summary>
    public static int LevelReplays = 1;

    public static void Init()
    {
        _data = new Dictionary<string, SpecialSeasonCompleteOfferData>();
        var dataJson = Resources.Load<TextAsset>(OFFER_DATA_PATH).text;
        var jsonData = new JSON(dataJson);

        // Expects an "offers" array whose entries each hold an offer_id and a data object.
        var offerArray = jsonData.ToArray<JSON>("offers");

        foreach (var item in offerArray)
        {
            var type = item.ToString("offer_id");
            var data = new SpecialSeasonOfferData();
            data.ReadFromJson(item.ToJSON("data"));
            if (data.Active)
            {
                var userdata = PlayerPrefsSaver.ReadSpecialSeasonOfferData(type);
                var completedata = new SpecialSeasonCompleteOfferData();
                completedata.OfferData = data;
                completedata.UserData = userdata;
                var refresh = completedata.RefreshOfferData();

                if (refresh)
                {
                    PlayerPrefsSaver.WriteSpecialSeasonOfferUserData(type,completedata.UserData);
                }

                // Add throws when two active entries share an offer_id.
                _data.Add(type, completedata);
            }
        }
    }

    public static string GetActiveOffer()
    {
        // Returns the first available offer in dictionary enumeration order, or an empty string
        // when none is available.
        foreach (var val in _data)
        {
            if (val.Value.IsOfferAvaliable())
            {
                return val.Key;
            }
        }
        return string.Empty;
    }

    public static void ReportOfferPurchased(PurchaseType type)
    {
        var name = type.ToString();
        // Every offer that lists this purchase name has its start pushed forward and saved, not
        // just the first.
        foreach (var val in _data)
        {
            if (val.Value.OfferData.HasPurchaseName(name))
            {
                val.Value.ReportOfferPurchased();
                PlayerPrefsSaver.WriteSpecialSeasonOfferUserData(val.Key, val.Value.UserData);
            }
        }
    }

    public static bool IsLevelReplaysReady()
    {
        return LevelReplays%2 == 0;
    }

    /// <summary>
    /// Elapsed time since the start, which is negative while a post-purchase start lies in the
    /// future.
    /// </summary>
    public static bool GetTimerForOffer(string offerId, out System.TimeSpan span)
    {
        if (_data.ContainsKey(offerId) && !string.IsNullOrEmpty(_data[offerId].UserData.OfferStartTime))
        {
            span = _data[offerId].UserData.GetTimerFromStartTime();
            return true;
        }
        span = new System.TimeSpan();
        return false;
    }

    public static bool GetTimerForOfferEnds(string offerId, out System.TimeSpan span)
    {
        if (_data.ContainsKey(offerId) && !string.IsNullOrEmpty(_data[offerId].UserData.OfferStartTime))
        {
            return _data[offerId].GetToEndTimer(out span);
        }
        span = new System.TimeSpan();
        return false;
    }

    public static SpecialSeasonOfferData GetOfferData(string offerId)
    {
        if (_data.ContainsKey(offerId))
        {
            return _data[offerId].OfferData;
        }
        return null;
    }

    /// <summary>
    /// Uses the first offer listing the enum name and the first PurchaseInfo entry whose ItemId
    /// matches it; returns 0 when there is no match.
    /// </summary>
    public static int GetCoinsForPurchaseType(PurchaseType type)
    {
        var name = type.ToString();
        foreach (var val in _data)
        {
            if (val.Value.OfferData.HasPurchaseName(name))
            {
                foreach (var info in val.Value.OfferData.PurchaseInfo)
                {
                    if (info.ItemId == name)
                    {
                        return info.Coins;
                    }
                }
            }
        }
        return 0;
    }
}
