// The main scene, built in code as the game's scene file would hold it: the cameras, the UI canvas with
// BoardManager and its 16 boards (Board enum order), the game's managers, and the contents of the level select,
// gameplay, pause, game over, exit, loading and tutorial boards. GameplayParts and MetaParts add the rest.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class MainScene
{
    public static Transform Canvas;
    public static Camera MainCamera;
    public static Camera GuiCamera;

    static GameObject[] boards;
    static BoardManager boardManager;
    static GameManager gameManager;

    /// <summary>
    /// A plain array lookup into boards, so it works only after BuildBoards has run, and only for
    /// values BuildBoards stored; any other value throws IndexOutOfRangeException.
    /// </summary>
    public static GameObject Board(BoardManager.Board b) => boards[(int)b];

    /// <summary>
    /// The order of calls carries the dependencies between parts: each builder looks up objects
    /// that an earlier one made, and WireManagers runs last to link whatever is still unset.
    /// </summary>
    public static void Build()
    {
        // GuiCamera must exist before BuildCanvas, which parents the canvas background quad to it.
        BuildCameras();
        BuildCanvas();
        // The game's managers come first, so the parts built below find them (missions, colours, rate-me...).
        gameManager = UIKit.Obj("GameManager", null).AddComponent<GameManager>();
        gameManager.GetComponent<LevelManager>().levelsInfo = Levels.Infos;
        // The boards come before GameplayParts and MetaParts, which fill them through Board();
        // calling Board() earlier would index a null array.
        BuildBoards();

        GameplayParts.Build();
        // MetaParts must run before the boards below. BuildGameOverBoard reuses
        // MetaParts.GameOverMissions, and BuildPlugins searches the energy, diamond-shop and
        // settings boards that MetaParts fills.
        MetaParts.Build();

        UIKit.Obj("GameDataManager", null).AddComponent<GameDataManager>();
        BuildSounds();
        // BuildMenuButtons further down reads the levelSelect and levelSelectPanel stored here, so
        // this call must stay ahead of it.
        BuildLevelSelect();
        BuildGameplayBoard();
        BuildPauseBoard();
        BuildGameOverBoard();
        BuildExitBoard();
        BuildLoadingBoard();
        BuildTutorialBoard();
        BuildMenuButtons();
        BuildFadePlane();
        BuildPlugins();
        // This call comes last because it reads gameOverBoard, startButtonImage and both missions
        // badges, which the builders above set.
        WireManagers();
    }

    static void BuildCameras()
    {
        var main = UIKit.Obj("Main Camera", null);
        main.tag = "MainCamera";
        // The main camera sits 12 up and 14 back, pitched 40 degrees down toward the world origin.
        main.transform.localPosition = new Vector3(0, 12, -14);
        main.transform.localRotation = Quaternion.Euler(40, 0, 0);
        MainCamera = main.AddComponent<Camera>();
        main.AddComponent<AudioListener>();

        // The GUI camera sees a pixel-sized world: the background quad behind the UI and the GUI-space effects.
        var gui = UIKit.Obj("GuiCamera", null);
        // The camera is placed far below the game world, at y -1000, so its view stays apart from
        // the 3D scene near the origin.
        gui.transform.localPosition = new Vector3(0, -1000, -10);
        GuiCamera = gui.AddComponent<Camera>();
        GuiCamera.orthographic = true;
        // Half the screen height as orthographic size makes one world unit one pixel. On a
        // 1920-pixel-high screen the size is 960, so the view spans y -960 to 960.
        GuiCamera.orthographicSize = Screen.height / 2f;
        GuiCamera.clearFlags = CameraClearFlags.SolidColor;
        // Depth -1 makes it render before cameras with a higher depth, such as the preview camera
        // (1) and the banner camera (5). Its solid clear colour and background quad therefore lie
        // underneath them.
        GuiCamera.depth = -1;
    }

    static void BuildCanvas()
    {
        var rect = UIKit.Rect("Canvas", null);
        rect.gameObject.AddComponent<Canvas>();
        Canvas = rect;
        boardManager = rect.gameObject.AddComponent<BoardManager>();
        // The background quad is a child of the GUI camera, not of the canvas. It sits 20 units in
        // front of that camera.
        var bg = UIKit.Obj("CameraBG", GuiCamera.transform, typeof(MeshFilter), typeof(MeshRenderer));
        bg.transform.localPosition = new Vector3(0, 0, 20);
        // The quad is scaled to Screen.height units on y, which under the pixel-sized GUI camera
        // is the full screen height.
        bg.transform.localScale = new Vector3(1, Screen.height, 1);
        boardManager.cameraBG = bg.transform;
    }

    static void BuildBoards()
    {
        // Enum.GetValues yields every declared Board value, including none.
        var names = (BoardManager.Board[])Enum.GetValues(typeof(BoardManager.Board));
        // none is dropped and the rest are sorted by integer value. The array is sized by this
        // count, so the stored values must run from 0 upward without gaps; otherwise
        // boards[(int)b] goes out of range.
        var order = names.Where(b => b != BoardManager.Board.none).OrderBy(b => (int)b).ToArray();
        boards = new GameObject[order.Length];
        foreach (var b in order)
        {
            var rect = UIKit.Rect(b.ToString(), Canvas);
            rect.sizeDelta = new Vector2(Screen.width, Screen.height);
            var anim = rect.gameObject.AddComponent<BoardAnim>();
            // All four animation lists start as empty arrays, so the helpers that append with
            // Concat never meet null.
            anim.guiAnims = new GuiAnim[0];
            anim.guiRectAnims = new GuiRectAnim[0];
            anim.guiImageAnims = new GuiImageAnim[0];
            anim.controllsAnims = new GuiRectAnim[0];
            boards[(int)b] = rect.gameObject;
        }
    }

    // ---- the boards ----

    static LevelSelectBoardController levelSelect;
    static Transform levelSelectPanel;

    static void BuildLevelSelect()
    {
        var board = Board(BoardManager.Board.levelSelect);
        var panel = Panel(BoardManager.Board.levelSelect);
        levelSelectPanel = panel;
        var c = board.AddComponent<LevelSelectBoardController>();
        levelSelect = c;
        // Every per-level array below is sized by this count. As a result, index i of the buttons,
        // dots, previews and bricks always refers to the same level ID.
        int count = Levels.Infos.Length;

        c.gameName = UIKit.Text("GameName", panel, Application.productName.ToUpper()).gameObject;
        Place(c.gameName.transform, 0, 700);

        // One button per level ID, each with the children the controller looks up by name.
        c.levelButtonsParent = UIKit.Rect("LevelButtons", panel);
        for (int id = 0; id < count; id++)
        {
            var button = UIKit.Rect("Level" + id, c.levelButtonsParent);
            button.sizeDelta = new Vector2(800, 600);
            Place(UIKit.Text("TextLevelName", button).transform, 0, 200);
            UIKit.Text("TemporaryUnlocked", button, "Unlocked for one game");
            // The EXTREME button gets no click handler from UIKit and is wired by hand, so its
            // listener is the ExtremeModeSwitch on that same button. It starts inactive.
            var extreme = UIKit.Button("DarkModeSwitch", button, null, "EXTREME");
            var sw = extreme.gameObject.AddComponent<ExtremeModeSwitch>();
            sw.onMarker = UIKit.Image("On", extreme.transform).gameObject;
            extreme.onClick.AddListener(sw.SwitchButton);
            extreme.gameObject.SetActive(false);
            var stats = UIKit.Rect("levelStats", button);
            UIKit.Text("TextProgress", stats, "0%");
            // Each of the three crowns gets an enabled and a disabled image, named Crown0enabled
            // through Crown2disabled.
            for (int k = 0; k < 3; k++)
            {
                UIKit.Image("Crown" + k + "enabled", stats);
                UIKit.Image("Crown" + k + "disabled", stats);
            }
            var maxCombo = UIKit.Image("MaxCombo", stats);
            UIKit.Text("MaxComboTxt", maxCombo.transform).gameObject.AddComponent<TextTranslator>();
        }

        var dots = UIKit.Rect("Dots", panel);
        Place(dots, 0, -500);
        // There is one dot image per level, Dot0 upward, in level-ID order.
        c.levelDots = new Image[count];
        for (int i = 0; i < count; i++) c.levelDots[i] = UIKit.Image("Dot" + i, dots);
        // false here means the dots start shown, unlike the lock message and video button below.
        c.dotsParentAnim = Slide(dots, false);

        c.nextLevelButtonObj = UIKit.Button("NextLevel", panel, c.ButtonScrollRight, ">").gameObject;
        c.prevLevelButtonObj = UIKit.Button("PreviousLevel", panel, c.ButtonScrollLeft, "<").gameObject;
        Place(c.nextLevelButtonObj.transform, 450, 0);
        Place(c.prevLevelButtonObj.transform, -450, 0);

        // The locked message and the video-unlock button start hidden. The controller receives
        // their slide animations rather than the objects themselves.
        c.lockedAnim = Slide(UIKit.Text("Locked", panel, "LOCKED - finish the levels before it").transform, true);
        c.lockedVideoButtonAnim = Slide(UIKit.Button("UnlockByVideo", panel, c.ShowVideoToUnlockLevel, "PLAY ONCE FOR A VIDEO").transform, true);

        // The 3D previews: one object per level (with its brick), under one parent, seen by the preview camera.
        var previews = UIKit.Obj("LevelPreviews", null);
        previews.transform.localPosition = new Vector3(0, 300, 0);
        c.previewObjects = new Transform[count];
        c.bricks = new MeshRenderer[count];
        for (int id = 0; id < count; id++)
        {
            // Preview objects take the level's name, whereas the level buttons take the numeric
            // ID.
            var preview = UIKit.Obj("Preview" + Levels.Infos[id].levelName, previews.transform);
            c.previewObjects[id] = preview.transform;
            var brick = UIKit.Obj("Brick", preview.transform, typeof(MeshFilter), typeof(MeshRenderer));
            c.bricks[id] = brick.GetComponent<MeshRenderer>();
            c.bricks[id].sharedMaterial = UIKit.Material("PreviewBrick", Color.white);
        }
        var previewCamera = UIKit.Obj("PreviewCamera", null);
        // The camera sits 3 units above and 12 behind the previews' parent (y 300, z 0), looking
        // along +z at them.
        previewCamera.transform.localPosition = new Vector3(0, 303, -12);
        previewCamera.AddComponent<Camera>().depth = 1;
        // The preview camera itself carries a GuiAnim: hidden at awake, a delta of 40 on y, and
        // speed 4.
        c.camera3DPreview = previewCamera.AddComponent<GuiAnim>();
        c.camera3DPreview.delta = true;
        c.camera3DPreview.hideOrDeltaPos = new Vector3(0, 40, 0);
        c.camera3DPreview.hideAtAwake = true;
        c.camera3DPreview.speed = 4f;
    }

    // The menu on the level select, each bound to the GameManager handler the scene binds.
    static void BuildMenuButtons()
    {
        // These two fields are null until BuildLevelSelect has run.
        var panel = levelSelectPanel;
        var game = gameManager;
        // Handlers are bound as method groups on gameManager, which Build creates before any
        // board.
        UIKit.Button("Settings", panel, game.ShowSettings, "SETTINGS");
        var shop = UIKit.Button("Shop", panel, game.ShowShop, "SHOP");
        var badge = UIKit.Image("Badge", shop.transform);
        levelSelect.shopNotificationTxt = UIKit.Text("Count", badge.transform);
        var missions = UIKit.Button("Missions", panel, game.ShowMissionsPanel, "MISSIONS");
        levelSelect.buttonMissions = missions.gameObject;
        // Slot 0 of missionsIcons gets the level select badge; BuildGameOverBoard fills slot 1.
        missionsIcons[0] = MissionsBadge(missions);
        // A lambda is needed because ShowEnergyPanel takes a bool; this menu button passes false.
        UIKit.Button("Energy", panel, () => game.ShowEnergyPanel(false), "BALLS");
        UIKit.Button("DiamondShop", panel, game.ShowDiamondShop, "DIAMONDS");
        UIKit.Button("Leaderboard", panel, game.ShowLeaderboards, "LEADERBOARD");
        UIKit.Button("Achievements", panel, game.GpgsButtonDown, "ACHIEVEMENTS");
        // Only the label Text of these two buttons is kept, found with GetComponentInChildren.
        game.darkModeButtonTxt = UIKit.Button("DarkMode", panel, game.ChangeDarkMode, "DarkMode: OFF").GetComponentInChildren<Text>();
        game.darkModeMaterialButtonTxt = UIKit.Button("DarkMaterial", panel, game.ChangeDarkModeMaterial, "Change Material: OFF").GetComponentInChildren<Text>();
        // The dark material is a flat grey of 0.15 in each colour channel.
        game.darkModeMaterial = UIKit.Material("DarkMode", new Color(0.15f, 0.15f, 0.15f));
    }

    static Image startButtonImage;
    /// <summary>
    /// Holds two badges: [0] on the level select menu and [1] on the game-over board. WireManagers
    /// hands the whole array to the missions board controller.
    /// </summary>
    static MissionsIcon[] missionsIcons = new MissionsIcon[2];

    // The MISSIONS button's badge: its state image, the uncollected count, "LVL n", the countdown and the level bar.
    static MissionsIcon MissionsBadge(Button button)
    {
        var icon = button.gameObject.AddComponent<MissionsIcon>();
        icon.images = new[] { UIKit.Image("State", button.transform) };
        icon.notificationObject = UIKit.Image("Badge", button.transform).gameObject;
        icon.notificationText = UIKit.Text("Count", icon.notificationObject.transform);
        icon.levelTxt = UIKit.Text("Level", button.transform);
        icon.missionsTime = UIKit.Text("Time", button.transform);
        icon.levelProgressBar = UIKit.Image("LevelBar", button.transform);
        return icon;
    }

    static void BuildGameplayBoard()
    {
        var board = Board(BoardManager.Board.gameplay);
        // This is the BoardAnim that BuildBoards added. Appending to its guiRectAnims makes an
        // element slide with the board.
        var anim = board.GetComponent<BoardAnim>();
        var controller = board.AddComponent<GameplayBoardController>();

        // The tap hint: its own image first, then the blinking parts (0-1 and 2-3 alternate).
        var hand = UIKit.Image("Hand", board.transform);
        Place(hand.transform, 0, -300);
        // The loop runs i = 1 to 3, creating HandPart1 to HandPart3 as children of the hand image.
        for (int i = 1; i < 4; i++) UIKit.Image("HandPart" + i, hand.transform);
        Slide(hand.transform, true);
        var h = hand.gameObject.AddComponent<HandAnim>();
        // The tap hint text is its own slide, hidden at start, which HandAnim shows along with the
        // hand.
        h.otherAnimsToShow = new[] { Slide(UIKit.Text("TapHint", board.transform, "TAP TO THE BEAT").transform, true) };
        h.otherImagesToColorChangeToGUIColor = new Image[0];
        var tipBg = UIKit.Image("TipBg", board.transform);
        h.tipsBgAnim = tipBg.gameObject.AddComponent<GuiImageAnim>();
        h.tipsBgAnim.hideImmediatelyAtAwake = true;
        h.tipsTxt = UIKit.Text("Tip", board.transform);
        h.tipsTxtAnim = Slide(h.tipsTxt.transform, true);
        h.tipsParticleImage = new GuiAnim[3];
        // There are three tip icons. Each is hidden at awake and has a y delta of one screen
        // height downward, for example -1920 on a 1920-pixel screen.
        for (int i = 0; i < 3; i++)
        {
            var icon = UIKit.Image("TipIcon" + i, board.transform).gameObject.AddComponent<GuiAnim>();
            icon.useLocalPos = true;
            icon.delta = true;
            icon.hideOrDeltaPos = new Vector3(0, -Screen.height, 0);
            icon.hideAtAwake = true;
            icon.speed = 4f;
            h.tipsParticleImage[i] = icon;
        }
        controller.handAnim = h;

        var pause = UIKit.Button("Pause", board.transform, gameManager.SetPauseButton, "II");
        Place(pause.transform, 440, 860);
        // pauseButton is a one-element array holding the pause button's slide.
        gameManager.pauseButton = new[] { Slide(pause.transform, true) };
        // It leaves with the board too (a won level hides the results' pause button no other way).
        anim.guiRectAnims = anim.guiRectAnims.Concat(gameManager.pauseButton).ToArray();

        // The start button: a loaded level starts at once instead of after the start delay.
        var start = UIKit.Button("Start", board.transform, gameManager.StartLevelGameplay);
        // Only the start button's Image is kept. WireManagers gives it to Settings when Settings
        // has none.
        startButtonImage = start.GetComponent<Image>();
        // The start button also slides with the board and starts hidden.
        anim.guiRectAnims = anim.guiRectAnims.Concat(new[] { Slide(start.transform, true) }).ToArray();
    }

    static void BuildPauseBoard()
    {
        var panel = Panel(BoardManager.Board.pause);
        // The dim image is created after the panel, but DimBackground moves it to the first
        // sibling, so it still draws behind the panel.
        DimBackground(BoardManager.Board.pause);
        UIKit.Text("Title", panel, "PAUSED");
        UIKit.Button("Resume", panel, gameManager.PauseButtonResume, "RESUME");
        UIKit.Button("Restart", panel, gameManager.PauseButtonRestart, "RESTART");
        UIKit.Button("Menu", panel, gameManager.PauseButtonMenu, "MENU");
    }

    static GameOverBoard gameOverBoard;

    // The results board slides as a whole: GameOverBoard reads the GuiRectAnim on its own object.
    static void BuildGameOverBoard()
    {
        var board = Board(BoardManager.Board.gameOver);
        var t = board.transform;
        var anim = board.GetComponent<BoardAnim>();
        // The board's own slide goes into its own BoardAnim and starts hidden.
        anim.guiRectAnims = anim.guiRectAnims.Concat(new[] { Slide(t, true) }).ToArray();
        var g = board.AddComponent<GameOverBoard>();
        gameOverBoard = g;
        var game = gameManager;

        g.levelName = UIKit.Text("LevelName", t);
        Place(g.levelName.transform, 0, 700);
        g.gameoverProgressTxt = UIKit.Text("Progress", t);
        g.gameoverProgressImage = UIKit.Image("ProgressBar", t);
        g.gameoverBestProgressTxt = UIKit.Text("Best", t);
        var crowns = UIKit.Rect("Crowns", t);
        // Index i in crownsDisabled and crownsEnabled names the same crown in its two states.
        g.crownsDisabled = new Image[3];
        g.crownsEnabled = new Image[3];
        for (int i = 0; i < 3; i++)
        {
            g.crownsDisabled[i] = UIKit.Image("Crown" + i + "disabled", crowns);
            g.crownsEnabled[i] = UIKit.Image("Crown" + i + "enabled", crowns);
        }
        g.longestComboBg = UIKit.Image("LongestComboBg", t);
        g.longestCombo = UIKit.Text("LongestCombo", g.longestComboBg.transform);
        g.newBestCombo = UIKit.Text("NewBestCombo", g.longestComboBg.transform, "NEW BEST!");
        g.restartButtonObject = UIKit.Button("Restart", t, game.GameRestartCurrentLevel, "RESTART").gameObject;
        g.nextLevelButtonObject = UIKit.Button("Next", t, game.GamePlayNextLevel, "NEXT LEVEL").gameObject;
        // Continue and Menu are only bound to handlers; GameOverBoard keeps no reference to them.
        UIKit.Button("Continue", t, game.GameContinueCurrentLevel, "CONTINUE");
        UIKit.Button("Menu", t, game.ShowLevelsBoard, "MENU");
        g.disableInIntroLevel = new GameObject[0];
        g.enableInIntroLevel = new GameObject[0];

        var missionsButton = UIKit.Button("Missions", t, game.ShowMissionsPanel, "MISSIONS");
        // This mirrors the pause button's position (440, 860) on the left side.
        Place(missionsButton.transform, -440, 860);
        missionsIcons[1] = MissionsBadge(missionsButton);
        g.leftUpMissionsButton = Slide(missionsButton.transform, false);
        // The copy of the missions that MetaParts built under this board is reused. An empty rect
        // is made here only when that field is still null.
        g.missionsButtonsParent = MetaParts.GameOverMissions != null ? MetaParts.GameOverMissions : UIKit.Rect("Missions", t);
        // GameOverBoard receives two positions, one used after a win and one after a fail.
        g.missionsButtonsParentPosWin = -350f;
        g.missionsButtonsParentPosFail = -250f;
    }

    static void BuildExitBoard()
    {
        var panel = Panel(BoardManager.Board.exit);
        UIKit.Text("Question", panel, "Quit the game?");
        UIKit.Button("Yes", panel, gameManager.ExitGameYes, "YES");
        UIKit.Button("No", panel, gameManager.ExitGameNo, "NO");
    }

    static void BuildLoadingBoard()
    {
        var panel = Panel(BoardManager.Board.loading);
        UIKit.Text("Loading", panel, "LOADING...");
    }

    static void BuildTutorialBoard()
    {
        var panel = Panel(BoardManager.Board.tutorial);
        UIKit.Text("Tutorial", panel, "Tap each time the ball reaches a turn, a jump or a teleport, in time with the music.");
        // The lambda resolves GameManager.Instance when clicked, not while the scene is built.
        UIKit.Button("Back", panel, () => GameManager.Instance.BackButton(), "BACK");
    }

    // The white fade plane over the whole UI and the loading indicator (fill, spinner, percent).
    static void BuildFadePlane()
    {
        // The plane is created after every board, so it is the canvas's last child, and uGUI draws
        // it on top of all of them.
        var plane = UIKit.Image("FadePlane", Canvas);
        plane.rectTransform.sizeDelta = new Vector2(Screen.width, Screen.height);
        var fade = plane.gameObject.AddComponent<FadePlaneAndLoadingInfoControler>();
        fade.whitePlaneImage = plane;
        fade.enabledAlpha = 0.5f;
        var loading = UIKit.Rect("LoadingInfo", plane.transform);
        fade.loadingFillImage = UIKit.Image("Fill", loading);
        fade.rotateTrans = new Transform[] { UIKit.Image("Spinner", loading).transform };
        // There is one angle per rotating transform: the single spinner turns -360 degrees, one
        // full turn, at 100 percent.
        fade.rotationAt100Percent = new[] { -360f };
        fade.loadingProgressTxt = UIKit.Text("LoadingProgress", loading);
    }

    // ---- managers ----

    // Seconds of each sound, in Sound enum order.
    static readonly float[] SfxLengths = { 1.2f, 1.5f, 0.5f, 0.6f, 0.2f, 2f, 1f, 1f, 2f, 2f, 1f, 0.5f, 0.3f, 0.3f, 1.5f, 0.8f };

    // SoundManager with its sounds in Sound enum order; the clips it and the level select load by path.
    static void BuildSounds()
    {
        var sound = UIKit.Obj("SoundManager", null).AddComponent<SoundManager>();
        string[] names = Enum.GetNames(typeof(SoundManager.Sound));
        // There is one SoundParameter per Sound name, at the same index as the enum, with the file
        // name equal to the enum name.
        sound.sounds = new SoundManager.SoundParameter[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            sound.sounds[i] = new SoundManager.SoundParameter { fileName = names[i] };
            // SfxLengths is read by the same index, so the Sound enum may have at most 16 names; a
            // seventeenth would throw IndexOutOfRangeException.
            Clip(sound.sfxPath + names[i], SfxLengths[i]);
        }
        // There is a single music entry: looped, at volume 0.6, and kept playing while the game is
        // paused.
        sound.musics = new[] { new SoundManager.SoundParameter { fileName = "menu", volume = 0.6f, loop = true, pauseOnGamePause = false } };
        Clip(sound.musicPath + "menu", 90f);
        // Each level gets one 30-second preview clip, named level0preview, level1preview and so
        // on.
        for (int id = 0; id < Levels.Infos.Length; id++) Clip(sound.sfxPath + "level" + id + "preview", 30f);
    }

    static void Clip(string path, float seconds)
    {
        // The clip name is the text after the last '/'. With no '/', LastIndexOf returns -1, so
        // the whole path is used; for "x/y/tap" the name is "tap".
        string name = path.Substring(path.LastIndexOf('/') + 1);
        // Clips use 44100 samples per second, two channels, and no streaming. A 1.2-second clip
        // has (int)(1.2 * 44100) = 52920 samples.
        Resources.Register(path, AudioClip.Create(name, (int)(seconds * 44100), 2, 44100, false));
    }

    static void BuildPlugins()
    {
        UIKit.Obj("ExponeaManager", null).AddComponent<ExponeaManager>();
        var binding = UIKit.Obj("PluginsBinding", null).AddComponent<PluginsBinding>();
        // Prices shown on the buttons of the products, in ProductName order.
        string[][] priceButtons = {
            new[] { "energy", "BuyEnergy" }, new[] { "energy", "Infinite" }, new[] { "diamondShop", "SmallPack" },
            new[] { "diamondShop", "MediumPack" }, new[] { "diamondShop", "BigPack" } };
        binding.priceTexts = new Text[priceButtons.Length];
        for (int i = 0; i < priceButtons.Length; i++)
        {
            // Enum.Parse turns the first string into a Board value and throws if no Board member
            // has that name.
            var board = (BoardManager.Board)Enum.Parse(typeof(BoardManager.Board), priceButtons[i][0]);
            Transform button = FindDeep(Board(board).transform, priceButtons[i][1]);
            // The price text goes under the named button when FindDeep finds it; otherwise it goes
            // directly under the board.
            binding.priceTexts[i] = UIKit.Text("Price", button != null ? button : Board(board).transform);
        }
        binding.noAdsObjectsToDisableAfterRemovingAds = new GameObject[0];
        binding.objectToDisableInReview = new GameObject[0];
        // The restore button's label is reused when MetaParts built Settings with a restore
        // button. Otherwise a bare text is made on the settings board.
        Button restore = MetaParts.Settings != null && MetaParts.Settings.restoreButton != null ? MetaParts.Settings.restoreButton.GetComponent<Button>() : null;
        binding.restorePurchaseButtonTxt = restore != null ? restore.GetComponentInChildren<Text>() : UIKit.Text("RestorePurchases", Board(BoardManager.Board.settings).transform);

        var pluginManager = UIKit.Obj("PluginManager", null).AddComponent<PluginManager>();
        // The tester GUI and the FPS counter ride on the plugin manager; the tester GUI opens by a drag through
        // the corners top left, top right, bottom right, bottom left while the remote PM_TESTER_GUI_ON is TRUE.
        UIKit.Add<PMTesterGUI>("PMTesterGUI", pluginManager.transform).Sequence = "TL;TR;BR;BL;";
        UIKit.Add<PMFPS>("PMFPS", pluginManager.transform);
        BuildHouseBanner();
    }

    // The maker's house banners (ValvitixBanner, found by FindObjectOfType): its own orthographic camera far off the
    // game's, a full-screen banner with its close button and a small banner, hit on layer 31 through that camera.
    static void BuildHouseBanner()
    {
        var rig = new GameObject("ValvitixBanner");
        // The rig starts inactive so the camera and banner components wake only when it is
        // activated at the end, once every field and child is set.
        rig.SetActive(false);
        rig.transform.position = new Vector3(5000, 0, -10);
        var camera = rig.AddComponent<Camera>();
        camera.orthographic = true;
        // Size 1.5 gives a view 3 units high, matching the height used for the quads below.
        camera.orthographicSize = 1.5f;
        camera.depth = 5;
        var banner = rig.AddComponent<ValvitixBanner>();
        banner.ValvitixCamera = camera;
        banner.landscapeOrientation = false;
        // Width follows the screen's aspect ratio. On 1080 by 1920 it is 3 * 1080 / 1920 = 1.6875
        // units, so the quads fill the view exactly.
        float height = 3f, width = height * Screen.width / Screen.height;
        banner.ValvitixScreen = UIKit.Obj("Screen", rig.transform, typeof(MeshFilter), typeof(MeshRenderer));
        banner.ValvitixScreen.transform.localPosition = new Vector3(0, 0, 12);
        banner.ValvitixScreen.transform.localScale = new Vector3(width, height, 0.1f);
        banner.ValvitixFullScreenBanner = UIKit.Obj("FullScreenBanner", rig.transform, typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider));
        // The full-screen banner sits at z 11, in front of the screen quad at z 12 and the lights
        // at z 13.
        banner.ValvitixFullScreenBanner.transform.localPosition = new Vector3(0, 0, 11);
        banner.ValvitixFullScreenBanner.transform.localScale = new Vector3(width, height, 0.1f);
        // The close button sits in the full-screen banner's top right corner (screen pixels about 970, 1825).
        banner.ValvitixCloseButton = UIKit.Obj("CloseButton", banner.ValvitixFullScreenBanner.transform, typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider));
        // These positions are local to the full-screen banner's scale. So 0.4 and 0.45 are
        // fractions of its width and height from its centre, and -5 brings the button toward the
        // camera.
        banner.ValvitixCloseButton.transform.localPosition = new Vector3(0.4f, 0.45f, -5f);
        banner.ValvitixCloseButton.transform.localScale = new Vector3(0.1f, 0.06f, 1f);
        banner.TopLeftPoint = UIKit.Obj("TopLeftPoint", rig.transform);
        // The point sits at the view's top left corner: half a width left, half a height up, 10
        // units in front.
        banner.TopLeftPoint.transform.localPosition = new Vector3(-width / 2, height / 2, 10);
        banner.ValvitixSmallBannerTopLeftPoint = UIKit.Obj("SmallBannerTopLeftPoint", banner.TopLeftPoint.transform, typeof(BoxCollider));
        banner.ValvitixSmallBanner = UIKit.Obj("SmallBanner", banner.ValvitixSmallBannerTopLeftPoint.transform, typeof(MeshFilter), typeof(MeshRenderer));
        foreach (GameObject art in new[] { banner.ValvitixFullScreenBanner, banner.ValvitixSmallBanner })
            art.GetComponent<Renderer>().material = UIKit.Material("ValvitixBannerArt", Color.white);
        banner.Lights = UIKit.Obj("Lights", rig.transform, typeof(MeshFilter), typeof(MeshRenderer));
        banner.Lights.transform.localPosition = new Vector3(0, 0, 13);
        banner.Lights.GetComponent<Renderer>().material = UIKit.Material("ValvitixLights", new Color(0, 0, 0, 0));
        // Passing true includes inactive objects, so every part, the rig included, moves to layer
        // 31.
        foreach (Transform part in rig.GetComponentsInChildren<Transform>(true)) part.gameObject.layer = 31;
        rig.SetActive(true);
    }

    // Links between the parts, made once every part is built.
    static void WireManagers()
    {
        var b = boardManager;
        // BoardManager gets each board's BoardAnim in the same enum order as boards.
        b.boards = boards.Select(g => g.GetComponent<BoardAnim>()).ToArray();
        b.gameOverBoard = gameOverBoard;
        // These assignments only fill fields still null; MetaParts.WireExisting normally sets them
        // already.
        if (b.shop == null) b.shop = MetaParts.Shop;

        var game = gameManager;
        if (game.rateMeController == null) game.rateMeController = MetaParts.RateMe;
        if (game.shopTutorialController == null) game.shopTutorialController = MetaParts.ShopTutorial;
        var colors = game.GetComponent<GameColorManager>();
        // Level colours are filled in only when the list is empty.
        if (colors.levelsDefaultColors.Length == 0) colors.levelsDefaultColors = Levels.Colors;
        var missions = game.GetComponent<MissionsManager>();
        if (missions.missionBoardController == null) missions.missionBoardController = MetaParts.Missions;
        // This line has no null check, so MetaParts.Build must have created Missions by now.
        MetaParts.Missions.missionsButtons = missionsIcons;
        if (MetaParts.Settings != null && MetaParts.Settings.startGameplayButton == null)
            MetaParts.Settings.startGameplayButton = startButtonImage;
    }

    // ---- helpers ----

    // The board's contents: a panel that the board's BoardAnim slides in and out, inactive while hidden.
    static Transform Panel(BoardManager.Board b)
    {
        var board = Board(b);
        var panel = UIKit.Rect("Panel", board.transform);
        // The panel is screen-sized. Its slide is hidden at start, moves at speed 4, and relies on
        // BuildBoards having set guiRectAnims to a non-null array.
        panel.sizeDelta = new Vector2(Screen.width, Screen.height);
        var anim = board.GetComponent<BoardAnim>();
        anim.guiRectAnims = anim.guiRectAnims.Concat(new[] { Slide(panel, true) }).ToArray();
        return panel;
    }

    // A dark full-screen image that fades in with the board.
    static void DimBackground(BoardManager.Board b)
    {
        var board = Board(b);
        var dim = UIKit.Image("Dim", board.transform);
        // uGUI draws earlier siblings first, so the dim image ends up behind the board's panel and
        // buttons.
        dim.transform.SetAsFirstSibling();
        dim.rectTransform.sizeDelta = new Vector2(Screen.width, Screen.height);
        // The colour is black at 60 percent opacity.
        dim.color = new Color(0, 0, 0, 0.6f);
        var fade = dim.gameObject.AddComponent<GuiImageAnim>();
        fade.hideImmediatelyAtAwake = true;
        var anim = board.GetComponent<BoardAnim>();
        anim.guiImageAnims = anim.guiImageAnims.Concat(new[] { fade }).ToArray();
    }

    // A slide that deactivates the element while hidden; a button on it is pressable only once fully shown.
    static GuiRectAnim Slide(Transform t, bool hiddenAtStart)
    {
        var anim = t.gameObject.AddComponent<GuiRectAnim>();
        anim.disableObjectOnHide = true;
        anim.hideImmediatelyAtAwake = hiddenAtStart;
        anim.speed = 4f;
        return anim;
    }

    static void Place(Transform t, float x, float y)
    {
        ((RectTransform)t).anchoredPosition = new Vector2(x, y);
    }

    /// <summary>
    /// This is a depth-first search of the descendants in child order. The root itself is not
    /// tested, the first match wins, and null means no match.
    /// </summary>
    static Transform FindDeep(Transform root, string name)
    {
        foreach (Transform child in root)
        {
            if (child.name == name) return child;
            Transform found = FindDeep(child, name);
            if (found != null) return found;
        }
        return null;
    }
}
