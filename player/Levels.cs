// The level scenes: one small real level per level ID, laid out in code as its scene file would hold it and
// baked by the game's own level code (SceneLookManager.InitLevelInEditor: raycast neighbours, depths, links).
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public static class Levels
{
    // A path from the first brick, heading +z; each letter lays the next brick one cell (5 units) on:
    // o plain, r/l turn right/left first (the brick before becomes a turn: tap there), j a jump brick (tap on the
    // brick before), w stop-and-wait (the ball waits 2 steps), t a teleport (tap on it; the next brick lies
    // off the path), c a palette change, g the finish.
    static readonly string[] Names = { "Ocean", "Island", "Castle", "Desert", "Lava", "Winter", "Cave" };
    static readonly string[] Paths = {
        "ooorooolooojoowootooocoolooog",
        "oooloooroojoooootoorooowocooog",
        "ooorooojoolooowooootoocoooroog",
        "oooloojooorootoooowoolocoooog",
        "ooorootooojoooloowoocooroooog",
        "oooroooloootoojooowcooolooog",
        "oooloooojooorooowootoocoooloog",
    };
    static readonly Color[] Tints = {
        new Color(0.2f, 0.5f, 0.9f), new Color(0.3f, 0.8f, 0.4f), new Color(0.6f, 0.6f, 0.7f), new Color(0.9f, 0.8f, 0.4f),
        new Color(0.9f, 0.3f, 0.1f), new Color(0.8f, 0.9f, 1f), new Color(0.4f, 0.3f, 0.3f) };

    public static LevelInfo[] Infos = MakeInfos();
    public static LevelColorsDescription[] Colors = MakeColors();

    const float Cell = 5f;

    public static void Register()
    {
        for (int id = 0; id < Names.Length; id++)
        {
            int level = id;
            SceneManager.RegisterScene(Names[id], () => Build(level));
            // The level's music (GameTimer loads it by name): long enough for the path and its waits.
            Resources.Register("Audio/Music/" + Names[id], AudioClip.Create(Names[id], 60 * 44100, 2, 44100, false));
        }
    }

    static LevelInfo[] MakeInfos()
    {
        var infos = new LevelInfo[Names.Length];
        for (int id = 0; id < infos.Length; id++)
        {
            string p = Paths[id];
            int taps = 0;
            for (int i = 0; i < p.Length; i++)
                if (p[i] == 't' || (i + 1 < p.Length && (p[i + 1] == 'r' || p[i + 1] == 'l' || p[i + 1] == 'j'))) taps++;
            infos[id] = new LevelInfo
            {
                levelName = Names[id], indexOnList = id, prefsSuffix = "_" + Names[id].ToLower(),
                pathLength = p.Length, maxCombo = taps, perfectMarkerYOffset = 0.6f,
            };
        }
        return infos;
    }

    static LevelColorsDescription[] MakeColors()
    {
        var colors = new LevelColorsDescription[Names.Length];
        for (int id = 0; id < colors.Length; id++) colors[id] = Palette(Names[id], Tints[id]);
        return colors;
    }

    static LevelColorsDescription Palette(string name, Color tint)
    {
        var d = new LevelColorsDescription();
        d.descriptionForDeveloperOnly = name;
        d.defaultColor = Color.Lerp(tint, Color.white, 0.6f);
        d.enabledColor = Color.white;
        d.disabledColor = Color.Lerp(tint, Color.black, 0.3f);
        d.levelSceneElementMainColor = tint;
        d.bgColors = new[] { tint, Color.Lerp(tint, Color.white, 0.2f), Color.Lerp(tint, Color.white, 0.4f), Color.Lerp(tint, Color.black, 0.2f), Color.Lerp(tint, Color.black, 0.4f) };
        d.gradientBg0 = Color.Lerp(tint, Color.white, 0.3f);
        d.gradientBg1 = Color.Lerp(tint, Color.black, 0.5f);
        d.guiColor = Color.white;
        return d;
    }

    // The scene: bricks along the path, the editor's input tab for the teleports, a background, a few scene
    // elements; then the bake the editor would have saved into the scene.
    static void Build(int id)
    {
        string path = Paths[id];
        var root = new GameObject("Level" + Names[id]);
        var bricksParent = new GameObject("Bricks").transform;
        bricksParent.SetParent(root.transform, false);

        var bricks = new List<Brick>();
        var depths = new List<int>();
        Vector3 cell = Vector3.zero, heading = Vector3.forward;
        Brick first = MakeBrick(bricksParent, cell, 0);
        first.firstBrick = true;
        bricks.Add(first);
        Brick pendingLink = null;
        bool afterTeleport = false;
        for (int i = 0; i < path.Length; i++)
        {
            char c = path[i];
            if (c == 'r') heading = new Vector3(heading.z, 0, -heading.x);
            if (c == 'l') heading = new Vector3(-heading.z, 0, heading.x);
            // The teleport's target lies three cells aside and two on, out of reach of its rays.
            cell += afterTeleport ? heading * 2 + new Vector3(heading.z, 0, -heading.x) * 3 : heading;
            Brick b = MakeBrick(bricksParent, cell, bricks.Count);
            if (pendingLink != null)
            {
                pendingLink.teleportNextBrick = b;
                b.teleportPrevBrick = pendingLink;
                pendingLink = null;
            }
            afterTeleport = c == 't';
            if (c == 'j') b.myBehaviourType = Brick.BehaviourType.jump;
            if (c == 'w') { b.myBehaviourType = Brick.BehaviourType.stopAndWait; b.waitForSteps = 2; }
            if (c == 't') b.myBehaviourType = Brick.BehaviourType.teleport;
            if (c == 'w' || c == 't') pendingLink = b;
            if (c == 'j' || c == 'w' || c == 't') b.typeObject[0].name = "Octagon";
            if (c == 'c')
            {
                b.changeColorsOnThisBrick = true;
                SetField(b, "levelColorsDescription", Palette(Names[id] + " 2", Tints[(id + 3) % Tints.Length]));
            }
            if (c == 'g') { b.gameOverBrick = true; b.stopCameraBrick = true; }
            bricks.Add(b);
        }

        WriteInputTab(Names[id], path);
        var editorScene = root.AddComponent<EditorSceneController>();
        editorScene.inputFileName = Names[id] + "Input";

        GameObject scenery = MakeBackground(root.transform, id);
        var elements = UIKit.Obj("SceneElements", root.transform).transform;
        MakeSceneElement(elements, "Tower", bricks[6].transform.position + new Vector3(-12, 2, 0), 4);
        MakeSceneElement(elements, "Rock", bricks[14].transform.position + new Vector3(12, 1, 0), 12);
        MakeSceneLook(elements, bricks);
        MakeFog(root.transform);

        // Hard mode (GameManager.useHardMode, the level button's extreme switch) hides what lies past the first turn.
        var hardMode = root.AddComponent<HardModeManager>();
        SetField(hardMode, "bricksParent", bricksParent.gameObject);
        SetField(hardMode, "sceneryParent", scenery);
        SetField(hardMode, "sceneElementsParent", elements.gameObject);
        SetField(hardMode, "useTransition", true);

        SceneLookManager.InitLevelInEditor();
    }

    // Brick prefab as the editor lays it: the tile (named "brick", or "Octagon" on the special bricks, as the debug
    // dark mode finds them) under a type parent, the obstacle, the barrier, the gap to jump, the jump placeholder and
    // the coin; a box collider on the layer the bake's rays look at.
    static Brick MakeBrick(Transform parent, Vector3 cell, int index)
    {
        var go = new GameObject("Brick" + index);
        go.transform.SetParent(parent, false);
        go.transform.position = cell * Cell;
        go.layer = LayerMask.NameToLayer("BricksForLevelInit");
        var box = go.AddComponent<BoxCollider>();
        box.size = new Vector3(Cell, 1f, Cell);

        var typeParent = UIKit.Obj("Type", go.transform).transform;
        var tile = UIKit.Obj("brick", typeParent, typeof(MeshFilter), typeof(MeshRenderer));
        tile.transform.localScale = new Vector3(Cell, 1f, Cell);
        var obstacle = UIKit.Obj("Obstacle", go.transform, typeof(MeshFilter), typeof(MeshRenderer));
        var barrier = UIKit.Obj("Barrier", go.transform, typeof(MeshRenderer)).AddComponent<BrickBarrier>();
        var toJumpOver = UIKit.Obj("ToJumpOver", go.transform, typeof(MeshRenderer)).AddComponent<BrickToJumpOver>();
        var placeholder = UIKit.Obj("JumpPlaceholder", go.transform, typeof(MeshRenderer));
        var coin = UIKit.Obj("Coin", go.transform, typeof(MeshRenderer));
        coin.SetActive(false);

        var b = go.AddComponent<Brick>();
        b.trans = go.transform;
        b.typeObjectParent = typeParent;
        b.typeObject = new[] { tile };
        b.obstacleRenderer = obstacle.GetComponent<MeshRenderer>();
        b.barrier = barrier;
        b.toJumpOver = toJumpOver;
        b.jumpPlaceholder = placeholder;
        b.myCoin = coin;
        b.OnBall = new UnityEvent();
        b.scallingCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.3f, 1.1f), new Keyframe(1, 1));
        b.scallingYCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));
        b.scallingCurveOnBeat = new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.3f, 1.2f), new Keyframe(1, 1));
        return b;
    }

    // The editor's tap tab (Brick.CheckInputTabForThisBrick): '1' at the depth of each teleport to tap.
    static void WriteInputTab(string level, string path)
    {
        var tab = new char[path.Length + 2];
        for (int i = 0; i < tab.Length; i++) tab[i] = '0';
        for (int i = 0; i < path.Length; i++) if (path[i] == 't') tab[i + 1] = '1';
        string dir = Path.Combine(Application.dataPath, "Resources");
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, level + "Input.txt"), new string(tab));
    }

    // Background blocks in zones under a BgControler (SceneLookManager.SetBgColors colours them per zone).
    static GameObject MakeBackground(Transform parent, int id)
    {
        var bg = UIKit.Obj("Bg", parent).transform;
        for (int z = 0; z < 5; z++)
        {
            var zone = UIKit.Obj("Zone" + z, bg).transform;
            for (int k = 0; k < 2; k++)
            {
                var block = UIKit.Obj("Block" + k, zone, typeof(MeshFilter), typeof(MeshRenderer));
                block.transform.position = new Vector3(-30 + 15 * k, -20 - 5 * z, 20 * z);
                var material = UIKit.Material("Bg" + z, Tints[id]);
                material.EnableKeyword("USE_COLOR");   // the game's unlit colour shader, which hard mode swaps for its fade
                block.GetComponent<MeshRenderer>().material = material;
            }
        }
        bg.gameObject.AddComponent<BgControler>();
        return bg.gameObject;
    }

    // The scene's fog (its lighting settings) and the snow under a pivot that turns; both thicken on step 8 and
    // clear on step 20.
    static void MakeFog(Transform parent)
    {
        RenderSettings.fog = true;
        RenderSettings.fogStartDistance = 60f;
        RenderSettings.fogEndDistance = 300f;
        var fog = UIKit.Add<FogController>("Fog", parent);
        fog.snowRenderer = UIKit.Add<ParticleSystem>("Snow", UIKit.Obj("SnowPivot", fog.transform).transform);
        fog.changes = new[] {
            new FogController.FogChange { onStep = 8, fogStartDistance = 10f, fogEndDistance = 80f, alpha = 0.8f, speed = 2f, rotationZ = 30f },
            new FogController.FogChange { onStep = 20, fogStartDistance = 60f, fogEndDistance = 300f, alpha = 0f, speed = 1f },
        };
    }

    static void MakeSceneElement(Transform parent, string name, Vector3 position, int step)
    {
        var go = UIKit.Obj(name, parent, typeof(MeshFilter), typeof(MeshRenderer));
        go.transform.position = position;
        go.GetComponent<MeshRenderer>().material = UIKit.Material(name, Color.white);
        var e = go.AddComponent<SceneElement>();
        e.sctivateOnStepNo = step;
        e.deactivateAfterSteps = 10;
        e.deltaShowPos = new Vector3(0, -10, 0);
        e.deltaHidePos = new Vector3(0, -10, 0);
    }

    // One of each other scene-look part beside the path. The steps (through SceneElementsEventsController) start:
    // 2 the floor rising, 3 the boat and the windmill, 4 the splash model, 5 the cloud fading in, 6 the whale's
    // "Anim" (skinned model, then static again), 7 the bubbles, 8 the splash turning sprite, 9 the buoy going,
    // 10 the fish. The ray sways every 4 steps; the sign faces the camera, the propeller turns, the water scrolls.
    // MaterialChanger and ConvertMesh hand the whale's and the reef's models to MaterialManager's conversion.
    static void MakeSceneLook(Transform parent, List<Brick> bricks)
    {
        Vector3 At(int brick, float side) => bricks[brick].transform.position + new Vector3(side, 1, 0);
        parent.gameObject.AddComponent<MaterialChanger>();
        var floor = Model("Floor", parent, At(2, -6)).AddComponent<SceneFloorElement>();
        floor.sctivateOnStepNo = 2;
        floor.deactivateAfterSteps = 12;
        floor.deltaShowHeight = floor.deltaHideHeight = -10;
        var boat = Model("Boat", parent, At(3, -10)).AddComponent<SceneElementMove>();
        boat.sctivateOnStepNo = 3;
        boat.moveVelocity = new Vector3(0, 0, 2);
        var windmill = Model("Windmill", parent, At(3, 10)).AddComponent<SceneElementRotate>();
        windmill.sctivateOnStepNo = 3;
        windmill.rotVelocity = new Vector3(0, 0, 90);
        Sprite("Cloud", parent, At(5, -10) + Vector3.up * 6).gameObject.AddComponent<SceneElementSprite>().activateOnStepNo = 5;

        var whale = UIKit.Obj("Whale", parent);
        whale.transform.position = At(6, 10);
        GameplayParts.AddClip(whale.AddComponent<Animation>(), "Anim", 1f, 1f, 1.5f);
        var skinned = UIKit.Add<SkinnedMeshRenderer>("WhaleSkinned", whale.transform);
        skinned.sharedMesh = GameplayParts.Quad(2f);
        skinned.material = UIKit.Material("Whale", Color.gray);
        Model("WhaleStatic", whale.transform, whale.transform.position);
        whale.AddComponent<SceneElementFbx>().activateOnStepNo = 6;

        var bubbles = UIKit.Obj("Bubbles", parent);
        bubbles.transform.position = At(7, 6);
        for (int i = 0; i < 3; i++) Sprite("Bubble" + i, bubbles.transform, bubbles.transform.position);
        var rise = bubbles.AddComponent<SceneSpriteElement>();
        rise.sctivateOnStepNo = 7;
        rise.speed = 2f;
        rise.spriteTriggers = new[] { 0f, 0.3f, 0.6f };
        rise.scaleCurve = AnimationCurve.Linear(0, 0.5f, 1, 1.5f);
        rise.move = true;
        rise.moveVector = Vector3.up;

        var splash = UIKit.Obj("Splash", parent).AddComponent<SceneFbxAndSpriteElement>();
        splash.transform.position = At(8, 8);
        splash.fbxRenderer = Model("SplashModel", splash.transform, splash.transform.position).GetComponent<MeshRenderer>();
        splash.mySprite = Sprite("SplashSprite", splash.transform, splash.transform.position);
        splash.showOnStepNo = 4;
        splash.sctivateOnStepNo = 8;
        splash.speed = 2f;
        splash.useAnimScale = splash.useAnimAlpha = true;
        splash.scaleCurve = AnimationCurve.Linear(0, 1, 1, 2);
        splash.alphaCurve = AnimationCurve.Linear(0, 1, 1, 0);
        Model("Buoy", parent, At(9, -6)).AddComponent<SceneObject>().disableWholeGameObjectOnStepNo = 9;

        var fish = UIKit.Obj("Fish", parent);
        fish.transform.position = At(10, -8);
        Model("FishBody", fish.transform, fish.transform.position);
        Model("FishFin", fish.transform, fish.transform.position + Vector3.up);
        var fishAnim = fish.AddComponent<Animation>();
        GameplayParts.AddClip(fishAnim, "Swim", 1f, 1f, 1.2f);
        fishAnim.clip = fishAnim["Swim"].clip;
        var swim = fish.AddComponent<SceneAnimationElement>();
        swim.sctivateOnStepNo = 10;
        swim.speed = 2f;
        swim.changeColor = true;
        swim.targetColor = Color.red;
        swim.moveVector = new Vector3(0, 0, 1);

        Model("Ray", parent, At(12, 6) + Vector3.up * 4).AddComponent<UnderwaterRay>();
        Model("Sign", parent, At(4, -6)).AddComponent<LookAtCamera>();
        Model("Propeller", parent, At(3, -10) + Vector3.up).AddComponent<RotateObject>().rotationSpeed = new Vector3(0, 180, 0);
        Model("Water", parent, At(0, 0) + Vector3.down * 3).AddComponent<ScrollUV>();
        var reef = UIKit.Obj("Reef", parent);
        for (int i = 0; i < 2; i++) Model("Coral" + i, reef.transform, At(14, 8 + 3 * i));
        reef.AddComponent<ConvertMesh>();
    }

    // A model (a quad mesh with a plain sand-coloured Standard material) or a sprite at a world position.
    static GameObject Model(string name, Transform parent, Vector3 position)
    {
        var go = UIKit.Obj(name, parent, typeof(MeshFilter), typeof(MeshRenderer));
        go.transform.position = position;
        go.GetComponent<MeshFilter>().sharedMesh = GameplayParts.Quad(2f);
        go.GetComponent<MeshRenderer>().material = UIKit.Material(name, new Color(0.9f, 0.8f, 0.6f));
        return go;
    }

    static SpriteRenderer Sprite(string name, Transform parent, Vector3 position)
    {
        var s = UIKit.Add<SpriteRenderer>(name, parent);
        s.transform.position = position;
        s.sprite = UnityEngine.Sprite.Create(new Texture2D(16, 16), new Rect(0, 0, 16, 16), new Vector2(0.5f, 0.5f));
        return s;
    }

    // A private serialized field, set as the scene file would set it.
    static void SetField(object target, string name, object value)
    {
        target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }
}
