/*
 * Signs the player in to a social network, gathers the friend lists and syncs the player's
 * progress with the game server; it also routes wall posts, invites, app requests and the friend
 * picker through the network SDK. A login runs as a chain of callbacks: Integration.Login, then
 * the LoginIenumerator coroutine, the in-app friends, the invitable friends, RefreshSocialData and
 * RefreshData, then OnRefreshDataRecieved and OnRefreshDataFinihed. A failing step at any point
 * goes to OnQueryFailed, which may log out before the caller's callback runs. State is shared
 * through _socialData, which PlayerPrefsSaver persists, and through the friend lists, which
 * SocialDataSaver persists. Init must run before any other member, because it creates these
 * objects. The share-type actions each follow one pattern: offline ends at once with
 * CODE_NO_INTERNET, a signed-out SDK opens a login first, and otherwise the Impl method runs
 * directly.
 */
using com.jalletia.socialworker;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Metrics;
using Assets.Scripts.Main.Managers;
using Com.Cytavik.Assets.Scripts;

/// <summary>
/// Derives from MonoBehaviour because LoginIenumerator has to run through StartCoroutine. The
/// httpWorker field must be assigned before Init, which calls its Init.
/// </summary>
public class SocialWorker : MonoBehaviour
{
    /// <summary>
    /// Raised by OnGetFriendsScoreFinished after every reply to GetFriendsScore. When the reply was
    /// a sentinel string or failed to parse, it still fires, with a score that holds no data.
    /// </summary>
    public event Action<FriendsLevelScore> OnFriendScoreRecieved;
    /// <summary>
    /// The flag is true only when the wall post's response Code is 10.
    /// </summary>
    public event Action<bool, PostWallData> OnPostFinished;
    /// <summary>
    /// Raised by SyncroinizationFinishedCallback with response.Code == 10. That happens after every
    /// refresh, and also when StartSyncroinzation turns a request down.
    /// </summary>
    public event Action<bool> OnSyncFinished;
    public event Action<bool, InviteData> OnFriendsRequestFinished;
    public event Action<bool, InviteData> OnInviteFinished;
    /// <summary>
    /// Raised by RefreshSocialData once the friend lists have arrived, and by OnQueryFailed with
    /// the failing response. A login whose server refresh fails therefore raises it twice.
    /// </summary>
    public event Action<LoginResponse> OnLoginFinishedEvent;
    /// <summary>
    /// Raised only when ShowLoginWindow opens the AuthWindow. A silent re-login with the stored
    /// network does not raise it.
    /// </summary>
    public event Action<LoginResponse> AuthWindowFinishedEvent;
    /// <summary>
    /// Carries the FriendWindowData and whether the response Code was 10.
    /// </summary>
    public event Action<FriendWindowData, bool> FriendWindowFinished;

    public SocialNetworkType LastNetwork;
    /// <summary>
    /// Put on responses that are built locally, without making a request. Callers compare Code
    /// against it.
    /// </summary>
    public const int CODE_NO_INTERNET = -99;
    /// <summary>
    /// OperationLoginFinished sets this code when the login came back with -13.
    /// </summary>
    public const int CODE_USER_CANCEL = -101;

    /// <summary>
    /// Holds the stored identity. Type None means signed out. Logout resets only Type and keeps
    /// UserId and PrevType, so that DetectUserChangeType can still recognise the same user on the
    /// next login.
    /// </summary>
    private SocialData _socialData;
    /// <summary>
    /// A login's change type, classified before RefreshSocialData overwrites _socialData. The
    /// login's RefreshData takes it once.
    /// </summary>
    private UserChangeType? _loginChangeType;


    /// <summary>
    /// Friends who have the app. A Facebook login replaces the list, while the other networks merge
    /// into it by Uid. RefreshData sends their Uids to the server, and the score and progress
    /// lookups match server ppid values against these Uids.
    /// </summary>
    private List<SocialProfile> _appFriends;
    /// <summary>
    /// Rebuilt by MergeFriendsProgress from the server's last levels. SendLoginStateFinished and
    /// AddSocialData take their in-app friend count from this list.
    /// </summary>
    private List<FriendProgress> _friendsProgress;
    /// <summary>
    /// Friends who can be invited, with in-app friends taken out. It is replaced or merged the same
    /// way as _appFriends.
    /// </summary>
    private List<SocialProfile> _invitableFriends;
    /// <summary>
    /// Cache indexed as [season, level]. Its dimensions come from SocialDataSaver, and both
    /// GetCachedFriendsScore and OnGetFriendsScoreFinished check them before indexing.
    /// </summary>
    private FriendsLevelScore[,] _friendsScores;
    /// <summary>
    /// Comes from Integration.GetUserProfile on login and is set to null by Logout. GetFriendsScore
    /// reads its Uid and NetworkType.
    /// </summary>
    private SocialProfile _userProfile;
    private SyncHelper _syncHelper;
    /// <summary>
    /// Set by StartSyncroinzation and cleared by OnRefreshDataFinihed. While it is set, a second
    /// sync is refused and GetFriendsScore does nothing.
    /// </summary>
    private bool _isSyncronizationStarted = false;
    private SocialDataSaver _socialDataSaver;
    public HttpWorker httpWorker;

    private static Action<LoginResponse> abk;

    /// <summary>
    /// The steps must stay in this order. Integration and httpWorker are initialised first, then
    /// _socialData is read, and its Type then selects the saved friend data.
    /// </summary>
    public void Init()
    {
        Integration.Init();
        httpWorker.Init();
        _socialData = PlayerPrefsSaver.ReadSocialData();
        _appFriends = new List<SocialProfile>();
        _friendsProgress = new List<FriendProgress>();        
        _invitableFriends = new List<SocialProfile>();
        // Also refreshed at the start of Login and StartSyncroinzation, so the label is looked up
        // again from LangManager on each call.
        WebViewObject.ExitButtonLabel = LangManager.GetText(LangElement.ButtonLabelClose);
        _syncHelper = new SyncHelper();
        _socialDataSaver = new SocialDataSaver();
        // ReadData is keyed by the stored network type, which is why _socialData has to be loaded
        // on the line above.
        _socialDataSaver.ReadData(_socialData.Type);
        // The out parameters replace the three empty lists created above with the saved ones.
        _socialDataSaver.GetSocialData(out _friendsProgress, out _appFriends, out _invitableFriends);
        _friendsScores = _socialDataSaver.GetFriendsScore();
        _userProfile = _socialDataSaver.GetUserProfile();
    }

    public int GetAppFriendsCount()
    {
        return _appFriends.Count;
    }

    public int GetInvitableFriendsCount()
    {
        return _invitableFriends.Count;
    }

    /// <summary>
    /// For example, 12 app friends plus 30 invitable friends gives 42.
    /// </summary>
    public int GetTotalFriendsCount()
    {
        return GetAppFriendsCount() + GetInvitableFriendsCount();
    }

    /// <summary>
    /// Sent only by Login, and only when no network is stored. Type None sends nothing, and a
    /// network without a case leaves event_label unset.
    /// </summary>
    private void SendStartLoginEvent(SocialNetworkType type)
    {
        if (type == SocialNetworkType.None)
            return;

        AnalyticsEvent ev = new AnalyticsEvent();
        ev.event_name = "auth-openform";
        ev.event_category = "system";

        ev.screen = AuthWindowAnalyticsController.GetSourceSceen();
        ev.text3 = AuthWindowAnalyticsController.GetSourceText3();

        ev.event_id = "10.19";
        switch (type)
        {
            case SocialNetworkType.Facebook:
                ev.event_label = "fb";
                break;
            case SocialNetworkType.OK:
                ev.event_label = "ok";
                break;
            case SocialNetworkType.VK:
                ev.event_label = "vk";
                break;
        }
        AppController.GetInstance().AnalyticsSender.SendEvent(ev);
    }
    /// <summary>
    /// event_label carries the response text and value2 the response code. text1 names the failed
    /// step, and it stays unset for any reason that has no case here.
    /// </summary>
    private void SendLoginFailEvent(string text, int code, OnQueryFailedCallReason callReason)
    {
        AnalyticsEvent ev = new AnalyticsEvent();
        ev.event_name = "auth-fail";
        ev.event_category = "system";
        ev.event_label = text;

        ev.screen = AuthWindowAnalyticsController.GetSourceSceen();
        ev.text3 = AuthWindowAnalyticsController.GetSourceText3();
        ev.event_id = "10.20";
        ev.value2 = code;

        switch (callReason)
        {
            case OnQueryFailedCallReason.SocialLoginFail:
                ev.text1 = "SocialLoginFail";
                break;
            case OnQueryFailedCallReason.GetAppFriends:
                ev.text1 = "GetAppFriends";
                break;
            case OnQueryFailedCallReason.GetInvFriends:
                ev.text1 = "GetInvFriends";
                break;
            case OnQueryFailedCallReason.RefreshData:
                ev.text1 = "RefreshData";
                break;
            case OnQueryFailedCallReason.NoInternet:
                ev.text1 = "NoInternet";
                break;
            case OnQueryFailedCallReason.SyncAlreadyStarted:
                ev.text1 = "SyncAlreadyStarted";
                break;
        }

        AppController.GetInstance().AnalyticsSender.SendEvent(ev);
    }
    /// <summary>
    /// The friend counts are taken from _friendsProgress, meaning friends with server progress, not
    /// from _appFriends. When server is true, the analytics social prefix is switched to the
    /// current network before the event goes out.
    /// </summary>
    private void SendLoginStateFinished(string state, bool server, string eventId)
    {
        AnalyticsEvent ev = new AnalyticsEvent();
        ev.event_name = state;
        ev.event_category = "system";
        ev.event_id = eventId;
        ev.event_label = GetCurrentSocialPrefix();
        ev.screen = AuthWindowAnalyticsController.GetSourceSceen();
        ev.text3 = AuthWindowAnalyticsController.GetSourceText3();
        ev.user_friends_app = _friendsProgress.Count;
        ev.user_friends_invitable = _invitableFriends.Count;
        ev.user_friends_total = _friendsProgress.Count + _invitableFriends.Count;
        if (_userProfile != null && !string.IsNullOrEmpty(_userProfile.Uid))
        {
            ev.uid = _userProfile.Uid;
        }
        if (server)
        {
            AppController.GetInstance().AnalyticsSender.ChangeSocialPrefix(GetCurrentSocialPrefix());
        }
        AppController.GetInstance().AnalyticsSender.SendEvent(ev);
    }
    private void CleanAnalyticsAfterLogout()
    {
        AppController.GetInstance().AnalyticsSender.ChangeSocialPrefix(string.Empty);
    }

    /// <summary>
    /// The offline branch goes through OnQueryFailed like any failed login, so the callback
    /// receives CODE_NO_INTERNET and a failure event is sent.
    /// </summary>
    public void Login(SocialNetworkType type, Action<LoginResponse> callback)
    {
        WebViewObject.ExitButtonLabel = LangManager.GetText(LangElement.ButtonLabelClose);
        if (IsInternet())
        {
            if (!WasLoginedBefore())
            {
                SendStartLoginEvent(type);
            }
            // sync is false here, so the chain sends its step events, and a failure event is sent
            // after the callback.
            Integration.Login(new LoginOptions() { SocialNetwork = type }, (loginResponse) => OnLoginFinished(loginResponse, callback, false));
        }
        else
        {
            var loginResponse = new LoginResponse();
            loginResponse.Text = "No internet";
            loginResponse.Code = SocialWorker.CODE_NO_INTERNET;
            OnQueryFailed(callback, loginResponse, false, OnQueryFailedCallReason.NoInternet);
        }
    }

    /// <summary>
    /// Re-syncs the stored identity with the server without fetching friends again. Each refusal
    /// below ends in SyncroinizationFinishedCallback with a Code other than 10, so
    /// OnSyncFinished(false) fires.
    /// </summary>
    public void StartSyncroinzation()
    {
        WebViewObject.ExitButtonLabel = LangManager.GetText(LangElement.ButtonLabelClose);

        // Nothing is stored to sync. OnQueryFailed may still log the SDK out here, because
        // WasLoginedBefore is false.
        if (string.IsNullOrEmpty(_socialData.UserId) || _socialData.Type == SocialNetworkType.None)
        {
            var loginResponse = new LoginResponse();
            loginResponse.Text = "user not logined";
            loginResponse.Code = SocialWorker.CODE_NO_INTERNET;
            OnQueryFailed(SyncroinizationFinishedCallback, loginResponse, true, OnQueryFailedCallReason.SocialLoginFail);
            return;
        }

        if (IsInternet())
        {
            if (!_isSyncronizationStarted)
            {
                // Set before the asynchronous refresh begins, so a call made while it is still
                // running takes the already-started branch.
                _isSyncronizationStarted = true;

                var loginResponse = new LoginResponse();
                loginResponse.UserId = _socialData.UserId;
                loginResponse.Type = _socialData.Type;
                loginResponse.AccessToken = _socialData.AccessToken;
                // The stored sign-in stands for a successful one, so a successful refresh is
                // reported to OnSyncFinished as such.
                loginResponse.Code = 10;
                loginResponse.currentStep = LoginResponseStep.RefreshData;
                // _loginChangeType is normally null on this path, so RefreshData classifies the
                // response itself. The response repeats the stored UserId with a Type other than
                // None, which gives SameRefresh.
                RefreshData(loginResponse, (dataRefreshed) =>
                {
                    // The per-call callback does nothing. The result reaches listeners through
                    // OnSyncFinished, which OnRefreshDataFinihed raises.
                    OnRefreshDataFinihed(dataRefreshed, loginResponse, (x) => { }, true);
                }, false);
            }
            else
            {
                var loginResponse = new LoginResponse();
                loginResponse.Text = "syncronization already started";
                loginResponse.Code = SocialWorker.CODE_NO_INTERNET;
                OnQueryFailed(SyncroinizationFinishedCallback, loginResponse, true, OnQueryFailedCallReason.SyncAlreadyStarted);
            }
        }
        else
        {
            var loginResponse = new LoginResponse();
            loginResponse.Text = "No internet";
            loginResponse.Code = SocialWorker.CODE_NO_INTERNET;
            OnQueryFailed(SyncroinizationFinishedCallback, loginResponse, true, OnQueryFailedCallReason.NoInternet);
        }
    }

    /// <summary>
    /// Success means the exact Code 10. Any other code, including the locally built refusal codes,
    /// reports false.
    /// </summary>
    private void SyncroinizationFinishedCallback(BaseResponse response)
    {
        if (OnSyncFinished != null)
        {
            OnSyncFinished(response.Code == 10);
        }
    }

    /// <summary>
    /// The no-op callback used by the Login(network) overload.
    /// </summary>
    private void EmptyLoginCallback(LoginResponse response)
    {

    }

    private void OnLoginFinished(LoginResponse loginResponse, Action<LoginResponse> callback, bool sync)
    {
        loginResponse.currentStep = LoginResponseStep.Login;
        // The rest of the login runs as a coroutine, starting on a later frame.
        StartCoroutine(LoginIenumerator(loginResponse, callback, sync));
    }

    /// <summary>
    /// Frees unused assets, waits one more frame, and then checks connectivity again before
    /// deciding whether the social login succeeded.
    /// </summary>
    IEnumerator LoginIenumerator(LoginResponse loginResponse, Action<LoginResponse> callback, bool sync)
    {
        yield return Resources.UnloadUnusedAssets();

        yield return null;

        if (IsInternet())
        {
            SendAuthDebugEvent("OnLoginFinished", loginResponse.UserId, string.Format("Social login {0}", loginResponse.Code == 10 ? "success. Get friends" : "failed"));
            //get inapp friends
            if (loginResponse.Code == 10)
            {
                var opt = new GetFriendsOptions();
                opt.InApp = true;
                GetFriends(opt, (inAppFriends) => OnGetAppFriendsFinished(inAppFriends, callback, loginResponse, sync));
            }
            else
            {
                // The SDK's own Code and Text stay on the response that is passed on.
                OnQueryFailed(callback, loginResponse, sync, OnQueryFailedCallReason.SocialLoginFail);
            }
        }
        else
        {
            loginResponse.Code = SocialWorker.CODE_NO_INTERNET;
            OnQueryFailed(callback, loginResponse, sync, OnQueryFailedCallReason.NoInternet);
        }
    }

    /// <summary>
    /// Second step of the chain. It stores the in-app friends and then requests the invitable
    /// friends, or hands off to OnQueryFailed with the friend request's code.
    /// </summary>
    private void OnGetAppFriendsFinished(FriendsListResponse friendsListResponse, Action<LoginResponse> callback, LoginResponse loginResponse, bool sync)
    {
        loginResponse.currentStep = LoginResponseStep.GetInAppFriends;
        if (IsInternet())
        {
            if (friendsListResponse.Code == 10)
            {
                if (!sync)
                {
                    SendLoginStateFinished("get-friends-in-app", false, "10.21");
                }
                if (loginResponse.Type == SocialNetworkType.Facebook)
                {
                    // The list is replaced by the response's list object itself.
                    _appFriends = friendsListResponse.FriendsList;
                }
                else
                {
                    // The other networks merge by Uid into the list already held, so friends from
                    // earlier data stay. For example, stored [A, B] and received [B, C] give [A,
                    // B, C].
                    foreach (var invFriend in friendsListResponse.FriendsList)
                    {
                        bool needAdd = true;
                        foreach (var inAppFried in _appFriends)
                        {
                            if (invFriend.Uid == inAppFried.Uid)
                            {
                                needAdd = false;
                                break;
                            }
                        }

                        if (needAdd)
                        {
                            _appFriends.Add(invFriend);
                        }
                    }
                }
                //get all avaliable friends
                var opt = new GetFriendsOptions();
                opt.InApp = false;
                SendAuthDebugEvent("OnGetAppFriendsFinished", loginResponse.UserId, "Start get invitable friends");
                GetFriends(opt, (invFriends) => OnGetInvFriendsFinished(invFriends, callback, loginResponse, sync));
            }
            else
            {
                loginResponse.Code = friendsListResponse.Code;
                OnQueryFailed(callback, loginResponse, sync, OnQueryFailedCallReason.GetAppFriends);
            }
        }
        else
        {
            loginResponse.Code = SocialWorker.CODE_NO_INTERNET;
            OnQueryFailed(callback, loginResponse, sync, OnQueryFailedCallReason.NoInternet);
        }
    }

    /// <summary>
    /// Final friend step. It cleans and stores the invitable list, records the change type, saves
    /// the identity and starts the server refresh.
    /// </summary>
    private void OnGetInvFriendsFinished(FriendsListResponse invFriends, Action<LoginResponse> callback, LoginResponse loginResponse, bool sync)
    {
        loginResponse.currentStep = LoginResponseStep.GetInvitableFriends;
        if (IsInternet())
        {
            if (invFriends.Code == 10)
            {
                if (!sync)
                {
                    SendLoginStateFinished("get-all-friends", false, "10.22");
                }
                //remove inapp friends from invitable list
                foreach (var inAppFried in _appFriends)
                {
                    for (int i = 0; i < invFriends.FriendsList.Count; i++)
                    {
                        if (inAppFried.Uid == invFriends.FriendsList[i].Uid)
                        {
                            invFriends.FriendsList.Remove(invFriends.FriendsList[i]);
                        }
                    }
                }
                if (loginResponse.Type == SocialNetworkType.Facebook)
                {
                    _invitableFriends = invFriends.FriendsList;
                }
                else
                {
                    // Same Uid merge as for in-app friends, against the invitable list already
                    // held. It runs after the in-app friends were taken out of the response.
                    foreach (var invFriend in invFriends.FriendsList)
                    {
                        bool needAdd = true;
                        foreach (var invFried in _invitableFriends)
                        {
                            if (invFried.Uid == invFriend.Uid)
                            {
                                needAdd = false;
                                break;
                            }
                        }

                        if (needAdd)
                        {
                            _invitableFriends.Add(invFriend);
                        }
                    }
                }
                // Must come before RefreshSocialData. After that call _socialData holds this
                // login's UserId and Type, so any comparison made afterwards would be against the
                // new values.
                _loginChangeType = DetectUserChangeType(loginResponse);
                RefreshSocialData(loginResponse, sync);

                SendAuthDebugEvent("OnGetInvFriendsFinished", loginResponse.UserId, "All friends ok. Refresh data");
                RefreshData(loginResponse, (dataRefreshed) => OnRefreshDataFinihed(dataRefreshed, loginResponse, callback, sync), false);
            }
            else
            {
                loginResponse.Code = invFriends.Code;
                OnQueryFailed(callback, loginResponse, sync, OnQueryFailedCallReason.GetInvFriends);
            }
        }
        else
        {
            loginResponse.Code = SocialWorker.CODE_NO_INTERNET;
            OnQueryFailed(callback, loginResponse, sync, OnQueryFailedCallReason.NoInternet);
        }
    }

    /// <summary>
    /// Builds a fresh SocialData from the login response and carries over only authRewardState. It
    /// persists the profile, the friend lists and the identity, then raises OnLoginFinishedEvent
    /// before the server refresh has run.
    /// </summary>
    private void RefreshSocialData(LoginResponse loginResponse, bool sync)
    {
        _userProfile = Integration.GetUserProfile();
        var prevSocialData = _socialData;
        _socialData = new SocialData();
        _socialData.authRewardState = prevSocialData.authRewardState;
        if (NeverLoginedBefore())
        {
            // A first-ever login waits for the server's answer. OnRefreshDataRecieved later turns
            // WaitForResponce into AlreadyTaken or WaitForReward, depending on the player data it
            // receives.
            _socialData.authRewardState = AuthRewardState.WaitForResponce;
        }
        _socialData.UserId = loginResponse.UserId;
        _socialData.Type = loginResponse.Type;
        // PrevType is what DetectUserChangeType compares against after a later Logout has reset
        // Type to None.
        _socialData.PrevType = loginResponse.Type;
        _socialData.AccessToken = loginResponse.AccessToken;
        // After Type, which names the network in the analytics prefix and the event label.
        if (!sync)
        {
            SendLoginStateFinished("get-user-data", true, "10.23");
        }
        _socialDataSaver.SaveUserProfile(_userProfile);
        _socialDataSaver.SaveSocialData(_friendsProgress, _appFriends, _invitableFriends);
        // The report is made with three or more in-app friends, for example 3 but not 2.
        if (_appFriends.Count >= 3)
        {
            ViralController.Report3FriendsInGame();
        }
        AppController.GetInstance().AnalyticsSender.AddSocialData(_userProfile, _friendsProgress.Count, _invitableFriends.Count);
        PlayerPrefsSaver.WriteSocialData(_socialData);
        FireOnLoginFinishedEvent(loginResponse);
    }

    /// <summary>
    /// Shows the first-login outcome once. WaitForReward opens a reward window with 1000 coins, and
    /// WaitForDecline opens the decline window. Both states then become AlreadyTaken and are
    /// written out, so a later call shows nothing. Any other state does nothing. onBackground
    /// applies only to windows opened during this call and is reset to false at the end.
    /// </summary>
    public void TryGetAuthReward(bool onBackground)
    {
        WindowsController winController = AppController.GetInstance().WindowsController;
        winController.EnableAddWindowsInBackground(onBackground);
        var state = _socialData.authRewardState;
        if (state == AuthRewardState.WaitForReward)
        {
            UserDataHolder.OnSucessLoginedFirstTime();
            AuthWindowAnalyticsController.SendAuthRewardTake(GetCurrentSocialPrefix());

            List<RewardNodeItem> options = new List<RewardNodeItem>()
            {
                new RewardNodeItem()
                {
                    Type = RewardType.Coins,
                    Quantity = 1000,
                },
            };
            RewardWindow rewardWindow = winController.ShowWindow<RewardWindow>(WindowType.Reward);
            rewardWindow.Initialze(options);
            rewardWindow.SetRewardHeaderText(LangElement.FirstAuthRewardAccept);

            _socialData.authRewardState = AuthRewardState.AlreadyTaken;
            PlayerPrefsSaver.WriteSocialData(_socialData);
        }
        else if (state == AuthRewardState.WaitForDecline)
        {
            var authFail2 = winController.ShowWindow<AuthFailWindow2>(WindowType.AuthFail2);
            authFail2.Initalize(SocialNetworkType.None, LangElement.FirstAuthRewardDecline);

            _socialData.authRewardState = AuthRewardState.AlreadyTaken;
            PlayerPrefsSaver.WriteSocialData(_socialData);
        }

        winController.EnableAddWindowsInBackground(false);
    }

    /// <summary>
    /// Last step of both login and sync. On success it saves the lists, with _friendsProgress now
    /// merged from the server, and calls the callback. On failure it goes through OnQueryFailed
    /// with the RefreshData reason.
    /// </summary>
    private void OnRefreshDataFinihed(bool dataRefreshed, LoginResponse loginResponse, Action<LoginResponse> callback, bool sync)
    {
        loginResponse.currentStep = LoginResponseStep.RefreshData;
        SendAuthDebugEvent("OnRefreshDataFinihed", loginResponse.UserId, string.Format("Refresh {0}", dataRefreshed ? "OK" : "Failed"));
        if (dataRefreshed)
        {
            _socialDataSaver.SaveSocialData(_friendsProgress, _appFriends, _invitableFriends);
            callback(loginResponse);
        }
        else
        {
            loginResponse.Code = -11;
            loginResponse.Code = 666;
            OnQueryFailed(callback, loginResponse, sync, OnQueryFailedCallReason.RefreshData);
        }
        // Clears the guard set in StartSyncroinzation after every refresh, and that includes the
        // refreshes that follow an ordinary login. A refused sync leaves it to the running one.
        _isSyncronizationStarted = false;
        SyncroinizationFinishedCallback(loginResponse);
    }

    /// <summary>
    /// Runs alongside each RefreshData, and its reply is handled on its own. Without a stored
    /// UserId and network type it sends nothing.
    /// </summary>
    private void GetUnlimitedLives()
    {
        if(string.IsNullOrEmpty(_socialData.UserId) || _socialData.Type == SocialNetworkType.None)
            return;
        var message = new UnlimitedLivesServerMessage();
        message.@params.ppid = _socialData.UserId;
        message.@params.type = GetSocialTypeString(_socialData.Type);
        httpWorker.GetUnlimitedLives(message, (string result) => OnGetUnlimitedLivesFinished(result));
    }

    /// <summary>
    /// The transport's sentinel strings and an empty result are ignored. A reply that fails to
    /// parse is logged and reported with its raw text, then dropped.
    /// </summary>
    private void OnGetUnlimitedLivesFinished(string result)
    {
        if(result == "no connection" || result == "timeout")
            return;
            
        if (!string.IsNullOrEmpty(result))
        {
            var responce = new ServerDataModel.UnlimitedLivesResponce();

            try
            {
                responce.ReadFromJson(result);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                string error_name = "get_unlimited_lives_responce_exception";
                AppMetrica.Instance.ReportError(error_name, error_name + "\r\n" + result + "\r\n" + e.ToString());
                return;
            }

            // Lives are added only when requestId is zero or more and both success flags are set.
            // The minutes become seconds: 30 minutes gives 1800.
            if (responce.requestId >= 0 && responce.success && responce.data.success)
            {
                if (responce.data.unlimitedMinutes > 0)
                {
                    LivesController.Instance.AddUnlimitedLivesPeriod(responce.data.unlimitedMinutes * 60);
                }
            }
        }
    }

    /// <summary>
    /// Ends a failed query. It raises OnLoginFinishedEvent and calls the callback, logging out
    /// first when needed. When the callback runs after a Logout it comes from Logout's callback, so
    /// it can arrive later than this call returns.
    /// </summary>
    private void OnQueryFailed(Action<LoginResponse> callback, LoginResponse response, bool syncroinization, OnQueryFailedCallReason callReason)
    {
        // A failure outside sync sends it at the end.
        if (syncroinization)
            SendLoginFailEvent(response.Text, response.Code, callReason);
        // Code -14 always logs out, whatever the stored state.
        if (response.Code == -14)
        {
            Logout(() =>
            {
                FireOnLoginFinishedEvent(response);
                callback(response);
            });
        }
        else if (Integration.IsLogined())
        {
            // The SDK reports a session, but no network is stored, as happens when a first login
            // fails part way. Logging out ends that SDK session as well.
            if (!WasLoginedBefore())
            {
                Logout(() =>
                {
                    FireOnLoginFinishedEvent(response);
                    callback(response);
                });
            }
            else
            {
                FireOnLoginFinishedEvent(response);
                callback(response);
            }
        }
        else
        {
            FireOnLoginFinishedEvent(response);
            callback(response);
        }

        if (syncroinization)
        {

        }
        else
        {
            SendLoginFailEvent(response.Text, response.Code, callReason);
        }
    }

    /// <summary>
    /// Sends the player's identity, friend Uids and platform to the server through httpWorker.Sync,
    /// and reports true or false to the callback. GetUnlimitedLives is started first and its reply
    /// is handled separately.
    /// </summary>
    public void RefreshData(LoginResponse response, Action<bool> callback, bool testUser = false)
    {
        GetUnlimitedLives();
        var message = new AuthenticationMessage();
        message.@params.first_name = string.Empty;
        message.@params.last_name = string.Empty;
        
        // The test path sends a fixed Facebook ppid, no friends array, and ignores the response's
        // identity.
        if (testUser)
        {
            Debug.LogError("test user");
            message.@params.type = GetSocialTypeString(SocialNetworkType.Facebook);
            message.@params.ppid = "100000000000001";
        }
        else
        {
            message.@params.type = GetSocialTypeString(response.Type);
            message.@params.ppid = response.UserId;
            // Holds one entry per in-app friend, in list order: three friends give three Uids.
            message.@params.friends = new string[_appFriends.Count];
            for (int i = 0; i < message.@params.friends.Length; i++)
            {
                message.@params.friends[i] = _appFriends[i].Uid;
            }
        }
        // Platforms without a case, such as the editor, send "unknown".
        string mobilePlatform;
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                mobilePlatform = "android";
                break;
            case RuntimePlatform.IPhonePlayer:
                mobilePlatform = "ios";
                break;
            case RuntimePlatform.WP8Player:
                mobilePlatform = "wp8";
                break;
            default:
                mobilePlatform = "unknown";
                break;
        }
        message.@params.mobile_platform = mobilePlatform;
        // The response is compared against the stored identity. A login has done so before
        // RefreshSocialData overwrote _socialData.
        var changeType = _loginChangeType ?? DetectUserChangeType(response);
        // Cleared after one use, so a later sync call classifies its own response.
        _loginChangeType = null;
        
        // UserDataHolder.PrepareMessage finishes the message from the change type and _syncHelper.
        // The same _syncHelper is later given to RefreshUserProgress.
        UserDataHolder.PrepareMessage(_syncHelper, changeType, message);

        SendAuthDebugEvent("RefreshData", response.UserId, "Socket work. ChangeType: " + changeType.ToString());

        // changeType is captured here, so the reply is handled with the same classification that
        // went into the message.
        httpWorker.Sync(message, (result, methodName, authMessage) => OnRefreshDataRecieved(result, changeType, callback, methodName, authMessage));
    }

    /// <summary>
    /// Compares the response with the stored identity. For example, with stored UserId "u1", Type
    /// None and PrevType VK, a VK login as "u1" gives SameLogout, an OK login as "u1" gives
    /// Another, and any other UserId gives Another. No stored UserId gives FirstConnect.
    /// </summary>
    private UserChangeType DetectUserChangeType(LoginResponse response)
    {
        UserChangeType userChangeType = UserChangeType.Another;

        if (string.IsNullOrEmpty(_socialData.UserId))
        {
            userChangeType = UserChangeType.FirstConnect;
        }
        else if (response.UserId == _socialData.UserId)
        {
            // The stored identity is still signed in with the same user, so this is a plain
            // refresh.
            if (_socialData.Type != SocialNetworkType.None)
            {
                userChangeType = UserChangeType.SameRefresh;
            }
            else
            {
                if (_socialData.PrevType == response.Type)
                {
                    userChangeType = UserChangeType.SameLogout;
                }
                else
                {
                    // With no previous network on record, the same UserId still counts as the same
                    // user coming back.
                    if (_socialData.PrevType == SocialNetworkType.None)
                    {
                        userChangeType = UserChangeType.SameLogout;
                    }
                    else
                    {
                        userChangeType = UserChangeType.Another;
                    }
                }
            }
        }
        else
        {
            userChangeType = UserChangeType.Another;
        }

        return userChangeType;
    }

    /// <summary>
    /// Turns the raw sync reply into a boolean. The callback is called exactly once: from inside
    /// the parse-failure branch, which returns early, or at the end on every other path.
    /// </summary>
    private void OnRefreshDataRecieved(string message, UserChangeType changeType, Action<bool> callback, string methodName, string authMessage)
    {
        bool result = false;

        switch (message)
        {
            case "no connection":
                SendSyncFailedEvent(OnSyncFailedReason.NoConnection, methodName);
                break;
            case "timeout":
                SendSyncFailedEvent(OnSyncFailedReason.Timeout, methodName);
                AppMetrica.Instance.ReportError("login_fail_timeout", authMessage + "\r\n" + message);
                break;
            default:
                if (!string.IsNullOrEmpty(message))
                {
                    var serverResponce = new ServerDataModel.SocialPlayerData();

                    try
                    {
                        serverResponce.ReadFromJson(message);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        SendSyncFailedEvent(OnSyncFailedReason.InvalidJson, methodName);
                        callback(result);
                        AppMetrica.Instance.ReportError("login_json_parsing_error_with_client_message", authMessage + "\r\n" + message);
                        return;
                    }

                    // A failure to parse chest data is logged and reported, but it does not fail
                    // the sync.
                    try
                    {
                        ChestsController.Instance.ReadFromJson(message);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        AppMetrica.Instance.ReportError("levelboost_chest_json_parsing_error", authMessage + "\r\n" + message);
                    }

                    // Success needs requestId to be zero or more and success to be set. Friend
                    // progress is merged before RefreshUserProgress runs.
                    if (serverResponce.requestId >= 0 && serverResponce.success)
                    {
                        MergeFriendsProgress(serverResponce.data.friends_last_levels);
                        UserDataHolder.RefreshUserProgress(_syncHelper, serverResponce);
                        if (_socialData.authRewardState == AuthRewardState.WaitForResponce)
                        {
                            // Resolves only the state set by a first login. Any other state is
                            // left as it is.
                            _socialData.authRewardState = serverResponce.data.player.isAlreadyGotAuthReward ? AuthRewardState.AlreadyTaken : AuthRewardState.WaitForReward;
                            PlayerPrefsSaver.WriteSocialData(_socialData);
                        }
                        result = true;
                    }
                    else
                    {
                        SendSyncFailedEvent(OnSyncFailedReason.FailInResponse, methodName, serverResponce.success, serverResponce.requestId);
                        AppMetrica.Instance.ReportError("login_fail_in_response_with_client_message", authMessage + "\r\n" + message);
                    }
                }
                else
                {
                    SendSyncFailedEvent(OnSyncFailedReason.EmptyResponse, methodName);
                }
                break;
        }
        callback(result);
    }

    /// <summary>
    /// value4 is 1 only when methodName is "authentication/start". value5 and value6 carry the
    /// reply's success flag and requestId, and only for FailInResponse.
    /// </summary>
    private void SendSyncFailedEvent(OnSyncFailedReason reason, string methodName, bool isSuccess = false, int requestId = 0)
    {
        var ev = new AnalyticsEvent();
        ev.event_id = "10.76";
        ev.event_name = "sync fail";
        ev.event_category = "system";
        ev.value4 = (methodName == "authentication/start") ? 1 : 0;
        switch (reason)
        {
            case OnSyncFailedReason.NoConnection:
                ev.event_label = "NoConnection";
                break;
            case OnSyncFailedReason.Timeout:
                ev.event_label = "Timeout";
                break;
            case OnSyncFailedReason.EmptyResponse:
                ev.event_label = "EmptyResponse";
                break;
            case OnSyncFailedReason.FailInResponse:
                ev.event_label = "FailInResponse";
                break;
            case OnSyncFailedReason.InvalidJson:
                ev.event_label = "InvalidJson";
                break;
        }
        if (reason == OnSyncFailedReason.FailInResponse)
        {
            ev.value5 = isSuccess ? 1 : 0;
            ev.value6 = requestId;
        }
        AppController.GetInstance().AnalyticsSender.SendEvent(ev);
    }

    /// <summary>
    /// Offline, it finishes at once with CODE_NO_INTERNET and then shows the no-internet window. If
    /// the SDK is signed out, the post waits for the login window's result and runs through
    /// OperationLoginFinished.
    /// </summary>
    public void PostWall(PostWallData post, Action<BaseResponse> callback = null)
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            if (Integration.IsLogined())
            {
                PostWallImpl(post, callback);
            }
            else
            {
                // The post runs only after the whole login chain has finished, since
                // ShowLoginWindow's callback receives the final LoginResponse.
                ShowLoginWindow((response) => OperationLoginFinished(response, post, callback, PostWallImpl, FinishPostWall));
            }
        }
        else
        {
            var postResult = new BaseResponse();
            postResult.Code = SocialWorker.CODE_NO_INTERNET;
            postResult.Text = "No internet";
            FinishPostWall(postResult, post, callback);
            ShowNoInternetMessage();
        }
    }

    private void PostWallImpl(PostWallData post, Action<BaseResponse> callback)
    {
        Integration.WallPost(post, (postResult) => FinishPostWall(postResult, post, callback));
    }

    /// <summary>
    /// Shared ending for every post path, including offline and a failed login. The event fires
    /// before the callback, and a null callback is skipped.
    /// </summary>
    private void FinishPostWall(BaseResponse response, PostWallData data, Action<BaseResponse> callback)
    {
        if (OnPostFinished != null)
        {
            if (response.Code == 10)
            {
                OnPostFinished(true, data);
            }
            else
            {
                OnPostFinished(false, data);
            }
        }
        if (callback != null)
        {
            callback(response);
        }
    }

    /// <summary>
    /// Same structure as PostWall, but it ends in FinishInvite and calls Integration.InviteFriends.
    /// </summary>
    public void Invite(InviteData data, Action<BaseResponse> callback = null)
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            if (Integration.IsLogined())
            {
                InviteImpl(data, callback);
            }
            else
            {
                ShowLoginWindow((login) => OperationLoginFinished<InviteData>(login,data, callback, InviteImpl, FinishInvite));
            }

        }
        else
        {
            var inviteResult = new BaseResponse();
            inviteResult.Code = SocialWorker.CODE_NO_INTERNET;
            inviteResult.Text = "No internet";
            FinishInvite(inviteResult, data, callback);
            ShowNoInternetMessage();
        }
    }

    private void InviteImpl(InviteData data, Action<BaseResponse> callback)
    {
        Integration.InviteFriends(data, (inviteResult) => FinishInvite(inviteResult, data, callback));
    }

    /// <summary>
    /// The event flag is true only when Code is 10. A null callback is skipped.
    /// </summary>
    private void FinishInvite(BaseResponse response, InviteData data, Action<BaseResponse> callback)
    {
        if (OnInviteFinished != null)
        {
            OnInviteFinished(response.Code == 10, data);
        }
        if (callback != null)
        {
            callback(response);
        }
    }

    /// <summary>
    /// Same structure as Invite, but it ends in FinishRequest and calls Integration.AppRequest.
    /// </summary>
    public void Request(InviteData data, Action<BaseResponse> callback = null)
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            if (Integration.IsLogined())
            {
                RequestImpl(data, callback);
            }
            else
            {
                ShowLoginWindow((login) => OperationLoginFinished<InviteData>(login, data, callback, RequestImpl, FinishRequest));
            }
        }
        else
        {
            var requestReponse = new BaseResponse();
            requestReponse.Code = SocialWorker.CODE_NO_INTERNET;
            requestReponse.Text = "No internet";
            FinishRequest(requestReponse, data, callback);
            ShowNoInternetMessage();
        }
    }

    private void RequestImpl(InviteData data, Action<BaseResponse> callback)
    {
        Integration.AppRequest(data, (requestReponse) => FinishRequest(requestReponse, data, callback));
    }

    private void FinishRequest(BaseResponse response, InviteData data, Action<BaseResponse> callback)
    {
        Debug.Log("FinishRequest");
        if (OnFriendsRequestFinished != null)
        {
            OnFriendsRequestFinished(response.Code == 10, data);
        }
        if (callback != null)
        {
            callback(response);
        }
    }

    /// <summary>
    /// Offline, the callback receives CODE_NO_INTERNET straight away and the no-internet window
    /// opens. The login steps then take their own no-internet branch.
    /// </summary>
    private void GetFriends(GetFriendsOptions options, Action<FriendsListResponse> callback)
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            Integration.GetFriends(options, callback);
        }
        else
        {
            var friendsResponse = new FriendsListResponse();
            friendsResponse.Code = SocialWorker.CODE_NO_INTERNET;
            friendsResponse.Text = "No internet";
            callback(friendsResponse);
            ShowNoInternetMessage();
        }
    }

    /// <summary>
    /// Without a stored network it opens the AuthWindow, and AuthWindowFinishedEvent fires before
    /// the callback. With a stored network it logs in again silently with that network, and type
    /// and IsPaywall are not used.
    /// </summary>
    private void ShowLoginWindow(Action<LoginResponse> callback, SocialNetworkType type = SocialNetworkType.None, bool IsPaywall = false)
    {
        if (!WasLoginedBefore())
        {
            var authWindow = AppController.GetInstance().WindowsController.ShowWindow<AuthWindow>(WindowType.Auth);
            authWindow.Init(type, (response) =>
            {
                if (AuthWindowFinishedEvent != null)
                {
                    AuthWindowFinishedEvent(response);
                }
                callback(response);
            }, IsPaywall);
        }
        else
        {
            Debug.Log("this");
            Login(GetPrevNetworkType(), callback);
        }
    }

    public void ShowNoInternetMessage()
    {
        var infoWindow = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Info) as InfoWindow;
        infoWindow.Init(LangElement.NoInternetHeader, LangElement.NoInternetMessage);
    }

    /// <summary>
    /// True whenever the stored Type is not None. Since Logout resets Type, this means the stored
    /// state is signed in.
    /// </summary>
    public bool WasLoginedBefore()
    {
        if(_socialData.Type == SocialNetworkType.None)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Reads the reward state rather than Type, so it stays false after a logout once any login has
    /// run RefreshSocialData.
    /// </summary>
    public bool NeverLoginedBefore()
    {
        return _socialData.authRewardState == AuthRewardState.NeverLoginedBefore;
    }

    public SocialNetworkType GetPrevNetworkType()
    {
        return _socialData.Type;
    }

    /// <summary>
    /// Returns null before any cache exists, or when season or level falls outside the array's
    /// dimensions.
    /// </summary>
    public FriendsLevelScore GetCachedFriendsScore(int season, int level)
    {
        if (_friendsScores == null)
            return null;
        if (season < _friendsScores.GetLength(0) && level < _friendsScores.GetLength(1))
        {
            return _friendsScores[season, level];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Network codes in the form the server messages expect. Any other type gives "none".
    /// </summary>
    private string GetSocialTypeString(SocialNetworkType networkType)
    {
        switch (networkType)
        {

            case SocialNetworkType.Facebook:
                return "fb_mobile";

            case SocialNetworkType.OK:
                return "ok_mobile";

            case SocialNetworkType.VK:
                return "vk_mobile";
        }
        return "none";
    }

    /// <summary>
    /// Does nothing, and raises no event, when the SDK is signed out, the device is offline or a
    /// sync is running. The identity comes from _userProfile, not from _socialData.
    /// </summary>
    public void GetFriendsScore(int season, int level)
    {
        if (IsLogined() && Application.internetReachability != NetworkReachability.NotReachable && !_isSyncronizationStarted)
        {
            var message = new FriendsServerMessage();
            message.@params.level = level;
            message.@params.season = season;
            message.@params.ppid = _userProfile.Uid;
            message.@params.type = GetSocialTypeString(_userProfile.NetworkType);
            var jsonString = message.ToJsonString();
            httpWorker.GetFriendScore(jsonString, (string result) => OnGetFriendsScoreFinished(result, message));
        }
    }

    /// <summary>
    /// Always raises OnFriendScoreRecieved. A sentinel reply or a parse failure leaves the score
    /// empty. A parsed score is cached and saved only when its season and level fit the cache
    /// dimensions.
    /// </summary>
    private void OnGetFriendsScoreFinished(string message, FriendsServerMessage serverMessage)
    {
        var score = new FriendsLevelScore();
        switch (message)
        {
            case "no connection":
            case "timeout":
            case "another request":
            case "error request":
                break;
            default:
                try
                {
                    var serverResponce = new ServerDataModel.FriendProgressRoot();
                    serverResponce.ReadFromJson(message);
                    score.Friends = PrepareFriendScoreData(serverResponce);
                    score.Season = serverMessage.@params.season;
                    score.Level = serverMessage.@params.level;
                    if (score.Season < _friendsScores.GetLength(0) && score.Level < _friendsScores.GetLength(1))
                    {
                        _friendsScores[score.Season, score.Level] = score;
                        _socialDataSaver.SaveFriendsScore(score);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                break;
        }
        FireOnFriendScoreFinished(score);
    }

    /// <summary>
    /// Keeps only server entries whose ppid matches an in-app friend's Uid, in the server's order.
    /// Friends without the app are dropped.
    /// </summary>
    private List<FriendProgress> PrepareFriendScoreData(ServerDataModel.FriendProgressRoot serverData)
    {
        var list = new List<FriendProgress>();

        for (int i = 0; i < serverData.friendData.Length; i++)
        {
            for (int j = 0; j < _appFriends.Count; j++)
            {
                if (serverData.friendData[i].ppid == _appFriends[j].Uid)
                {
                    var friendData = new FriendProgress();
                    friendData.profile = _appFriends[j];
                    friendData.Score = serverData.friendData[i].data.score;
                    list.Add(friendData);
                }
            }
        }

        return list;
    }

    private void FireOnFriendScoreFinished(FriendsLevelScore data)
    {
        if (OnFriendScoreRecieved != null)
        {
            OnFriendScoreRecieved(data);
        }
    }

    /// <summary>
    /// A non-empty reply replaces the progress list, while an empty reply leaves the previous list
    /// untouched. Only entries matching an in-app friend are kept.
    /// </summary>
    private void MergeFriendsProgress(ServerDataModel.FriendsLastLevel[] remoteProgress)
    {
        if (remoteProgress.Length > 0)
        {
            _friendsProgress = new List<FriendProgress>();
        }
        for (int i = 0; i < remoteProgress.Length; i++)
        {
            for (int j = 0; j < _appFriends.Count; j++)
            {
                if (_appFriends[j].Uid == remoteProgress[i].ppid)
                {
                    var friendProgress = new FriendProgress();
                    friendProgress.profile = _appFriends[j];
                    // Flattens season and level into one number: season 2, level 5 gives 40 * 2 +
                    // 5 + 1 = 86.
                    friendProgress.Level = 40 * remoteProgress[i].season + remoteProgress[i].level + 1;
                    _friendsProgress.Add(friendProgress);
                }
            }
        }
    }

    public List<FriendProgress> GetFriendsProgress()
    {
        return _friendsProgress;
    }

    /// <summary>
    /// Up to 50 friends, it returns the internal list itself, so changes a caller makes reach this
    /// object. Above that it returns 50 consecutive entries from a random start: with 80 friends,
    /// count is 30 and the start is drawn from 0 to 29.
    /// </summary>
    public List<SocialProfile> Get50InvitableFriends()
    {
        if (_invitableFriends.Count <= 50)
        {
            return _invitableFriends;
        }
        var result = new List<SocialProfile>();

        var count = _invitableFriends.Count - 50;

        var rand = UnityEngine.Random.Range(0, count);

        result = _invitableFriends.GetRange(rand, 50);
        return result;
    }
    
    public List<SocialProfile> GetInvitableFriends()
    {
        return _invitableFriends;
    }

    /// <summary>
    /// Same windowing as Get50InvitableFriends, applied to the in-app friends.
    /// </summary>
    public List<SocialProfile> Get50AppFriends()
    {
        if (_appFriends.Count <= 50)
        {
            return _appFriends;
        }
        var result = new List<SocialProfile>();

        var count = _appFriends.Count - 50;

        var rand = UnityEngine.Random.Range(0, count);

        result = _appFriends.GetRange(rand, 50);
        return result;
    }

    /// <summary>
    /// Picks uniformly across the whole invitable list. It returns null when the list is null or
    /// empty.
    /// </summary>
    public SocialProfile GetRandomizedFriend()
    {
        if (_invitableFriends != null && _invitableFriends.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, _invitableFriends.Count);
            return _invitableFriends[index];
        }
        else
        {
            return null;
        }
    }

    public bool IsLogined()
    {
        return Integration.IsLogined();
    }
    
    /// <summary>
    /// The null check covers calls made before Init has loaded _socialData.
    /// </summary>
    public SocialNetworkType GetCurrentType()
    {
        if (_socialData == null)
        {
            return SocialNetworkType.None;
        }
        return _socialData.Type;
    }

    public SocialProfile GetCurrentSocialProfile()
    {
        return _userProfile;
    }

    /// <summary>
    /// Everything runs inside the SDK's logout callback, and the result it passes is not read. Type
    /// is reset, but UserId and PrevType stay, which lets a later login be classified as
    /// SameLogout. The lists are cleared in place, so lists handed out earlier by the getters
    /// become empty too.
    /// </summary>
    public void Logout(Action callback)
    {
        Integration.Logout((result) =>
        {
            _socialData.Type = SocialNetworkType.None;
            PlayerPrefsSaver.WriteSocialData(_socialData);
            ViralController.ClearFriendHelper();
            if (_invitableFriends != null)
            {
                _invitableFriends.Clear();
            }
            if (_appFriends != null)
            {
                _appFriends.Clear();
            }
            if (_friendsProgress != null)
            {
                _friendsProgress.Clear();
            }
            _userProfile = null;
            ViralController.ReportClearFriends();
            _socialDataSaver.Clear();
            CleanAnalyticsAfterLogout();
            callback();

        }, _socialData.Type);

    }

    public bool IsInternet()
    {
        return !(Application.internetReachability == NetworkReachability.NotReachable);
    }

    public bool IsSyncStarted()
    {
        return _isSyncronizationStarted;
    }
        
    /// <summary>
    /// True only for Facebook or VK, with the SDK signed in, at least one in-app friend and a
    /// reachable network.
    /// </summary>
    public bool IsCanSendRequest()
    {
        return IsLogined() && (_socialData.Type == SocialNetworkType.Facebook || _socialData.Type == SocialNetworkType.VK)
            && _appFriends.Count > 0 && Application.internetReachability != NetworkReachability.NotReachable;
    }

    /// <summary>
    /// Derived from the stored type. It is empty when signed out or before Init.
    /// </summary>
    public string GetCurrentSocialPrefix()
    {
        switch (GetCurrentType())
        {
            case SocialNetworkType.Facebook:
                return "fb";
            case SocialNetworkType.OK:
                return "ok";
            case SocialNetworkType.VK:
                return "vk";
            default:
                return string.Empty;
        }
    }

    private void FireOnLoginFinishedEvent(LoginResponse result)
    {
        if (OnLoginFinishedEvent != null)
        {
            OnLoginFinishedEvent(result);
        }
    }

    public void Login(SocialNetworkType network)
    {
        Login(network, EmptyLoginCallback);
    }

    /// <summary>
    /// Continues a share action after the login window. Code 10 runs the action with the caller's
    /// callback. Code -13 becomes CODE_USER_CANCEL, and any other code is passed on with its text,
    /// through the action's finish method.
    /// </summary>
    private void OperationLoginFinished<T>(LoginResponse login, T data, Action<BaseResponse> callback, Action<T, Action<BaseResponse>> impl, Action<BaseResponse, T, Action<BaseResponse>> finish) where T : class
    {
        var friendRequestResult = new BaseResponse();
        switch (login.Code)
        {
            case 10:
                impl(data, callback);
                return;
            case -13:
                friendRequestResult.Text = "Cancel";
                friendRequestResult.Code = SocialWorker.CODE_USER_CANCEL;
                break;
            default:
                friendRequestResult.Text = login.Text;
                friendRequestResult.Code = login.Code;
                break;
        }
        finish(friendRequestResult, data, callback);
    }

    /// <summary>
    /// Opens the login flow and discards the result.
    /// </summary>
    public void SimpleLogin(SocialNetworkType type = SocialNetworkType.None, bool IsPaywall = false)
    {
        ShowLoginWindow((r) => { return; }, type, IsPaywall);
    }

    /// <summary>
    /// Offline, it shows the no-internet window only. Neither the callback nor FriendWindowFinished
    /// is called.
    /// </summary>
    public void ShowFriendWindow(FriendWindowData data, Action<BaseResponse> callback = null)
    {
        if (IsInternet())
        {
            if (!Integration.IsLogined())
            {
                ShowLoginWindow((loginResult) =>
                {
                    OperationLoginFinished<FriendWindowData>(loginResult, data, callback, ShowFriendWindowImpl, FinishFriendWindow);
                });

            }
            else
            {
                ShowFriendWindowImpl(data, callback);
            }
        }
        else
        {
            var infoWindow = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Info) as InfoWindow;
            infoWindow.Init(LangElement.NoInternetHeader, LangElement.NoInternetMessage);
        }
    }

    /// <summary>
    /// An OK account posts to the wall, with IsPostWall set. The other networks open
    /// SelectFriendWindow, where success becomes Code 10 with the number of selected friends stored
    /// in data.Count. Any other outcome passes a fresh BaseResponse to FinishFriendWindow.
    /// </summary>
    private void ShowFriendWindowImpl(FriendWindowData data, Action<BaseResponse> callback)
    {
        if (GetCurrentType() == SocialNetworkType.OK)
        {
            data.IsPostWall = true;
            Integration.WallPost(data, (postResult) => FinishFriendWindow(postResult, data, callback));
        }
        else
        {
            data.IsPostWall = false;
            var selectWindow = AppController.GetInstance().WindowsController.ShowWindow<SelectFriendWindow>(WindowType.SelectFriend);
            selectWindow.Init(data.Data);
            // A new handler is attached to the window returned by each ShowWindow call.
            selectWindow.OnSelectWindowFinished += ((SelectFriendWindowResult windowResult) =>
            {
                var result = new BaseResponse();
                if (windowResult.Success)
                {
                    result.Code = 10;
                    result.Text = "success";
                    data.Count = windowResult.Selected.Count;
                }
                FinishFriendWindow(result, data, callback);
            });
        }
    }

    private void FinishFriendWindow(BaseResponse response, FriendWindowData data, Action<BaseResponse> callback)
    {
        if (FriendWindowFinished != null)
        {
            FriendWindowFinished(data, response.Code == 10);
        }
        if (callback != null)
        {
            callback(response);
        }
    }

    /// <summary>
    /// Records one step of the login chain with the user id and a free-text note. The screen and
    /// text3 come from the same source as the other auth events.
    /// </summary>
    private void SendAuthDebugEvent(string method_name, string userID, string helpfulText)
    {
        AnalyticsEvent ev = new AnalyticsEvent();
        ev.event_name = "DEBUG";
        ev.event_label = method_name;
        ev.screen = AuthWindowAnalyticsController.GetSourceSceen();
        ev.text3 = AuthWindowAnalyticsController.GetSourceText3();
        ev.event_id = "666";
        ev.text2 = userID;
        ev.text1 = helpfulText;

        AppController.GetInstance().AnalyticsSender.SendEvent(ev);
    }
}
