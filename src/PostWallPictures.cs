/*
 * Resolves the picture used in social wall posts. VK gets fixed photo ids, or for seafriends an id
 * from a table loaded by Init. Other networks get URLs built from patterns with a language folder
 * of "ru" when the current language is RU and "en" otherwise. Init must run before VK seafriend
 * lookups can find table entries; until then they return the dummy photo.
 */
using System.Collections.Generic;
using UnityEngine;

public class PostWallPictures {
    //picture pattern for Seafriends
    private const string SEAFRIEND_PATTERN_FB = "http://static-cdn.example/storage/social/{0}/{1}.jpg";
    private const string LEVEL_COMPETE_PATTERN_FB = "http://static-cdn.example/storage/social/{0}/level.jpg";
    private const string CHAMPION_PATTERN_FB = "http://static-cdn.example/storage/social/{0}/champion.jpg";
    private const string CHEST_PATTERN_FB = "http://static-cdn.example/storage/social/{0}/chest.jpg";
    private const string CRISTMAS_SALE_PATTERN = "http://static-cdn.example/storage/social/{0}/newyearaction_2.jpg";
    private const string MARCH_PATTERN = "http://static-cdn.example/game/storage/social/{0}/mermaid_comb.png?v=1";
    private const string LILY_PATTERN = "http://static-cdn.example/storage/social/{0}/turtleLily.jpg";
    public const string OFFER_SHARE = "https://mobile-cdn.example/post/offer_share.png";

    private const string LEVEL_COMPLETE_VK = "photo-71036477_328664191";
    private const string CHAMPION_VK = "photo-71036477_328664193";
    private const string CHEST_VK = "photo-71036477_328664190";
    private const string CRISTMAS_SALE_VK = "photo-71036477_391691336";
    private const string MARCH_VK = "photo-71036477_406557548";
    private const string LILY_VK = "photo-71036477_416078387";
    //dummy for seafriend picture (if can't find in ds)
    public const string VK_SEAFRIEND_DUMMY = "photo-71036477_328664170";

    public const string OK_COMMON_SHARE = "https://mobile-cdn.example/post/offer_share.png";

    private const string VK_POST_PATH = "vk_post_wall";

    /// <summary>
    /// Stays null until Init. Calling Init again replaces it with a fresh dictionary.
    /// </summary>
    private static Dictionary<string, string> SeafriendsVk;

    public static void Init() {
        SeafriendsVk = new Dictionary<string, string>();

        string txt = Resources.Load<TextAsset>(VK_POST_PATH).text;
        // Splits only on '\n', so any '\r' stays at the end of the last field on its line.
        string[] lines = txt.Split(new[]{'\n'}, System.StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < lines.Length; i++) {
            string[] items = lines[i].Split(new[] {';'}, System.StringSplitOptions.RemoveEmptyEntries);
            // Lines with fewer than two non-empty fields are skipped, and extra fields are
            // ignored. For example, "A1;photo-1_2" maps "A1" to "photo-1_2". Dictionary.Add throws
            // if a key repeats.
            if (items.Length > 1) {
                SeafriendsVk.Add(items[0], items[1]);
            }
        }
    }

    /// <summary>
    /// Getting picture uri for specified seafriend
    /// </summary>
    /// <returns>picture uri</returns>
    /// <param name="season">season</param>
    /// <param name="level">seafriend's level</param>
    public static string GetSeafriendPicture(int season, int level, SocialNetworkType type) {
        // VK looks the id up in the loaded table. Every other network builds a URL from it.
        string seafriendId = SeafriendType.GetSeafriendId(season, level);
        if (type == SocialNetworkType.VK) {
            return GetVkSeafriend(seafriendId);
        } else {
            return GetDefaultSeafriend(seafriendId);
        }
    }

    public static string GetCristmasSalePicture(SocialNetworkType type) {
        if (type == SocialNetworkType.VK) {
            return CRISTMAS_SALE_VK;
        } else {
            // Only RU maps to "ru". Every other language falls back to "en".
            string lang = "en";
            if (LangManager.CurrentLanguage == LangType.RU)
                lang = "ru";

            return string.Format(CRISTMAS_SALE_PATTERN, lang);
        }
    }

    public static string GetLevelCompleteCommonPicture(SocialNetworkType type) {
        if (type == SocialNetworkType.VK) {
            return LEVEL_COMPLETE_VK;
        } else {
            string lang = "en";
            if (LangManager.CurrentLanguage == LangType.RU)
                lang = "ru";

            return string.Format(LEVEL_COMPETE_PATTERN_FB, lang);
        }
    }

    public static string GetChampionPicture(SocialNetworkType type) {
        if (type == SocialNetworkType.VK) {
            return CHAMPION_VK;
        } else {
            string lang = "en";
            if (LangManager.CurrentLanguage == LangType.RU)
                lang = "ru";

            return string.Format(CHAMPION_PATTERN_FB, lang);
        }
    }

    public static string GetChestPicture(SocialNetworkType type) {
        if (type == SocialNetworkType.VK) {
            return CHEST_VK;
        } else {
            string lang = "en";
            if (LangManager.CurrentLanguage == LangType.RU)
                lang = "ru";

            return string.Format(CHEST_PATTERN_FB, lang);
        }
    }

    /// <summary>
    /// Gets the vk seafriend by id
    /// </summary>
    /// <param name="seafriendId">seafriend id</param>
    private static string GetVkSeafriend(string seafriendId) {
        // Covers both cases, Init not having run and an unknown id, by returning the dummy photo.
        if (SeafriendsVk != null && SeafriendsVk.ContainsKey(seafriendId)) {
            return SeafriendsVk[seafriendId];
        }

        return VK_SEAFRIEND_DUMMY;
    }

    private static string GetDefaultSeafriend(string seafriendId) {
        // A null or empty id gives a fixed English picture instead of a formatted URL.
        if (!string.IsNullOrEmpty(seafriendId)) {
            string lang = "en";
            if (LangManager.CurrentLanguage == LangType.RU)
                lang = "ru";

            // For example, language RU with id "A1" gives ".../social/ru/A1.jpg".
            return string.Format(SEAFRIEND_PATTERN_FB, lang, seafriendId);
        }

        return "http://static1.example/storage/social/en/A1.jpg";
    }

    public static string GetSpecialSeasonPicture(SocialNetworkType type) {
        if (type == SocialNetworkType.VK) {
			return LILY_VK;
		} else if (type == SocialNetworkType.Facebook) {
            return string.Format(LILY_PATTERN, "en");
        } else {
            string lang = "en";
            if (LangManager.CurrentLanguage == LangType.RU)
                lang = "ru";

            return string.Format(LILY_PATTERN, lang);
        }
	}
}
