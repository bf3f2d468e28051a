/*
 * Adds one default link for each of three social networks to the given map; Dictionary.Add throws
 * if a network already has an entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class InviteDataController
{
    public static void AddDefaultLinks(Dictionary<SocialNetworkType, string> linkSet)
    {
        linkSet.Add(SocialNetworkType.Facebook, "https://apps.facebook.com/mermaidgame/");
        linkSet.Add(SocialNetworkType.VK, "http://vk.com/appYOUR_VK_APP_ID");
        linkSet.Add(SocialNetworkType.OK, "http://ok.ru/game/mermaid");
    }
}
