using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The menus and the meta game, driven by the player's commands.
public class MenuTests
{
    static GameObject Find(string path) => GameObject.Find(path);

    // Each launch counts a session (the day's first launch also sends the retention day and restarts the count).
    [Fact]
    public void EachLaunchWithTheSameDataCountsASession()
    {
        var first = new PlayerSession();
        string seen = first.Run("wait 3", "look");
        first.Quit();
        Assert.Contains("eventId=Retention value=0", first.Output);
        Assert.Contains("boards: levelSelect", seen);
        var second = new PlayerSession(first.DataFolder);
        second.Run("wait 3");
        second.Quit();
        var third = new PlayerSession(first.DataFolder);
        third.Run("wait 3");
        Assert.Contains("eventId=Session value=2", third.Output);
        Assert.DoesNotContain("eventId=Retention", third.Output);
        Assert.Equal(2, GameDataManager.GetInt(GameDataManager.PrefsType.SessionNumber));
    }

    // Each menu board opens from its button and closes by its Back button or the back key.
    [Fact]
    public void BoardsOpenFromTheirButtonsAndCloseByBackAndTheBackKey()
    {
        var game = new PlayerSession();
        game.Run("wait 2");
        foreach (string button in new[] { "Settings", "Shop", "Missions", "Energy", "DiamondShop" })
        {
            game.Run("click " + button, "wait 1");
            Assert.NotEqual(BoardManager.Board.levelSelect, BoardManager.Instance.currentBoard);
            Assert.Equal(2, BoardManager.Instance.lastBoards.Count);
            game.Run(button == "Shop" ? "click Back" : "key Escape", "wait 1.2");
            Assert.Equal(BoardManager.Board.levelSelect, BoardManager.Instance.currentBoard);
        }
        // Settings -> languages keeps settings shown under it; back returns to settings, then to the level select.
        game.Run("click Settings", "wait 1", "click Languages", "wait 1");
        Assert.Contains("boards: settings, languages", game.Run("look"));
        game.Run("key Escape", "wait 1.2");
        Assert.Equal(BoardManager.Board.settings, BoardManager.Instance.currentBoard);
        game.Run("click Back", "wait 1.2");
        // The back key on the level select asks to quit; No returns.
        game.Run("key Escape", "wait 1");
        Assert.Equal(BoardManager.Board.exit, BoardManager.Instance.currentBoard);
        game.Run("click No", "wait 1");
        Assert.Equal(BoardManager.Board.levelSelect, BoardManager.Instance.currentBoard);
    }

    // Saved progress, crowns and combo show on the level select; swipes and buttons browse, locks show, the
    // preview music follows the level.
    [Fact]
    public void TheLevelSelectShowsSavedProgressAndBrowsesLevels()
    {
        var setup = new PlayerSession();
        setup.Run("wait 1");
        GameDataManager.Instance.SetIntPerLevelPrefs(GameDataManager.PrefsType.progress, "_ocean", 100);
        GameDataManager.Instance.SetIntPerLevelPrefs(GameDataManager.PrefsType.crowns, "_ocean", 2);
        GameDataManager.Instance.SetIntPerLevelPrefs(GameDataManager.PrefsType.maxCombo, "_ocean", 15);
        setup.Quit();

        var game = new PlayerSession(setup.DataFolder);
        string seen = game.Run("wait 2", "look");
        Assert.Contains("text TextProgress: 100%", seen);
        Assert.Contains("text MaxComboTxt: Combo x 15", seen);
        Transform stats = Find("Level0").transform.Find("levelStats");
        Assert.True(stats.Find("Crown1enabled").GetComponent<Image>().enabled);
        Assert.False(stats.Find("Crown2enabled").GetComponent<Image>().enabled);
        Assert.Equal("level0preview", PreviewClip());

        seen = game.Run("swipe 900 1000 200 1000", "wait 1", "look");
        Assert.Contains("text TextLevelName: Island", seen);
        Assert.Equal("level1preview", PreviewClip());
        // Ocean done opens Castle too (two levels past the completed count); Desert stays locked.
        seen = game.Run("click NextLevel", "wait 1", "look");
        Assert.Contains("text TextLevelName: Castle", seen);
        Assert.DoesNotContain("text Locked:", seen);
        seen = game.Run("click NextLevel", "wait 1", "look");
        Assert.Contains("text TextLevelName: Desert", seen);
        Assert.Contains("text Locked: LOCKED", seen);
        seen = game.Run("click PreviousLevel", "wait 1", "click PreviousLevel", "wait 1", "swipe 200 1000 900 1000", "wait 1", "look");
        Assert.Contains("text TextLevelName: Ocean", seen);
        Assert.DoesNotContain("text Locked:", seen);
    }

    static string PreviewClip()
    {
        var sources = LevelSelectBoardController.Instance.GetComponents<AudioSource>();
        return sources[0].clip != null ? sources[0].clip.name : null;
    }

    // A pack purchase reaches billing, which answers unpaid, and the game says so in a dialog that the back key
    // closes; a video pays 10 diamonds.
    [Fact]
    public void DiamondPacksFailUnpaidAndAVideoPaysDiamonds()
    {
        var game = new PlayerSession();
        string seen = game.Run("wait 6", "click DiamondShop", "wait 1", "click SmallPack", "wait 1");
        Assert.Contains("[billing] amazon purchase com.standin.ballhop.smalldiamonds: FAILED (not paid)", seen);
        Assert.Contains("[dialog] popup \"Purchase Failed\"", seen);
        seen = game.Run("key Escape", "look");   // the back key closes the dialog that covers the game, not the board
        Assert.Contains("boards: diamondShop (current diamondShop)", seen);
        Assert.DoesNotContain("a dialog is open", seen);
        seen = game.Run("click DiamondsForVideo", "wait 3", "look");
        Assert.Contains("[ads] admob shows video", seen);
        Assert.Contains("text Diamonds: 10", seen);
    }

    // A locked level opens for one game after a video.
    [Fact]
    public void ALockedLevelUnlocksForOneGameByVideo()
    {
        var game = new PlayerSession();
        string seen = game.Run("wait 6", "click NextLevel", "wait 1", "click NextLevel", "wait 1.5", "click UnlockByVideo", "wait 3", "look");
        Assert.Contains("[ads] admob shows video", seen);
        Assert.Contains("text TemporaryUnlocked: Unlocked for one game", seen);
        Assert.True(GameDataManager.Instance.IsLevelUnlockedTemporary(2));
    }

    // The tutorial shows once something is affordable, then the shop: browse by buttons and drag, buy with
    // diamonds (too few opens the diamond shop), the bought item is equipped, a hat can be taken off and put on.
    [Fact]
    public void TheShopSellsEquipsAndSendsThePoorToTheDiamondShop()
    {
        var game = new PlayerSession();
        game.Run("wait 2");
        MissionsManager.Instance.missionBoardController.Diamonds = 700;
        string seen = game.Run("click Settings", "wait 1", "key Escape", "wait 2.5", "look");
        Assert.Contains("text BallsTutorial: You can afford new balls!", seen);
        seen = game.Run("click OK", "wait 1", "click Right", "wait 1", "look");
        Assert.Equal(BoardManager.Board.shop, BoardManager.Instance.currentBoard);
        Assert.Contains("text ObjectName: Stripped Ball", seen);
        Assert.Contains("text ObjectPrice: 300", seen);
        seen = game.Run("click Unlock", "wait 2", "look");
        Assert.Contains("text Diamonds: 400", seen);
        Assert.Equal(1, GameDataManager.PlayerPrefsGetInt("equippedBallID"));
        Assert.Contains("text ObjectName: Basket Ball", game.Run("swipe 900 800 300 800", "wait 1", "look"));

        seen = game.Run("click Hats", "wait 1", "click Right", "wait 1", "look");
        Assert.Contains("text ObjectName: Baseball Cap", seen);
        Assert.Contains("text ObjectPrice: 1,500", seen);
        game.Run("click Unlock", "wait 1");
        Assert.Equal(BoardManager.Board.diamondShop, BoardManager.Instance.currentBoard);
        MissionsManager.Instance.missionBoardController.Diamonds = 1600;
        seen = game.Run("click Back", "wait 1.2", "click Unlock", "wait 4", "look");
        Assert.Contains("text Diamonds: 100", seen);
        Assert.Equal(1, GameDataManager.PlayerPrefsGetInt("equippedHatID"));
        game.Run("click Unequip", "wait 1");
        Assert.Equal(0, GameDataManager.PlayerPrefsGetInt("equippedHatID"));
        game.Run("click Equip", "wait 1");
        Assert.Equal(1, GameDataManager.PlayerPrefsGetInt("equippedHatID"));

        // Back on the level select the tutorial does not come again, and the shop badge counts the nine balls
        // not yet owned that 1,300 diamonds buy.
        MissionsManager.Instance.missionBoardController.Diamonds = 1300;
        seen = game.Run("click Back", "wait 2.5", "look");
        Assert.Equal(BoardManager.Board.levelSelect, BoardManager.Instance.currentBoard);
        Assert.Contains("text Count: 9", seen);
    }

    // A mission set is drawn and saved, play counts it, collect pays diamonds and XP, a video skips one.
    [Fact]
    public void MissionsAreDrawnCountedCollectedAndSkipped()
    {
        var game = new PlayerSession();
        game.Run("wait 6");
        Assert.Equal(4, MissionsManager.Instance.currentActiveMissions.Count(m => m != null));
        Assert.NotEqual("", GameDataManager.GetString(GameDataManager.PrefsType.missionsData));
        // Counted as play counts them (PerfectTimeMarker2 the taps, PlayerMovingTowards the moves).
        var counters = new (string, MissionsManager.CounterType)[] { ("perfect", MissionsManager.CounterType.tapPerfect),
            ("bad", MissionsManager.CounterType.tabBad), ("medium", MissionsManager.CounterType.tapGood), ("turns", MissionsManager.CounterType.turn),
            ("tiles", MissionsManager.CounterType.brick), ("jumps", MissionsManager.CounterType.jump), ("teleports", MissionsManager.CounterType.teleport) };
        var done = MissionsManager.Instance.currentActiveMissions.First(m => counters.Any(c => m.GetDescription().Contains(c.Item1)));
        var counter = counters.First(c => done.GetDescription().Contains(c.Item1)).Item2;
        for (int i = 0; i < done.triggerValue; i++) MissionsManager.Instance.AddMissionCounter(counter);
        Assert.True(done.isDone);
        game.Run("click Missions", "wait 1", "click Collect", "wait 1");
        Assert.True(done.isCollected);
        Assert.Equal(done.reward, MissionsManager.Instance.missionBoardController.Diamonds);
        string seen = game.Run("click Skip", "wait 3", "look");
        Assert.Contains("[ads] admob shows video", seen);
        Assert.Contains("text Progress: Skipped", seen);
        // Collecting the last two saves the board: after a relaunch the same set is shown and nothing pays again.
        foreach (var m in MissionsManager.Instance.currentActiveMissions) m.isDone = true;
        MissionsManager.Instance.SaveMissionsData();
        game.Run("click Collect", "wait 1", "click Collect", "wait 1");
        int diamonds = MissionsManager.Instance.missionBoardController.Diamonds;
        string set = string.Join("|", MissionsManager.Instance.currentActiveMissions.Select(m => m.GetDescription()));
        game.Quit();
        game = new PlayerSession(game.DataFolder);
        game.Run("wait 3", "click Missions", "wait 1", "click Collect", "wait 1");
        Assert.Equal(set, string.Join("|", MissionsManager.Instance.currentActiveMissions.Select(m => m.GetDescription())));
        Assert.Equal(diamonds, MissionsManager.Instance.missionBoardController.Diamonds);
    }

    // The MISSIONS button's badge on the results board shows the uncollected mission, the level and the countdown.
    [Fact]
    public void TheMissionsBadgeShowsUncollectedLevelAndCountdown()
    {
        var game = new PlayerSession();
        game.Run("wait 3");
        game.Run(OceanWin);
        string seen = game.Run("look");
        Assert.Contains("text Text: MISSIONS\ntext Count: 1\ntext Level: LVL <color=#ffff00ff>1</color>\n", seen);
        Assert.Matches(@"text Time: \d\d:\d\d", seen);
    }

    // The switches are saved and shown after a relaunch; Play Games logs in and out; the leaderboard
    // and the achievements show; the settings board reached by BACK from HINTS asks the four-finger question.
    [Fact]
    public void SettingsAreSavedAndPlayGamesServesTheMenu()
    {
        var game = new PlayerSession();
        game.Run("wait 2", "click Settings", "wait 1", "click Sounds", "click Music");
        Assert.False(SoundManager.Instance.music_on);
        Assert.Contains("text Text: log out", game.Run("click PlayGames", "wait 1", "look"));
        Assert.Contains("text Text: log in", game.Run("click PlayGames", "wait 1", "look"));
        game.Quit();
        game = new PlayerSession(game.DataFolder);
        string seen = game.Run("wait 2", "click Settings", "wait 1", "look");
        Assert.Contains("text Text: SOUNDS: OFF", seen);
        Assert.Contains("text Text: MUSIC: OFF", seen);
        seen = game.Run("click Back", "wait 1.2", "click Leaderboard", "wait 0.5", "click Achievements", "wait 0.5");
        Assert.Contains("[playgames] shows leaderboard", seen);
        Assert.Contains("[playgames] shows achievements", seen);
        seen = game.Run("click Settings", "wait 1", "click Hints", "wait 1", "click Back", "wait 1", "hold 4 4", "look");
        Assert.Contains("text Message: Clear all saved data?", seen);
    }

    // The winning taps on Ocean, from the level select.
    static readonly string[] OceanWin = { "tap 540 900", "wait 2.43", "tap", "wait 1.88", "tap", "wait 1.88", "tap", "wait 4.38", "tap", "wait 2.38", "tap", "wait 8" };

    static void SaveAfterQuit(System.Action write)
    {
        write();
        PlayerPrefs.Save();
    }

    // Once the saved deadline has passed, a relaunch draws a new set; played missions and a skipped one
    // open the chest, whose XP with the collected missions' raises the player level, reported to the leaderboard.
    [Fact]
    public void TheTimerBringsANewSetWhoseChestRaisesThePlayerLevel()
    {
        var first = new PlayerSession();
        first.Run("wait 3");
        first.Run(OceanWin);
        first.Quit();
        int now = (int)System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        SaveAfterQuit(() => GameDataManager.SetInt(GameDataManager.PrefsType.nextMissionsChangeTime, now - 60));

        var game = new PlayerSession(first.DataFolder);
        string seen = game.Run("wait 3", "click Leaderboard", "wait 0.5", "click Missions", "wait 1", "look");
        Assert.Contains("text Description: Get 3 crowns in \"Ocean\"", seen);
        Assert.Contains("text Description: Make a combo 0 in \"Island\"", seen);
        Assert.DoesNotContain("Travel 300 tiles", seen);
        Assert.True(GameDataManager.GetInt(GameDataManager.PrefsType.nextMissionsChangeTime) > now);
        // One tap on Island (after its tutorial board) makes its combo; winning Ocean gets its crowns and the perfect taps; a video skips the fourth.
        game.Run("key Escape", "wait 1.2", "swipe 900 1000 200 1000", "wait 1", "tap 540 900", "click Back", "wait 2.43", "tap", "wait 8", "click Menu", "wait 1.5", "swipe 200 1000 900 1000", "wait 1");
        game.Run(OceanWin);
        seen = game.Run("click Missions", "wait 1", "click Skip", "wait 3", "look");
        Assert.Equal(4, MissionsManager.Instance.DoneMissionsCount);
        Assert.Contains("text Text: OPEN CHEST", seen);
        seen = game.Run("click OpenChest", "wait 6");
        Assert.False(MissionsManager.Instance.WaitingForOpenChest);
        Assert.Equal(2, MissionsManager.Instance.PlayerLevel);
        Assert.Contains("[playgames] ReportScore CgkIstandin_leaderboard_level 2", seen);
    }

    // A language chosen on the languages board is saved, its marker lights (LanguageChanged) and the shown
    // texts change to it.
    [Fact]
    public void AChosenLanguageIsSavedAndAnnounced()
    {
        var game = new PlayerSession();
        game.Run("wait 2", "click Settings", "wait 1", "click Languages", "wait 1", "click Polish", "wait 0.5");
        Assert.True(Find("Polish").transform.Find("LangEnabled").GetComponent<Image>().enabled);
        Assert.False(Find("English").transform.Find("LangEnabled").GetComponent<Image>().enabled);
        Assert.Contains("text Text: DŹWIĘKI: WŁ.", game.Run("key Escape", "wait 1.2", "look"));
        game.Quit();
        game = new PlayerSession(game.DataFolder);
        game.Run("wait 1");
        Assert.Equal("Polish", PlayerPrefs.GetString("usedLanguage"));
    }

    // With three other levels done, winning Ocean asks for a rating once; Yes opens the store page.
    [Fact]
    public void TheRatePromptShowsOnceWhenDueAndYesOpensTheStore()
    {
        var setup = new PlayerSession();
        setup.Run("wait 1");
        setup.Quit();
        SaveAfterQuit(() =>
        {
            foreach (string level in new[] { "_island", "_castle", "_desert" })
                GameDataManager.Instance.SetIntPerLevelPrefs(GameDataManager.PrefsType.progress, level, 100);
        });
        var game = new PlayerSession(setup.DataFolder);
        game.Run("wait 3");
        game.Run(OceanWin);
        Assert.Equal(BoardManager.Board.rateMe, BoardManager.Instance.currentBoard);
        Assert.Contains("[device] open URL amzn://apps/android?p=com.standin.ballhop", game.Run("click Yes", "wait 1"));
        Assert.Equal(BoardManager.Board.gameOver, BoardManager.Instance.currentBoard);
        game.Run("click Menu", "wait 1.5");
        game.Run(OceanWin);
        Assert.Equal(BoardManager.Board.gameOver, BoardManager.Instance.currentBoard);
    }

    // A win reports its level and crown achievements, the last level done all levels, a level-up to 10 its own.
    [Fact]
    public void WinsAllLevelsAndLevelUpsUnlockAchievements()
    {
        var setup = new PlayerSession();
        setup.Run("wait 1");
        setup.Quit();
        SaveAfterQuit(() =>
        {
            foreach (string level in new[] { "_island", "_castle", "_desert", "_lava", "_winter", "_cave" })
                GameDataManager.Instance.SetIntPerLevelPrefs(GameDataManager.PrefsType.progress, level, 100);
            GameDataManager.SetInt(GameDataManager.PrefsType.playerLevel, 9);
            GameDataManager.SetInt(GameDataManager.PrefsType.exp, 3500);
        });
        var game = new PlayerSession(setup.DataFolder);
        string seen = game.Run("wait 2", "click Leaderboard", "wait 0.5");
        seen += game.Run(OceanWin);
        Assert.Contains("[playgames] achievement CgkIstandin_achi_01 unlocked", seen);
        // The win made the Ocean combo mission; its 100 XP fills level 9.
        seen = game.Run("click No", "wait 1", "click Missions", "wait 1", "click Collect", "wait 3");
        Assert.Equal(10, MissionsManager.Instance.PlayerLevel);
        Assert.Contains("[playgames] achievement CgkIstandin_achi_10 unlocked", seen);
        seen = game.Run("key Escape", "wait 1.2", "click Menu", "wait 1.5", "click Achievements", "wait 0.5");
        Assert.Matches(@"shows achievements.*(?=.*CgkIstandin_achi_02=100%)(?=.*CgkIstandin_achi_12=100%)", seen);
    }
}
