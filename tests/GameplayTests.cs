/*
 * Plays the Ocean level through PlayerSession with scripted waits and taps. It checks the ball and
 * camera, tap rating, results, pause and menu flow, scene changes, hard and dark modes, and
 * diamond payouts. StartOcean starts the level from the level select, and OceanTaps then taps on
 * each beat, so Seq(StartOcean, OceanTaps) is a perfect run to the finish. Tests take prefixes of
 * OceanTaps to stop partway, and they read the lines the session returns, its 'look' board dumps
 * and the game's singletons.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// A level started from the level select and played with taps, as the player plays it.
// Ocean's taps (seconds after the start): turn 1.5, turn 3.5, jump 5.5, teleport 10.0, turn 12.5; the finish ~14.5.
public class GameplayTests
{
    /// <summary>
    /// After 3 s at the level select, a tap at the screen centre starts Ocean, and 1.05 s more
    /// reaches the point from which OceanTaps' waits count.
    /// </summary>
    static readonly string[] StartOcean = { "wait 3", "tap 540 900", "wait 1.05" };
    /// <summary>
    /// Each wait is 0.12 s short of the gap before its tap in the class comment: 1.38 for 1.5 s,
    /// 1.88 for each 2 s gap, 4.38 for 4.5 s and 2.38 for 2.5 s.
    /// </summary>
    static readonly string[] OceanTaps = { "wait 1.38", "tap", "wait 1.88", "tap", "wait 1.88", "tap", "wait 4.38", "tap", "wait 2.38", "tap" };

    /// <summary>
    /// Flattens several step lists into one list, so a whole run goes through one Run call.
    /// </summary>
    static string[] Seq(params string[][] parts) => parts.SelectMany(p => p).ToArray();

    /// <summary>
    /// The text is escaped, so it is counted literally and not as a pattern.
    /// </summary>
    static int Count(string text, string what) => Regex.Matches(text, Regex.Escape(what)).Count;

    [Fact]
    public void ATapOnTheLevelSelectLoadsTheLevelAndStartsTheBeatWithTheBallOnTheFirstBrick()
    {
        var game = new PlayerSession();
        string seen = game.Run(StartOcean);
        var ball = PlayerMovingTowards.Instance;
        Assert.Contains("PlayerMovingTowards.HandleGameStart", seen);
        Assert.Contains("level_name=Ocean", seen);
        // The run must begin on the first brick, with the ball's look-at parent set.
        Assert.True(ball.currentPlayerBrick.firstBrick);
        Assert.Equal(ball.parentToLookAt, ball.fixedObjectTrans.parent);
        Assert.True(GameTimer.Instance.enabled && GameTimer.Instance.music.isPlaying);
        Assert.DoesNotContain(LevelSelectBoardController.Instance.GetComponents<AudioSource>(), s => s.isPlaying);   // the preview faded out
        Assert.Contains("boards: gameplay", game.Run("look"));
    }

    // The first start of a level other than the first after a win opens the tutorial board; the run waits for it.
    [Fact]
    public void TheTutorialBoardHoldsTheStartUntilItIsClosed()
    {
        var game = new PlayerSession();
        // A perfect run on Ocean, then Next moves the level select on to the following level,
        // whose first start opens the tutorial.
        game.Run(Seq(StartOcean, OceanTaps, new[] { "wait 8", "click Next", "wait 2" }));
        string seen = game.Run("tap 540 900", "wait 3", "look");
        Assert.Contains("boards: tutorial", seen);
        // No Start status is logged while the tutorial board is up.
        Assert.DoesNotContain("status=Start", seen);
        seen = game.Run("click Back", "wait 1.5", "look");
        // Island reports progression2=1 once Back closes the tutorial, and Castle reports 2
        // further down.
        Assert.Contains("status=Start progression1=level progression2=1", seen);
        Assert.Contains("boards: gameplay", seen);
    }

    [Fact]
    public void TheBallTurnsJumpsWaitsAndTeleportsOnItsTapsAndTheCameraFollows()
    {
        var game = new PlayerSession();
        game.Run(StartOcean);
        Vector3 camera = CameraMove.Instance.transform.position;
        // Eight steps make four taps, through the teleport at 10.0 s.
        game.Run(OceanTaps.Take(8).ToArray());
        Brick brick = PlayerMovingTowards.Instance.currentPlayerBrick;
        Assert.Equal(35f, brick.posCenter.x, 1);   // past the teleport, on its far column
        Assert.True(brick.arrayDepth >= 18);
        // addedSteps is private, so it is read by reflection, and the test expects 2 after these
        // taps.
        Assert.Equal(2, GameTimer.Instance.GetType().GetField("addedSteps", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(GameTimer.Instance));
        // The camera must have moved more than 20 units with the ball.
        Assert.True(Vector3.Distance(CameraMove.Instance.transform.position, camera) > 20f);
        Assert.False(GameManager.Instance.gameOver);
    }

    [Fact]
    public void PerfectTapsFillTheComboTheBarAndTheCrownsAndAreCounted()
    {
        var game = new PlayerSession();
        string seen = game.Run(Seq(StartOcean, OceanTaps, new[] { "wait 3", "look" }));
        // A perfect run makes five perfect taps: three turns, one jump and one teleport, matching
        // the five taps of OceanTaps.
        Assert.Contains("text ComboValueTxt: x 5", seen);
        Assert.Contains("perfect_taps=5 perfect_turns=3 perfect_jumps=1 perfect_teleports=1", seen);
        Assert.Contains("MissionSystem_done:Make_at_least_combo_Y_in_level_X", seen);   // a new install's slot-1 mission, on Ocean
        // The test expects three crowns and a full perfect bar.
        Assert.Equal(3, PerfectTimeManager.Instance.CrownsCount);
        Assert.Equal(1f, PerfectTimeManager.Instance.perfectBar.fillAmount, 2);
    }

    // A tap a tenth of a step from the beat is good, a quarter is bad; either breaks the combo.
    [Theory]
    [InlineData("wait 1.32", "good_taps=1 good_turns=1")]
    [InlineData("wait 1.25", "bad_taps=1 bad_turns=1")]
    public void TapTimingIsRatedByItsDistanceFromTheBeat(string before, string counted)
    {
        var game = new PlayerSession();
        // before replaces the 1.38 s wait. 1.32 puts the first tap 0.06 s earlier than a perfect
        // one and 1.25 puts it 0.13 s earlier, so no tap is perfect and the combo stays at 0.
        string seen = game.Run(Seq(StartOcean, new[] { before, "tap", "wait 4" }));
        Assert.Contains(counted, seen);
        Assert.Contains("perfect_taps=0", seen);
        Assert.Equal(0, (int)PerfectTimeManager.Instance.currentMaxCombo);
    }

    [Fact]
    public void AMissedTurnEndsTheRunShowsTheResultsAndTheInterstitialOnTheSecondAttempt()
    {
        var game = new PlayerSession();
        // With no taps, the ball misses the first turn at 1.5 s inside the 3 s wait.
        string seen = game.Run(Seq(StartOcean, new[] { "wait 3", "look" }));
        Assert.Contains("status=Fail", seen);
        Assert.Contains("death_cause=missed_turn", seen);
        Assert.Contains("ShowGameEndAd: False", seen);
        Assert.Contains("boards: gameOver", seen);
        // Failing at the first turn gives 10%, which is then the new best.
        Assert.Contains("text Progress: 10%", seen);
        Assert.Contains("text Best: NEW HIGHSCORE!", seen);
        Assert.True(GameOverFx.Instance.fbxAnim.isPlaying || GameOverFx.Instance.gameObject.activeSelf);
        Assert.True(EnergyManager.Instance.HasEnergy());   // this build gives unlimited lives (BoardManager.Awake)

        // Restart needs 1.1 s to start and 3 s more to fail at the same turn.
        seen = game.Run("click Restart", "wait 1.1", "wait 3", "look");
        Assert.Contains("start_cause=retry", seen);
        Assert.Contains("ShowGameEndAd: True", seen);
        Assert.Matches(@"\[ads\] \w+ shows interstitial", seen);
        // The best now shows the saved 10%, not a new highscore.
        Assert.Contains("text Best: Highscore: 10%", seen);
    }

    [Fact]
    public void ReachingTheFinishSavesTheBestAndShowsTheCrownsTheirDiamondsAndTheNextLevel()
    {
        var game = new PlayerSession();
        // A perfect run plus 8 s to reach the results board.
        string seen = game.Run(Seq(StartOcean, OceanTaps, new[] { "wait 8", "look" }));
        Assert.Contains("status=Complete", seen);
        Assert.Contains("text Progress: 100%", seen);
        Assert.Contains("text Best: NEW HIGHSCORE!", seen);
        Assert.Contains("text NewBestCombo: NEW BEST!", seen);
        Assert.Contains("text Text: NEXT LEVEL", seen);
        // One crown_bonus payout is expected for each of the three crowns.
        Assert.Equal(3, Count(seen, "itemId=crown_bonus"));
        Assert.DoesNotContain("text Text: II", seen);

        // Next goes to the level select on the following level.
        seen = game.Run("click Next", "wait 2", "look");
        Assert.Contains("text TextLevelName: Island", seen);
        seen = game.Run("click PreviousLevel", "wait 1", "look");
        Assert.Contains("text TextProgress: 100%", seen);
        // The win opened Castle at once (two past the completed count): it shows open and starts, after the tutorial.
        seen = game.Run("click NextLevel", "wait 1", "click NextLevel", "wait 1", "look");
        Assert.Contains("text TextLevelName: Castle", seen);
        Assert.DoesNotContain("text Locked:", seen);
        // The Castle start only comes after Back closes the tutorial.
        Assert.Contains("status=Start progression1=level progression2=2", game.Run("tap 540 900", "wait 1", "click Back", "wait 1.5"));
    }

    [Fact]
    public void PauseByButtonKeyAndAppThenResumeRestartAndMenuLeaveTheGameRunning()
    {
        var game = new PlayerSession();
        game.Run(StartOcean);
        Assert.Contains("boards: pause", game.Run("wait 0.3", "click Pause", "look"));   // once its button has slid in
        // The pause board stops game time by setting timeScale to 0.
        Assert.Equal(0f, Time.timeScale);
        game.Run("click Resume", "wait 0.5");
        Assert.False(GameManager.Instance.paused);
        // The Escape key opens the same pause board.
        Assert.Contains("boards: pause", game.Run("key Escape", "look"));
        string seen = game.Run("click Restart", "wait 1.5");
        Assert.Contains("PlayerMovingTowards.HandleGameStart", seen);
        // Restart puts time back to normal speed.
        Assert.Equal(1f, Time.timeScale);
        // Leaving and re-entering the app leaves the game paused.
        game.Run("pause", "resume");
        Assert.True(GameManager.Instance.paused);
        seen = game.Run("click Menu", "wait 1.5", "look");
        Assert.Contains("boards: levelSelect", seen);
        // Menu from the pause clears both the pause flag and the time scale.
        Assert.False(GameManager.Instance.paused);
        Assert.Equal(1f, Time.timeScale);
        // A new start from the menu with the first turn tapped on time must not fail.
        seen = game.Run("tap 540 900", "wait 1.05", "wait 1.38", "tap", "wait 1");
        Assert.DoesNotContain("status=Fail", seen);
        // Menu from the pause while the ball waits on the 'w' brick past the jump (about 1.9 s to 2.9 s after its tap)
        seen = game.Run("wait 0.88", "tap", "wait 1.88", "tap", "wait 2.4", "click Pause", "click Menu", "wait 1.5", "look");
        Assert.DoesNotContain("NullReferenceException", seen);
        Assert.Contains("boards: levelSelect", seen);
    }

    // Continue resumes two steps back; any other start, a restart or one from the menu, is from the first brick.
    [Fact]
    public void AfterAContinueTheNextStartIsFromTheFirstBrick()
    {
        var game = new PlayerSession();
        // Continue after the first failure resumes away from the first brick.
        game.Run(Seq(StartOcean, new[] { "wait 3", "click Continue", "wait 1.1" }));
        Assert.False(PlayerMovingTowards.Instance.currentPlayerBrick.firstBrick);
        // A restart after that starts from the first brick again.
        game.Run("wait 3", "click Restart", "wait 1.1");
        Assert.True(PlayerMovingTowards.Instance.currentPlayerBrick.firstBrick);
        game.Run("wait 3", "click Continue", "wait 0.5", "key Escape", "wait 1.5", "tap 540 900", "wait 1.05");   // a Continue left before it started
        Assert.True(PlayerMovingTowards.Instance.currentPlayerBrick.firstBrick);
    }

    // Ocean's tower rises on step 4, the fog closes in on step 8, the palette brick lies at depth 22.
    [Fact]
    public void SceneElementsFogBackgroundParticlesAndAPaletteBrickFollowTheSteps()
    {
        var game = new PlayerSession();
        game.Run(StartOcean);
        // The tower is found by its path under the level root and is hidden at the start.
        GameObject tower = GameObject.Find("LevelOcean").transform.Find("SceneElements/Tower").gameObject;
        Material sky = SceneLookManager.Instance.gradientBgSprite.sharedMaterial;
        Color oceanSky = sky.GetColor("_ColorTop");
        Assert.False(tower.activeSelf);
        Assert.Equal(300f, RenderSettings.fogEndDistance);
        // The test expects 12 background particles drawn at the start.
        Assert.Equal(12, Object.FindObjectsOfType<BgParticle>().Count(p => p.GetComponent<SpriteRenderer>().enabled));
        // The other scene-look parts: each moves, turns, scales, fades, recolours or goes during play.
        Transform parts = tower.transform.parent;
        string[] names = { "Floor", "Boat", "Windmill", "Cloud", "Whale", "Bubbles", "Splash", "Buoy", "Fish", "Ray", "Sign", "Propeller", "Water" };
        // State joins each part's active flag, transform and every renderer's enabled flag, colour
        // and texture offset into one string. A change in any of them makes the string differ.
        string State(string n)
        {
            Transform t = parts.Find(n);
            return t.gameObject.activeSelf + " " + t.position + t.rotation + t.localScale + string.Join(",",
                t.GetComponentsInChildren<Renderer>(true).Select(r => r.enabled + " " + r.sharedMaterial.color + r.sharedMaterial.mainTextureOffset));
        }
        // Snapshot of every part before any tap.
        string[] before = names.Select(State).ToArray();

        // Six steps make three taps, through the jump at 5.5 s.
        game.Run(OceanTaps.Take(6).ToArray());
        Assert.True(tower.activeSelf && tower.transform.localScale.x > 0.9f);
        // The fog end distance has dropped from 300 to 80 by this point.
        Assert.Equal(80f, RenderSettings.fogEndDistance, 1);

        // The rest of the taps plus one second finish the level.
        game.Run(OceanTaps.Skip(6).Concat(new[] { "wait 1" }).ToArray());
        Assert.Equal("Ocean 2", GameColorManager.Instance.currentLevelColorsDescription.descriptionForDeveloperOnly);
        Assert.NotEqual(oceanSky, sky.GetColor("_ColorTop"));
        // The index ties each part to its own snapshot, so an empty result means every part
        // changed.
        Assert.Empty(names.Where((n, i) => State(n) == before[i]));
        foreach (string converted in new[] { "Whale/WhaleSkinned", "Reef/Coral0" })   // by MaterialChanger and ConvertMesh
            Assert.Equal("CustomMobile/VertexColor", parts.Find(converted).GetComponent<Renderer>().sharedMaterial.shader.name);
    }

    // The extreme switch shows on a level finished at 100 %; the debug dark mode switches from the level select.
    [Fact]
    public void HardModeHidesThePathPastTheFirstTurnAndDarkModeHidesTheBricks()
    {
        var game = new PlayerSession();
        // A perfect run, back to the menu, and the switch click turns hard mode on.
        game.Run(Seq(StartOcean, OceanTaps, new[] { "wait 8", "click Menu", "wait 1.5", "click DarkModeSwitch" }));
        Assert.True(GameManager.Instance.useHardMode);
        // The first 3 s wait is skipped because the level select is already showing.
        game.Run(StartOcean.Skip(1).ToArray());
        Transform level = GameObject.Find("LevelOcean").transform;
        foreach (Brick b in Object.FindObjectsOfType<Brick>())
            Assert.Equal(b.arrayDepth <= 3, b.typeObject[0].GetComponent<MeshRenderer>().enabled);
        // Hard mode shows a white camera background and hides the scene elements at once, and the
        // background follows after 2.5 s.
        Assert.Equal(Color.white, MainScene.MainCamera.backgroundColor);
        Assert.False(level.Find("SceneElements").gameObject.activeSelf);
        game.Run("wait 2.5");
        Assert.False(level.Find("Bg").gameObject.activeSelf);

        // The second switch click and the DarkMode click turn dark mode on.
        string seen = game.Run("wait 1", "click Menu", "wait 1.5", "click DarkModeSwitch", "click DarkMode", "look");   // from the results
        Assert.Contains("text Text: DarkMode: ON", seen);
        game.Run(StartOcean.Skip(1).Concat(new[] { "wait 1" }).ToArray());
        // The tiles shown at the start are hidden by name ("brick"); those that spawn ahead of the ball later are not drawn.
        int atStart = LevelManager.Instance.currentLevelInfo.showBricksAheadCounter;
        Assert.All(Object.FindObjectsOfType<Brick>().Where(b => b.arrayDepth < atStart), b => Assert.False(b.typeObject[0].activeSelf));
        var spawned = Object.FindObjectsOfType<Brick>().Where(b => b.typeObject[0].activeInHierarchy && b.arrayDepth >= atStart).ToArray();
        Assert.NotEmpty(spawned);
        Assert.All(spawned, b => Assert.False(b.typeObject[0].GetComponent<MeshRenderer>().enabled));
    }

    [Fact]
    public void PathDiamondsAndCrownAndComboDiamondsArePaidOncePerLevel()
    {
        var game = new PlayerSession();
        string seen = game.Run(Seq(StartOcean, OceanTaps, new[] { "wait 8" }));
        // Four path diamonds are collected on Ocean.
        Assert.Equal(4, Count(seen, "itemId=in_game_diamond_collect"));
        Assert.Equal(1, Count(seen, "itemId=perfect_bonus"));
        int diamonds = MissionsManager.Instance.missionBoardController.Diamonds;
        // 4 × 25 + 20 + 30 + 50 + 100 adds up to 300 diamonds after the first perfect run.
        Assert.Equal(4 * 25 + 20 + 30 + 50 + 100, diamonds);

        // A second perfect run from the menu must pay no path, crown or combo diamonds again.
        seen = game.Run(Seq(new[] { "click Menu", "wait 1.5" }, StartOcean.Skip(1).ToArray(), OceanTaps, new[] { "wait 8" }));
        Assert.Contains("status=Complete", seen);
        Assert.DoesNotContain("diamond_collect", seen);
        Assert.DoesNotContain("crown_bonus", seen);
        Assert.Equal(diamonds, MissionsManager.Instance.missionBoardController.Diamonds);
    }
}
