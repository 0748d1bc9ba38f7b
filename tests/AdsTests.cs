using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// Ads and cross promotion through the plugin manager, its ad sequences and the real providers.
public class AdsTests
{
    static int Count(string text, string part) => Regex.Matches(text, Regex.Escape(part)).Count;

    // The tags the providers report their cache results under, which the plugin manager bans and unbans.
    static HashSet<string> CacheTags()
    {
        var tags = new HashSet<string>();
        foreach (var provider in UnityEngine.Object.FindObjectsOfType<UnityEngine.MonoBehaviour>())
        {
            if (provider is IInterstitialTracking inter) inter.InterstitialCachedSuccessfulEvent += t => tags.Add(t);
            if (provider is IVideoTracking video) video.VideoCachedSuccessfulEvent += t => tags.Add(t);
        }
        return tags;
    }

    // Each diamonds-for-a-video press asks PluginsBinding for a video; the manager takes the next network of
    // the MENU sequence that has one, the provider shows it and its reward reaches the game. Wrappers (DFP over
    // AdMob, CP over Chartboost, BelteVia's second slot) report through their own tags.
    [Fact]
    public void RewardedVideosComeFromEveryNetworkOfTheSequenceInTurn()
    {
        var game = new PlayerSession();
        game.Run("wait 4", "click DiamondShop", "wait 1");
        HashSet<string> tags = CacheTags();
        // A listener of the reward that asks AdColony for its next video gets a request sent.
        var adColony = UnityEngine.Object.FindObjectOfType<AdColonyProvider>();
        int requests = 0, requestsFromReward = 0;
        adColony.GetVideoRequestEvent += (tag, variant) => requests++;
        adColony.VideoWatchedWithSuccessEvent += points => { int before = requests; adColony.CacheVideo("MENU"); requestsFromReward += requests - before; };
        string seen = game.Run(Enumerable.Range(0, 14).SelectMany(i => new[] { "click DiamondsForVideo", "wait 2.5" }).Append("look").ToArray());
        string[] order = { "AM", "AL", "AC", "AS", "DFP", "FL", "LB", "VU", "CB", "CP", "FAN", "SS", "BV", "BV2" };
        string shown = string.Join(" ", Regex.Matches(seen, @"shows video of (\w+) for PM_VIDEO_SEQ_MENU").Select(m => m.Groups[1].Value));
        Assert.Equal(string.Join(" ", order), shown);
        Assert.Equal(14, Count(seen, "VideoWatchedWithSuccess addDiamonds"));
        Assert.Contains("[ads] beltevia shows video standin_video_2", seen);
        Assert.Contains("text Diamonds: 140", seen);
        Assert.Contains("FAN", tags);
        Assert.Equal(1, requestsFromReward);
        Assert.True(adColony.IsVideoAvailable());
    }

    // The game-over ad is asked for every _GAME_END_GAME_AD_INTERVAL (2) attempts, as GameManager asks at each
    // game over; each time the next cached provider of the GAMEOVER_AD sequence shows its interstitial.
    [Fact]
    public void GameOverInterstitialsComeEverySecondAttemptFromTheSequence()
    {
        var game = new PlayerSession();
        game.Run("wait 4");
        HashSet<string> tags = CacheTags();
        // Inside a cached report the provider already holds the ad, so a listener could show it there.
        var appLovin = UnityEngine.Object.FindObjectOfType<AndroidAppLovinProvider>();
        var aerServ = UnityEngine.Object.FindObjectOfType<AerServProvider>();
        var cachedInReport = new List<bool>();
        appLovin.InterstitialCachedSuccessfulEvent += tag => cachedInReport.Add(appLovin.IsInterstitialCached());
        aerServ.InterstitialCachedSuccessfulEvent += tag => cachedInReport.Add(aerServ.IsCached);
        string seen = "";
        for (int i = 0; i < 28; i++)
        {
            PluginsBinding.Instance.ShowGameEndAd(0.5f);
            seen += game.Run("wait 2.5");
        }
        seen += game.Run("look");
        string all = game.Output;
        Assert.Equal(14, Count(all, "ShowGameEndAd: True"));
        Assert.Equal(14, Count(all, "ShowGameEndAd: False"));
        foreach (string tag in new[] { "AM", "AS", "DFP", "AL", "LB", "CB", "FAN", "AZ", "MM" })
            Assert.Contains("[PM] shows interstitial of " + tag + " for PM_INTER_SEQ_GAMEOVER_AD", all);
        Assert.Superset(new HashSet<string> { "AM", "FAN", "MM" }, tags);
        Assert.NotEmpty(cachedInReport);
        Assert.DoesNotContain(false, cachedInReport);
        // Leaving the app and coming back after the ads (MM's among them) raises no error; only the first pause
        // after MM's ad is the ad's own.
        int falseBacks = 0;
        UnityEngine.Object.FindObjectOfType<AndroidMdotMProvider>().FalseBackFromBackgroundEvent += () => falseBacks++;
        Assert.DoesNotContain("NullReferenceException", game.Run("pause", "resume", "wait 0.5", "pause", "resume"));
        Assert.Equal(1, falseBacks);
    }

    // The ads that stay open until answered: the native ad (closed by its button, then by the back key), the
    // link popup (its link opened) and the rate-this-app popup; each answer ends the ad, so the next one can show.
    [Fact]
    public void NativeLinkAndRateAdsStayUntilAnsweredThenTheSequenceGoesOn()
    {
        var game = new PlayerSession();
        game.Run("wait 4");
        var answers = new System.Collections.Generic.Queue<string>(new[] { "click Close", "key Escape" });
        int answered = 0;
        for (int i = 0; i < 40 && answered < 4; i++)
        {
            int from = game.Output.Length;
            PluginManager.CacheAdWithVariant("GAMEOVER_AD");
            PluginManager.ShowCachedAdWithVariant("GAMEOVER_AD");
            game.Run("wait 1.5");
            Match shown = Regex.Match(game.Output.Substring(from), @"shows interstitial of (NA|LP|RTA) ");
            if (!shown.Success) continue;
            string tag = shown.Groups[1].Value;
            if (tag == "NA" && answers.Count == 0) continue;
            game.Run(tag == "NA" ? answers.Dequeue() : tag == "LP" ? "click Get it now!" : "click 4 stars", "wait 0.5");
            answered++;
        }
        string all = game.Output;
        Assert.Equal(4, answered);
        Assert.Equal(2, Count(all, "[PM] shows interstitial of NA for"));
        Assert.Contains("market://details?id=com.standin.ballhop2", all);
        Assert.Contains("[PM] shows interstitial of RTA for", all);
        Assert.Contains("[PM] shows interstitial of EA for", all);
    }

    // The sequence flags: an entry's '&' alternative shows when its own network has no interstitial, a '%'
    // entry is used only at its chance (AL at 1 %), '$' shows the network's more games, '@' takes the entry's
    // location to a network that has locations.
    [Fact]
    public void SequenceFlagsGiveAlternativesChancesMoreGamesAndLocations()
    {
        var game = new PlayerSession();
        game.Run("wait 4");
        PluginManager.RefreshConfig(new Dictionary<string, string> { { "PM_INTER_SEQ_FLAGS", "VU&AM;AL%1;EB$" }, { "PM_INTER_SEQ_CB", "CB@Level" } });
        PluginManager.CacheAdWithVariant("FLAGS");
        game.Run("wait 1");
        int moreGamesEnded = 0;
        UnityEngine.Object.FindObjectOfType<AndroidEverbadgeProvider>().EndOfMoreGamesEvent += () => moreGamesEnded++;
        for (int i = 0; i < 2; i++)
        {
            PluginManager.ShowCachedAdWithVariant("FLAGS");
            game.Run("wait 2");
        }
        Assert.True(PluginManager.ShowMoreGames("CB"));
        string seen = game.Run("wait 1");
        Assert.Contains("[PM] shows interstitial of AM for PM_INTER_SEQ_FLAGS", game.Output);
        Assert.DoesNotContain("of AL for PM_INTER_SEQ_FLAGS", game.Output);
        Assert.Contains("[device] open URL http://android.gamesandapps.com/standin-everbadge", game.Output);
        Assert.Equal(1, moreGamesEnded);
        Assert.Contains("[ads] chartboost shows moreapps Level", seen);
    }

    // The banner controller shows the banner sequence's next banner while the menus are up and hides it while a
    // level is played; hidden and shown again, the banner comes from each provider in turn, the interactive icons
    // (II, with their cross-promotion picks) last.
    [Fact]
    public void BannersShowAtTheMenusHideInALevelAndComeFromEachProvider()
    {
        var game = new PlayerSession();
        game.Run("wait 4");
        Assert.Contains("[ads] admob shows banner", game.Output);
        Assert.Contains("[ads] admob hides banner", game.Run("tap", "wait 4"));
        Assert.Contains("[PM] shows banner of AS", game.Run("click Menu", "wait 1"));
        for (int i = 0; i < 7; i++)
        {
            Assert.True(PluginManager.HideBanner(), "hide " + i);
            Assert.True(PluginManager.ShowBanner("MENU", BannerPosition.bottom_center), "banner " + i);
            game.Run("wait 1");
        }
        Assert.Contains("[PM] shows banner of II", game.Output);
        // A second show takes the Amazon banner down; the next one shows it again.
        var amazon = UnityEngine.Object.FindObjectOfType<AmazonAdsProvider>();
        amazon.HideBanner();
        Assert.Equal(new[] { true, false, true }, new[] { amazon.ShowBanner(BannerPosition.bottom_center), amazon.ShowBanner(BannerPosition.bottom_center), amazon.ShowBanner(BannerPosition.bottom_center) });
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<PMInteractiveIconController>().app);
    }

    // A variant with no more-games network opens the house More Games window with the config's games: icons
    // loaded from the server in priority order, this game itself (installed) left out, the banner shown; an icon
    // opens its store page; the window closes by its button and, opened again (pictures and display counts kept by
    // PMResourcesManager and PMActivityTracker), by the back key, which then reaches the game no more.
    [Fact]
    public void MoreGamesWindowShowsTheConfigsGamesAndClosesByButtonAndBackKey()
    {
        var game = new PlayerSession();
        game.Run("wait 4");
        Assert.True(PluginManager.ShowMoreGames("WINDOW"));
        string seen = game.Run("wait 1", "look");
        var window = PM.MoreGames.ValvitixMoreGamesWindowManager.Instance;
        Assert.True(window.AMMoreGamecCanvas.enabled);
        Assert.Contains("text AppName: Ball Hop 2\ntext AppName: Beat Run\n", seen.Replace("\r", ""));
        Assert.DoesNotContain("text AppName: Ball Hop\n", seen.Replace("\r", ""));
        Assert.True(window.banner.isSetUp);
        seen = game.Run("click AppPortrait(Clone)", "click Close", "look");
        Assert.Contains("[device] open URL market://details?id=com.standin.ballhop2", seen);
        Assert.DoesNotContain("text AppName:", seen);
        Assert.False(window.gameObject.activeSelf);
        PluginManager.ShowMoreGames("WINDOW");
        Assert.Contains("text AppName: Beat Run", game.Run("wait 1", "look"));
        Assert.Equal(2, PMActivityTracker.CheckImpressionCount("com.standin.beatrun", PMImpressionType.more_games_icon));
        seen = game.Run("key Escape", "look");
        Assert.DoesNotContain("text AppName:", seen);
        Assert.Contains("boards: levelSelect", seen);
        Assert.False(window.gameObject.activeSelf);
    }

    // The campaign that the config's PM_CP_ADS_CAMPAIGN points at picks the next app (this game, installed, never),
    // the app with a video, a banner and a screen ad; the device's cross-promo video callbacks raise their events;
    // the house banners show their numbered graphics and the close button closes the full-screen one; an interactive
    // icon's tap opens its app.
    [Fact]
    public void CrossPromoCampaignPicksAppsAndItsVideoBannerAndIconsWork()
    {
        var game = new PlayerSession();
        game.Run("wait 4");
        PMCrossPromoCampaign campaign = PMInteractiveIconsManager.Campaign;
        Assert.Equal("com.standin.ballhop2", campaign.GetNextCrossPromo().appId);
        PMCrossPromoApplication video = campaign.GetNextCrossPromoWithVideo();
        Assert.Equal("com.standin.beatrun", video.appId);
        Assert.Equal(0.5f, video.videoAds[0].chance);
        Assert.EndsWith("files/cp_banner_ballhop2.png", campaign.GetNextCrossPromoWithBanner().banners[0].link);
        Assert.EndsWith("files/cp_screen_beatrun.png", campaign.GetNextCrossPromoWithScreenAd().screenAds[0].link);

        int videoEvents = 0;
        CrossPromoAdsManager videoManager = UnityEngine.Object.FindObjectOfType<CrossPromoAdsManager>();
        videoManager.CrossPromoAdsManagerVideoSuccessEvent += () => videoEvents++;
        videoManager.CrossPromoAdsManagerVideoCloseEvent += () => videoEvents++;
        com.unity3d.player.UnityPlayer.UnitySendMessage("CrossPromoAdsManager", "VideoSuccess", "");
        com.unity3d.player.UnityPlayer.UnitySendMessage("CrossPromoAdsManager", "VideoClose", "");
        Assert.Equal(2, videoEvents);

        ValvitixBanner house = ValvitixBanner.Instance;
        house.ShowFullScreen();
        Assert.True(house.ValvitixFullScreenBanner.activeSelf);
        Assert.Equal("FullScreen_1", house.ValvitixFullScreenBanner.GetComponent<UnityEngine.Renderer>().material.mainTexture.name);
        foreach (string name in new[] { "Banner_1", "Banner_2" })
        {
            house.ShowSmallBanner();
            Assert.True(house.ValvitixSmallBanner.activeInHierarchy);
            Assert.Equal(name, house.ValvitixSmallBanner.GetComponent<UnityEngine.Renderer>().material.mainTexture.name);
        }
        house.ShowFullScreen();
        int closed = 0;
        ValvitixBanner.Instance.EndOfFullscreenAdEvent += () => closed++;
        game.Run("tap 970 1825");
        Assert.Equal(1, closed);
        Assert.False(ValvitixBanner.Instance.ValvitixFullScreenBanner.activeSelf);

        UnityEngine.Object.FindObjectOfType<InteractiveIconsProvider>().ShowBanner(BannerPosition.bottom_center);
        string seen = game.Run("wait 0.5", "tap 540 94");
        Assert.Contains("[device] open URL market://details?id=com.standin.ballhop2", seen);
        UnityEngine.Object.FindObjectOfType<InteractiveIconsProvider>().HideBanner();
        game.Run("wait 0.5");
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<PMInteractiveIconController>());
    }
}
