/*
 * Drives a fresh engine world through EngineHost to test the game's window stack, language choice
 * and analytics, asserting on window state or on text written to standard error. Every test starts
 * from Fresh or Windows, which clear the save file, the engine world, the game's statics and the
 * cached texts, so no test sees another's state. Windows also loads the options and builds a lone
 * WindowsController after a scene change, while the other tests boot the whole program. The
 * analytics tests capture standard error with Printed and pick out lines by their SDK prefix.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Windows (J44), language choice (J32), analytics (J35, J36, J38), and the rules of the window
/// stack.
/// </summary>
public class WindowsTests
{
    /// <summary>
    /// One save file in the temp folder for every test here; Fresh deletes it before each test, so
    /// nothing saved carries over.
    /// </summary>
    private static readonly string Prefs = Path.Combine(Path.GetTempPath(), "windows-tests.prefs");

    /// <summary>A fresh world and an empty save.</summary>
    private static void Fresh()
    {
        EngineHost.PrefsPath = Prefs;
        // The path is set before the delete and the reset so the new world starts with no save;
        // File.Delete does nothing when the file is already gone.
        File.Delete(Prefs);
        EngineHost.Reset();
        // Game statics outlive Reset, so they are cleared after it and not before.
        TestWorld.ForgetStatics();
        ForgetLanguage();
    }

    /// <summary>A new run of the program: the texts are read again from the saved options.</summary>
    private static void ForgetLanguage()
    {
        typeof(LangManager).GetField("_texts", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    /// <summary>The window controller alone, as AppController holds it, with the saved options, after a scene load.</summary>
    private static WindowsController Windows()
    {
        Fresh();
        UserDataHolder.LoadOptions();
        WindowsController wc = EngineHost.CreateFromClass(typeof(WindowsController)).GetComponent<WindowsController>();
        // No scene actually loads for a controller built alone, so its scene-change handler is
        // called by hand.
        wc.OnSceneChanged();
        return wc;
    }

    /// <summary>
    /// Swaps Console.Error for a buffer while the action runs and returns everything written to it;
    /// the finally puts the old writer back even if the action throws, so later output still
    /// reaches the real stream.
    /// </summary>
    private static string Printed(Action action)
    {
        TextWriter error = Console.Error;
        StringWriter captured = new StringWriter();
        Console.SetError(captured);
        try
        {
            action();
        }
        finally
        {
            Console.SetError(error);
        }
        return captured.ToString();
    }

    [Fact]
    public void J44_WindowFromTableOpensAndClosesWithItsButton()
    {
        WindowsController wc = Windows();

        InfoWindow window = wc.ShowWindow(WindowType.Info) as InfoWindow;
        window.Init(LangElement.NoInternetHeader, LangElement.NoInternetMessage);
        // A 0.05 second frame lets the world run its pending work before the asserts.
        EngineHost.Frame(0.05f);

        Assert.Equal(1, wc.GetWindowsCount());
        Assert.True(wc.IsWindowActive(WindowType.Info));
        Assert.Equal(LangManager.GetText(LangElement.NoInternetHeader), window.Header.TextMesh.text);

        EngineHost.Click(window.CloseButton.gameObject);
        EngineHost.Frame(0.05f);

        Assert.Equal(0, wc.GetWindowsCount());
        // Unity overloads == so a destroyed object equals null while the C# reference still
        // exists; closing destroyed the window.
        Assert.True(window == null);
    }

    [Fact]
    public void Stack_OnlyTopShows_ShadowWhileAnyIsOpen()
    {
        WindowsController wc = Windows();
        Assert.False(wc.Shadow.activeSelf);

        InfoWindow first = wc.ShowWindow<InfoWindow>(WindowType.Info);
        ConfirmWindow second = wc.ShowWindow<ConfirmWindow>(WindowType.Confirm);
        EngineHost.Frame(0.05f);

        // Opening the second window hides the first; closing the second shows the first again, and
        // the shadow stays because one window is still open.
        Assert.False(first.gameObject.activeSelf);
        Assert.True(second.gameObject.activeSelf);
        Assert.True(wc.Shadow.activeSelf);

        // The confirm window's close button is found by its child name.
        EngineHost.Click(second.transform.Find("_closeButton").gameObject);
        EngineHost.Frame(0.05f);

        Assert.True(first.gameObject.activeSelf);
        Assert.True(wc.Shadow.activeSelf);

        EngineHost.Click(first.CloseButton.gameObject);
        EngineHost.Frame(0.05f);

        Assert.False(wc.Shadow.activeSelf);
    }

    [Fact]
    public void Stack_BackClosesOnlyTheTopWindow()
    {
        WindowsController wc = Windows();
        InfoWindow first = wc.ShowWindow<InfoWindow>(WindowType.Info);
        bool firstClosed = false;
        // The flag shows that the first window's close event fires only on the second Escape.
        first.OnWindowClosed += w => firstClosed = true;
        wc.ShowWindow(WindowType.Confirm);
        EngineHost.Frame(0.05f);

        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.Frame(0.05f);

        Assert.Equal(1, wc.GetWindowsCount());
        Assert.False(wc.IsWindowActive(WindowType.Confirm));
        Assert.True(first.gameObject.activeSelf);

        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.Frame(0.05f);

        Assert.Equal(0, wc.GetWindowsCount());
        Assert.True(firstClosed);
        Assert.False(wc.Shadow.activeSelf);
    }

    [Fact]
    public void Stack_BackgroundWindowWaitsUntilTheShownOneCloses()
    {
        WindowsController wc = Windows();
        InfoWindow shown = wc.ShowWindow<InfoWindow>(WindowType.Info);
        // Background mode is on only around the second show, so that window waits behind the shown
        // one; it is turned off again so later windows behave as usual.
        wc.EnableAddWindowsInBackground(true);
        ConfirmWindow waiting = wc.ShowWindow<ConfirmWindow>(WindowType.Confirm);
        wc.EnableAddWindowsInBackground(false);
        EngineHost.Frame(0.05f);

        Assert.True(shown.gameObject.activeSelf);
        Assert.False(waiting.gameObject.activeSelf);

        EngineHost.Click(shown.CloseButton.gameObject);
        EngineHost.Frame(0.05f);

        Assert.True(waiting.gameObject.activeSelf);
    }

    [Fact]
    public void J32_ChosenLanguageStaysAfterRestart()
    {
        Fresh();
        Program.Boot();
        WindowsController wc = AppController.GetInstance().WindowsController;
        LanguageSelectWindow window = wc.ShowWindow<LanguageSelectWindow>(WindowType.LanguageSelect);
        EngineHost.Frame(0.05f);

        // Single throws unless exactly one button is for German.
        LanguageButton german = window.Content.GetComponentsInChildren<LanguageButton>().Single(b => b.GetCurrentLang() == LangType.DE);
        EngineHost.Click(german.gameObject);
        EngineHost.Frame(0.05f);

        Assert.Equal(LangType.DE, LangManager.CurrentLanguage);
        Assert.True(wc.IsWindowActive(WindowType.Settings));
        Assert.False(wc.IsWindowActive(WindowType.LanguageSelect));

        // The prefs file is kept this time, so the second boot sees only what the first run saved;
        // the German label checks that the texts were loaded for DE.
        EngineHost.Reset();
        ForgetLanguage();
        Program.Boot();

        Assert.Equal(LangType.DE, LangManager.GetCurrentLanguage());
        Assert.Equal("Schließen", LangManager.GetText(LangElement.ButtonLabelClose));
    }

    [Fact]
    public void J35_EventsGoToTheTrackerAndChosenOnesToAppsFlyer()
    {
        Fresh();
        // The platform is switched to Android for this test only; the finally sets it back to
        // LinuxPlayer even if an assert fails.
        Application.platform = RuntimePlatform.Android;
        try
        {
            Program.Boot();
            string printed = Printed(() =>
            {
                AppController.GetAnalyticsSender().SendEvent(new AnalyticsEvent { event_id = "1.1", event_name = "app start" });
                AppController.GetAnalyticsSender().SendEvent(new AnalyticsEvent { event_id = "9.9", event_name = "other" });
            });

            Assert.Contains("\"event_id\":\"1.1\"", printed);
            Assert.Contains("\"event_id\":\"9.9\"", printed);
            Assert.Contains("\"environment\":", printed);
            // Exactly one line may be an AppsFlyer rich event, so only one of the two events is
            // forwarded, and that line names the app launch.
            string appsFlyer = Assert.Single(printed.Split('\n'), l => l.StartsWith("[AppsFlyer] trackRichEvent"));
            Assert.Contains("App launch", appsFlyer);
        }
        finally
        {
            Application.platform = RuntimePlatform.LinuxPlayer;
        }
    }

    [Fact]
    public void J36_FacebookHearsActivationAndCheckout()
    {
        Fresh();
        string printed = Printed(() =>
        {
            Program.Boot();
            EngineHost.Pause(true);
            EngineHost.Pause(false);
            PaymentController payment = AppController.GetInstance().PaymentController;
            payment.TryInit();
            payment.PurchaseItem(PurchaseType.CoinsPackage1);
        });

        // Two ActivateApp lines are expected from the boot and the pause and resume together.
        Assert.Equal(2, printed.Split('\n').Count(l => l.StartsWith("[Facebook] ActivateApp")));
        Assert.Contains("fb_mobile_initiated_checkout", printed);
    }

    [Fact]
    public void J38_MemoryEventReachesTheTracker()
    {
        Fresh();
        Program.Boot();

        // Only the send is wrapped, so output printed while booting is not captured.
        string printed = Printed(() => new DeviceMemoryAnalyticsController().SendMemoryEvent(MemoryAnalyticsSendReason.Appstart));

        Assert.Contains("\"event_id\":\"10.74\"", printed);
        Assert.Contains("\"event_label\":\"appstart\"", printed);
    }
}
