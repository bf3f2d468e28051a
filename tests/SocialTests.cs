/*
 * These xUnit tests drive the social layer end to end. Each test starts a local GameServer on a
 * free port and exports its address through GAME_SERVER_URL. It then boots the program from an
 * emptied prefs file and pumps engine frames with RunUntil until the asynchronous callbacks
 * arrive. Dispose stops the server and clears the variable, so the next test begins without
 * either. The socket tests skip the server and plant a connected loopback socket in
 * SocketConnector by reflection, and the merge test calls SyncHelper directly with no server or
 * boot.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Threading;
using JsonNodeObject = System.Text.Json.Nodes.JsonObject;
using GameServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// Sign-in (J23), sync with the game server stand-in (J24), the socket transport (J25), the
/// friends' mini-top (J26), invites (J27), wall posts (J28), and the rules they rest on.
/// </summary>
public class SocialTests : IDisposable
{
    /// <summary>
    /// Key the server is started with by default; WrongSignature starts it with a different key so
    /// that signed sign-in requests no longer match.
    /// </summary>
    private const string Secret = "YOUR_SECRET_KEY";
    /// <summary>
    /// One prefs file for the whole class, which xUnit runs one test at a time; Boot deletes it
    /// before each start, so no save carries over between tests.
    /// </summary>
    private static readonly string Prefs = Path.Combine(Path.GetTempPath(), "social-tests.prefs");
    /// <summary>
    /// Set by StartServer and disposed in Dispose; a test that stops the server itself sets this to
    /// null so Dispose does not dispose it a second time.
    /// </summary>
    private GameServer _server;

    /// <summary>The game server stand-in on a free port, and the game pointed at it.</summary>
    private GameServer StartServer(string secret = Secret)
    {
        // Port 0 lets the OS choose a free port, which is why the address is read back from Url
        // after Start rather than built here.
        _server = new GameServer(0, secret, null, Path.Combine(AppContext.BaseDirectory, "chests.json"));
        _server.Start();
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", _server.Url);
        return _server;
    }

    public void Dispose()
    {
        if (_server != null)
        {
            _server.Dispose();
        }
        // Cleared so that a later test which never calls StartServer does not find the address of
        // a server that is already gone.
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
    }

    /// <summary>A fresh start of the program with this save (or none).</summary>
    private static SocialWorker Boot(string userData = null)
    {
        // Order matters: the old file goes first, then the host is pointed at the path and reset,
        // and static singletons are dropped, so nothing from the previous test survives.
        File.Delete(Prefs);
        EngineHost.PrefsPath = Prefs;
        EngineHost.Reset();
        TestWorld.ForgetStatics();
        if (userData != null)
        {
            // Written after the reset, into the fresh prefs, so Program.Boot reads this save as if
            // it were already on the device.
            PlayerPrefs.SetString("user_data", userData);
        }
        Program.Boot();
        return AppController.GetInstance().SocialWorker;
    }

    private static void RunUntil(Func<bool> done)
    {
        // At most 600 frames of 0.05 s, so about 30 s of game time; the loop ends early as soon as
        // done returns true.
        for (int i = 0; i < 600 && !done(); i++)
        {
            EngineHost.Frame(0.05f);
        }
        // Fails the test if the condition never became true within the frame limit.
        Assert.True(done());
    }

    private static LoginResponse Login(SocialWorker socialWorker, SocialNetworkType network)
    {
        LoginResponse result = null;
        // The callback arrives on a later frame, so frames are pumped until it has set result.
        socialWorker.Login(network, response => result = response);
        RunUntil(() => result != null);
        return result;
    }

    private static JsonArray Seasons(string json)
    {
        return JsonNode.Parse(json).AsArray();
    }

    private static GameObject Child(Component owner, string name)
    {
        // A missing child makes Find return null, so a wrong name fails with a
        // NullReferenceException rather than an assertion message.
        return owner.transform.Find(name).gameObject;
    }

    /// <summary>
    /// A socket to the test's own listener, holding what the listener sent, in the connector's
    /// place: the connector's hosts are names that no lookup here resolves.
    /// </summary>
    private static void Answering(SocketConnector connector, TcpListener listener, byte[] answer)
    {
        Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        socket.Connect((IPEndPoint)listener.LocalEndpoint);
        // The answer is sent from the accepted server side before the connector ever sees the
        // socket.
        listener.AcceptSocket().Send(answer);
        // Waits up to 5 s until every answer byte is in the client's receive buffer, so the
        // connector finds the whole answer on its first read.
        SpinWait.SpinUntil(() => socket.Available == answer.Length, 5000);
        // If the private field is renamed, GetField returns null and SetValue throws.
        typeof(SocketConnector).GetField("_socket", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(connector, socket);
    }

    [Fact]
    public void J23_FirstSignIn_GivesTheRewardOnce_ThenSignOut()
    {
        StartServer();
        SocialWorker socialWorker = Boot();
        int coins = UserDataHolder.GetCoins();

        // 10 is the code these tests expect from a successful sign-in.
        Assert.Equal(10, Login(socialWorker, SocialNetworkType.VK).Code);
        Assert.True(socialWorker.IsLogined());
        socialWorker.TryGetAuthReward(false);
        // The second call must add nothing: the coin check below allows exactly one reward of
        // 1000.
        socialWorker.TryGetAuthReward(false);

        Assert.Equal(coins + 1000, UserDataHolder.GetCoins());
        Assert.True(AppController.GetInstance().WindowsController.IsWindowActive(WindowType.Reward));

        bool signedOut = false;
        socialWorker.Logout(() => signedOut = true);
        RunUntil(() => signedOut);
        Assert.False(socialWorker.IsLogined());
        Assert.Equal(SocialNetworkType.None, socialWorker.GetCurrentType());
    }

    [Fact]
    public void J23_FirstSignIn_ItsAnalyticsNameTheNetworkAndAFirstConnect()
    {
        StartServer();
        SocialWorker socialWorker = Boot();

        // Captures what is printed during sign-in so the analytics lines can be searched.
        string printed = MapTests.Printed(() => Login(socialWorker, SocialNetworkType.VK));

        // Contains matches a substring, so the keys must appear in exactly this order and spacing.
        Assert.Contains("\"event_name\":\"get-user-data\",\"event_category\":\"system\",\"event_label\":\"vk\"", printed);
        Assert.Contains("ChangeType: FirstConnect", printed);
    }

    [Fact]
    public void J24_Sync_MergesProgressBothWays_WithFriendsOnTheMapAndTheChests()
    {
        StartServer();
        // Remote records are seeded before the boot so the first sign-in meets existing server
        // progress; Get creates the record when it is absent.
        PlayerRecord remote = _server.Store.Get("vk_mobile", "local-1");
        remote.Merge(Seasons("[{\"levels\":[{\"score\":900,\"stars\":3,\"moves\":4}]}]"));
        remote.SyncCoins = 2000;
        remote.UnlimitedMinutes = 30;
        _server.Store.Get("vk_mobile", "local-2").Merge(Seasons("[{\"levels\":[{\"score\":100},{\"score\":700,\"stars\":2}]}]"));
        // Worked case: on level 0 the local score is 500 with 1 star and the remote one is 900
        // with 3 stars, so the device ends with 900 and 3. Level 1 exists only locally with 300,
        // so the server record must receive it. Remote SyncCoins of 2000 replaces the local 500.
        SocialWorker socialWorker = Boot("{\"coins\":500,\"seasons\":[{\"is_opened\":true,\"levels\":[{\"score\":500,\"stars\":1,\"moves\":9},{\"score\":300,\"stars\":1}]}]}");

        Login(socialWorker, SocialNetworkType.VK);

        Assert.Equal(900, UserDataHolder.GetScoreForLevel(0, 0));
        Assert.Equal(3, UserDataHolder.GetStarsForLevel(0, 0));
        Assert.Equal(300, remote.GetLevel(0, 1).score);
        Assert.Equal(2000, UserDataHolder.GetCoins());
        Assert.True(LivesController.Instance.IsUnlimitedLives());
        // The player's own record is not counted among friends, so local-2 is the only entry; with
        // progress on two levels it reports Level 2.
        FriendProgress friend = Assert.Single(socialWorker.GetFriendsProgress());
        Assert.Equal("local-2", friend.profile.Uid);
        Assert.Equal(2, friend.Level);
        Assert.True(ChestsController.Instance.GetTimeLeft() > TimeSpan.Zero);
        Assert.NotNull(ChestsController.Instance.GetChestCheckpointData(1));

        AppController.GetInstance().LoadSceneAsync("map");
        RunUntil(() => UnityEngine.Object.FindObjectOfType<ScrollableFriendPanel>() != null);
        // One more frame after the panel appears so its rows are filled before they are read.
        EngineHost.Frame(0.05f);
        var friendRow = UnityEngine.Object.FindObjectOfType<ScrollableFriendPanel>().GetComponentInChildren<ScrollableAreaNamedPersonItem>();
        Assert.Equal("Anna", Child(friendRow, "_nameTextMesh_0").GetComponent<TextMeshController>().Text);

        bool? synced = null;
        // The handler is attached before the start so that the result cannot be missed.
        socialWorker.OnSyncFinished += success => synced = success;
        socialWorker.StartSyncroinzation();
        RunUntil(() => synced != null);
        Assert.True(synced.Value);
    }

    [Fact]
    public void J24_ServerStopped_TheSyncFails_AndTheProgressStays()
    {
        StartServer();
        SocialWorker socialWorker = Boot("{\"coins\":500,\"seasons\":[{\"is_opened\":true,\"levels\":[{\"score\":500,\"stars\":1}]}]}");
        Login(socialWorker, SocialNetworkType.VK);
        // The server is stopped after sign-in, so only the later sync meets a dead address.
        _server.Dispose();
        _server = null;

        bool? synced = null;
        socialWorker.OnSyncFinished += success => synced = success;
        socialWorker.StartSyncroinzation();
        RunUntil(() => synced != null);

        Assert.False(synced.Value);
        Assert.False(socialWorker.IsSyncStarted());
        // The failed sync must leave the local score of 500 untouched.
        Assert.Equal(500, UserDataHolder.GetScoreForLevel(0, 0));
    }

    [Fact]
    public void J24_SyncStartedTwice_AThirdStartIsRefusedToo()
    {
        StartServer();
        SocialWorker socialWorker = Boot();
        Login(socialWorker, SocialNetworkType.VK);
        // Two starts in a row; the first sync is still running when the third call comes.
        socialWorker.StartSyncroinzation();
        socialWorker.StartSyncroinzation();

        bool? synced = null;
        socialWorker.OnSyncFinished += success => synced = success;
        socialWorker.StartSyncroinzation();

        // The refused third start raises OnSyncFinished(false) at once, without any frame;
        // Assert.False on a bool? also fails if the event never fired.
        Assert.False(synced);
        // Lets the running sync finish so it does not overlap the server's shutdown in Dispose.
        RunUntil(() => !socialWorker.IsSyncStarted());
    }

    [Fact]
    public void J24_SignIn_SendsTheLevelsThatFollowLevelsAndSeasonsWithoutProgress()
    {
        StartServer();
        // Season 1 is an empty object, and season 2 is unopened with an empty first level and
        // first bonus level. The check below shows that progress sitting after such gaps still
        // reaches the server.
        SocialWorker socialWorker = Boot("{\"seasons\":[{\"is_opened\":true,\"levels\":[{\"score\":500}]},{}," +
            "{\"levels\":[{},{\"score\":300}],\"bonus_levels\":[{},{\"score\":200}]}]}");

        Assert.Equal(10, Login(socialWorker, SocialNetworkType.VK).Code);

        SeasonRecord season = _server.Store.Get("vk_mobile", "local-1").Seasons[2];
        Assert.Equal(300, season.levels[1].score);
        Assert.Equal(200, season.bonus_levels[1].score);
    }

    [Fact]
    public void J25_AnAnswerCutOffByACloseThenANewRequest_ItGetsItsOwnAnswerOnce()
    {
        Boot();
        SocketConnector connector = EngineHost.CreateFromClass(typeof(SocketConnector)).GetComponent<SocketConnector>();
        // Init is called before any Send.
        connector.Init();
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var answers = new List<string>();
        try
        {
            // Ten bytes announced and two sent, then the connection is closed from outside.
            Answering(connector, listener, new byte[] { 0, 0, 0, 10, (byte)'{', (byte)'}' });
            // The first request's callback is discarded; only the second request may produce an
            // answer.
            connector.Send("{}", answer => { });
            // Three frames of 0.1 s let the connector read the two bytes that arrived of the ten
            // it was promised.
            EngineHost.RunFor(0.3f, 0.1f);
            connector.CloseConnection();
            // This time the four-byte prefix announces 2 and exactly the two bytes of "{}" follow.
            Answering(connector, listener, new byte[] { 0, 0, 0, 2, (byte)'{', (byte)'}' });
            connector.Send("{}", answers.Add);
            // 16 s of game time, long enough for any pending wait in the connector to run out.
            EngineHost.RunFor(16f, 0.1f);
        }
        finally
        {
            // Stops the listener even when a step above throws.
            listener.Stop();
        }

        // Exactly one "{}": the cut first answer must neither be merged into the second nor
        // delivered again.
        Assert.Equal(new[] { "{}" }, answers);
    }

    [Fact]
    public void J25_FriendsScoreBeforeAnySync_NoConnection_ReachesTheCaller()
    {
        Boot();
        SocketWorker worker = EngineHost.CreateFromClass(typeof(SocketWorker)).GetComponent<SocketWorker>();
        worker.Init();

        string result = null;
        // No connection has ever been made here, and the callback is checked at once without
        // pumping frames.
        worker.GetFriendScore("{}", answer => result = answer);

        Assert.Equal(SocketConnector.NO_CONNECTION_RESULT, result);
    }

    [Fact]
    public void J26_MiniTop_PlayerFirst_FriendsWithTheirScoresAndCups()
    {
        StartServer();
        // Friend local-2 has 700 on level 0 and the player has 500.
        _server.Store.Get("vk_mobile", "local-2").Merge(Seasons("[{\"levels\":[{\"score\":700,\"stars\":2}]}]"));
        SocialWorker socialWorker = Boot("{\"coins\":500,\"seasons\":[{\"is_opened\":true,\"levels\":[{\"score\":500,\"stars\":1}]}]}");
        Login(socialWorker, SocialNetworkType.VK);

        AppController app = AppController.GetInstance();
        // The level is chosen before the window opens, so its social panel asks for the friends'
        // scores of season 0, level 0.
        app.currentSeason = 0;
        app.currentLevel = 0;
        var window = app.WindowsController.ShowWindow(WindowType.LevelStart);
        var panel = window.GetComponentInChildren<LevelWindowSocialPanel>();
        RunUntil(() => socialWorker.GetCachedFriendsScore(0, 0) != null);
        // One frame after the cache fills, so the mini-top rows are built.
        EngineHost.Frame(0.05f);

        var rows = panel.GetComponentsInChildren<SocialArea.ScrollableMiniTopItem>();
        Assert.Equal(2, rows.Length);
        Assert.Equal("Player", Child(rows[0], "_nameTextMesh_0").GetComponent<TextMeshController>().Text);
        Assert.Equal("500", Child(rows[0], "_scoreTextMesh_0").GetComponent<TextMeshController>().Text);
        // The player comes first but holds cup_02, because the friend's 700 outranks 500; the cup
        // follows the score, not the row order.
        Assert.Equal("cup_02", Child(rows[0], "_placeSprite_0").GetComponent<tk2dSprite>().spriteName);
        Assert.Equal("700", Child(rows[1], "_scoreTextMesh_0").GetComponent<TextMeshController>().Text);
        Assert.Equal("cup_01", Child(rows[1], "_placeSprite_0").GetComponent<tk2dSprite>().spriteName);
    }

    [Fact]
    public void J27_Invite_TheSelectedFriendsGetIt_OnOkAWallPostInstead()
    {
        StartServer();
        SocialWorker socialWorker = Boot();
        Login(socialWorker, SocialNetworkType.VK);
        var select = new SelectFriendData(SelectFriend.WindowMode.Invite, SelectFriendSource.Unknown) { Message = "Come and play" };
        FriendWindowData data = FriendWindowData.GetDummy(select);

        bool? invited = null;
        // A response code of 10 counts as success for the invite.
        socialWorker.ShowFriendWindow(data, response => invited = response.Code == 10);
        var window = UnityEngine.Object.FindObjectOfType<SelectFriendWindow>();
        EngineHost.Click(Child(window, "_sendButton"));
        RunUntil(() => invited != null);

        Assert.True(invited.Value);
        Assert.False(data.IsPostWall);
        // The dummy data in invite mode ends with one selected friend, and no wall post was made.
        Assert.Equal(1, data.Count);

        bool signedOut = false;
        socialWorker.Logout(() => signedOut = true);
        RunUntil(() => signedOut);
        // The same data is reused after signing in with OK.
        Login(socialWorker, SocialNetworkType.OK);
        bool? posted = null;
        // No send click is needed here; the callback arrives on its own, and the data now marks a
        // wall post.
        socialWorker.ShowFriendWindow(data, response => posted = response.Code == 10);
        RunUntil(() => posted != null);
        Assert.True(data.IsPostWall);
    }

    [Fact]
    public void J27_InviteFromTheAutumnOffer_SwitchesItToItsSharedPackage()
    {
        StartServer();
        Login(Boot(), SocialNetworkType.VK);
        // Payments are initialised before the offer button is created and clicked.
        AppController.GetInstance().PaymentController.TryInit();
        EngineHost.Click(Child(EngineHost.CreateFromClass(typeof(Autumn2016OfferMapButton)).transform, "_button"));
        var offer = UnityEngine.Object.FindObjectOfType<Autumn2016OfferWindow>();
        EngineHost.Click(Child(offer, "_inviteButton"));
        EngineHost.Click(Child(UnityEngine.Object.FindObjectOfType<SelectFriendWindow>(), "_sendButton"));
        // The invite completes through the friend window, and the wait ends once the offer is
        // recorded as shared.
        RunUntil(() => OfferUserDataHolder.IsOfferShared("Autumn2016"));

        // Once shared, the offer window shows its second layout with the 5000 coin amount.
        Assert.True(Child(offer, "_layouts_1").activeSelf);
        Assert.Equal("5000", Child(offer, "_coins_1").GetComponent<TextMeshController>().Text);
    }

    [Fact]
    public void J28_WallPost_SignsInFirst_ThenPosts()
    {
        StartServer();
        SocialWorker socialWorker = Boot();

        bool? posted = null;
        socialWorker.OnPostFinished += (success, post) => posted = success;
        // Nobody is signed in yet, so the post opens the sign-in window first.
        socialWorker.PostWall(new PostWallData("I found a turtle", "link", "picture"));
        var auth = UnityEngine.Object.FindObjectOfType<AuthWindow>();
        // Choosing VK there signs in, and the post then goes ahead by itself.
        EngineHost.Click(Child(auth, "_vkButton"));
        RunUntil(() => posted != null);

        Assert.True(posted.Value);
        Assert.Equal(SocialNetworkType.VK, socialWorker.GetCurrentType());
    }

    [Fact]
    public void J29_VkGroup_JoinsAsAMember_ThenTheButtonOpensIt()
    {
        StartServer();
        SocialWorker socialWorker = Boot();
        Login(socialWorker, SocialNetworkType.VK);
        EngineHost.Click(EngineHost.Find("MenuGUIController/VkGroupsButton"));
        var window = UnityEngine.Object.FindObjectOfType<VkGroupsWindow>();
        // The button label changes to the text checked below once membership has been checked.
        RunUntil(() => window.VkMermaidText.Text == "Вступить");

        EngineHost.Click(window.MermaidButton.gameObject);
        // Clicking joins the group; the label then switches to its second text and an Info window
        // is shown.
        RunUntil(() => window.VkMermaidText.Text == "Перейти");

        Assert.True(AppController.GetInstance().WindowsController.IsWindowActive(WindowType.Info));
        // The other group's label keeps its first text, because only one group was joined.
        Assert.Equal("Вступить", window.VkGamesText.Text);
    }

    [Fact]
    public void FirstSignInReward_TheServerKnowsItWasGiven_OnAnotherDeviceNone()
    {
        StartServer();
        // The server already marks the reward as given, while the local save is empty, as on
        // another device.
        _server.Store.Get("vk_mobile", "local-1").AuthRewardGiven = true;
        SocialWorker socialWorker = Boot();
        int coins = UserDataHolder.GetCoins();

        Login(socialWorker, SocialNetworkType.VK);
        socialWorker.TryGetAuthReward(false);

        Assert.Equal(coins, UserDataHolder.GetCoins());
    }

    [Fact]
    public void WrongSignature_TheServerRefuses_AndTheSignInReportsTheFailedRefresh()
    {
        StartServer("another key");
        SocialWorker socialWorker = Boot();

        Assert.Equal(666, Login(socialWorker, SocialNetworkType.VK).Code);
        // Find, unlike Get, returns null here, so the refused sign-in stored no record.
        Assert.Null(_server.Store.Find("vk_mobile", "local-1"));
    }

    [Fact]
    public void Merge_KeepsTheLargerValues_CapsStars_AndLevel39OpensTheNextSeason()
    {
        var levels = new JsonArray();
        for (int j = 0; j < 40; j++)
        {
            // Forty levels: level 0 has score 500 and 5 stars, level 39 has score 100, and every
            // other field is -1 or 0.
            levels.Add(new JsonNodeObject { ["score"] = j == 0 ? 500 : j == 39 ? 100 : 0, ["stars"] = j == 0 ? 5 : -1, ["moves"] = -1, ["time"] = -1 });
        }
        // Builds the reply envelope the parser reads: success, requestId, and data.player.seasons.
        var reply = new JsonNodeObject { ["success"] = true, ["requestId"] = 1, ["data"] = new JsonNodeObject { ["player"] = new JsonNodeObject { ["seasons"] = new JsonArray(new JsonNodeObject { ["levels"] = levels }) } } };
        var remote = new ServerDataModel.SocialPlayerData();
        remote.ReadFromJson(reply.ToJsonString());
        var local = new UserData();
        local.Seasons[0].Levels[0].Score = 800;
        local.Seasons[0].Levels[0].Moves = 5;

        new SyncHelper().ChangeUserProgress(local, remote);

        Assert.Equal(800, local.Seasons[0].Levels[0].Score);
        // 800 beats the remote 500, the remote 5 stars are capped to 3, and the remote moves of -1
        // leave the local 5 in place.
        Assert.Equal(3, local.Seasons[0].Levels[0].Stars);
        Assert.Equal(5, local.Seasons[0].Levels[0].Moves);
        // Progress on level 39, the last of the forty, opens season 1.
        Assert.True(local.Seasons[1].IsOpened);
        // The reply has no syncCoins, so the field stays -1.
        Assert.Equal(-1, remote.data.player.syncCoins);
    }
}
