/*
 * Drives the tester GUI, its console and config editor, the settings debug switches and two test
 * screens through PlayerSession. A local HttpListener on a random port serves a tester config at
 * /tester.xml and a campaign at /spring.xml, and answers 404 for any other path. TesterDevice
 * stores that config's URL during a first session and opens a second session on the same data
 * folder, so the tester config is loaded at start. Swipe opens and closes the GUI by dragging the
 * mouse through corners frame by frame. Dispose stops the server and resets the static switches
 * the tests change, because later tests would otherwise inherit them.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

// The debug tools. The tester's remote config (PM_TESTER_GUI_ON, PM_SHOW_FPS, a campaign) comes from a small
// server of this test on 127.0.0.1, saved as the config to load on every start, as the config editor saves one.
public class DebugToolsTests : IDisposable
{
    /// <summary>
    /// This is the full swipe order. The first letter picks the top or bottom edge and the second
    /// picks left or right, and Swipe reads exactly these two characters.
    /// </summary>
    static readonly string[] corners = { "TL", "TR", "BR", "BL" };
    readonly HttpListener server = new HttpListener();
    readonly string baseUrl;

    public DebugToolsTests()
    {
        // Next(1000) gives 0 to 999, so the port lies between 18130 and 19129.
        int port = 18130 + new System.Random().Next(1000);
        baseUrl = "http://127.0.0.1:" + port + "/";
        // HttpListener prefixes must end with '/', which baseUrl does.
        server.Prefixes.Add(baseUrl);
        server.Start();
        // The server runs on a background thread, so it cannot keep the process alive. It blocks
        // in GetContext between requests.
        new Thread(Serve) { IsBackground = true }.Start();
    }

    public void Dispose()
    {
        server.Close();
        // These switches are static and outlive the session, so each one is put back here before
        // the next test.
        Console.isInstance = false;
        PM.Utils.PMLogger.DEBUG = true;
        SettingsDebug.disableGUI = false;
        PlayerMovingTowards.autoplay = false;
    }

    void Serve()
    {
        // The loop ends once Dispose has closed the listener.
        while (server.IsListening)
        {
            HttpListenerContext c;
            // Closing the listener makes the blocked GetContext throw, and the thread then returns
            // quietly.
            try { c = server.GetContext(); } catch (Exception) { return; }
            string path = c.Request.Url.AbsolutePath;
            // The tester config embeds baseUrl, so its campaign link leads back to this same
            // server.
            string body = path == "/tester.xml"
                ? "<config><PM_TESTER_GUI_ON>TRUE</PM_TESTER_GUI_ON><PM_SHOW_FPS>TRUE</PM_SHOW_FPS>" +
                  "<LOCATION_CAMPAIGN_SPRING>" + baseUrl + "spring.xml</LOCATION_CAMPAIGN_SPRING></config>"
                : path == "/spring.xml" ? "<campaign><reward>50</reward><title>Spring sale</title></campaign>" : null;
            // Unknown paths get 404 with an empty body.
            c.Response.StatusCode = body == null ? 404 : 200;
            byte[] bytes = Encoding.UTF8.GetBytes(body ?? "");
            c.Response.OutputStream.Write(bytes, 0, bytes.Length);
            c.Response.Close();
        }
    }

    // A tester's device: a first start saves the tester config, the second start loads it.
    PlayerSession TesterDevice()
    {
        var first = new PlayerSession();
        // The call is made while the first session runs, so the URL is saved in that session's
        // data before Quit.
        PlatformPluginManager.SetNewStartConfigForTest(false, baseUrl + "tester.xml");
        first.Quit();
        // The second session opens on the first one's DataFolder, so it starts with the saved
        // config URL.
        var game = new PlayerSession(first.DataFolder);
        game.Run("wait 2");
        return game;
    }

    // One drag from the middle of the screen through the corners (the player has no drag command yet).
    static void Swipe(PlayerSession game, params string[] through)
    {
        Vector3 p = new Vector3(540, 960, 0);
        // The button is held at each point and one frame runs after each, so the game sees every
        // point of the drag. The last SetMouse releases at the final corner.
        Input.SetMouse(p, true);
        EngineLoop.Frame();
        foreach (string corner in through)
        {
            // For example, 'BR' maps to (1030, 50) and 'TL' to (50, 1870), near the edges of a
            // screen whose middle is (540, 960).
            p = new Vector3(corner[1] == 'L' ? 50 : 1030, corner[0] == 'T' ? 1870 : 50, 0);
            Input.SetMouse(p, true);
            EngineLoop.Frame();
        }
        Input.SetMouse(p, false);
        EngineLoop.Frame();
    }

    [Fact]
    public void TheCornerSwipeOpensTheTesterGuiWhoseButtonsSwitchPanels()
    {
        var game = TesterDevice();
        Assert.False(PMTesterGUI.IsShown);
        // Three corners are not enough, and the GUI stays closed.
        Swipe(game, "TL", "TR", "BR");
        Assert.False(PMTesterGUI.IsShown);
        Swipe(game, corners);
        string seen = game.Run("wait 1", "look");
        Assert.True(PMTesterGUI.WasShown);
        Assert.Contains("gui: Show Providers", seen);
        Assert.Contains("gui: Config:", seen);
        Assert.Contains("gui: " + baseUrl + "tester.xml", seen);
        Assert.Contains("gui: PM_SHOW_FPS", seen);
        // Each panel button replaces the panel shown, so the config lines disappear.
        seen = game.Run("click Show Providers", "look");
        Assert.Contains("gui: PROVIDERS:", seen);
        Assert.DoesNotContain("gui: Config:", seen);
        seen = game.Run("click Show Plist", "look");
        Assert.Contains("gui: appId", seen);
        Assert.Contains("gui: FPS ", seen);
        // A second full swipe closes the GUI again.
        Swipe(game, corners);
        seen = game.Run("look");
        Assert.False(PMTesterGUI.IsShown);
        Assert.DoesNotContain("gui: Show Config Editor", seen);
    }

    [Fact]
    public void WithTheRemoteSwitchOffTheSwipeOpensNothing()
    {
        var game = new PlayerSession();
        game.Run("wait 2");
        // Switching PM_TESTER_GUI_ON off at run time is enough for a full swipe to be ignored.
        PluginManager.RefreshConfig(new System.Collections.Generic.Dictionary<string, string> { { "PM_TESTER_GUI_ON", "FALSE" } });
        Swipe(game, corners);
        Assert.False(PMTesterGUI.IsShown);
    }

    // The stand-in server's config switches the tester GUI on, and serves its test address to the config editor.
    [Fact]
    public void OnTheStandInConfigTheConfigEditorLoadsTheTestConfig()
    {
        var game = new PlayerSession();
        game.Run("wait 2");
        Swipe(game, corners);
        string seen = game.Run("wait 1", "click Load Test config", "wait 1");
        Assert.True(PMTesterGUI.IsShown);
        // The expected download is on a fixed port, not on this test's server.
        Assert.Contains("Config downloaded SUCCESSFULLY: http://127.0.0.1:8130/RemoteConfig.xml_TEST", seen);
    }

    [Fact]
    public void TheTesterGuiActionsForceDebugResetInappsClearPrefsAndQuit()
    {
        var game = TesterDevice();
        Swipe(game, corners);
        bool reset = false;
        PMTesterGUI.ResetInappsEvent += () => reset = true;
        // Force Debug shows the DEBUG entry, Reset Inapps raises ResetInappsEvent, and Clear Prefs
        // removes both the saved start config and the first-start date.
        string seen = game.Run("wait 0.5", "click Force Debug", "look", "click Reset Inapps", "click Clear Prefs");
        Assert.Contains("gui: DEBUG", seen);
        Assert.True(reset);
        Assert.False(PlayerPrefs.HasKey("PM_NEW_START_CNF_FOR_TEST"));
        Assert.False(PlayerPrefs.HasKey("PM_FirstStartDate"));
        game.Run("click Quit");
        // Quit only sets EngineLoop.quitRequested, so the test can go on checking.
        Assert.True(EngineLoop.quitRequested);
    }

    [Fact]
    public void TheConsoleCapturesSearchesAndMailsTheLogAsTextOrRtf()
    {
        var game = TesterDevice();
        Swipe(game, corners);
        game.Run("wait 0.5", "click Force Debug");
        Swipe(game, corners);
        // The line is logged after debug mode is forced, so the console has captured it by the
        // time it opens.
        Debug.Log("marker for the console search");
        string seen = game.Run("wait 0.2", "click DEBUG", "look");
        Assert.Contains("gui: Console v. 2.4.2. PM v. 2.60.0", seen);
        Assert.Contains("] marker for the console search", seen);
        seen = game.Run("type console search", "click Find Next", "look");
        // A hit is marked with rich-text bold and yellow colour tags.
        Assert.Contains("<b><color=yellow>console search</color></b>", seen);

        // Mail text opens a mail popup whose body holds the captured log.
        seen = game.Run("click Send Log", "click Mail text");
        Assert.Contains("[dialog] popup \"Send debug to mail\"", seen);
        Assert.Contains("Email to debug.logs@mail.example", seen);
        Assert.Contains("marker for the console search", seen);

        // Discard closes the mail popup. The RTF option writes the log to a file under
        // temporaryCachePath/PMLogs and attaches that file.
        seen = game.Run("click Discard", "click Send Log", "click RTF attachment");
        string rtf = Path.Combine(Application.temporaryCachePath, "PMLogs", "PMDebugLog_com.standin.ballhop.rtf");
        Assert.Contains("attachment " + rtf, seen);
        string text = File.ReadAllText(rtf);
        Assert.StartsWith("{", text);
        // In the file, a backslash follows the marker text, as an RTF control word follows each
        // line.
        Assert.Contains("] marker for the console search\\", text);
    }

    [Fact]
    public void TheConfigEditorSavesTheUrlOnceOrAlwaysCancelsItAndShowsACampaign()
    {
        var game = TesterDevice();
        Swipe(game, corners);
        game.Run("wait 1");
        // Clearing the start config saved by TesterDevice means the keys checked below come only
        // from the editor's buttons.
        PlatformPluginManager.CancelNewStartConfigForTest();

        // Once stores the URL under the single-start key, and Always stores it under the
        // every-start key.
        string seen = game.Run("click Load this url on next launch", "click Once");
        Assert.Contains(" - ONCE", seen);
        Assert.Equal(baseUrl + "tester.xml", PlayerPrefs.GetString("PM_NEW_SINGLE_START_CNF_FOR_TEST"));
        game.Run("click OK", "click Load this url on next launch", "click Always", "click OK");
        Assert.Equal(baseUrl + "tester.xml", PlayerPrefs.GetString("PM_NEW_START_CNF_FOR_TEST"));
        // Resetting removes both keys.
        seen = game.Run("click Reset saved url", "click OK");
        Assert.Contains("Config url restored", seen);
        Assert.False(PlayerPrefs.HasKey("PM_NEW_START_CNF_FOR_TEST"));
        Assert.False(PlayerPrefs.HasKey("PM_NEW_SINGLE_START_CNF_FOR_TEST"));

        // Clicking a campaign key downloads its XML from the local server and lists its fields and
        // values.
        seen = game.Run("click LOCATION_CAMPAIGN_SPRING", "wait 1", "look");
        Assert.Contains("gui: LOCATION_CAMPAIGN_SPRING", seen);
        Assert.Contains("gui: " + baseUrl + "spring.xml", seen);
        Assert.Contains("gui: title", seen);
        Assert.Contains("gui: Spring sale", seen);
    }

    [Fact]
    public void TheConsoleKeepsShowingNewLinesPastItsFirstTwoHundred()
    {
        var game = TesterDevice();
        Swipe(game, corners);
        game.Run("wait 0.5", "click Force Debug", "click DEBUG");
        // Three hundred lines go past the first two hundred, and the newest must still show while
        // the console reads 'Log 400'.
        for (int i = 0; i < 300; i++) Debug.Log("console line " + i);
        string seen = game.Run("wait 0.2", "look");
        Assert.Contains("] console line 299", seen);
        Assert.Contains("gui: Log 400", seen);
        // A hit among the last lines, then fewer lines shown: Find Prev searches the lines now shown.
        Swipe(game, corners);
        // Clicking 'Log 400' switches the console to 100 lines, and Find Prev must still find the
        // hit among the lines now shown.
        seen = game.Run("type console line 299", "click Find Next", "click Log 400", "wait 0.2", "click Find Prev", "look");
        Assert.Contains("gui: Log 100", seen);
        Assert.Contains("<b><color=yellow>console line 299</color></b>", seen);
        // Collapsed, a short line beside a longer one shows both.
        game.Run("click Clear");
        Debug.Log("a");
        // An empty line next to "a" is the short line beside a longer one.
        Debug.Log("");
        seen = game.Run("wait 0.2", "click Collapse", "look");
        Assert.Contains("gui: [0] a", seen);
        Assert.DoesNotContain("Exception", seen);
    }

    [Fact]
    public void TheSettingsDebugSwitchesShowTheFpsAndAFourFingerHoldWipesThePrefs()
    {
        var game = new PlayerSession();
        // The settings board's switches set the static flags that Dispose resets.
        string seen = game.Run("wait 2", "click Settings", "wait 1", "click ShowFps", "click GUI", "click SilentAutoplay", "look");
        Assert.Contains("text Fps: FPS: 60.0", seen);
        Assert.Contains("text Text: GUI: off", seen);
        Assert.True(SettingsDebug.disableGUI);
        Assert.True(PlayerMovingTowards.autoplay);
        var fingers = new Touch[4];
        // Four fingers are held still at different x positions.
        for (int i = 0; i < 4; i++) fingers[i] = new Touch { fingerId = i, position = new Vector2(200 + 200 * i, 900), phase = TouchPhase.Stationary };
        // At 60 frames a second, as the FPS text shows, 240 frames make a four-second hold.
        for (int frame = 0; frame < 4 * 60; frame++)
        {
            Input.SetTouches(fingers);
            EngineLoop.Frame();
        }
        // The first look shows the confirmation prompt, and Clear confirms it.
        seen = game.Run("look", "click Clear", "look");
        Assert.Contains("text Message: Clear all saved data?", seen);
        Assert.Contains("text PrefsCleared: Prefs cleared", seen);
        Assert.False(PlayerPrefs.HasKey("PM_FirstStartDate"));
    }

    [Fact]
    public void TheNativeUtilsTestScreenLogsTheAppVersion()
    {
        var game = new PlayerSession();
        game.Run("wait 1");
        // The test screen is added at run time, and one frame later its button can be clicked.
        new GameObject("TestPMNativeUtils").AddComponent<TestPMNativeUtils>();
        string seen = game.Run("wait 0.1", "click Get App Version");
        Assert.Contains("App Verssion: 1.0", seen);
    }

    // The house banners' test buttons (ValvitixBannerGUI) drive the scene's ValvitixBanner: the full-screen banner,
    // the small banner in its place, and a step of the test sequence (code 1: full screen again).
    [Fact]
    public void TheHouseBannerButtonsShowTheFullScreenAndSmallBanners()
    {
        var game = new PlayerSession();
        game.Run("wait 1");
        new GameObject("ValvitixBannerGUI").AddComponent<ValvitixBannerGUI>();
        ValvitixBanner banner = ValvitixBanner.Instance;
        game.Run("wait 0.1", "click ValvitixFullScreen");
        Assert.True(banner.ValvitixFullScreenBanner.activeSelf);
        // The small banner takes the full-screen banner's place, and its top-left point object
        // shows.
        game.Run("click ValvitixSmallBanner");
        Assert.False(banner.ValvitixFullScreenBanner.activeSelf);
        Assert.True(banner.ValvitixSmallBannerTopLeftPoint.activeSelf);
        game.Run("click Sequence test (122333444455555)");
        Assert.True(banner.ValvitixFullScreenBanner.activeSelf);
        Assert.False(banner.ValvitixSmallBannerTopLeftPoint.activeSelf);
    }
}
