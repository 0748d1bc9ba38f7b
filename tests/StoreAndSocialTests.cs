using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Facebook.Unity;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Purchases, Play Games and Facebook, through the plugin manager and the real providers.
public class StoreAndSocialTests
{
    public StoreAndSocialTests()
    {
        // Each test is a fresh device: nobody signed in, Play Games set up again from the next launch's config.
        typeof(PlayGamesPlatform).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        FB.LogOut();
    }

    static int Diamonds() => MissionsManager.Instance.missionBoardController.Diamonds;

    // The prices come from the store; a pack, lives and unlimited lives reach the Amazon billing,
    // which answers unpaid: the game shows "Purchase Failed" and grants nothing.
    [Fact]
    public void PurchasesShowTheStorePricesAndFailUnpaidGrantingNothing()
    {
        var game = new PlayerSession();
        string seen = game.Run("wait 3", "click DiamondShop", "wait 1", "look", "click SmallPack", "wait 0.5");
        Assert.Contains("text Price: $1.99", seen);
        Assert.Contains("text Price: $14.99", seen);
        Assert.Contains("[billing] amazon purchase com.standin.ballhop.smalldiamonds: FAILED (not paid)", seen);
        Assert.Contains("[dialog] popup \"Purchase Failed\"", seen);
        seen = game.Run("click Ok", "look");
        Assert.Contains("text Diamonds: 0", seen);

        EnergyManager.Instance.AddEnergyButton();
        seen = game.Run("wait 0.5", "click Ok");
        EnergyManager.Instance.InfiniteEnergyButton();
        seen += game.Run("wait 0.5", "click Ok");
        Assert.Contains("amazon purchase com.standin.ballhop.buyenergy: FAILED", seen);
        Assert.Contains("amazon purchase com.standin.ballhop.infinityenergy: FAILED", seen);
        Assert.Equal(2, seen.Split("\"Purchase Failed\"").Length - 1);
        Assert.DoesNotContain("Purchased", seen);
        Assert.Equal(0, Diamonds());
    }

    // With the billing set to paid (here only), the pack is granted once and its purchase reaches AppsFlyer
    // and Facebook with the store's price.
    [Fact]
    public void APaidPurchaseGrantsThePackOnce()
    {
        var game = new PlayerSession();
        SA_AmazonBillingManager.Paid = true;
        try
        {
            string seen = game.Run("wait 3", "click DiamondShop", "wait 0.5", "click SmallPack", "wait 1", "look");
            Assert.Contains("smalldiamonds: SUCCESSFUL", seen);
            Assert.DoesNotContain("Purchase Failed", seen);
            Assert.Contains("text Diamonds: 7,500", seen);
            Assert.Equal(7500, Diamonds());
            Assert.Contains("[analytics] appsflyer af_purchase af_revenue=1.99 af_content_type=purchase af_content_id=com.standin.ballhop.smalldiamonds af_price=1.99 af_quantity=1 af_currency=USD", seen);
            Assert.Contains("[analytics] facebook fb_mobile_purchase _valueToSum=1.99 fb_currency=USD", seen);
        }
        finally
        {
            SA_AmazonBillingManager.Paid = false;
        }
    }

    // Restore shows "restoring..." on its button, then the result the store answers.
    [Fact]
    public void RestoreReportsItsResultOnTheRestoreButton()
    {
        var game = new PlayerSession();
        game.Run("wait 3", "click Settings", "wait 0.5");
        Text label = PluginsBinding.Instance.restorePurchaseButtonTxt;
        string seen = game.Run("click Restore");
        int answer = seen.IndexOf("[billing] amazon purchase updates: 0 receipts");
        Assert.InRange(answer, 0, seen.IndexOf("Restore purchase successful"));
        Assert.Contains("[dialog] popup \"Restore purchase\" \"Restore purchase successful\"", seen);
        Assert.Equal("restore purchases", label.text);
    }

    // Settings' Play Games button signs in and out, its label and the GPGS pref follow.
    [Fact]
    public void SettingsSignsInAndOutOfPlayGames()
    {
        var game = new PlayerSession();
        string seen = game.Run("wait 3", "click Settings", "wait 0.5", "click PlayGames", "wait 0.5", "look");
        Assert.Contains("[playgames] signed in Local Player", seen);
        Assert.Contains("text Text: log out", seen);
        Assert.Equal(1, PlayerPrefs.GetInt("GPGS_ENABLED", -1));

        seen = game.Run("click PlayGames", "wait 0.5", "look");
        Assert.Contains("[playgames] SignOut", seen);
        Assert.Contains("text Text: log in", seen);
        Assert.Equal(0, PlayerPrefs.GetInt("GPGS_ENABLED", -1));
    }

    // The leaderboard and achievement buttons sign a signed-out player in first, then show the screens
    // with the scores and achievements the game reported.
    [Fact]
    public void LeaderboardAndAchievementsShowWhatTheGameReported()
    {
        var game = new PlayerSession();
        string seen = game.Run("wait 3", "click Leaderboard", "wait 0.5");
        Assert.Contains("[playgames] Authenticate", seen);
        Assert.Contains("[playgames] shows leaderboard CgkIstandin_leaderboard_level no score", seen);

        PluginsBinding.Instance.ReportScore(12, PluginsBinding.LeaderboardName.PlayerLevel);
        AchievementsManager.Instance.ReportAchievement(AchievementsManager.AchievementType.complete_Ocean_level);
        seen = game.Run("wait 0.5", "click Leaderboard", "click Achievements");
        Assert.Contains("[playgames] shows leaderboard CgkIstandin_leaderboard_level best 12", seen);
        Assert.Matches(@"\[playgames\] shows achievements CgkIstandin_achi_\d\d=100%", seen);
    }

    // A report while signed out is refused and kept nowhere.
    [Fact]
    public void ReportsWhileSignedOutAreNotKept()
    {
        var game = new PlayerSession();
        game.Run("wait 3");
        PluginsBinding.Instance.ReportScore(40, PluginsBinding.LeaderboardName.PlayerLevel);
        string seen = game.Run("wait 0.5", "click Leaderboard", "wait 0.5");
        Assert.Contains("[playgames] not signed in", game.Output);
        Assert.DoesNotContain("best 40", seen);
    }

    // Saved games (cloud save on in the config): save, list, pick, load, delete through the provider.
    [Fact]
    public void SavedGamesSaveListLoadAndDelete()
    {
        var game = new PlayerSession();
        string seen = game.Run("wait 3", "click Settings", "wait 0.5", "click PlayGames", "wait 0.5");
        Assert.Contains("[playgames] InitializeInstance saved games on", game.Output);
        var gc = UnityEngine.Object.FindObjectOfType<AndroidGameCenterProvider>();
        var events = new List<string>();
        gc.SaveCloudSuccessEvent += () => events.Add("saved");
        gc.CheckCloudSuccessEvent += n => events.Add("count " + n);
        gc.LoadCloudSuccessEvent += bytes => events.Add("loaded " + System.Text.Encoding.UTF8.GetString(bytes));
        gc.SelectCloudSuccessEvent += name => events.Add("selected " + name);
        gc.DeleteCloudSuccessEvent += () => events.Add("deleted");

        gc.SaveGame("slot1", System.Text.Encoding.UTF8.GetBytes("level 3"));
        game.Run("wait 0.2");
        gc.CheckCloudSaves();
        game.Run("wait 0.2");
        gc.ShowSelectUI();
        game.Run("click slot1");
        gc.LoadGameData("slot1");
        game.Run("wait 0.2");
        gc.DeleteSaveGame("slot1");
        game.Run("wait 0.2");
        gc.CheckCloudSaves();
        game.Run("wait 0.2");
        Assert.Equal(new[] { "saved", "count 1", "selected slot1", "loaded level 3", "deleted", "count 0" }, events);
    }

    // CloudSave keeps its values in its Android store across launches; a reset removes only its own.
    [Fact]
    public void CloudSaveKeepsItsValuesAcrossLaunches()
    {
        var game = new PlayerSession();
        game.Run("wait 1");
        Assert.True(PM.CloudSave.isAvailable);
        PM.CloudSave.SetInt("level", 4);
        PM.CloudSave.SetString("ball", "Gold");
        PlayerPrefs.SetInt("other", 1);
        PM.CloudSave.Synchronize();

        game = new PlayerSession(game.DataFolder);
        game.Run("wait 1");
        Assert.Equal(4, PM.CloudSave.GetInt("level"));
        Assert.Equal("Gold", PM.CloudSave.GetString("ball"));
        PM.CloudSave.ResetValues();
        Assert.Equal(0, PM.CloudSave.GetInt("level"));
        Assert.Equal(1, PlayerPrefs.GetInt("other", 0));
    }

    // The Facebook provider the plugin manager started: init, login, graph, shares (one with a picture
    // uploaded to the share server), invites in batches of 50, app requests, events, like page, logout.
    [Fact]
    public void FacebookLogsInSharesInvitesAndRequests()
    {
        var game = new PlayerSession();
        game.Run("wait 3");
        var fb = UnityEngine.Object.FindObjectOfType<FacebookProvider>();
        Assert.True(fb.IsFacebookInitialized());
        var events = new List<string>();
        fb.FacebookLoginCompletedWithResultEvent += r => events.Add("login");
        fb.FacebookShareCompletedEvent += () => events.Add("shared");
        fb.FacebookInviteCompletedEvent += () => events.Add("invited");
        fb.FacebookAppRequestCompletedEvent += () => events.Add("requested");

        fb.FacebookLogin();
        game.Run("wait 0.2");
        Assert.True(fb.IsFacebookLoggedIn());
        string name = null;
        fb.FacebookGraphRequest("me?fields=id,name", HTTPMethod.GET, (error, data) => name = error ?? ((Dictionary<string, object>)data)["name"].ToString());
        game.Run("wait 0.2");
        Assert.Equal("Local Player", name);

        fb.FacebookShare("Ball Hop", "https://example.com/ballhop", null, "I made it!");
        string seen = game.Run("wait 0.2", "click Post");
        var picture = new Texture2D(8, 8);
        fb.FacebookShareWithTexture("Ball Hop", "https://example.com/ballhop", picture, "Look!");
        // The upload is a real HTTP request to the share server; wait until its answer came.
        for (int i = 0; i < 20 && !seen.Contains("Look!"); i++) seen += game.Run("wait 0.5");
        seen += game.Run("click Post");
        Assert.Matches(@"\[facebook\] FeedShare https://example.com/ballhop picture http://127.0.0.1:\d+/shared/\d+.jpg", seen);

        var friends = Enumerable.Range(1, 60).Select(i => "friend" + i).ToList();
        fb.FacebookInvite("Play Ball Hop", "Join me ", "https://example.com/ballhop", friends);
        seen = game.Run("wait 0.2", "click Send", "wait 0.2", "click Send");
        Assert.Contains("to 50 friends", game.Output);
        Assert.Contains("to 10 friends", seen);

        object sent = null;
        fb.FacebookAppRequest("A gift", new[] { "friend1" }, "gift:1", "Gift", new string[0], 1, (error, result) => sent = result);
        game.Run("wait 0.2", "click Send");
        Assert.NotNull(sent);
        Assert.Equal(new[] { "login", "shared", "shared", "invited", "requested" }, events);

        fb.FacebookLogEvent("level_won", new Dictionary<string, string> { { "level", "Ocean" } }, 1f);
        FacebookProvider.FacebookLogPurchase(1.99f, "USD", "smallDiamondsPack");
        seen = game.Run("wait 0.1");
        FacebookProvider.FacebookLike("https://facebook.example/ballhop");
        fb.FacebookLogout();
        seen += game.Run("wait 0.1");
        Assert.Contains("[analytics] facebook level_won", game.Output);
        Assert.Contains("[analytics] facebook fb_mobile_purchase", game.Output);
        Assert.Contains("[device] open URL https://facebook.example/ballhop?ref=0", game.Output);
        Assert.False(fb.IsFacebookLoggedIn());
    }
}
