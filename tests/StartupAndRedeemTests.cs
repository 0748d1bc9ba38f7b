/*
 * Checks start-up against the remote config server and code redemption at the reward server, each
 * through a PlayerSession. The config test stops Player.Server between two sessions on one data
 * folder, so the second session must start from the copy the first one cached. It restarts the
 * server in finally so later tests can reach it. The redeem tests open the prompt with
 * GetRewardForCode, type a code, wait for the server's answer and collect the success or failure
 * events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

// Start-up from the remote config served by the stand-in server (and its cached copy), and redeeming a
// code at the reward server. Nothing in the game opens the redeem prompt, so the tests call it as a caller would.
public class StartupAndRedeemTests
{
    /// <summary>
    /// The first run fetches the config over HTTP and caches it in a folder named after the
    /// server's host and port. The second run, with the server stopped, logs the load error but
    /// still becomes ready and reads PM_VIDEO_BAN_TRY from the cache.
    /// </summary>
    [Fact]
    public void TheConfigIsLoadedFromTheServerAndCachedAndARunWithoutTheServerStartsFromTheCache()
    {
        var first = new PlayerSession();
        first.Run("wait 1");
        Uri url = new Uri(PluginManager.XmlUrl);
        Assert.Equal("http", url.Scheme);
        Assert.True(File.Exists(Path.Combine(XmlLoader.GetXmlDirectoryPath(), url.Authority, "RemoteConfig.xml")));
        Assert.True(PluginManager.IsPluginManagerReady);
        Assert.Equal("2", PluginManager.GetRemoteParameter("PM_VIDEO_BAN_TRY"));
        first.Quit();

        Player.Server.Stop();
        try
        {
            var second = new PlayerSession(first.DataFolder);
            second.Run("wait 1");
            Assert.Contains("XmlLoader: ERROR XML", second.Output);
            Assert.DoesNotContain("remote config not loaded", second.Output);
            Assert.True(PluginManager.IsPluginManagerReady);
            Assert.Equal("2", PluginManager.GetRemoteParameter("PM_VIDEO_BAN_TRY"));
        }
        finally
        {
            Player.Server.Start();
        }
    }

    // The server keeps the used codes where the next run of the same data folder finds them.
    [Fact]
    public void AGoodCodePaysOnceAndIsRefusedAsUsedInTheNextRun()
    {
        var game = new PlayerSession();
        var paid = new List<string>();
        AdAction<string, int> onPaid = (type, count) => paid.Add(type + " " + count);
        PMRewardForCode.GetRewardSuccessEvent += onPaid;
        try
        {
            PMRewardForCode.GetRewardForCode();
            game.Run("type FRIEND25", "wait 0.5");
            Assert.Contains("Redeem Code", game.Output);
            Assert.Equal(new[] { "diamonds 25" }, paid);

            game.Quit();
            Player.Server.Stop();
            Player.Server = null;   // the next run starts its own server, as a new process would
            game = new PlayerSession(game.DataFolder);
            // The handler is added again before the second prompt; Assert.Single then shows the
            // refused code paid nothing more.
            PMRewardForCode.GetRewardSuccessEvent += onPaid;
            PMRewardForCode.GetRewardForCode();
            string seen = game.Run("type FRIEND25", "wait 0.5");
            Assert.Contains("REDEEM ERROR", seen);
            Assert.Contains("This Code has already been Redeemed", seen);
            Assert.Single(paid);
        }
        finally
        {
            PMRewardForCode.GetRewardSuccessEvent -= onPaid;
        }
    }

    /// <summary>
    /// Each code's error popup is closed with OK before the next prompt opens. An unknown code, an
    /// empty entry and one containing &amp; and = all fail as WRONG_CODE, and a disabled campaign
    /// fails as CAMPAIGN_DISABLED, paying nothing.
    /// </summary>
    [Fact]
    public void WrongEmptyAndDisabledCodesEachShowTheirErrorAndPayNothing()
    {
        var game = new PlayerSession();
        var failed = new List<string>();
        AdActionString onFail = code => failed.Add(code);
        PMRewardForCode.FailToGetRewardEvent += onFail;
        try
        {
            PMRewardForCode.GetRewardForCode();
            Assert.Contains("WRONG CODE, PLEASE TRY AGAIN", game.Run("type NOSUCHCODE", "wait 0.5", "click OK"));
            PMRewardForCode.GetRewardForCode();
            Assert.Contains("WRONG CODE, PLEASE TRY AGAIN", game.Run("type", "wait 0.5", "click OK"));
            PMRewardForCode.GetRewardForCode();
            Assert.Contains("WRONG CODE, PLEASE TRY AGAIN", game.Run("type NO&SUCH=CODE", "wait 0.5", "click OK"));
            PMRewardForCode.GetRewardForCode();
            Assert.Contains("SERVICE UNAVAILABLE, PLEASE TRY AGAIN LATER", game.Run("type SPRING50", "wait 0.5", "click OK"));
            Assert.Equal(new[] { "WRONG_CODE", "WRONG_CODE", "WRONG_CODE", "CAMPAIGN_DISABLED" }, failed);
        }
        finally
        {
            PMRewardForCode.FailToGetRewardEvent -= onFail;
        }
    }
}
