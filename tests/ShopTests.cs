/*
 * Runs the game's shop, offers, bonuses, happy hour, chests and network time checks inside a
 * hosted engine, and asserts on coins, open windows and saved data. Each test first calls Boot,
 * which clears the engine, static state and prefs file. Boot can point the engine at an edited
 * copy of the Resources folder, forces an Android platform with local network reachability, then
 * starts the program. Store tests then call StartStore before buying. Helpers read private fields
 * by reflection and advance engine frames, and Dispose consumes every purchase the store reported
 * as paid and restores the resource path and platform.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using JsonObject;
using Source.Scripts;
using UnityEngine;
using Xunit;

/// <summary>
/// Shop and payments (J18-J20), offers (J14-J17), daily bonus (J10, J11), happy hour (J12), chests
/// (J13), network time (J39), and the rules they rest on. The purchase tests need the receipt check
/// stand-in and the time tests the NTP stand-in on the ports of the Configuration data
/// (stubs/Servers/ReceiptCheck, stubs/Servers/NtpServer).
/// </summary>
public class ShopTests : IDisposable
{
    /// <summary>Per process, as several test runs may share the machine.</summary>
    private static readonly string Prefs = Path.Combine(Path.GetTempPath(), "shop-tests-" + Environment.ProcessId + ".prefs");
    /// <summary>
    /// Rebuilt by CopyData on each Boot that gets editData; Boot points the engine here only in
    /// that case.
    /// </summary>
    private static readonly string DataCopy = Path.Combine(Path.GetTempPath(), "shop-tests-resources-" + Environment.ProcessId);

    /// <summary>Season 0 with levels 0 to 9 passed: the offers' checkpoint.</summary>
    private const string LevelNinePassed =
        "{\"coins\":500,\"seasons\":[{\"is_opened\":true,\"levels\":[" +
        "{\"score\":100},{\"score\":100},{\"score\":100},{\"score\":100},{\"score\":100}," +
        "{\"score\":100},{\"score\":100},{\"score\":100},{\"score\":100},{\"score\":100}]}]}";

    /// <summary>
    /// Read when the test object is created, before Boot forces Android; xUnit creates one object
    /// per test, so each test restores the platform it started with.
    /// </summary>
    private readonly RuntimePlatform _platform = Application.platform;
    /// <summary>
    /// Filled by the purchase success handler with every purchase the store reported as paid during
    /// this test; Dispose consumes them all.
    /// </summary>
    private readonly List<OnePF.Purchase> _paid = new List<OnePF.Purchase>();

    public ShopTests()
    {
        // Subscribing with the method group lets Dispose remove it with -=, since delegates to the
        // same method on the same list compare equal.
        OnePF.OpenIABEventManager.purchaseSucceededEvent += _paid.Add;
    }

    /// <summary>
    /// Other tests get the game's own data and platform back, and a store without the purchases
    /// that this test paid (the refused ones stay owned until they are used up).
    /// </summary>
    public void Dispose()
    {
        OnePF.OpenIABEventManager.purchaseSucceededEvent -= _paid.Add;
        // Without this consume, a product bought here would stay owned in the store and come back
        // on the next test's store start.
        foreach (OnePF.Purchase purchase in _paid)
        {
            OnePF.OpenIAB.consumeProduct(purchase);
        }
        // One frame is run after the consumes, while this test's resource path and platform are
        // still in place.
        EngineHost.Frame(0.05f);
        // Null sends the engine back to the game's own Resources folder.
        EngineHost.ResourcesPath = null;
        Application.platform = _platform;
    }

    /// <summary>
    /// A fresh world and save, the game's data (or a copy changed by editData), a phone platform,
    /// then the program's start.
    /// </summary>
    private static AppController Boot(string save = null, Action<string> editData = null)
    {
        // Reset first, so a copy edited by an earlier Boot is not used when editData is null.
        EngineHost.ResourcesPath = null;
        if (editData != null)
        {
            // The copy is rebuilt and edited before the path switches to it, so the program never
            // reads a half-edited folder.
            CopyData();
            editData(DataCopy);
            EngineHost.ResourcesPath = DataCopy;
        }
        // Deleting the file before setting the path and resetting gives an empty save; File.Delete
        // does not throw when the file is missing.
        File.Delete(Prefs);
        EngineHost.PrefsPath = Prefs;
        EngineHost.Reset();
        TestWorld.ForgetStatics();
        // Phone platform and local network reachability are set before the program starts, so they
        // are in place when it boots.
        Application.platform = RuntimePlatform.Android;
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        if (save != null)
        {
            // Written under "user_data" before Program.Boot; with a null save nothing is written
            // here.
            PlayerPrefs.SetString("user_data", save);
        }
        Program.Boot();
        return AppController.GetInstance();
    }

    private static void CopyData()
    {
        string source = Path.Combine(AppContext.BaseDirectory, "Resources");
        // Removing the whole tree drops files left by earlier edits; File.Copy without overwrite
        // would also throw on a file that already exists.
        if (Directory.Exists(DataCopy))
        {
            Directory.Delete(DataCopy, true);
        }
        foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
        {
            // Keeps the folder layout: a file under Resources/Windows lands under
            // DataCopy/Windows.
            string target = Path.Combine(DataCopy, Path.GetRelativePath(source, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target);
        }
    }

    /// <summary>
    /// Read, edit in memory, write back: the file is fully replaced by the serialized JSON.
    /// </summary>
    private static void EditJson(string file, Action<JSON> edit)
    {
        JSON json = new JSON(File.ReadAllText(file));
        edit(json);
        File.WriteAllText(file, json.serialized);
    }

    /// <summary>
    /// Uses the game's own offer date format, so the times written into saves and offer data are in
    /// the format the offer code defines.
    /// </summary>
    private static string Date(DateTime time)
    {
        return time.ToString(OfferData.DATE_FORMAT);
    }

    /// <summary>
    /// Walks up the base types because GetField with NonPublic does not return private fields
    /// declared on a base class. A field found with another type makes the cast throw, and a name
    /// found in no type throws MissingFieldException.
    /// </summary>
    private static T Field<T>(object owner, string name)
    {
        for (Type t = owner.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (f != null)
            {
                return (T)f.GetValue(owner);
            }
        }
        throw new MissingFieldException(owner.GetType().Name, name);
    }

    private static T Find<T>() where T : UnityEngine.Object
    {
        // Gives null when no object of that type is found, which the tests either assert or rely
        // on in RunUntil.
        return UnityEngine.Object.FindObjectOfType(typeof(T)) as T;
    }

    private static void Click(Component button)
    {
        EngineHost.Click(button.gameObject);
        // One frame after the click lets the button's handlers run before the caller asserts.
        EngineHost.Frame(0.05f);
    }

    /// <summary>
    /// Runs frames until the condition holds, letting real time pass for the answers of the
    /// stand-in servers (at most 5 s).
    /// </summary>
    private static void RunUntil(Func<bool> done)
    {
        System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        // Returns quietly when the 5 s run out; the asserts after each call report the failure.
        // Every loop moves engine time by 0.05 s.
        while (!done() && clock.ElapsedMilliseconds < 5000)
        {
            EngineHost.Frame(0.05f);
            // The short real sleep lets network answers arrive between frames, since they depend
            // on wall time, not engine time.
            System.Threading.Thread.Sleep(5);
        }
    }

    /// <summary>
    /// The store's start: the shop reads its items and the store answers. Purchases left owned by
    /// earlier tests come back refused by the receipt check; their windows are closed with Back.
    /// </summary>
    private static void StartStore(AppController app)
    {
        app.PaymentController.TryInit();
        System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        // A fixed half second of wall time instead of a condition, so the store gets time to
        // answer whether or not refused purchases come back.
        while (clock.ElapsedMilliseconds < 500)
        {
            EngineHost.Frame(0.05f);
            System.Threading.Thread.Sleep(5);
        }
        // One Escape per window until none are open; there is no limit, so a window that ignores
        // Escape would keep this loop running.
        while (app.WindowsController.GetWindowsCount() > 0)
        {
            EngineHost.PressKey(KeyCode.Escape);
            EngineHost.Frame(0.05f);
        }
    }

    private static OffersShowController Offers()
    {
        // The controller is created from its class and given one frame before its static Instance
        // is read.
        EngineHost.CreateFromClass(typeof(OffersShowController));
        EngineHost.Frame(0.05f);
        return OffersShowController.Instance;
    }

    /// <summary>A purchase as a store would hand it to the receipt check.</summary>
    private class CheckItem : IPaymentCheckItem
    {
        /// <summary>
        /// Fixed values; the receipt check server is expected to refuse this purchase, as J19
        /// asserts.
        /// </summary>
        public string GetPackageName() { return "com.example.game"; }
        public string GetProductId() { return "sku.coins1"; }
        public string GetToken() { return "token"; }
        public string GetOrderId() { return "GPA.1"; }
        public float GetPrice() { return 0.99f; }
    }

    // ---- jobs ----

    [Fact]
    public void J18_BankPurchase_Unpaid_ShowsFailure_Paid_IsRefusedByTheReceiptCheck()
    {
        AppController app = Boot();
        StartStore(app);
        int coins = UserDataHolder.GetCoins();

        Offers().TryShowOfferOrBankWindow();
        BankWindow bank = Find<BankWindow>();
        // First package button of the bank window, priced at the default "$1.99" shown in its
        // price text.
        BasePackageButton button = Field<BasePackageButton[]>(bank, "_packageButtons")[0];
        Assert.Equal("$1.99", Field<TextMeshController>(button, "realPrice").Text);

        // Before SetPaidForTest the store does not complete the purchase: the Info window opens
        // and the coins stay the same.
        Click(Field<tk2dUIItem>(button, "buttonPurchase"));
        EngineHost.RunFor(0.2f);
        Assert.True(app.WindowsController.IsWindowActive(WindowType.Info));
        Assert.Equal(coins, UserDataHolder.GetCoins());

        // Marked as paid, the purchase succeeds at the store, goes into _paid, and is then refused
        // by the receipt check, so the failed purchase window opens with an order id.
        OnePF.OpenIAB.SetPaidForTest("sku.coins10");
        app.PaymentController.PurchaseItem(PurchaseType.CoinsPackage10);
        RunUntil(() => Find<FailedPurchaseWindow>() != null);

        FailedPurchaseWindow failed = Find<FailedPurchaseWindow>();
        Assert.NotNull(failed);
        Assert.StartsWith("GPA.", Field<TextMeshController>(failed, "_orderText").Text);
        // The refused purchase must not add coins.
        Assert.Equal(coins, UserDataHolder.GetCoins());
    }

    [Fact]
    public void J19_ReceiptCheck_AsksTheServer_AndReportsItsRefusal()
    {
        Boot();
        // A new checker on its own object; Init runs before the handler is attached and the check
        // starts.
        PaymentChecker checker = new GameObject("checker").AddComponent<PaymentChecker>();
        checker.Init();
        IPaymentCheckResult result = null;
        checker.OnPaymentCheckFinished += r => result = r;

        checker.CheckPayment(new CheckItem());
        // The result arrives through the event once the server answers.
        RunUntil(() => result != null);

        Assert.NotNull(result);
        Assert.Equal(PaymentCheckResultCode.ErrorsFromServer, result.GetCode());
        // GetResponceString is the checker's own name and is used as it stands.
        Assert.Contains("not valid", result.GetResponceString());
    }

    [Fact]
    public void J20_RestoreFromSettings_ChecksTheOwnedPurchasesAgain()
    {
        AppController app = Boot();
        StartStore(app);
        // This purchase is refused by the receipt check and stays owned, which gives restore
        // something to check again.
        OnePF.OpenIAB.SetPaidForTest("sku.coins11");
        app.PaymentController.PurchaseItem(PurchaseType.CoinsPackage11);
        RunUntil(() => app.WindowsController.IsWindowActive(WindowType.FailedPurchase));
        int coins = UserDataHolder.GetCoins();
        SettingsWindow settings = app.WindowsController.ShowWindow<SettingsWindow>(WindowType.Settings);
        // Initalize is the window's own name and is used as it stands.
        settings.Initalize(false);
        // The count before restore; a new window above it shows that restore checked an owned
        // purchase again, and it must be the failed purchase window.
        int windows = app.WindowsController.GetWindowsCount();

        Click(Field<tk2dUIItem>(settings, "_restoreButton"));
        RunUntil(() => app.WindowsController.GetWindowsCount() > windows);

        Assert.True(app.WindowsController.GetWindowsCount() > windows);
        Assert.True(app.WindowsController.IsWindowActive(WindowType.FailedPurchase));
        // Checking the refused purchase again must not add coins.
        Assert.Equal(coins, UserDataHolder.GetCoins());
    }

    [Fact]
    public void J14_OfferFromTheData_OpensItsWindow_AndItsTimerRuns()
    {
        // Moves this offer's window to a start one day ago and an end five hours ahead, so it is
        // active whatever dates the shipped data holds.
        Boot(LevelNinePassed, dir => EditJson(Path.Combine(dir, "offers.json"), offers =>
        {
            foreach (JSON offer in offers.ToArray<JSON>("offers"))
            {
                if (offer.ToString("offer_id") == "SpringFall2017")
                {
                    offer.ToJSON("data").fields["start_time"] = Date(DateTime.Now.AddDays(-1));
                    offer.ToJSON("data").fields["end_time"] = Date(DateTime.Now.AddHours(5));
                }
            }
        }));
        StartStore(AppController.GetInstance());
        bool closed = false;

        // The callback only sets closed, which shows the close button hands control back to the
        // caller.
        Assert.True(Offers().TryShowOfferWindow(OfferShowCallReason.BeforeDailyBonus, w => closed = true));
        EngineHost.Frame(0.05f);
        SpringFall2017OfferWindow window = Find<SpringFall2017OfferWindow>();
        TextMeshController timer = Field<TextMeshController>(window, "_timer");
        string first = timer.Text;
        // Both wall time and engine time move on by over a second, so the timer text must change
        // whichever clock it reads.
        System.Threading.Thread.Sleep(1100);
        EngineHost.RunFor(1.1f);
        Assert.True(window.gameObject.activeInHierarchy);

        Assert.NotEqual(first, timer.Text);
        Click(Field<tk2dUIItem>(window, "_closeButton"));
        Assert.True(closed);
    }

    [Fact]
    public void J15_SeasonalMapButton_OpensItsOfferWindow()
    {
        StartStore(Boot(LevelNinePassed));
        // Created from its class on a save with levels 0 to 9 passed; after a second of frames the
        // button must be shown.
        PaperBoat2016OfferMapButton button = EngineHost.CreateFromClass(typeof(PaperBoat2016OfferMapButton)).GetComponent<PaperBoat2016OfferMapButton>();
        EngineHost.RunFor(1.1f);
        Assert.True(button.gameObject.activeSelf);

        Click(Field<tk2dUIItem>(button, "_button"));

        Assert.True(AppController.GetInstance().WindowsController.IsWindowActive(WindowType.PaperBoat2016));
        // The engine's list of logged exceptions must stay empty through the button's show and
        // click.
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void J16_TimedOffer_OneHourOncePerDay_AfterThreeGames_TierFromSpending()
    {
        // Last offer 61 minutes ago: over an hour but under a day, so no offer, even after three
        // games.
        Boot("{\"prev_offer_time\":\"" + Date(DateTime.Now.AddMinutes(-61)) + "\"}");
        Assert.False(UserDataHolder.IsAnyOfferAvaliable());
        PlayThreeGames();
        Assert.False(UserDataHolder.IsAnyOfferAvaliable());

        // Last offer 25 hours ago with 5 spent; after three games the second tier is chosen and
        // the offer timer starts at 0 to 1.
        Boot("{\"total_purchased\":5,\"prev_offer_time\":\"" + Date(DateTime.Now.AddHours(-25)) + "\"}");
        PlayThreeGames();

        Assert.True(UserDataHolder.GetSecondAction());
        Assert.InRange(UserDataHolder.GetOfferTimer(), 0, 1);
    }

    private static void PlayThreeGames()
    {
        // Each increment stands for one game played.
        UserDataHolder.IncreaseOfferSessionCounter();
        UserDataHolder.IncreaseOfferSessionCounter();
        UserDataHolder.IncreaseOfferSessionCounter();
    }

    [Fact]
    public void J17_SpecialSeasonOffer_RestsAfterItsPurchase()
    {
        Boot();
        Assert.Equal("SpecialLily", SpecialSeasonOfferDataHolder.GetActiveOffer());
        // The special season package is worth 2000 coins.
        Assert.Equal(2000, UserDataHolder.GetCoinsFromPurchaseType(PurchaseType.SpecialLily1));

        SpecialSeasonOfferDataHolder.ReportOfferPurchased(PurchaseType.SpecialLily1);
        // Init runs again after the purchase report, so the empty result comes from the state left
        // by the report.
        SpecialSeasonOfferDataHolder.Init();

        Assert.Equal(string.Empty, SpecialSeasonOfferDataHolder.GetActiveOffer());
    }

    [Fact]
    public void J10_DailyBonus_CheckedByNetworkTime_TakenOnce_AndSaved()
    {
        AppController app = Boot();
        int coins = UserDataHolder.GetCoins();
        bool available = false;
        // The check window reports through the callback whether network time allows a bonus;
        // RunUntil waits for true.
        DailyBonusCheckWindow check = app.WindowsController.ShowWindow<DailyBonusCheckWindow>(WindowType.DailyBonusCheck);
        check.Init(result => available = result, null);
        RunUntil(() => available);
        Assert.True(available);

        DailyBonusWindow window = app.WindowsController.ShowWindow<DailyBonusWindow>(WindowType.DailyBonus);
        window.Init(UserDataHolder.GetDailyBonusNumber(), null);
        // Picks the first flower, then takes it: day 0 pays 10 coins.
        Click(Field<tk2dUIItem[]>(window, "_flowerButtons")[0]);
        Click(Field<tk2dUIItem>(window, "_takeButton"));

        Assert.Equal(coins + 10, UserDataHolder.GetCoins());
        // Resetting the engine and loading again proves the bonus was saved, not just held in
        // memory.
        EngineHost.Reset();
        UserDataHolder.LoadUserData();
        Assert.True(UserDataHolder.IsDailyBonusToken());
        Assert.Equal(1, UserDataHolder.GetDailyBonusNumber());
        // A day after taking, the next bonus is due: 23 hours later it is not, 25 hours later it
        // is.
        Assert.False(UserDataHolder.IsDailyBonusAvaliableRemote(DateTime.Now.AddHours(23)));
        Assert.True(UserDataHolder.IsDailyBonusAvaliableRemote(DateTime.Now.AddHours(25)));
    }

    /// <summary>The video offered after the daily bonus pays its coins once per window.</summary>
    [Fact]
    public void J10_DailyBonusVideo_TwoQuickTapsPayOnce()
    {
        AppController app = Boot();
        AdHelper.TryInitAfterStart();
        DailyBonusAdWindow window = app.WindowsController.ShowWindow<DailyBonusAdWindow>(WindowType.DailyBonusAd);
        window.Init(new RewardData(RewardType.Coins, 20), null);
        int coins = UserDataHolder.GetCoins();

        // Two clicks with no frame between, then two seconds of frames: the coins must rise by 20,
        // not 40.
        EngineHost.Click(Field<tk2dUIItem>(window, "_takeButton").gameObject);
        EngineHost.Click(Field<tk2dUIItem>(window, "_takeButton").gameObject);
        EngineHost.RunFor(2f);

        Assert.Equal(coins + 20, UserDataHolder.GetCoins());
    }

    /// <summary>A video that does not play (another is on screen) sends no token.</summary>
    [Fact]
    public void J10_DailyBonusVideo_NotPlayed_TheChainGoesOn_AndTheNextVideoPaysOnce()
    {
        AppController app = Boot();
        AdHelper.TryInitAfterStart();
        bool chainGoesOn = false;
        DailyBonusAdWindow window = app.WindowsController.ShowWindow<DailyBonusAdWindow>(WindowType.DailyBonusAd);
        window.Init(new RewardData(RewardType.Coins, 20), () => chainGoesOn = true);
        int coins = UserDataHolder.GetCoins();
        PropertyInfo showing = typeof(UnityEngine.Advertisements.Advertisement).GetProperty("isShowing");
        // Sets the ads library's static isShowing to true by reflection (null target for a static
        // property), so the video cannot start.
        showing.SetValue(null, true);
        Click(Field<tk2dUIItem>(window, "_takeButton"));
        EngineHost.RunFor(0.6f);
        showing.SetValue(null, false);
        // After the block is lifted, the chain callback must have run even though no video played.
        EngineHost.RunFor(1f);
        Assert.True(chainGoesOn);

        window = app.WindowsController.ShowWindow<DailyBonusAdWindow>(WindowType.DailyBonusAd);
        window.Init(new RewardData(RewardType.Coins, 20), null);
        Click(Field<tk2dUIItem>(window, "_takeButton"));
        EngineHost.RunFor(2f);

        // Only 20 over the start: the blocked video paid nothing and the next one paid once.
        Assert.Equal(coins + 20, UserDataHolder.GetCoins());
    }

    [Fact]
    public void J11_EverydayGift_ClaimsItsDay()
    {
        AppController app = Boot();
        // The window is built from its Resources prefab and given the controller before Init, as
        // ShowWindow is not used here.
        GameObject go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Windows/EverydayGiftWindow"));
        EverydayGiftWindow window = go.GetComponent<EverydayGiftWindow>();
        window.SetController(app.WindowsController);
        window.Init(0);

        Click(window.CloseButton);

        // Closing alone claims the gift: coins reach 510 and the bonus day goes from 0 to 1.
        Assert.Equal(510, UserDataHolder.GetCoins());
        Assert.Equal(1, UserDataHolder.GetDailyBonusNumber());
    }

    [Fact]
    public void J12_HappyHour_GivesUnlimitedLivesOncePerDay()
    {
        // Slot times are written in UTC plus three hours.
        DateTime shifted = DateTime.UtcNow.AddHours(3);
        // Skips near midnight so the slot from one minute ago to thirty minutes ahead stays within
        // one day, e.g. now 10:00:00 gives 09:59:00 to 10:30:00.
        if (shifted.TimeOfDay < TimeSpan.FromMinutes(2) || shifted.TimeOfDay > TimeSpan.FromHours(23.4))
        {
            return; // the slot would cross midnight
        }
        AppController app = Boot(null, dir => EditJson(Path.Combine(dir, "happy_hour_info.json"), info =>
        {
            JSON slot = new JSON();
            slot.fields.Add("start", shifted.TimeOfDay.Subtract(TimeSpan.FromMinutes(1)).ToString(@"hh\:mm\:ss"));
            slot.fields.Add("end", shifted.TimeOfDay.Add(TimeSpan.FromMinutes(30)).ToString(@"hh\:mm\:ss"));
            info.fields["happy_hours"] = new[] { slot };
        }));
        // NoInternet is the state before network time answers; waiting past it leaves the slot
        // check done.
        RunUntil(() => app.HappyHourController.CurrentState != HappyHourState.NoInternet);
        Assert.Equal(HappyHourState.HappyHourNow, app.HappyHourController.CurrentState);

        HappyHourWindow window = app.WindowsController.ShowWindow<HappyHourWindow>(WindowType.HappyHour);
        window.Init();
        Click(Field<tk2dUIItem>(window, "takeButton"));

        Assert.True(LivesController.Instance.IsUnlimitedLives());
        // After taking, the state moves to waiting for the next slot and the window shows its wait
        // layout.
        Assert.Equal(HappyHourState.WaitHappyHour, app.HappyHourController.CurrentState);
        Assert.True(Field<GameObject>(window, "waitHappyHourLayout").activeSelf);
    }

    [Fact]
    public void J13_ChestAtAReachedCheckpoint_OpensItsRewardWindow_AndIsSavedAsTaken()
    {
        Boot(LevelNinePassed);
        int coins = UserDataHolder.GetCoins();
        // The checkpoint sits at season 0 level 5, which the save's levels 0 to 9 reach; its
        // rewards are 150 coins and one pitchfork.
        ChestsController.Instance.ReadFromJson(
            "{\"success\":true,\"data\":{\"level_boost\":{\"left\":3600}," +
            "\"player\":{\"level_boost\":{\"checkpoints\":[{\"id\":1,\"season\":0,\"level\":5," +
            "\"rewards\":[{\"name\":\"coins\",\"count\":150},{\"name\":\"pitchfork\",\"count\":1}]}]}}}}");
        ChestsGUIController chests = EngineHost.CreateFromClass(typeof(ChestsGUIController)).GetComponent<ChestsGUIController>();
        // Init gets the save's opened level, which decides that the checkpoint is reached.
        chests.Init(null, UserDataHolder.GetOpenedLevel(), 0);
        bool closed = false;

        chests.TryToOpenRewardWindow(w => closed = true);
        EngineHost.Frame(0.05f);
        ChestRewardWindow window = Find<ChestRewardWindow>();
        Assert.Equal("x150", Field<ChestRewardAnimatedView[]>(window, "_rewardViews")[0].amountText.Text);
        // The coins are added once the window opens, before it is closed.
        Assert.Equal(coins + 150, UserDataHolder.GetCoins());
        Click(Field<tk2dUIItem>(window, "_closeButton"));

        Assert.True(closed);
        // A new holder reads the saved state, so these flags prove it was written.
        ChestCheckpointInfo saved = new ChestsDataHolder().GetChestCheckpointData(1);
        Assert.True(saved.isRewardTaken);
        Assert.False(saved.waitToTakeReward);
    }

    [Fact]
    public void J13_ChestTimerOnTheMap_RunsOnWhenTheMapIsShownAgain()
    {
        Boot(LevelNinePassed);
        // Level 12 is beyond the save's reached levels, so this checkpoint shows a running timer
        // with 3600 s left.
        ChestsController.Instance.ReadFromJson(
            "{\"success\":true,\"data\":{\"level_boost\":{\"left\":3600}," +
            "\"player\":{\"level_boost\":{\"checkpoints\":[{\"id\":1,\"season\":0,\"level\":12,\"rewards\":[]}]}}}}");
        AppController.GetInstance().LoadSceneAsync("map");
        // Three seconds of frames let the map scene load.
        EngineHost.RunFor(3f);
        ChestsGUIController chests = Find<ChestsGUIController>();
        // Turning the object off and on stands for the map being shown again.
        chests.gameObject.SetActive(false);
        chests.gameObject.SetActive(true);

        TextMeshController timer = chests.levelBoostChests[0].timer;
        string first = timer.Text;
        EngineHost.RunFor(2.1f);

        Assert.NotEqual(first, timer.Text);
    }

    [Fact]
    public void J13_ChestStartTime_SurvivesAChangeOfTheDevicesCulture()
    {
        Boot();
        TestWorld.InCulture("en-US", () =>
        {
            ChestsDataHolder holder = new ChestsDataHolder();
            // Written in one culture and read in another where day and month swap places in short
            // dates, so a culture-bound format would read a different time.
            holder.Data.StartTime = new DateTime(2017, 2, 5, 13, 0, 0);
            holder.WriteData();
        });

        TestWorld.InCulture("en-GB", () => Assert.Equal(new DateTime(2017, 2, 5, 13, 0, 0), new ChestsDataHolder().Data.StartTime));
    }

    [Fact]
    public void J39_NetworkTime_StandInStopped_EndsInTimeout()
    {
        int closedPort;
        // Binding port 0 on loopback gets a free port; closing the client leaves nothing listening
        // there.
        using (UdpClient probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
        {
            closedPort = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
        }
        AppController app = Boot(null, dir => EditJson(Path.Combine(dir, "Configuration.json"), c => c.fields["ntp_port"] = closedPort));
        RemoteTimeChecker checker = new RemoteTimeChecker();
        RemoteTimeCheckResult? result = null;
        checker.OnCheckFinished += (r, t) => result = r;

        app.StartCoroutine(checker.CheckTimeRemote(app));
        // No result after 14 s, then Timeout by 24 s: the check waits that long before giving up.
        EngineHost.RunFor(14f, 0.1f);
        Assert.Null(result);
        EngineHost.RunFor(10f, 0.1f);

        Assert.Equal(RemoteTimeCheckResult.Timeout, result);
    }

    // ---- rules ----

    [Fact]
    public void DailyReward_DaysCountTo14ThenStartAgain()
    {
        Boot();
        for (int day = 0; day < 14; day++)
        {
            // Takes each day's reward in turn; after 14 days the day number is back at 0.
            UserDataHolder.ConsumeDailyBonus(DailyBonusRewards.GetRewardAtDay(UserDataHolder.GetDailyBonusNumber()));
        }

        Assert.Equal(0, UserDataHolder.GetDailyBonusNumber());
        Assert.Equal(5, DailyBonusRewards.GetRewardAtDay(2).GetRewards()[RewardType.Steps]);
        // Day 14 can still be asked for directly, though the counter wraps before it.
        Assert.Equal(10, DailyBonusRewards.GetRewardAtDay(14).GetRewards()[RewardType.Coins]);
    }

    [Fact]
    public void HappyHour_OutsideTheSlots_WaitsForTheNextStart()
    {
        DateTime shifted = DateTime.UtcNow.AddHours(3);
        // Only the end can cross midnight here, since the slot starts 20 minutes ahead and ends 30
        // minutes ahead.
        if (shifted.TimeOfDay > TimeSpan.FromHours(23.4))
        {
            return; // the slot would cross midnight
        }
        AppController app = Boot(null, dir => EditJson(Path.Combine(dir, "happy_hour_info.json"), info =>
        {
            JSON slot = new JSON();
            slot.fields.Add("start", shifted.TimeOfDay.Add(TimeSpan.FromMinutes(20)).ToString(@"hh\:mm\:ss"));
            slot.fields.Add("end", shifted.TimeOfDay.Add(TimeSpan.FromMinutes(30)).ToString(@"hh\:mm\:ss"));
            info.fields["happy_hours"] = new[] { slot };
        }));
        RunUntil(() => app.HappyHourController.CurrentState != HappyHourState.NoInternet);

        Assert.Equal(HappyHourState.WaitHappyHour, app.HappyHourController.CurrentState);
        // Example: now 10:00:00 gives a start of 10:20:00, so the timer shows just under 20
        // minutes by the time the state is read.
        Assert.InRange(app.HappyHourController.CurrentTimer.TotalMinutes, 19, 20);
    }

    [Fact]
    public void ChestCheckpoint_AddsUpRewardsOfOneType_AndKeepsWaitingOnTheSameConfig()
    {
        Boot();
        JSON json = new JSON("{\"id\":2,\"season\":1,\"level\":3,\"rewards\":[{\"name\":\"coins\",\"count\":10}," +
                             "{\"name\":\"coins\",\"count\":5},{\"name\":\"unlim_lives\",\"count\":30}]}");
        ChestCheckpointInfo info = new ChestCheckpointInfo(json);
        // Rewards of one type add up: coins 10 + 5 = 15, and unlim_lives is kept as Unlim with 30.
        Assert.Equal(15, info.rewards[ChestRewardType.Coins]);
        Assert.Equal(30, info.rewards[ChestRewardType.Unlim]);

        ChestsDataHolder holder = new ChestsDataHolder();
        JSON config = new JSON("{\"left\":600,\"checkpoints\":[" + json.serialized + "]}");
        // The start time is written with the current culture's default format.
        config.fields.Add("start", DateTime.UtcNow.ToString());
        holder.ReadFromJsonObject(config);
        holder.Data.Checkpoints[0].waitToTakeReward = true;
        // Reading the same config again must keep the waiting flag set on the checkpoint.
        holder.ReadFromJsonObject(config);

        Assert.True(holder.GetChestCheckpointData(2).waitToTakeReward);
    }

    [Fact]
    public void OfferChoice_HighestPriorityWins_AndABoughtOfferRests()
    {
        Boot(LevelNinePassed);
        string first = OfferUserDataHolder.GetActiveOffer();
        // With levels 0 to 9 passed, this offer has the highest priority.
        Assert.Equal("SmileFestival2016", first);

        OfferUserDataHolder.ReportOfferPurchased(PurchaseType.SmileFestival2016Package1);

        Assert.False(OfferUserDataHolder.IsOfferAvailable(first, DateTime.Now));
        Assert.Equal("PaperBoat2016", OfferUserDataHolder.GetActiveOffer());
        // The next offer's auto-disable timer runs out within three days.
        Assert.True(OfferUserDataHolder.GetAutoDisableTimerToEnd("PaperBoat2016").TotalDays <= 3);
    }

    [Fact]
    public void PriceLookup_DefaultPriceUntilTheStoreAnswers_ThenTheStorePrice()
    {
        string catalogue = Path.Combine(Path.GetTempPath(), "shop-tests-catalogue-" + Environment.ProcessId + ".json");
        // One catalogue item with a price string, a value and a currency code, read through the
        // environment variable set below.
        File.WriteAllText(catalogue, "{\"items\":[{\"id\":\"sku.coins1\",\"type\":\"Coins1\",\"default_price\":\"1,49 EUR\"," +
                                     "\"default_price_value\":\"1.49\",\"default_currency_code\":\"EUR\"}]}");
        Environment.SetEnvironmentVariable(OnePF.OpenIAB.CatalogueVariable, catalogue);
        try
        {
            AppController app = Boot();
            app.PaymentController.TryInit();
            // Before the store answers, the default price and currency are used.
            Assert.Equal("$0.99", app.PaymentController.GetPriceForPackage(PurchaseType.CoinsPackage1));
            Assert.Equal("USD", app.PaymentController.GetCurrencyCodeForPackage(PurchaseType.CoinsPackage1));

            // Frames give the store time to answer with the catalogue.
            EngineHost.RunFor(0.3f);

            Assert.Equal("1,49 EUR", app.PaymentController.GetPriceForPackage(PurchaseType.CoinsPackage1));
            // The value is compared to three decimal places.
            Assert.Equal(1.49, app.PaymentController.GetPriceValueForPackage(PurchaseType.CoinsPackage1), 3);
            // A package missing from the catalogue keeps its default price.
            Assert.Equal("$1.99", app.PaymentController.GetPriceForPackage(PurchaseType.CoinsPackage10));
            Assert.Equal("sku.coins14", app.PaymentController.GetPurchaseId(PurchaseType.CoinsPackage14));
        }
        finally
        {
            // Cleared in finally so later tests do not read this temporary catalogue, even when an
            // assert fails.
            Environment.SetEnvironmentVariable(OnePF.OpenIAB.CatalogueVariable, null);
        }
    }

    [Fact]
    public void ReceiptResultCodes_FromTheServersAnswers()
    {
        // A purchase state and a consumption state of 0 give Success; a 1 in either gives its own
        // error code, and an errors array gives ErrorsFromServer.
        Assert.Equal(PaymentCheckResultCode.Success, new GooglePlayPaymentCheckResult("{\"purchaseState\":0,\"consumptionState\":0}", null).GetCode());
        Assert.Equal(PaymentCheckResultCode.PurchaseStateError, new GooglePlayPaymentCheckResult("{\"purchaseState\":1,\"consumptionState\":0}", null).GetCode());
        Assert.Equal(PaymentCheckResultCode.ConsumptionStateError, new GooglePlayPaymentCheckResult("{\"purchaseState\":0,\"consumptionState\":1}", null).GetCode());
        Assert.Equal(PaymentCheckResultCode.ErrorsFromServer, new GooglePlayPaymentCheckResult("{\"errors\":[\"x\"]}", null).GetCode());
        // Status 0 gives Success, and status 21003 gives ItemNotValid.
        Assert.Equal(PaymentCheckResultCode.Success, new AppleAppStorePaymentCheckResult("{\"status\":0}", null).GetCode());
        Assert.Equal(PaymentCheckResultCode.ItemNotValid, new AppleAppStorePaymentCheckResult("{\"status\":21003}", null).GetCode());
    }
}
