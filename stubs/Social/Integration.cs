// Stand-in for the social-integration SDK (Integration): signs in ONE local profile (file named by env SOCIAL_PROFILE, else a built-in "Player") on Facebook, VK or OK, gives its friends, and prints what it is asked to post or send.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.jalletia.socialworker;
using IntegrationData;
using JsonObject;
using StubsCommon;
using UnityEngine;

public static class Integration
{
    /// <summary>The variable naming the profile file: { "uid", "first_name", "last_name", "picture_url", "city", "country", "age", "sex", "vk_groups": [ids], "friends": [ { the same fields, "in_app": bool } ] }.</summary>
    public const string ProfileVariable = "SOCIAL_PROFILE";

    /// <summary>The SDK keeps its session (the network signed in to) across runs, here in PlayerPrefs.</summary>
    private const string SessionKey = "Integration.Session";

    private const int CodeSessionClosed = -14;

    private static SocialProfile _player;
    private static List<SocialProfile> _friends;
    private static HashSet<string> _inAppFriends;
    private static HashSet<string> _vkGroups;

    public static void Init()
    {
        LoadProfile();
        Print("Init: profile " + _player.Uid + " (" + _player.FirstName + "), " + _friends.Count + " friends");
    }

    public static bool IsLogined()
    {
        return Session != SocialNetworkType.None;
    }

    /// <summary>Signs the local profile in to the network asked for.</summary>
    public static void Login(LoginOptions options, Action<LoginResponse> callback)
    {
        LoadProfile();
        LoginResponse response = new LoginResponse { Type = options.SocialNetwork };
        if (options.SocialNetwork == SocialNetworkType.None)
        {
            response.Code = -1;
            response.Text = "No social network given";
        }
        else
        {
            Session = options.SocialNetwork;
            response.Code = BaseResponse.Success;
            response.Text = "success";
            response.UserId = _player.Uid;
            response.AccessToken = "local-token-" + _player.Uid;
            Print(options.SocialNetwork + " login: " + _player.Uid);
        }
        Answer(callback, response);
    }

    public static void Logout(Action<BaseResponse> callback, SocialNetworkType type)
    {
        Print(type + " logout");
        Session = SocialNetworkType.None;
        Answer(callback, new BaseResponse { Code = BaseResponse.Success, Text = "success" });
    }

    /// <summary>The signed-in player, or null when nobody is signed in.</summary>
    public static SocialProfile GetUserProfile()
    {
        if (!IsLogined())
        {
            return null;
        }
        LoadProfile();
        return _player.Copy(Session);
    }

    /// <summary>Friends who play the game (InApp), or all friends.</summary>
    public static void GetFriends(GetFriendsOptions options, Action<FriendsListResponse> callback)
    {
        FriendsListResponse response = new FriendsListResponse();
        if (Closed(response))
        {
            Answer(callback, response);
            return;
        }
        LoadProfile();
        SocialNetworkType network = Session;
        response.FriendsList = _friends
            .Where(f => !options.InApp || _inAppFriends.Contains(f.Uid))
            .Select(f => f.Copy(network))
            .ToList();
        response.Code = BaseResponse.Success;
        response.Text = "success";
        Answer(callback, response);
    }

    public static void WallPost(PostWallData data, Action<BaseResponse> callback)
    {
        BaseResponse response = new BaseResponse();
        if (!Closed(response))
        {
            SocialNetworkType network = Session;
            string extra = string.Join("", data.AdditionalData.Select(p => ", " + p.Key + "=" + p.Value));
            Print(network + " wall post: message=\"" + data.GetMessage(network) + "\", link=" + data.GetLink(network)
                + ", picture=" + data.GetPicture(network) + ", caption=\"" + data.GetCaption(network) + "\"" + extra);
            response.Code = BaseResponse.Success;
            response.Text = "success";
        }
        Answer(callback, response);
    }

    public static void InviteFriends(InviteData data, Action<BaseResponse> callback)
    {
        Send("invite", data, callback);
    }

    public static void AppRequest(InviteData data, Action<BaseResponse> callback)
    {
        Send("app request", data, callback);
    }

    /// <summary>The VK API of the session, or null when not signed in to VK.</summary>
    public static VKMobileAdapter GetVkModileAdapter()
    {
        if (Session != SocialNetworkType.VK)
        {
            return null;
        }
        LoadProfile();
        return new VKMobileAdapter(_vkGroups);
    }

    internal static void Print(string line)
    {
        Console.Error.WriteLine("[Social] " + line);
    }

    private static SocialNetworkType Session
    {
        get { return (SocialNetworkType)PlayerPrefs.GetInt(SessionKey, 0); }
        set { PlayerPrefs.SetInt(SessionKey, (int)value); }
    }

    private static void Send(string what, InviteData data, Action<BaseResponse> callback)
    {
        BaseResponse response = new BaseResponse();
        if (!Closed(response))
        {
            Print(Session + " " + what + " to [" + string.Join(", ", data.UserIds ?? new string[0]) + "]: \"" + data.Message + "\"");
            response.Code = BaseResponse.Success;
            response.Text = "success";
        }
        Answer(callback, response);
    }

    /// <summary>Fills the answer for a call made without a session.</summary>
    private static bool Closed(BaseResponse response)
    {
        if (IsLogined())
        {
            return false;
        }
        response.Code = CodeSessionClosed;
        response.Text = "Not signed in";
        return true;
    }

    /// <summary>The SDK answers asynchronously: on the next frame.</summary>
    private static void Answer<T>(Action<T> callback, T response)
    {
        if (callback != null)
        {
            NextFrame.Post(() => callback(response));
        }
    }

    private static void LoadProfile()
    {
        if (_player != null)
        {
            return;
        }
        string path = Environment.GetEnvironmentVariable(ProfileVariable);
        JSON json = string.IsNullOrEmpty(path) ? BuiltInProfile() : new JSON(File.ReadAllText(path));
        _player = ReadProfile(json);
        _friends = new List<SocialProfile>();
        _inAppFriends = new HashSet<string>();
        foreach (JSON friend in json.ToArray<JSON>("friends"))
        {
            SocialProfile profile = ReadProfile(friend);
            _friends.Add(profile);
            if (friend.ToBoolean("in_app"))
            {
                _inAppFriends.Add(profile.Uid);
            }
        }
        _vkGroups = new HashSet<string>(json.ToArray<string>("vk_groups"));
    }

    private static SocialProfile ReadProfile(JSON json)
    {
        return new SocialProfile
        {
            Uid = json.ToString("uid"),
            FirstName = json.ToString("first_name"),
            LastName = json.ToString("last_name"),
            PictureUrl = json.ToString("picture_url"),
            City = json.ToString("city"),
            Country = json.ToString("country"),
            Age = json.ToInt("age"),
            Sex = json.ToInt("sex")
        };
    }

    /// <summary>"Player" (local-1) with two friends: one who plays the game and one to invite.</summary>
    private static JSON BuiltInProfile()
    {
        return new JSON(@"{
            ""uid"": ""local-1"", ""first_name"": ""Player"", ""last_name"": """",
            ""friends"": [
                { ""uid"": ""local-2"", ""first_name"": ""Anna"", ""last_name"": ""Local"", ""in_app"": true },
                { ""uid"": ""local-3"", ""first_name"": ""Boris"", ""last_name"": ""Local"", ""in_app"": false }
            ]
        }");
    }
}
