/*
 * Central game-flow controller. It ties level loading, play, pause, win, loss and menu navigation
 * to boards, analytics, missions, energy and ads. Start subscribes to LevelManager's load events,
 * so a level moves through HandleOnLevelLoadStart, then HandleOnLevelLoaded, then
 * HandleOnLevelStarts, which leads to GameStart. From there, GameOver or GameLevelWin ends the
 * run, and the gameOver, levelWin and paused flags stop repeated transitions. Separately, session
 * and retention statistics are read from and written to GameDataManager on launch and whenever the
 * app resumes. A debug dark-mode toggle can recolour the background and strip tiles after each
 * level load.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.SceneManagement;

/// <summary>
/// Unity adds each listed component to the same GameObject if it is missing, so a scene only needs
/// GameManager on one object to get all of them.
/// </summary>
[RequireComponent(typeof(LevelManager))]
[RequireComponent(typeof(EventManager))]
[RequireComponent(typeof(BannersController))]
[RequireComponent(typeof(ShopController))]
[RequireComponent(typeof(UnlockablesController))]
[RequireComponent(typeof(GameColorManager))]
[RequireComponent(typeof(ProductsManager))]
[RequireComponent(typeof(MissionsManager))]
[RequireComponent(typeof(DiamondsManager))]
[RequireComponent(typeof(LocalizationManager))]

public class GameManager : MonoBehaviour {

    /// <summary>
    /// Why a run ended. pauseMenu is treated as a quit: it skips the fail logging, energy cost, ad
    /// and game-over board that the other three trigger.
    /// </summary>
    public enum GameOverType {
        defaultFalling, crash, jumpFalling, pauseMenu,
    }
    /// <summary>
    /// Cached singleton. It is filled lazily by the Instance getter rather than in Awake.
    /// </summary>
    private static GameManager instance;

    public static GameManager Instance {
        get {
            // The first access searches the loaded scenes. If no GameManager exists the getter
            // returns null, and the next access searches again.
            if (instance == null) {
                instance = FindObjectOfType(typeof(GameManager)) as GameManager;
                if (instance == null) {
                    return null;
                }
            }
            return instance;
        }
    }

    /// <summary>
    /// Unix time in seconds of the last pause or counted session. -1 means none yet, which makes
    /// the first UpdateDaysStatistics call always count a new session.
    /// </summary>
    int lastApplicationPauseTime = -1;
    /// <summary>
    /// Epoch subtracted from the current UTC time by GetNowSeconds and GetNowDays.
    /// </summary>
    System.DateTime janFirst1970 = new System.DateTime(1970, 1, 1);

    public bool IsPlaying {
        get;
        private set;
    }

    public bool useHardMode = false;
    /// <summary>
    /// Static, so it is shared across scenes. GamePlayNextLevel sets it while the level-select
    /// board is about to auto-advance.
    /// </summary>
    public static bool blockButtons = false;

    public Scroller shopBallsScroller;
    public Scroller shopHatsScroller;

    public RateMeController rateMeController;

    /// <summary>
    /// Plain delegates, not events. Every invoke below is null-checked, because no subscriber means
    /// a null delegate.
    /// </summary>
    public Action OnGameStart;
    public Action OnGameOver;
    public Action OnGameLevelWin;
    public Action OnGamePause;
    public Action OnGameUnpause;

    /// <summary>
    /// Pause button animations. They are hidden while loading, paused or after game over, and shown
    /// while playing.
    /// </summary>
    public GuiRectAnim[] pauseButton;

    public GameObject gpgsButton;

    public int currentLevelID = 0;

    public ShopTutorialController shopTutorialController;

    /// <summary>
    /// Whole days since the first launch, recomputed by UpdateDaysStatistics. On the first launch
    /// day it is 0.
    /// </summary>
    public int todayRetentionDay;
    public int sessionCount;
    /// <summary>
    /// Set by GameContinueCurrentLevel so the reload keeps GameTimer.startStep instead of resetting
    /// it to 0. GameStart consumes and clears it.
    /// </summary>
    public bool continueGame;
    public GameOverType gameOverType;
    public bool gameOver;
    public bool levelWin;
    public bool paused;

    private IEnumerator Start() {
        LevelManager.Instance.OnLevelLoadStarts += HandleOnLevelLoadStart;
        LevelManager.Instance.OnLevelLoadIsDone += HandleOnLevelLoaded;
        LevelManager.Instance.OnLevelStarts += HandleOnLevelStarts;

        Application.targetFrameRate = 60;

        // Keeps the component disabled until HandleOnLevelStarts enables it when a level actually
        // begins.
        enabled = false;

        BoardManager.Instance.SwitchBoard(BoardManager.Board.levelSelect, 0.5f);

        // Statistics need the plugin layer. They run now if it is ready, otherwise when
        // PluginManagerIsReadyEvent fires.
        if (PluginManager.IsPluginManagerReady) {
            PMIsReady();
        } else {
            PluginManager.PluginManagerIsReadyEvent += PMIsReady;
        }

        // Waits one frame before the dark-mode handler is added. It then runs after
        // HandleOnLevelLoaded, which was subscribed first, on every later level load.
        yield return 0;

        //Debug
        LevelManager.Instance.OnLevelLoadIsDone += UpdateDarkMode;
    }

    void PMIsReady() {
        // A FirstLaunchDay of 0 means it was never stored, so the first launch records today's day
        // number once. Retention is measured from it.
        if (GameDataManager.GetInt(GameDataManager.PrefsType.FirstLaunchDay, 0) == 0) {
            GameDataManager.SetInt(GameDataManager.PrefsType.FirstLaunchDay, GetNowDays());
        }

        UpdateDaysStatistics();
        // Records the current time as the last-played moment after the statistics have been
        // updated.
        GameDataManager.SetInt(GameDataManager.PrefsType.UserLastGamePlayedDate, GetNowSeconds());
    }

    private void OnApplicationPause(bool pause) {
        if (pause) {
            // Going to the background pauses only a running, not already paused game, so the
            // player returns to the pause board.
            if (!paused && IsPlaying) {
                SetPause(true);
            }
        } else {
            UpdateDaysStatistics();
        }

        // Stored on both pause and resume. A resume only resets it to now after the gap check
        // above has used the old value.
        lastApplicationPauseTime = GetNowSeconds();
    }

    void UpdateDaysStatistics() {
        // Example: FirstLaunchDay 19000 and GetNowDays 19003 give todayRetentionDay 3.
        todayRetentionDay = GetNowDays() - GameDataManager.GetInt(GameDataManager.PrefsType.FirstLaunchDay, 0);
        sessionCount = GameDataManager.GetInt(GameDataManager.PrefsType.SessionNumber, 0);

        // A new session counts on the first call, or when at least newSessionTriggerInSeconds have
        // passed. Example: with a trigger of 1800, pausing at 1000 and resuming at 3000 gives 2000
        // ≥ 1800, so sessionCount goes up. Resuming at 2000 gives 1000, so it does not.
        if (lastApplicationPauseTime == -1 || GetNowSeconds() - lastApplicationPauseTime >= PluginsBinding.Instance.newSessionTriggerInSeconds) {
            sessionCount++;
            lastApplicationPauseTime = GetNowSeconds();
            GameDataManager.SetInt(GameDataManager.PrefsType.SessionNumber, sessionCount);
            // The session count is always saved, but it is only sent to analytics when the plugin
            // layer is ready.
            if (PluginManager.IsPluginManagerReady) {
                EventManager.TrackGAEvent(EventManager.GAEventType.Session, sessionCount);
                if (PluginsBinding.Instance.galmelorDebug) {
                    Debug.Log("[GalmeLor] Session: " + sessionCount);
                }
            }
        }

        // Without the plugin layer, retention is not sent or marked, so a later call can still
        // send it for today.
        if (!PluginManager.IsPluginManagerReady) {
            //Debug
            if (PluginsBinding.Instance.galmelorDebug) {
                Debug.Log("[GalmeLor] (PMRE FALSE) ___ UpdateDaysStatistics: ___ GetNowDays() = " + GetNowDays() + ", todayRetentionDay = " + todayRetentionDay +
                    ", FirstLaunchDay: " + GameDataManager.GetInt(GameDataManager.PrefsType.FirstLaunchDay, 0));
            }
            return;
        }

        if (PluginsBinding.Instance.galmelorDebug) {
            Debug.Log("[GalmeLor] PrefsType.LastRetentionSendDay: " + GameDataManager.GetInt(GameDataManager.PrefsType.LastRetentionSendDay, -1) + ", todayRetentionDay = " + todayRetentionDay);
        }
        // Sends retention at most once per retention day. Resetting the stored SessionNumber to 0
        // makes the next counted session of the new day read 0 and report 1.
        if (GameDataManager.GetInt(GameDataManager.PrefsType.LastRetentionSendDay, -1) != todayRetentionDay) {
            GameDataManager.SetInt(GameDataManager.PrefsType.LastRetentionSendDay, todayRetentionDay);
            EventManager.TrackGAEvent(EventManager.GAEventType.Retention, todayRetentionDay);
            GameDataManager.SetInt(GameDataManager.PrefsType.SessionNumber, 0);
            Debug.Log("[GalmeLor] Retention: " + todayRetentionDay);
        }

        //Debug
        if (PluginsBinding.Instance.galmelorDebug) {
            Debug.Log("[GalmeLor] (PMRE TRUE) _______ UpdateDaysStatistics: _______ GetNowDays() = " + GetNowDays() + ", todayRetentionDay = " + todayRetentionDay + ", sessionCount = " + sessionCount + 
            ", elapsedSeconds: " + (GetNowSeconds() - lastApplicationPauseTime) + ", newSessionTriggerInSeconds = " + PluginsBinding.Instance.newSessionTriggerInSeconds + 
            ", FirstLaunchDay: " + GameDataManager.GetInt(GameDataManager.PrefsType.FirstLaunchDay, 0));
        }
    }

    void HandleOnLevelLoadStart(int levelID) {
        currentLevelID = levelID;
        // A continued run keeps the startStep set by GameContinueCurrentLevel. Any other load
        // starts the timer from step 0.
        if (!continueGame) {
            GameTimer.Instance.startStep = 0;
        }
        LevelSelectBoardController.Instance.FadeAndDisableWhole3DObject();
        SceneLookManager.Instance.SetBgColors(GameColorManager.Instance.GetBgColor());
    }

    void HandleOnLevelLoaded(int levelID) {
        // Compared with default (null), so a missing BoardManager skips the board switch instead
        // of throwing.
        if (BoardManager.Instance != default(BoardManager)) {
            BoardManager.Instance.SwitchBoard(BoardManager.Board.gameplay);
        }
        // Pause buttons stay hidden between the load finishing and the level starting. GameStart
        // shows them again.
        for (int i = 0; i < pauseButton.Length; i++) {
            pauseButton[i].Hide();
        }
    }

    void HandleOnLevelStarts(int levelID) {
        enabled = true;
        GameStart();
    }

    // Use this for initialization
    public void GameStart() {
        // Clears the end flags so GameOver and GameLevelWin can act again in this run.
        gameOver = false;
        levelWin = false;

        // continueGame is one-shot: it keeps startStep for this start only, and the next start
        // resets it.
        if (continueGame) {
            continueGame = false;
        } else {
            GameTimer.Instance.startStep = 0;
        }

        for (int i = 0; i < pauseButton.Length; i++) {
            pauseButton[i].Show();
        }

        LevelSelectBoardController.Instance.ClearTemporaryUnlockedLevel(currentLevelID);

        IsPlaying = true;

        EventManager.LogProgressionEvent(GAProgressionStatus.Start, currentLevelID);

        if (OnGameStart != null) {
            OnGameStart();
        }
    }

    /// <summary>
    /// Ends a run. IsPlaying is cleared before the guard, so even a repeated call stops play. Only
    /// the first call after a win or loss does the rest.
    /// </summary>
    public void GameOver(GameOverType type = GameOverType.defaultFalling) {
        IsPlaying = false;

        // GameLevelWin sets both flags. A fall or crash reported after winning, or a second loss
        // report, is therefore ignored.
        if (gameOver || levelWin) {
            return;
        }

        if (type == GameOverType.pauseMenu) {
            ExponeaManager.Instance.endLevelParameters.levelResult = ExponeaManager.EndLevelParameters.LevelResult.quit;
        } else {
            ExponeaManager.Instance.endLevelParameters.levelResult = ExponeaManager.EndLevelParameters.LevelResult.loss;
            if (!levelWin) {
                EventManager.LogProgressionEvent(GAProgressionStatus.Fail, currentLevelID);
                // A real loss costs energy and records the reached progress percent for the
                // finishPercent mission.
                EnergyManager.Instance.DecreaseEnergy();

                MissionsManager.Instance.SetMissionCounter(MissionsManager.CounterType.finishPercent, (int)GameplayProgressController.Instance.currentProgress);
            }

            if (GameplayProgressController.Instance) {
                GameplayProgressController.Instance.SaveProgress();
            }

            PluginsBinding.Instance.ShowGameEndAd(0.5f);

            // Stored before the board switch so the game-over board can read how the run ended.
            gameOverType = type;
            ShowGameOverBoard();
        }

        // Set for both quit and loss, so later GameOver calls in this run return early.
        gameOver = true;
        for (int i = 0; i < pauseButton.Length; i++) {
            pauseButton[i].Hide();
        }

        if (OnGameOver != null) {
            OnGameOver();
        }
    }

    /// <summary>
    /// Sets levelWin and gameOver before anything else, so any GameOver call that follows, such as
    /// a fall after the finish, returns at its guard.
    /// </summary>
    public void GameLevelWin() {
        ExponeaManager.Instance.endLevelParameters.levelResult = ExponeaManager.EndLevelParameters.LevelResult.win;

        IsPlaying = false;
        levelWin = true;
        gameOver = true;

        if (GameplayProgressController.Instance) {
            GameplayProgressController.Instance.SaveProgress();
        }

        // The game-over board is shown for wins too. The levelWin flag tells it apart from a loss.
        ShowGameOverBoard();

        PluginsBinding.Instance.ShowGameEndAd(0.5f);

        EventManager.LogProgressionEvent(GAProgressionStatus.Complete, currentLevelID);

        // Win missions take the crowns earned, the progress percent and, when music is off, one
        // winWithoutMusic credit.
        MissionsManager.Instance.SetMissionCounter(MissionsManager.CounterType.crowns, PerfectTimeManager.Instance.CrownsCount);
        MissionsManager.Instance.SetMissionCounter(MissionsManager.CounterType.finishPercent, (int)GameplayProgressController.Instance.currentProgress);
        if (!SoundManager.Instance.music_on) {
            MissionsManager.Instance.SetMissionCounter(MissionsManager.CounterType.winWithoutMusic, 1);
        }

        EventManager.OnLevelWinLogAppsFlyerEventIfNeeded();

        if (OnGameLevelWin != null) {
            OnGameLevelWin();
        }
    }

    /// <summary>
    /// Handler for the on-screen pause button. Pressing it while already paused does nothing and
    /// plays no sound.
    /// </summary>
    public void SetPauseButton() {
        if (paused) {
            return;
        }
        SoundManager.Instance.Play(SoundManager.Sound.buttonDown);
        SetPause(true);
    }

    public void SetPause(bool state) {
        // Same-state calls return early, so the movement, time scale and callbacks below change
        // only on a real transition.
        if (paused == state) {
            return;
        }
        paused = state;

        if (paused) {
            PlayerMovingTowards.Instance.enabled = false;
            CameraMove.Instance.enabled = false;
            // A timeScale of 0 freezes scaled time. BackButton uses Time.unscaledTime so its
            // debounce still works on the pause board.
            Time.timeScale = 0;
            for (int i = 0; i < pauseButton.Length; i++) {
                pauseButton[i].Hide();
            }
            BoardManager.Instance.SwitchBoard(BoardManager.Board.pause);
            PerfectTimeManager.Instance.guiAnim.Hide();
            if (OnGamePause != null) {
                OnGamePause();
            }
            GameplayProgressController.Instance.HidePathMarkersRenderers();
        } else {
            PlayerMovingTowards.Instance.enabled = true;
            CameraMove.Instance.enabled = true;
            Time.timeScale = 1;
            for (int i = 0; i < pauseButton.Length; i++) {
                pauseButton[i].Show();
            }
            BoardManager.Instance.SwitchBoard(BoardManager.Board.gameplay);
            PerfectTimeManager.Instance.guiAnim.Show();
            if (OnGameUnpause != null) {
                OnGameUnpause();
            }
            GameplayProgressController.Instance.ShowPathMarkersRenderers();
        }

        // The game timer is told last, after both branches, with the new paused state.
        GameTimer.Instance.SetPause(paused);
    }

    //Use if game paused and you want it to continue after loatding new level
    public void ClearPauseFlag() {
        // Restores movement, time scale and the unpause callbacks. Unlike SetPause(false), it does
        // not switch boards, show pause buttons or call GameTimer.SetPause.
        if (paused) {
            PlayerMovingTowards.Instance.enabled = true;
            CameraMove.Instance.enabled = true;
            Time.timeScale = 1;
            paused = false;
            if (OnGameUnpause != null) {
                OnGameUnpause();
            }
            GameplayProgressController.Instance.ShowPathMarkersRenderers();
        }
    }

    public void MenuPlayButtonDown() {
        EventManager.TrackEvent(EventManager.EventType.main_menu_play);
        ShowLevelsBoard();
    }

    public void GpgsButtonDown() {
        PluginsBinding.Instance.ShowAchievements();
    }


    public void ShowLevelsBoard() {
        // The back-to-menu event is chosen from the board that is open before switching: gameplay
        // and gameOver each have their own event, and other boards send none.
        if (BoardManager.Instance.currentBoard == BoardManager.Board.gameplay) {
            EventManager.TrackGAEvent(EventManager.GAEventType.ScrLevelStart_Back, LevelManager.Instance.currentLevelInfo.levelName);
        } else if (BoardManager.Instance.currentBoard == BoardManager.Board.gameOver) {
            EventManager.TrackGAEvent(EventManager.GAEventType.ScrEndGame_Back, LevelManager.Instance.currentLevelInfo.levelName, Instance.levelWin);
        }

        SoundManager.Instance.Play(SoundManager.Sound.buttonDown);
        // Cancels any pending level start and drops a queued continue before unloading, so the
        // level-select board starts clean.
        LevelManager.Instance.CancelLevelStart();
        continueGame = false;

        LevelManager.Instance.UnloadLoadedLevel();
        BoardManager.Instance.SwitchBoard(BoardManager.Board.levelSelect);
        FadePlaneAndLoadingInfoControler.Instance.Hide(1.66f);


    }

    public void GameRestartCurrentLevel() {
        // Tags the next level start as a retry before reloading. GameContinueCurrentLevel reuses
        // this path.
        ExponeaManager.Instance.startLevelParameters.startCause = ExponeaManager.StartLevelParameters.StartCause.retry;

        EventManager.TrackGAEvent(EventManager.GAEventType.ScrEndGame_Replay, LevelManager.Instance.currentLevelInfo.levelName, Instance.levelWin);
        SoundManager.Instance.Play(SoundManager.Sound.buttonDown);
        BoardManager.Instance.SwitchBoard(BoardManager.Board.loading);
        LevelManager.Instance.UnloadLoadedLevel();
        LevelManager.Instance.ReloadLevel();
    }

    public void GamePlayNextLevel() {
        // Auto-advance is only requested when the level is not the last one. With 10 levels,
        // indexOnList 8 qualifies and 9 does not.
        if (LevelManager.Instance.currentLevelInfo.indexOnList < LevelManager.Instance.levelsInfo.Length - 1) {
            LevelSelectBoardController.Instance.automaticShowNextLevel = true;
            //Instead of blockButtons = true; careful with ads!!!
            GameManager.blockButtons = true;
        }
        ShowLevelsBoard();
    }

    public void GameContinueCurrentLevel() {
        SoundManager.Instance.Play(SoundManager.Sound.buttonDown);
        continueGame = true;
        // A continue resumes two steps back from where the run ended, clamped at 0. Example: 10
        // resumes from step 8, and 1 gives -1, which becomes 0.
        GameTimer.Instance.startStep = GameTimer.Instance.currentStepsCounter - 2;
        if (GameTimer.Instance.startStep < 0) {
            GameTimer.Instance.startStep = 0;
        }
        GameRestartCurrentLevel();
    }

    public void ShowSettings() {
        EventManager.TrackEvent(EventManager.EventType.main_menu_settings);
        EventManager.TrackGAEvent(EventManager.GAEventType.ScrMainMenu_SettingsButton);
        SoundManager.Instance.Play(SoundManager.Sound.buttonDown);
        BoardManager.Instance.SwitchBoard(BoardManager.Board.settings);
    }

    public void ShowMissionsPanel() {

        // Chest analytics depend on the board the panel is opened from. Boards not listed send no
        // event.
        switch (BoardManager.Instance.currentBoard) {
            case BoardManager.Board.levelSelect:
                EventManager.TrackGAEvent(EventManager.GAEventType.ScrMainMenu_ChestButton);
                break;
            case BoardManager.Board.gameplay:
                EventManager.TrackGAEvent(EventManager.GAEventType.ScrLevelStart_Chest, LevelManager.Instance.currentLevelInfo.levelName);
                break;
            case BoardManager.Board.gameOver:
                // On the game-over board, a finished mission set with a chest waiting is reported
                // as an open-chest tap instead of a plain chest tap.
                if (MissionsManager.Instance.AllMissionsAreDone && MissionsManager.Instance.WaitingForOpenChest) {
                    EventManager.TrackGAEvent(EventManager.GAEventType.ScrEndGame_openChestTap, LevelManager.Instance.currentLevelInfo.levelName, GameManager.Instance.levelWin);
                } else {
                    EventManager.TrackGAEvent(EventManager.GAEventType.ScrEndGame_Chest, LevelManager.Instance.currentLevelInfo.levelName);
                }
                break;
            case BoardManager.Board.pause:
                EventManager.TrackGAEvent(EventManager.GAEventType.ScrPause_Chest, LevelManager.Instance.currentLevelInfo.levelName);
                break;

        }

        SoundManager.Instance.Play(SoundManager.Sound.buttonDown);
        BoardManager.Instance.SwitchBoard(BoardManager.Board.missions);
    }

    public void ShowShop() {
        SoundManager.Instance.Play(SoundManager.Sound.buttonDown);
        BoardManager.Instance.SwitchBoard(BoardManager.Board.shop);
    }

    public void HideShop() {
        SoundManager.Instance.Play(SoundManager.Sound.buttonDown);
        BoardManager.Instance.SwitchBoard(BoardManager.Board.levelSelect);
    }

    public void ExitGameYes() {
        SoundManager.Instance.Play(SoundManager.Sound.buttonDown);
        Application.Quit();
    }

    public void ExitGameNo() {
        SoundManager.Instance.Play(SoundManager.Sound.buttonDown);
        BoardManager.Instance.SwitchBoard(BoardManager.Board.levelSelect);
    }

    public void ShowTutorial() {

    }

    /// <summary>
    /// Board index 1 is passed with gameOver. If BoardManager is missing, nothing is shown.
    /// </summary>
    void ShowGameOverBoard() {
        if (BoardManager.Instance) {
            BoardManager.Instance.SwitchBoard(BoardManager.Board.gameOver, 1);
        }
    }

    public int GetNowSeconds() {
        // Convert.ToInt32 rounds to the nearest whole number, so 12.6 elapsed seconds become 13.
        return System.Convert.ToInt32((DateTime.Now.ToUniversalTime() - janFirst1970).TotalSeconds);
    }

    public int GetNowDays() {
        // Rounds to the nearest day rather than truncating. Example: 19002.6 elapsed days give
        // 19003, so the day number changes at midday UTC.
        return System.Convert.ToInt32((DateTime.Now.ToUniversalTime() - janFirst1970).TotalDays);
    }

    // MARK - Dark mode
    public Text darkModeButtonTxt;
    public bool darkModeEnabled = false;
    public Material darkModeMaterial;

    public Text darkModeMaterialButtonTxt;
    public bool darkModeMaterialEnabled = false;

    public void ChangeDarkMode() {
        darkModeEnabled = !darkModeEnabled;

        if (darkModeEnabled) {
            darkModeButtonTxt.text = "DarkMode: ON";
            // Color.grayscale reduces each gradient colour of the selected level to one luminance
            // value. That value is then used for all three channels.
            float gradientTopColorGrayscale = GameColorManager.Instance.GetGradientTopColorForLevel(LevelSelectBoardController.Instance.currentLevelIndexOnList).grayscale;
            float gradientBottomColorGrayscale = GameColorManager.Instance.GetGradientBottomColorForLevel(LevelSelectBoardController.Instance.currentLevelIndexOnList).grayscale;

            SceneLookManager.Instance.SetBgGradientColors(new Color(gradientTopColorGrayscale, gradientTopColorGrayscale, gradientTopColorGrayscale),
                new Color(gradientBottomColorGrayscale, gradientBottomColorGrayscale, gradientBottomColorGrayscale));

        } else {
            darkModeButtonTxt.text = "DarkMode: OFF";

            // Turning it off restores the level's own gradient colours from GameColorManager.
            SceneLookManager.Instance.SetBgGradientColors(GameColorManager.Instance.GetGradientTopColorForLevel(LevelSelectBoardController.Instance.currentLevelIndexOnList),
                GameColorManager.Instance.GetGradientBottomColorForLevel(LevelSelectBoardController.Instance.currentLevelIndexOnList));
        }
    }

    public void ChangeDarkModeMaterial() {
        darkModeMaterialEnabled = !darkModeMaterialEnabled;

        if (darkModeMaterialEnabled) {
            darkModeMaterialButtonTxt.text = "Change Material: ON";

        } else {
            darkModeMaterialButtonTxt.text = "Change Material: OFF";
        }
    }

    /// <summary>
    /// Runs after every level load but only acts while dark mode is on. The material swap is a
    /// nested option that also needs darkModeMaterialEnabled.
    /// </summary>
    void UpdateDarkMode(int levelID) {
        Scene gameLevelScene = SceneManager.GetSceneByName(LevelManager.mainSceneName);

        if (darkModeEnabled) {
            string[] tilesNames = new string[2]{"brick", "Octagon"};
            // FindObjectsOfType only returns active objects. Each object is deactivated if its
            // name contains either substring, and string.Contains is case-sensitive.
            foreach (GameObject gameObject in FindObjectsOfType<GameObject>()) {
                foreach (string tileName in tilesNames) {
                    if (gameObject.name.Contains(tileName)) {
                        gameObject.SetActive(false);
                    }
                }
            }

            //Change materials
            if (darkModeMaterialEnabled) {
                foreach (MeshRenderer meshRenderer in FindObjectsOfType<MeshRenderer>()) {
                    // Renderers in the scene named LevelManager.mainSceneName keep their material
                    // and are only logged. All others get the dark material.
                    if (meshRenderer.gameObject.scene != gameLevelScene) {
                        meshRenderer.material = darkModeMaterial;
                    } else {
                        Debug.LogError("GameObject " + meshRenderer.gameObject.name + " is assigned to scene " + meshRenderer.gameObject.scene.name);
                    }
                }

                foreach (SkinnedMeshRenderer skinnedMeshRenderer in FindObjectsOfType<SkinnedMeshRenderer>()) {
                    if (skinnedMeshRenderer.gameObject.scene != gameLevelScene) {
                        skinnedMeshRenderer.material = darkModeMaterial;
                    } else {
                        Debug.LogError("GameObject " + skinnedMeshRenderer.gameObject.name + " is assigned to scene " + skinnedMeshRenderer.gameObject.scene.name + " (skinned mesh)");
                    }
                }

                GameObject fgCameraGO = GameObject.Find("FgCamera");
                if (fgCameraGO != null) {
                    // GameObject.Find only finds an active object named FgCamera. If there is
                    // none, nothing is turned off.
                    fgCameraGO.SetActive(false);
                }
            }
        }
    }

    public void DisableDarkMode(){
        // Toggling through ChangeDarkMode both clears the flag and restores the level gradient.
        if (darkModeEnabled) {
            ChangeDarkMode();
        }
    }

    /////Dev methods
    public void LoadDevelopementLevel(int developementLevelID) {
        LevelManager.Instance.LoadLevel(developementLevelID);
    }

    public void StartLevelGameplay() {
        if (PluginsBinding.Instance.galmelorDebug) {
            Debug.LogError("[GalmeLor] StartLevelGameplay");
        }
        LevelManager.Instance.StartLevelGameplay();
    }

    public void PauseButtonMenu() {
        SoundManager.Instance.Play(SoundManager.Sound.buttonDown);
        // Ends the run as a quit before the menu event and the return to level select, so the fail
        // penalties are skipped.
        GameOver(GameOverType.pauseMenu);


        EventManager.TrackGAEvent(EventManager.GAEventType.ScrPause_Menu, LevelManager.Instance.currentLevelInfo.levelName);

        ShowLevelsBoard();
    }

    public void PauseButtonRestart() {
        Debug.LogError("PauseButtonRestart");
        SoundManager.Instance.Play(SoundManager.Sound.buttonDown);
        // The quit-style GameOver runs before the restart, so no energy is taken for restarting
        // from pause.
        GameOver(GameOverType.pauseMenu);


        EventManager.TrackGAEvent(EventManager.GAEventType.ScrPause_Restart, LevelManager.Instance.currentLevelInfo.levelName);

        GameRestartCurrentLevel();
    }

    public void PauseButtonResume() {
        SoundManager.Instance.Play(SoundManager.Sound.buttonDown);

        EventManager.TrackGAEvent(EventManager.GAEventType.ScrPause_Resume, LevelManager.Instance.currentLevelInfo.levelName);
        // Resume goes through SetPause, which restores the gameplay board, the pause buttons and
        // the timer.
        SetPause(false);
    }

    public void ShowEnergyPanel(bool zeroEnergyAfterPlayButton = false) {
        SoundManager.Instance.Play(SoundManager.Sound.buttonDown);

        // With a level loaded, the event depends on whether the run has ended. Without one, it
        // depends on whether the panel opened because the play button found no energy.
        if (LevelManager.Instance.isLevelLoaded) {
            if (Instance.gameOver) {
                EventManager.TrackGAEvent(EventManager.GAEventType.ScrEndGame_Energy, LevelManager.Instance.currentLevelInfo.levelName, Instance.levelWin);
            } else {
                EventManager.TrackGAEvent(EventManager.GAEventType.ScrLevelStart_Energy, LevelManager.Instance.currentLevelInfo.levelName);
            }
        } else if (zeroEnergyAfterPlayButton) {
            EventManager.TrackGAEvent(EventManager.GAEventType.ScrMainMenu_PlayGameShowEnergy, LevelManager.Instance.GetLevelInfoWithIndex(LevelSelectBoardController.Instance.currentLevelIndexOnList).levelName);
        } else {
            EventManager.TrackGAEvent(EventManager.GAEventType.ScrMainMenu_EnergyButton);
        }
        BoardManager.Instance.SwitchBoard(BoardManager.Board.energy);
    }

    /// <summary>
    /// Debounce state for BackButton, in unscaled seconds.
    /// </summary>
    float lastBackButtonUseTime = 0f;
    float blockBackButtonTime = 1f;
    public void BackButton() {
        // Presses within one second are ignored. Example: a press at 5.0 blocks a press at 5.4,
        // because 6.0 > 5.4, and allows one at 6.1.
        if (lastBackButtonUseTime + blockBackButtonTime > Time.unscaledTime) {
            return;
        }

        lastBackButtonUseTime = Time.unscaledTime;

        SoundManager.Instance.Play(SoundManager.Sound.buttonDown);

        // Only the energy, missions and settings boards send a back event. BackBoard is called for
        // every board.
        switch (BoardManager.Instance.currentBoard) {
            case BoardManager.Board.energy:
                EventManager.TrackGAEvent(EventManager.GAEventType.ScrEnergy_Back);
                break;
            case BoardManager.Board.missions:
                EventManager.TrackGAEvent(EventManager.GAEventType.ScrMissionScreen_BackButton);
                break;
            case BoardManager.Board.settings:
                EventManager.TrackGAEvent(EventManager.GAEventType.ScrSettings_SMBack);
                break;
        }

        Debug.Log("Button Back; currentBoard = " + BoardManager.Instance.currentBoard + ", IsPlaying = " + IsPlaying);
        BoardManager.Instance.BackBoard();
    }

    public void RestoreIAppButton() {
        SoundManager.Instance.Play(SoundManager.Sound.buttonDown);
        PluginsBinding.Instance.RestoreInapps();
    }

    public void ShowDiamondShop() {
        SoundManager.Instance.Play(SoundManager.Sound.buttonDown);
        BoardManager.Instance.SwitchBoard(BoardManager.Board.diamondShop);
    }

    public void ShowLeaderboards() {
        SoundManager.Instance.Play(SoundManager.Sound.buttonDown);
        PluginsBinding.Instance.ShowLeaderboard(PluginsBinding.LeaderboardName.PlayerLevel);
    }
}
