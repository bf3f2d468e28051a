// Stand-in for the social-integration SDK (IntegrationData.VKMobileAdapter): VK group calls for the signed-in local profile; joins are printed and remembered.
using System;
using System.Collections.Generic;
using StubsCommon;
using UnityEngine;

namespace IntegrationData
{
    public class VKMobileAdapter
    {
        private readonly HashSet<string> _groups;

        internal VKMobileAdapter(HashSet<string> groups)
        {
            _groups = groups;
        }

        /// <summary>Answers {"response":1} when the player is in the group, else {"response":0}.</summary>
        public void PerformIsMember(string groupId, Action<HttpUtils.HttpResponse> callback)
        {
            string answer = _groups.Contains(groupId) ? "{\"response\":1}" : "{\"response\":0}";
            Answer("groups.isMember?group_id=" + groupId, answer, callback);
        }

        public void PerformJoinGroup(string groupId, Action<HttpUtils.HttpResponse> callback)
        {
            _groups.Add(groupId);
            Integration.Print("VK join group " + groupId);
            Answer("groups.join?group_id=" + groupId, "{\"response\":1}", callback);
        }

        private static void Answer(string method, string answer, Action<HttpUtils.HttpResponse> callback)
        {
            HttpUtils.HttpResponse response = new HttpUtils.HttpResponse
            {
                Type = HttpUtils.HttpResponseType.Success,
                www = new WWW("local:vk/" + method, answer, null)
            };
            NextFrame.Post(() => callback?.Invoke(response));
        }
    }
}
