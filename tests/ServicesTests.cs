/*
 * Drives the game's services in one process through PlayerSession. Each test calls the plugin
 * manager, providers and trackers directly, then checks the lines they print, the values they
 * return and the events they raise. Each test starts its own session and quits it at the end;
 * where something must persist, a later session reuses the first one's data folder and so sees
 * what it stored. Static PluginManager, resource manager and video player events that a test
 * subscribes to are removed again in finally blocks, so later tests in the process do not collect
 * into these lists. Remote config values are forced through RefreshConfig and the Config helper
 * before the code that reads them runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// Analytics, popups, notifications, sessions, remote resources, video playlists, the PM GUI toolkit.
public class ServicesTests
{
    /// <summary>
    /// Builds a config from alternating keys and values for RefreshConfig; the i + 1 bound drops a
    /// trailing key with no value and a repeated key keeps its last value, so Config("A", "1", "B")
    /// gives only A=1.
    /// </summary>
    static Dictionary<string, string> Config(params string[] keyValues)
    {
        var config = new Dictionary<string, string>();
        for (int i = 0; i + 1 < keyValues.Length; i += 2) config[keyValues[i]] = keyValues[i + 1];
        return config;
    }

    // A start, a menu button and a level started then left reach Exponea, GameAnalytics, Flurry and AppsFlyer.
    [Fact]
    public void PlayingReportsLevelMenuAndLaunchEventsToEveryAnalyticsSdk()
    {
        var game = new PlayerSession();
        // Run returns only what these commands printed, while Output holds the whole log including
        // start-up, so the launch and initialize lines are checked against Output and the menu and
        // level events against seen.
        string seen = game.Run("wait 2", "click Settings", "key Escape", "wait 1", "tap", "wait 4", "click Menu", "wait 1");
        Assert.Contains("[analytics] appsflyer app_launch", game.Output);
        Assert.Contains("[analytics] gameanalytics initialize", game.Output);
        Assert.Contains("[analytics] flurry main_menu_settings", seen);
        Assert.Contains("[analytics] gameanalytics design eventId=ScrMainMenu_SettingsButton", seen);
        Assert.Matches(@"\[analytics\] exponea level_start .*start_cause=menu level_name=Ocean", seen);
        Assert.Contains("[analytics] gameanalytics progression status=Start progression1=level progression2=0", seen);
        // The same level, progression2=0 and level_name=Ocean, is reported as started and then
        // failed, with the loss put down to a missed turn.
        Assert.Contains("[analytics] gameanalytics progression status=Fail progression1=level progression2=0", seen);
        Assert.Matches(@"\[analytics\] exponea level_end .*level_name=Ocean .*level_result=loss .*death_cause=missed_turn", seen);
        Assert.Contains("[analytics] gameanalytics design eventId=ScrEndGame_Back:Ocean:False", seen);

        // No game screen buys or reports a level to AppsFlyer yet: called as the store and level code would.
        AppsFlyerProvider.TrackLevelAchieved(5, "120");
        FacebookProvider.FacebookLogPurchase(1.99f, "USD", "smallDiamondsPack");
        // These calls print without going through Run, so the whole log is read again instead of a
        // Run result.
        seen = game.Output;
        Assert.Contains("[analytics] facebook FBSDKAppEventNameAchievedLevel Level=5", seen);
        Assert.Contains("[analytics] appsflyer PM_AF_af_level_5achieved", seen);
        Assert.Contains("[analytics] facebook fb_mobile_purchase _valueToSum=1.99 fb_currency=USD purchaseId=smallDiamondsPack", seen);
        game.Quit();
    }

    // AppsFlyer's return-day and milestone events go out once per user, over restarts.
    [Fact]
    public void AppsFlyerReturnAndMilestoneEventsAreSentOncePerUser()
    {
        // The first session on a fresh data folder sends no return-day event; level 10 is then
        // reported once.
        var first = new PlayerSession();
        first.Run("wait 2");
        Assert.DoesNotContain("user_return_day", first.Output);
        AppsFlyerProvider.TrackLevelAchieved(10, "1");
        first.Quit();

        // Reusing the first data folder makes this a later launch of the same user, which sends
        // the return-day event; level 10 is reported again to show it is not resent.
        var second = new PlayerSession(first.DataFolder);
        second.Run("wait 2");
        Assert.Contains("[analytics] appsflyer PM_AF_user_return_day_2_3", second.Output);
        AppsFlyerProvider.TrackLevelAchieved(10, "2");
        second.Quit();

        var third = new PlayerSession(first.DataFolder);
        third.Run("wait 2");
        third.Quit();
        // The three logs are joined so that Assert.Single proves each event went out exactly once
        // across all launches, not just once per session.
        string all = first.Output + second.Output + third.Output;
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(all, "PM_AF_user_return_day"));
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(all, "PM_AF_af_level_10achieved"));
    }

    // Popups, one- and two-field prompts and the mail composers reach the user; answers come back on their events.
    [Fact]
    public void PopupsPromptsAndMailReachTheUserAndTheAnswersComeBack()
    {
        var game = new PlayerSession();
        game.Run("wait 2");
        // Each handler appends a label to answers, so the list records which event fired for each
        // user action and in what order.
        var answers = new List<string>();
        AdActionString clicked = b => answers.Add("click " + b);
        AdActionString typed = t => answers.Add("typed " + t);
        AdAction cancelled = () => answers.Add("cancelled");
        PluginManager.PopupButtonClickEvent += clicked;
        PluginManager.PromptWithOneFieldFinishedEvent += typed;
        PluginManager.PromptCancelledEvent += cancelled;
        var etcetera = UnityEngine.Object.FindObjectOfType<AndroidEtceteraProvider>();
        AdAction popupCancelled = () => answers.Add("popup cancelled");
        etcetera.PopupCancelledEvent += popupCancelled;
        try
        {
            PluginManager.ShowPopup("Hello", "Keep going?", "Yes", "No");
            // Answering No fires the button click event with that label; Escape on the next popup
            // fires the provider's popup cancelled event instead.
            game.Run("click No");
            PluginManager.ShowPopup("Hello", "Keep going?", "Yes", "No");
            game.Run("key Escape");

            // A one-field prompt answered by typing fires the finished event with the text, while
            // clicking NO fires the prompt cancelled event.
            PluginManager.ShowPrompt("Redeem", "Your code", "code", false);
            game.Run("type ABC123");
            PluginManager.ShowPrompt("Redeem", "Your code", "code", false);
            game.Run("click NO");

            AdActionDoubleString twoTyped = (a, b) => answers.Add("two " + a + "|" + b);
            // The two-field handler is added just around this prompt and removed right after it,
            // so only this prompt's answer is recorded with the two prefix.
            etcetera.PromptWithTwoFieldFinishedEvent += twoTyped;
            etcetera.ShowPrompt("Sign up", "Name and mail", new[] { "name", "mail" }, false);
            game.Run("type Ann", "type ann@example.org");
            etcetera.PromptWithTwoFieldFinishedEvent -= twoTyped;

            // The mail composers show as popups addressed to the recipient, with subject and body
            // joined by a colon; the attachment path appears in the output.
            PluginManager.ShowMailComposer("help@example.org", "Feedback", "Nice game", false);
            game.Run("click Discard");
            PluginManager.ShowMailComposerWithAttachment("/tmp/log.txt", "text/plain", "log.txt", "help@example.org", "Log", "See file", false);
            game.Run("click Send");
            string seen = game.Output;
            Assert.Contains("[dialog] popup \"Hello\" \"Keep going?\" [Yes] [No]", seen);
            Assert.Contains("[dialog] prompt \"Redeem\" \"Your code\" field \"\"=\"code\" [OK] [NO]", seen);
            Assert.Contains("field \"\"=\"name\" field \"\"=\"mail\" [OK] [NO]", seen);
            Assert.Contains("[dialog] popup \"Email to help@example.org\" \"Feedback: Nice game\"", seen);
            Assert.Contains("attachment /tmp/log.txt", seen);

            // Etcetera's events are static, so providers of earlier sessions in this process answer too: compare distinct answers.
            Assert.Equal(new[] { "click No", "popup cancelled", "typed ABC123", "cancelled", "two Ann|ann@example.org" }, System.Linq.Enumerable.Distinct(answers));
        }
        finally
        {
            PluginManager.PopupButtonClickEvent -= clicked;
            PluginManager.PromptWithOneFieldFinishedEvent -= typed;
            PluginManager.PromptCancelledEvent -= cancelled;
            game.Quit();
        }
    }

    // The update notice shows once; "Update Now" opens the store page and both buttons finish it.
    [Fact]
    public void TheUpdatePopupShowsOnceAndUpdateNowOpensTheStore()
    {
        var game = new PlayerSession();
        game.Run("wait 2");
        var etcetera = UnityEngine.Object.FindObjectOfType<AndroidEtceteraProvider>();
        int finished = 0;
        etcetera.UpdatePopupFinnishedEvent += () => finished++;
        // The update popup shows only once the config turns UPDATE_POPUP_ON on, so it is set
        // before the first call.
        PluginManager.RefreshConfig(Config("UPDATE_POPUP_ON", "true"));

        etcetera.ShowUpdatePopup("2.0", "New levels");
        game.Run("click Update Now");
        string seen = game.Output;
        Assert.Contains("[dialog] popup \"What's new in 2.0\" \"New levels\" [Wait] [Update Now]", seen);
        // Update Now prints the store URL built from the appId local parameter.
        Assert.Contains("market://details?id=" + PluginManager.GetLocalParameter("appId"), seen);

        // Only output printed after this point is searched, so the first popup's dialog line does
        // not count.
        int before = game.Output.Length;
        etcetera.ShowUpdatePopup("2.0", "New levels");
        Assert.DoesNotContain("[dialog]", game.Output.Substring(before));
        // finished is 2: the click ends the first popup, and the second call shows nothing yet
        // still raises the event.
        Assert.Equal(2, finished);
        game.Quit();
    }

    // The Android utilities answer the device questions from the device side.
    [Fact]
    public void TheAndroidUtilitiesAnswerFromTheDevice()
    {
        var game = new PlayerSession();
        game.Run("wait 1");
        // Bundle id and version must match what the device side reports, the OS version must be
        // positive, and only the game's own package counts as installed.
        Assert.Equal("com.standin.ballhop", PM.Utils.PMNativeUtils.GetBundleIdentifier());
        Assert.Equal("1.0", PM.Utils.PMNativeUtils.GetAppVersion());
        Assert.NotNull(PM.Utils.PMNativeUtils.GetDeviceLang());
        Assert.True(PM.Utils.PMNativeUtils.GetOSVersion() > 0);
        Assert.True(PM.Utils.PMNativeUtils.HasAppInstalled("com.standin.ballhop"));
        Assert.False(PM.Utils.PMNativeUtils.HasAppInstalled("com.example.notinstalled"));
        game.Quit();
    }

    // The missions reminder is scheduled with its text and time, replaced and cleared; the notification board registers push.
    [Fact]
    public void NotificationsAreScheduledClearedAndPushIsRegisteredFromTheBoard()
    {
        var game = new PlayerSession();
        game.Run("wait 2");
        // Marks the log length so that only the lines printed by the two calls below are checked.
        int from = game.Output.Length;
        // Each call clears the earlier reminder first: this one clears #0 and schedules #1 with
        // the game title prefixed; the next one, with a 0.5 delay, clears #1 and schedules
        // nothing, so its text never appears.
        PluginsBinding.Instance.SetLocalNotification(1800f, "New missions available!", true);
        PluginsBinding.Instance.SetLocalNotification(0.5f, "Too soon", true);
        string seen = game.Output.Substring(from);
        // Carriage returns are stripped so the \n in the pattern matches on either line ending;
        // the optional middle line allows one line between the clear and the schedule.
        Assert.Matches(@"\[notification\] cleared 0\n.*\n?\[notification\] scheduled #1 ""Ball Hop: New missions available!"" at \d{4}-\d\d-\d\d \d\d:\d\d:\d\d", seen.Replace("\r", ""));
        Assert.Contains("[notification] cleared 1", seen);
        Assert.DoesNotContain("Too soon", seen);

        // Answering Yes on the notification board asks for push registration, stores -1 under rlnc
        // and leaves the board, so look no longer reports it as current.
        BoardManager.Instance.SwitchBoard(BoardManager.Board.registerLocalNotifications);
        seen = game.Run("wait 1", "click Yes", "wait 1", "look");
        Assert.Contains("[notification] push registration asked", seen);
        Assert.Equal(-1, GameDataManager.PlayerPrefsGetInt("rlnc", 0));
        Assert.DoesNotContain("current registerLocalNotifications", seen);
        game.Quit();
    }

    // Sessions are counted over restarts and long pauses, and time in game adds up.
    [Fact]
    public void SessionsAreCountedOverRestartsAndLongPauses()
    {
        var game = new PlayerSession();
        game.Run("wait 2");
        // The first launch counts as session 1, and an immediate resume does not start another.
        var counter = UnityEngine.Object.FindObjectOfType<PMSessionCounter>();
        Assert.Equal(1, counter.GetActualSessionCount());
        game.Run("resume", "wait 0.5");
        Assert.Equal(1, counter.GetActualSessionCount());
        Assert.True(counter.GetActualTimeInGame() >= 0);
        // With the session end time at 0.05, the 150 ms sleep while paused makes the next resume
        // count a new session. The immediate pause and resume after it are too short to count, so
        // the total is 2, not 3.
        PluginManager.RefreshConfig(Config("PM_SESSION_END_TIME", "0.05"));
        game.Run("pause");
        System.Threading.Thread.Sleep(150);
        game.Run("resume", "pause", "resume");
        Assert.Equal(2, counter.GetActualSessionCount());
        Assert.True(counter.GetActualTimeInGame() > 0.05f);
        game.Quit();

        // The count is kept in the data folder, so a new session on the same folder goes on from 2
        // to 3.
        var again = new PlayerSession(game.DataFolder);
        again.Run("wait 1");
        Assert.Equal(3, UnityEngine.Object.FindObjectOfType<PMSessionCounter>().GetActualSessionCount());
        again.Quit();
    }

    // Impressions and requests are counted apart per app and kind; a failing ad is banned after its tries, for its time.
    [Fact]
    public void ImpressionsAreCountedAndFailingAdsAreBannedWithinTheirLimits()
    {
        var game = new PlayerSession();
        game.Run("wait 2");
        // Impressions and requests are kept apart per app and kind. all sums the two impression
        // kinds to 2, a single kind gives 1, the one request counts only as a request, and an app
        // never seen gives 0.
        PMActivityTracker.TrackAppImpression("com.other.app", PMImpressionType.cross_promo_banner);
        PMActivityTracker.TrackAppImpression("com.other.app", PMImpressionType.screen_ad);
        PMActivityTracker.TrackAppRequest("com.other.app", PMImpressionType.screen_ad);
        Assert.Equal(2, PMActivityTracker.CheckImpressionCount("com.other.app", PMImpressionType.all));
        Assert.Equal(1, PMActivityTracker.CheckImpressionCount("com.other.app", PMImpressionType.screen_ad));
        Assert.Equal(1, PMActivityTracker.CheckRequestCount("com.other.app", PMImpressionType.all));
        Assert.Equal(0, PMActivityTracker.CheckImpressionCount("com.unknown", PMImpressionType.all));

        // With PM_VIDEO_BAN_TRY 2 and PM_VIDEO_BAN_TIME 1, one BanAd on AC leaves the first check
        // false and the second true. Other ids stay unbanned, and after waiting 1.5 the ban has
        // run out.
        PluginManager.RefreshConfig(Config("PM_VIDEO_BAN_TRY", "2", "PM_VIDEO_BAN_TIME", "1"));
        var bans = new PMAdSemafor("VIDEO");
        bans.BanAd("AC");
        Assert.False(bans.IsAdBanned("AC"));
        Assert.True(bans.IsAdBanned("AC"));
        Assert.False(bans.IsAdBanned("AL"));
        game.Run("wait 1.5");
        Assert.False(bans.IsAdBanned("AC"));
        game.Quit();
    }

    // Textures load from a file:// URL or from Resources with their events; an XML downloads into its key/value pairs.
    [Fact]
    public void RemoteTexturesAndXmlLoadFromThisMachineWithTheirEvents()
    {
        var game = new PlayerSession();
        game.Run("wait 1");
        // The files go into a folder under the session's data folder and are reached through a
        // file URL ending in a slash, so that file names can be appended to it.
        string dir = Path.Combine(game.DataFolder, "remote");
        Directory.CreateDirectory(dir);
        // A 3 by 2 texture is saved as PNG, so the loaded icon can be recognised by its width of
        // 3.
        var picture = new Texture2D(3, 2);
        File.WriteAllBytes(Path.Combine(dir, "icon.png"), picture.EncodeToPNG());
        File.WriteAllText(Path.Combine(dir, "config.xml"), "<config><PM_A>1</PM_A><PM_B>two</PM_B></config>");
        string url = new Uri(dir).AbsoluteUri + "/";

        var events = new List<string>();
        ResourceLoaded loaded = (type, tag) => events.Add("loaded " + tag);
        ResourceLoaded urlFailed = (type, tag) => events.Add("url failed " + tag);
        ResourceLoaded pathFailed = (type, tag) => events.Add("path failed " + tag);
        PMResourcesManager.PMResorcesLoadedEvent += loaded;
        PMResourcesManager.FailToLoadUrlPMResourceEvent += urlFailed;
        PMResourcesManager.FailToLoadPMResourceEvent += pathFailed;
        try
        {
            // The path failure is raised during its call, but the URL results arrive only after
            // the wait, which is why path failed nothing comes first in the expected events.
            PMResourcesManager.TryLoadResourceFromUrl("icon", url + "icon.png");
            PMResourcesManager.TryLoadResourceFromUrl("gone", url + "missing.png");
            PMResourcesManager.TryLoadResourceFromPath("nothing", "No/Such/Texture");
            game.Run("wait 1");
            Assert.Equal(3, PMResourcesManager.GetResource("icon").width);
            Assert.False(PMResourcesManager.HaveResource("gone"));
            // Loading a tag that is already held raises loaded again rather than url failed,
            // giving the second loaded icon; ClearResource then drops it.
            PMResourcesManager.TryLoadResourceFromUrl("icon", url + "missing.png");
            PMResourcesManager.ClearResource("icon");
            Assert.False(PMResourcesManager.HaveResource("icon"));
            Assert.Equal(new[] { "path failed nothing", "loaded icon", "url failed gone", "loaded icon" }, events);
        }
        finally
        {
            PMResourcesManager.PMResorcesLoadedEvent -= loaded;
            PMResourcesManager.FailToLoadUrlPMResourceEvent -= urlFailed;
            PMResourcesManager.FailToLoadPMResourceEvent -= pathFailed;
        }

        // The downloader is a component, so it needs a new GameObject; the XML arrives as pairs
        // keyed by element name, and a missing file raises the failure event with its URL.
        var downloader = new GameObject("xml").AddComponent<PMXmlDownloader>();
        Dictionary<string, string> got = null;
        string failed = null;
        downloader.XmlDownloadedEvent += (u, dict) => got = dict;
        downloader.XmlDownloadFailedEvent += (u, error) => failed = u;
        downloader.DownloadXml(url + "config.xml");
        game.Run("wait 1");
        Assert.Equal("two", got["PM_B"]);
        downloader.DownloadXml(url + "none.xml");
        game.Run("wait 1");
        Assert.Equal(url + "none.xml", failed);
        game.Quit();
    }

    // The plugin manager starts the video player provider and so the Valinta player; its playlist loads, plays
    // after its ad, skips and stops.
    [Fact]
    public void TheVideoPlayerLoadsAndPlaysItsPlaylist()
    {
        var game = new PlayerSession();
        game.Run("wait 2");
        var events = new List<string>();
        System.Action adDone = () => events.Add("ad finished");
        // adFinishedEvent is static, so it is removed in finally; the expected single entry shows
        // the ad finishing once before the playlist plays.
        PM.VPlayer.adFinishedEvent += adDone;
        try
        {
            Assert.Equal("standin-valinta-app", Assert.Single(PM.VPlayer.playlists).ToString());
            // Changing the playlist first shows the audio ad and then plays the playlist within
            // the wait; Next and Stop are checked later in the log.
            PM.VPlayer.ChangePlaylist(PM.VPlayer.playlists[0]);
            string seen = game.Run("wait 3");
            PM.VPlayer.Next();
            PM.VPlayer.Stop();
            seen = game.Output;
            Assert.Contains("[ads] evnora shows audio standin-valinta-app", seen);
            Assert.Contains("[ads] evnora plays playlist standin-valinta-app", seen);
            Assert.Contains("[ads] evnora skips to the next track of standin-valinta-app", seen);
            Assert.Contains("[ads] evnora stops playlist standin-valinta-app", seen);
            Assert.Equal(new[] { "ad finished" }, events);
        }
        finally
        {
            PM.VPlayer.adFinishedEvent -= adDone;
            game.Quit();
        }
    }
}
