// The main scene's meta-game objects and the contents of their boards, as the game's scene holds them: the shop
// (3D scrollers, previews, camera) and its tutorial, missions, energy, settings, languages, rate-me, diamond shop,
// the notification prompt and the achievements manager. Each button is bound to the handler the scene binds.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class MetaParts
{
    /// <summary>
    /// These static references to the built controllers are read by MainScene's BuildGameOverBoard,
    /// BuildPlugins and WireManagers. They stay null until Build runs.
    /// </summary>
    public static Shop Shop;
    public static ShopTutorialController ShopTutorial;
    public static MissionsBoardController Missions;
    public static RateMeController RateMe;
    public static Settings Settings;
    public static PlayerPreviewObject MenuPreview;
    // The game-over board's copy of the missions (its frames are cloned in by MissionsBoardController.Awake).
    public static Transform GameOverMissions;

    const int BallsCount = 30, HatsCount = 23, HatModels = 22;
    /// <summary>
    /// Filled by each DiamondsCounter call during Build in call order: shop, missions, energy,
    /// diamond shop.
    /// </summary>
    static readonly List<Text> diamondsTexts = new List<Text>();

    public static void Build()
    {
        // Cleared first so that a second Build does not keep texts from an earlier one.
        diamondsTexts.Clear();
        BuildShop();
        BuildShopTutorial();
        BuildMissions();
        // The prompt is built after BuildMissions because its buttons bind handlers on Missions.
        BuildNotificationPrompt();
        BuildEnergy();
        BuildSettings();
        BuildLanguages();
        BuildRateMe();
        BuildDiamondShop();
        var achievements = UIKit.Obj("AchievementsManager", null).AddComponent<AchievementsManager>();
        achievements.editorDebug = UIKit.Obj("EditorDebug", achievements.transform).AddComponent<TextMesh>();
        // This runs after all the builders, so the array holds all four counters.
        Missions.diamondsTxt = diamondsTexts.ToArray();
        WireExisting();
    }

    // Links to objects that other parts of the scene own, made here when those are already built.
    static void WireExisting()
    {
        // MainScene.Canvas must already be set, so BuildCanvas has to run first. The null check
        // covers a canvas without a BoardManager.
        var boards = MainScene.Canvas.GetComponent<BoardManager>();
        if (boards != null) boards.shop = Shop;
        // FindObjectOfType returns null when there is no active GameManager. The fields are then
        // left for MainScene.WireManagers to fill.
        var game = UnityEngine.Object.FindObjectOfType<GameManager>();
        if (game != null)
        {
            game.shopTutorialController = ShopTutorial;
            game.rateMeController = RateMe;
        }
        var missions = UnityEngine.Object.FindObjectOfType<MissionsManager>();
        if (missions != null) missions.missionBoardController = Missions;
    }

    static void BuildShop()
    {
        var cameraGo = UIKit.Obj("ShopCamera", null);
        // The shop and its camera share y -100, with the camera 10 units behind.
        cameraGo.transform.localPosition = new Vector3(0, -100, -10);
        var camera = cameraGo.AddComponent<Camera>();
        camera.orthographic = true;
        // Size 8 gives a view 16 units high.
        camera.orthographicSize = 8f;

        var shopGo = UIKit.Obj("Shop", null);
        shopGo.transform.localPosition = new Vector3(0, -100, 0);
        Shop = shopGo.AddComponent<Shop>();
        Shop.cameraTrans = cameraGo.transform;
        // The hide position is 8 units further back than the start position.
        Shop.cameraHidePos = new Vector3(0, -100, -18);
        // The balls scroller is first and the hats scroller second; buttonHighlights and
        // dotsForSlider use the same order.
        Shop.scrollers = new[] { Scroller("BallsScroller", shopGo.transform, camera, BallsCount, "Ball"), Scroller("HatsScroller", shopGo.transform, camera, HatsCount, "Hat") };

        var previewParent = UIKit.Obj("PreviewParent", shopGo.transform);
        previewParent.transform.localPosition = new Vector3(0, 4, 0);
        var previewAnim = previewParent.AddComponent<GuiAnim>();
        previewAnim.useLocalPos = true;
        previewAnim.delta = true;
        // The delta is 12 units upward.
        previewAnim.hideOrDeltaPos = new Vector3(0, 12, 0);
        previewAnim.speed = 4f;
        Shop.previewParentAnim = previewAnim;
        Shop.shopPlayerPreview = Preview("ShopPlayerPreview", previewParent.transform);
        // RotateHat goes on the shop preview's hat parent, so it moves whichever hat model is
        // shown under it.
        Shop.hat = Shop.shopPlayerPreview.hatPreviewParent.gameObject.AddComponent<RotateHat>();
        Shop.hat.rotation0 = new Vector3(0, 0, 15);
        Shop.hat.rotateCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        // The jump curve rises to 0.5 at time 0.3 and falls back to 0 at 0.6.
        Shop.hat.jumpCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.3f, 0.5f), new Keyframe(0.6f, 0));
        var paddle = UIKit.Obj("PreviewPaddle", previewParent.transform);
        paddle.AddComponent<SpriteRenderer>();
        Shop.mainPreviewPaddle = paddle.AddComponent<SpriteColorAnim>();
        Shop.mainPreviewPaddle.hideAtAwake = true;
        Shop.unlockParticleTransform = UIKit.Obj("UnlockParticles", previewParent.transform).transform;
        Shop.scrollerPaddle = UIKit.Obj("ScrollerPaddle", shopGo.transform, typeof(SpriteRenderer));

        // The menu preview is a separate preview with no parent, placed at (0, 1, 0).
        MenuPreview = Preview("MenuPlayerPreview", null);
        MenuPreview.transform.localPosition = new Vector3(0, 1, 0);
        Shop.menuPlayerPreview = MenuPreview;

        var panel = Panel(BoardManager.Board.shop);
        var slidersBg = UIKit.Image("SlidersBg", panel);
        Shop.slidersBg = slidersBg.gameObject.AddComponent<GuiImageAnim>();
        Shop.buttonHighlights = new[] { Anim(UIKit.Image("BallsHighlight", panel).transform), Anim(UIKit.Image("HatsHighlight", panel).transform) };
        Shop.dotsForSlider = new[] { UIKit.Rect("BallsDots", panel).gameObject, UIKit.Rect("HatsDots", panel).gameObject };
        UIKit.Button("Balls", panel, Shop.ShowBallsShop, "BALLS");
        UIKit.Button("Hats", panel, Shop.ShowHatsShop, "HATS");
        UIKit.Button("Left", panel, Shop.ScrollLeftButton, "<");
        UIKit.Button("Right", panel, Shop.ScrollRightButton, ">");
        Shop.objectName = UIKit.Text("ObjectName", panel);
        Shop.objectPrice = UIKit.Text("ObjectPrice", panel);
        // The unlock, equip and unequip buttons start hidden.
        Shop.buttonUnlock = Anim(UIKit.Button("Unlock", panel, Shop.ButtonUnlock, "UNLOCK").transform, true);
        Shop.buttonEquip = Anim(UIKit.Button("Equip", panel, Shop.ButtonEquip, "EQUIP").transform, true);
        Shop.buttonUnequip = Anim(UIKit.Button("Unequip", panel, Shop.ButtonUnequipHat, "UNEQUIP").transform, true);
        // This button has no label and calls the same handler as the UNLOCK button.
        Shop.invisibleUnlockButton = UIKit.Button("UnlockPreview", panel, Shop.ButtonUnlock).gameObject;
        DiamondsCounter(panel);
        BackButton(panel);
    }

    static Scroller Scroller(string name, Transform shop, Camera camera, int count, string item)
    {
        var go = UIKit.Obj(name, shop);
        // The items, named item0 upward, exist before the Scroller is added and are counted by
        // itemsCount.
        for (int i = 0; i < count; i++) UIKit.Obj(item + i, go.transform, typeof(MeshFilter), typeof(MeshRenderer));
        var s = go.AddComponent<Scroller>();
        s.scrollerName = name;
        // In an expression inside this class, the name Scroller means this method, so global:: is
        // needed to reach the type.
        s.scrollerType = global::Scroller.Type.horizontal;
        s.scrollerCamera = camera;
        s.itemsCount = count;
        s.setItemsAtAwake = true;
        s.scrollAreaStart = 0.3f;
        s.scrollAreaEnd = 0.6f;
        return s;
    }

    // A preview with one model per ball (as the shop's tables index them) and one per hat.
    static PlayerPreviewObject Preview(string name, Transform parent)
    {
        var go = UIKit.Obj(name, parent);
        var p = go.AddComponent<PlayerPreviewObject>();
        p.ballPreviewParent = UIKit.Obj("Balls", go.transform).transform;
        p.hatPreviewParent = UIKit.Obj("Hats", go.transform).transform;
        // The hat parent sits 0.6 units above the preview's origin.
        p.hatPreviewParent.localPosition = new Vector3(0, 0.6f, 0);
        for (int i = 0; i < BallsCount; i++) UIKit.Obj("Ball" + i, p.ballPreviewParent, typeof(MeshFilter), typeof(MeshRenderer));
        // The hat models use HatModels, a separate count from the HatsCount items of the hats
        // scroller.
        for (int i = 0; i < HatModels; i++) UIKit.Obj("Hat" + i, p.hatPreviewParent, typeof(MeshFilter), typeof(MeshRenderer));
        return p;
    }

    static void BuildShopTutorial()
    {
        var board = MainScene.Board(BoardManager.Board.shopTutorial);
        ShopTutorial = board.AddComponent<ShopTutorialController>();
        var panel = Panel(BoardManager.Board.shopTutorial);
        ShopTutorial.ballsObj = UIKit.Text("BallsTutorial", panel, "You can afford new balls! Visit the shop.").gameObject;
        ShopTutorial.hatsObj = UIKit.Text("HatsTutorial", panel, "You can afford new hats! Visit the shop.").gameObject;
        UIKit.Button("OK", panel, ShopTutorial.OkButton, "OK");
    }

    static void BuildMissions()
    {
        var board = MainScene.Board(BoardManager.Board.missions);
        Missions = board.AddComponent<MissionsBoardController>();
        // Each array holds three colours, with the same index in both arrays going together.
        Missions.buttonStateColors = new[] { new Color(0.2f, 0.4f, 0.8f), new Color(0.2f, 0.8f, 0.3f), new Color(0.5f, 0.5f, 0.5f) };
        Missions.buttonStateSecondColors = new[] { new Color(0.1f, 0.2f, 0.5f), new Color(0.1f, 0.5f, 0.2f), new Color(0.3f, 0.3f, 0.3f) };
        Missions.hideRightPosX = 1200f;
        Missions.hideLeftPosX = -1200f;

        var panel = Panel(BoardManager.Board.missions);
        // Frame 0 is the template the controller clones for the other frames and for the game-over board.
        Missions.buttonsParent = UIKit.Rect("MissionFrames", panel);
        // The template frame is the one created with the collect and skip buttons.
        MissionFrame(UIKit.Image("MissionFrame", Missions.buttonsParent).gameObject, true);
        Missions.levelTxt = UIKit.Text("Level", panel);
        Missions.levelProgressBar = UIKit.Image("LevelProgress", panel);
        Missions.missionsProgressBar = UIKit.Image("MissionsProgress", panel);
        Missions.missionsTime = UIKit.Text("MissionsTime", panel);
        Missions.missionsTimeAnim = Anim(Missions.missionsTime.transform);
        Missions.toNewMissionsTime = UIKit.Text("NewMissionsTime", panel);
        Missions.toNewMissionsTimeAnim = Anim(Missions.toNewMissionsTime.transform, true);
        Missions.chestDiamondsTxt = UIKit.Text("ChestDiamonds", panel);
        Missions.openChestAnims = new[] { Anim(UIKit.Button("OpenChest", panel, Missions.StartOpenChestAnim, "OPEN CHEST").transform, true) };
        Missions.openChestParticlesTransform = UIKit.Rect("ChestParticles", panel);
        DiamondsCounter(panel);
        BackButton(panel);

        var gameOver = MainScene.Board(BoardManager.Board.gameOver).transform;
        // The game-over board's missions rect is made here and kept in GameOverMissions, which
        // MainScene.BuildGameOverBoard, called later, picks up.
        var gameOverMissions = UIKit.Rect("Missions", gameOver);
        GameOverMissions = gameOverMissions;
        Missions.gameOverBoard_missionsObject = gameOverMissions.gameObject;
        Missions.gameOverBoardButtonsParent = UIKit.Rect("MissionFrames", gameOverMissions);
        var timer = UIKit.Rect("NewMissionsTimer", gameOver);
        Missions.gameOverBoard_toNewMissionsTimeObject = timer.gameObject;
        Missions.toNewMissionsTimeGameOver = UIKit.Text("NewMissionsTime", timer);

        var notification = UIKit.Image("MissionNotification", MainScene.Board(BoardManager.Board.gameplay).transform);
        // The gameplay notification is a frame without buttons and starts hidden.
        MissionFrame(notification.gameObject, false);
        Missions.gameplayMissionNotificationAnim = Anim(notification.transform, true);
    }

    static void MissionFrame(GameObject go, bool withButtons)
    {
        var frame = go.AddComponent<MissionFrame>();
        // frameBg is the Image that UIKit.Image created on go.
        frame.frameBg = go.GetComponent<Image>();
        frame.frameSecondBg = UIKit.Image("SecondBg", go.transform);
        frame.descriptionTxt = UIKit.Text("Description", go.transform);
        frame.progressTxt = UIKit.Text("Progress", go.transform);
        frame.progressBar = UIKit.Image("ProgressBar", go.transform);
        if (!withButtons) return;
        var collect = UIKit.Button("Collect", go.transform, null, "COLLECT");
        var press = collect.gameObject.AddComponent<MissionCollectButton>();
        press.frame = frame;
        // The button's listener targets the MissionCollectButton on that same button, which holds
        // this frame.
        collect.onClick.AddListener(press.Press);
        frame.collectButton = collect.gameObject;
        frame.skipButton = UIKit.Button("Skip", go.transform, frame.SkipMissionByVideo, "SKIP (VIDEO)").gameObject;
    }

    static void BuildNotificationPrompt()
    {
        var panel = Panel(BoardManager.Board.registerLocalNotifications);
        UIKit.Text("Prompt", panel, "Get a notification when new missions are available?");
        UIKit.Button("Yes", panel, Missions.RegisterLocalNotificationYES, "YES");
        UIKit.Button("No", panel, Missions.RegisterLocalNotificationNO, "NO");
    }

    static void BuildEnergy()
    {
        var energy = UIKit.Obj("EnergyManager", null).AddComponent<EnergyManager>();
        var panel = Panel(BoardManager.Board.energy);
        energy.energyCountTxt = new[] { UIKit.Text("EnergyCount", panel) };
        var filling = UIKit.Rect("NextEnergy", panel);
        UIKit.Text("Label", filling, "Next ball in");
        energy.timeToNextEnergyIncreaseTxt = new[] { UIKit.Text("Time", filling) };
        // The three object groups are tied to the filling, full and infinite energy states.
        energy.objectsEnabledOnlyIfFilling = new[] { filling.gameObject };
        energy.objectsEnabledOnlyIfFullEnergy = new[] { UIKit.Text("FullEnergy", panel, "Your balls are full").gameObject };
        energy.objectsEnabledOnlyIfInfinite = new[] { UIKit.Text("InfiniteEnergy", panel, "Unlimited balls").gameObject };
        energy.infiniteEnergyButtonObject = UIKit.Button("Infinite", panel, energy.InfiniteEnergyButton, "UNLIMITED BALLS").gameObject;
        energy.buyXEnergyButtonObject = UIKit.Button("BuyEnergy", panel, energy.AddEnergyButton, "BUY 50 BALLS").gameObject;
        // This button has no label of its own; its balls, icon and price texts are children.
        var forDiamonds = UIKit.Button("EnergyForDiamonds", panel, energy.AddEnergyBuy5For100Diamonds);
        energy.buyXEnergyForDiamondsButtonObject = forDiamonds.gameObject;
        energy.numberOfBallsRefillByDiamondsDescription = UIKit.Text("Balls", forDiamonds.transform);
        energy.numberOfBallsRefillByDiamondsIconTxt = UIKit.Text("Icon", forDiamonds.transform);
        energy.priceForRefillWithDiamondsTxt = UIKit.Text("Price", forDiamonds.transform);
        var forVideo = UIKit.Button("EnergyForVideo", panel, energy.ShowVideoToRefillEnergy);
        energy.buyXEnergyForVideoButtonObject = forVideo.gameObject;
        energy.numberOfBallsRefillByVideoDescription = UIKit.Text("Balls", forVideo.transform);
        energy.numberOfBallsRefillByVideoIconTxt = UIKit.Text("Icon", forVideo.transform);
        DiamondsCounter(panel);
        BackButton(panel);
    }

    static void BuildSettings()
    {
        var go = UIKit.Obj("Settings", null);
        Settings = go.AddComponent<Settings>();
        var debug = go.AddComponent<SettingsDebug>();
        Settings.settDeb = debug;
        var panel = Panel(BoardManager.Board.settings);
        Settings.settingsBg = UIKit.Image("SettingsBg", panel).gameObject.AddComponent<GuiImageAnim>();

        // The sounds and music buttons get empty labels; only their Text and icon objects are
        // kept.
        var sounds = UIKit.Button("Sounds", panel, Settings.SwitchSounds, "");
        Settings.soundsButtonTxt = sounds.GetComponentInChildren<Text>();
        Settings.soundsIconOn = UIKit.Image("IconOn", sounds.transform).gameObject;
        Settings.soundsIconOff = UIKit.Image("IconOff", sounds.transform).gameObject;
        var music = UIKit.Button("Music", panel, Settings.SwitchMusic, "");
        Settings.musicButtonTxt = music.GetComponentInChildren<Text>();
        Settings.musicIconOn = UIKit.Image("IconOn", music.transform).gameObject;
        Settings.musicIconOff = UIKit.Image("IconOff", music.transform).gameObject;
        UIKit.Button("Languages", panel, Settings.ShowLanguages, "LANGUAGE");
        Settings.settingsTutorialButtonText = UIKit.Button("Hints", panel, Settings.SwitchSettingsTutorialShowHide, "HINTS").GetComponentInChildren<Text>();
        Settings.gpgsLoginButton = UIKit.Button("PlayGames", panel, Settings.SwitchGpgsLogin, "log in").gameObject;
        // The lambda resolves GameManager.Instance when clicked.
        Settings.restoreButton = UIKit.Button("Restore", panel, () => GameManager.Instance.RestoreIAppButton(), "RESTORE PURCHASES").gameObject;
        UIKit.Button("ClearPrefs", panel, Settings.ClearPrefs, "CLEAR PREFS");
        BackButton(panel);

        Settings.hideDebugButtonTxt = UIKit.Button("ShowDebug", panel, Settings.SwitchHideDebugOn, "").GetComponentInChildren<Text>();
        Settings.showFpsButtonTxt = UIKit.Button("ShowFps", panel, Settings.SwitchShowFps, "").GetComponentInChildren<Text>();
        Settings.silentAutoplayButtonTxt = UIKit.Button("SilentAutoplay", panel, Settings.SwitchSilentAutoplay, "").GetComponentInChildren<Text>();
        Settings.gcCollectButtonTxt = UIKit.Button("GCCollect", panel, Settings.SwitchGCCollect, "").GetComponentInChildren<Text>();
        Settings.debugGUIButtonText = UIKit.Button("InGameGUI", panel, Settings.SwitchInGameGUI_Debug, "GUI: on").GetComponentInChildren<Text>();
        Settings.debugEffectsButtonText = UIKit.Button("Effects", panel, Settings.SwitchInGameEffects_Debug, "Effects: on").GetComponentInChildren<Text>();
        debug.enableDisableGUIButtonText = UIKit.Button("GUI", panel, debug.EnableDisableGUI, "GUI: on").GetComponentInChildren<Text>();
        Settings.parentsOfGUIInGame = new[] { MainScene.Board(BoardManager.Board.gameplay) };

        var fps = UIKit.Obj("Fps", null);
        // The FPS text is a TextMesh on its own object outside the canvas.
        fps.AddComponent<GalmeLorFps>().txt = fps.AddComponent<TextMesh>();
        Settings.fpsObjects = new[] { fps };

        // The clear-prefs popup with its message, OK and CANCEL sits under the settings panel.
        debug.popupObj = UIKit.Rect("ClearPrefsPopup", panel).gameObject;
        UIKit.Text("Message", debug.popupObj.transform, "Clear all saved data?");
        UIKit.Button("Clear", debug.popupObj.transform, debug.PopupOk, "OK");
        UIKit.Button("Cancel", debug.popupObj.transform, debug.PopupNo, "CANCEL");
        debug.prefsClearedObj = UIKit.Text("PrefsCleared", panel, "Prefs cleared").gameObject;
    }

    static void BuildLanguages()
    {
        var languages = UIKit.Obj("LanguageManager", null).AddComponent<LanguageManager>();
        // The list opens over the settings, which stay shown (Settings relabels its buttons on a language change).
        MainScene.Board(BoardManager.Board.languages).GetComponent<BoardAnim>().dontHideOther = true;
        var panel = Panel(BoardManager.Board.languages);
        languages.buttonsParent = UIKit.Rect("LanguageButtons", panel);
        string[] names = { "Arabic", "Chinese Simplified", "Chinese Traditional", "Danish", "Dutch", "English", "Finnish", "French",
            "German", "Hindi (India)", "Indonesian", "Italian", "Japanese", "Korean", "Malay", "Norwegian", "Polish",
            "Portuguese (Brazil)", "Russian", "Spanish", "Swedish", "Thai", "Turkish", "Vietnamese" };
        for (int i = 0; i < names.Length; i++)
        {
            // A C# for loop shares its variable across iterations, so each lambda captures its own
            // copy. Button i then passes i, from 0 for Arabic to 23 for Vietnamese.
            int id = i;
            var b = UIKit.Button(names[i], languages.buttonsParent, () => languages.ButtonsChangeLanguage(id));
            UIKit.Image("LangEnabled", b.transform);
            UIKit.Text("TxtDescription", b.transform);
        }
        BackButton(panel);
    }

    static void BuildRateMe()
    {
        var board = MainScene.Board(BoardManager.Board.rateMe);
        RateMe = board.AddComponent<RateMeController>();
        var panel = Panel(BoardManager.Board.rateMe);
        RateMe.safeObjects = new[] { UIKit.Text("SafeQuestion", panel, "Do you like the game?").gameObject };
        RateMe.unsafeObjects = new[] { UIKit.Text("Question", panel, "Rate us 5 stars!").gameObject };
        UIKit.Button("Yes", panel, RateMe.YesButton, "YES");
        UIKit.Button("No", panel, RateMe.NoButton, "NO");
    }

    static void BuildDiamondShop()
    {
        var shop = UIKit.Obj("DiamondShopController", null).AddComponent<DiamondShopController>();
        var panel = Panel(BoardManager.Board.diamondShop);
        // The lambdas read MissionsManager.Instance when clicked, not while the scene is built.
        UIKit.Button("SmallPack", panel, () => MissionsManager.Instance.BuySmallDiamondsPack(), "7,500 DIAMONDS");
        UIKit.Button("MediumPack", panel, () => MissionsManager.Instance.BuyMediumDiamondsPack(), "15,000 DIAMONDS");
        UIKit.Button("BigPack", panel, () => MissionsManager.Instance.BuyBigDiamondsPack(), "75,000 DIAMONDS");
        shop.videoButton = UIKit.Button("DiamondsForVideo", panel, () => MissionsManager.Instance.BuyDiamondsForVideo(), "+10 FOR A VIDEO").gameObject;
        DiamondsCounter(panel);
        BackButton(panel);
    }

    // The board's contents: a panel that the board's BoardAnim slides in and out, inactive while hidden. It wakes
    // shown, so the slides inside it wake under the canvas; the first switch to the level select hides it.
    static Transform Panel(BoardManager.Board b)
    {
        var board = MainScene.Board(b);
        var panel = UIKit.Rect("Panel", board.transform);
        panel.sizeDelta = new Vector2(Screen.width, Screen.height);
        var anim = Anim(panel);
        var boardAnim = board.GetComponent<BoardAnim>();
        // The ?? guard makes an empty array when guiRectAnims is null.
        boardAnim.guiRectAnims = (boardAnim.guiRectAnims ?? new GuiRectAnim[0]).Concat(new[] { anim }).ToArray();
        return panel;
    }

    // A slide (a fifteenth of a second) that deactivates the element while hidden; a button on it stays pressable
    // whenever it is shown.
    static GuiRectAnim Anim(Transform t, bool hiddenAtStart = false)
    {
        var anim = t.gameObject.AddComponent<GuiRectAnim>();
        anim.disableObjectOnHide = true;
        anim.dontChangeButton = true;
        anim.hideImmediatelyAtAwake = hiddenAtStart;
        // Speed is 15, against 4 in MainScene's Slide.
        anim.speed = 15f;
        return anim;
    }

    static void DiamondsCounter(Transform panel)
    {
        // Each counter is a button that opens the diamond shop through GameManager.Instance at
        // click time.
        var counter = UIKit.Button("MoreDiamonds", panel, () => GameManager.Instance.ShowDiamondShop());
        diamondsTexts.Add(UIKit.Text("Diamonds", counter.transform));
    }

    static void BackButton(Transform panel)
    {
        UIKit.Button("Back", panel, () => GameManager.Instance.BackButton(), "BACK");
    }
}

// A mission frame's collect button: the scene's persistent call MissionFrame.CollectMission(true), kept on the
// frame so that the frames cloned from the template each collect their own mission.
public class MissionCollectButton : MonoBehaviour
{
    public MissionFrame frame;

    public void Press()
    {
        // true is the argument the scene's collect call passes.
        frame.CollectMission(true);
    }
}
