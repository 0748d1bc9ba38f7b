// The main scene's gameplay objects, as the game's scene holds them: the ball and its pool of skins, the beat
// clock, the camera rig, the tap rating (markers, perfect bar, crowns, combo), the level look, progress markers,
// effects and the path diamonds. MainScene.Build calls Build after the cameras, the canvas and the boards.
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Creates the main scene's gameplay objects in code and fills in the references their components
/// would otherwise get from a scene file. Build is the only entry point and sets the order:
/// background particles, the beat clock, the camera rig, the ball, the tap rating, the level look,
/// the event and material controllers, the progress markers, then particles, effects and diamonds.
/// Each Build helper creates one group of objects, most of them at the scene root, and wires that
/// group only. The public helpers Quad and AddClip are shared with the level builder, which makes
/// its scene models and their clips with them.
/// </summary>
public static class GameplayParts
{
    /// <summary>
    /// BallModels and HatModels set how many ball and hat objects the skins container gets. Markers
    /// sets the length of the perfect-time stroke buffer.
    /// </summary>
    const int BallModels = 30, HatModels = 22, Markers = 4;

    public static void Build()
    {
        // The texts, the perfect bar and the combo are parented here so that they show on the
        // gameplay board.
        Transform gameplayBoard = MainScene.Board(BoardManager.Board.gameplay).transform;

        // Before the beat clock: its game-start hide must come before the first beat shows the particles.
        BuildBgParticles();
        var timer = UIKit.Add<GameTimer>("GameTimer", null);
        // The clock plays the music through its own AudioSource, which is assigned to its music
        // field.
        timer.music = timer.gameObject.AddComponent<AudioSource>();
        var stepText = UIKit.Add<TextMesh>("DebugStepText", timer.transform);
        // The step debug text is created but starts hidden. The timer still holds a reference to
        // it.
        stepText.gameObject.SetActive(false);
        timer.debTextMesh = stepText;

        BuildCamera();
        BuildBall(gameplayBoard);
        BuildPerfectTime(gameplayBoard);
        BuildSceneLook();

        UIKit.Add<SceneElementsEventsController>("SceneElementsEventsController", null);
        UIKit.Add<MaterialManager>("MaterialManager", null);

        var progress = UIKit.Add<GameplayProgressController>("GameplayProgressController", null);
        // There are four path markers, each built by PathMarker with its index. That index only
        // makes the object names unique.
        progress.pathMarkers = new PathMarker[4];
        for (int i = 0; i < progress.pathMarkers.Length; i++) progress.pathMarkers[i] = PathMarker(progress.transform, i);

        BuildParticles();
        BuildEffects();
        BuildDiamonds();
    }

    // The rig follows the ball; the main camera is its child and looks back at it.
    static void BuildCamera()
    {
        var rig = UIKit.Add<CameraMove>("CameraRig", null);
        Transform cam = MainScene.MainCamera.transform;
        // Passing false to SetParent keeps the camera's local values. The next line then places it
        // 40 units along the rig's -z.
        cam.SetParent(rig.transform, false);
        cam.localPosition = new Vector3(0, 0, -40);
        rig.trans = rig.transform;
        rig.cameraTrans = cam;
        rig.gameCamera = MainScene.MainCamera;
    }

    static void BuildBall(Transform gameplayBoard)
    {
        var player = UIKit.Add<PlayerMovingTowards>("Player", null);
        player.gameObject.AddComponent<SphereCollider>().radius = 1f;
        // The chain is Player, then BallsParent, then ParentToLookAt, then HatParent, with
        // HatParent lifted 1 unit. The Projector is a direct child of Player.
        Transform ballsParent = UIKit.Obj("BallsParent", player.transform).transform;
        Transform lookAt = UIKit.Obj("ParentToLookAt", ballsParent).transform;
        Transform hatParent = UIKit.Obj("HatParent", lookAt).transform;
        hatParent.localPosition = new Vector3(0, 1f, 0);
        Transform projector = UIKit.Obj("Projector", player.transform).transform;

        var container = UIKit.Add<PlayerBallsContainer>("PlayerBallsContainer", null);
        Transform balls = UIKit.Obj("balls", container.transform).transform;
        for (int i = 0; i < BallModels; i++)
        {
            var ball = UIKit.Obj("Ball" + i, balls, typeof(MeshFilter), typeof(MeshRenderer));
            // Hues are spread evenly round the colour wheel. For example, Ball0 gets hue 0, Ball15
            // gets hue 15/30 = 0.5 and Ball29 gets hue about 0.97.
            ball.GetComponent<MeshRenderer>().material = UIKit.Material("Ball" + i, Color.HSVToRGB(i / (float)BallModels, 0.6f, 0.9f));
        }
        Transform hats = UIKit.Obj("hats", container.transform).transform;
        for (int i = 0; i < HatModels; i++)
        {
            // Each hat is an empty holder with a HatMesh child that carries the mesh and material.
            // The hats use hue i/22 with stronger saturation and lower brightness than the balls.
            var hat = UIKit.Obj("Hat" + i, hats);
            var part = UIKit.Obj("HatMesh", hat.transform, typeof(MeshFilter), typeof(MeshRenderer));
            part.GetComponent<MeshRenderer>().material = UIKit.Material("Hat" + i, Color.HSVToRGB(i / (float)HatModels, 0.8f, 0.7f));
        }

        // The teleport effect has its own SpriteRenderer plus two child sprites, one held as a
        // transform and one as a renderer.
        var teleport = UIKit.Add<TeleportEffect>("TeleportEffect", player.transform);
        teleport.gameObject.AddComponent<SpriteRenderer>();
        teleport.transStatic = UIKit.Add<SpriteRenderer>("TeleportStatic", teleport.transform).transform;
        teleport.whitePlane = UIKit.Add<SpriteRenderer>("TeleportWhitePlane", teleport.transform);

        player.playerBallsContainer = container;
        player.ballsParent = ballsParent;
        player.parentToLookAt = lookAt;
        player.hatParent = hatParent;
        player.projectorTrans = projector;
        player.teleportEffect = teleport;
        player.gameOverDistanceTxt = UIKit.Text("GameOverDistanceTxt", gameplayBoard);
        // Height over the jump: up and down within the quarter of the curve a jump uses.
        player.jumpZjebanyCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.125f, 1f), new Keyframe(0.25f, 0));
        // This curve spans the full 0 to 1 time range, peaking at 1 in the middle and returning to
        // 0 at the end.
        player.jumpCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1f), new Keyframe(1, 0));
    }

    // The markers live in the world over the bricks; the bar, crowns and combo on the gameplay board.
    static void BuildPerfectTime(Transform gameplayBoard)
    {
        var manager = UIKit.Add<PerfectTimeManager>("PerfectTimeManager", null);
        manager.strokeBuffer = new PerfectTimeMarker2[Markers];
        // The markers are built up front and kept in the buffer.
        for (int i = 0; i < Markers; i++) manager.strokeBuffer[i] = Marker(manager.transform, i);

        var bar = UIKit.Rect("PerfectBar", gameplayBoard);
        manager.guiAnim = bar.gameObject.AddComponent<GuiRectAnim>();
        // The bar's GuiRectAnim is set to the up direction; the combo's further down uses right.
        manager.guiAnim.myDirection = GuiRectAnim.AnimDirection.up;
        manager.barTrans = bar;
        var barBg = UIKit.Image("PerfectBarBg", bar);
        manager.perfectBar = UIKit.Image("PerfectBarFill", bar);
        manager.crowns = new GameObject[3];
        manager.crownFill = new Image[3];
        // The three thresholds line up by index with crowns, crownFill and the game-over crown
        // images. For example, index 1 pairs 0.66 with Crown1, its fill and PerfectCrown1.
        manager.crownTriggers = new[] { 0.33f, 0.66f, 1f };
        manager.crownsImagesOnGameOverBoard = new Image[3];
        Transform gameOverBoard = MainScene.Board(BoardManager.Board.gameOver).transform;
        for (int i = 0; i < 3; i++)
        {
            var crown = UIKit.Image("Crown" + i, bar);
            manager.crowns[i] = crown.gameObject;
            manager.crownFill[i] = UIKit.Image("CrownFill", crown.transform);
            manager.crownsImagesOnGameOverBoard[i] = UIKit.Image("PerfectCrown" + i, gameOverBoard);
        }
        // Only the bar background is listed for colour changes; the fill image is not.
        manager.imagesToColorChange = new[] { barBg };

        var combo = UIKit.Rect("Combo", gameplayBoard);
        manager.comboGuiAnim = combo.gameObject.AddComponent<GuiRectAnim>();
        manager.comboGuiAnim.myDirection = GuiRectAnim.AnimDirection.right;
        manager.comboTxt = UIKit.Text("ComboTxt", combo);
        manager.comboValueTxt = UIKit.Text("ComboValueTxt", combo);
        var rating = UIKit.Text("BadGoodPerfectTxt", gameplayBoard);
        manager.badGoodPerfectTxt = rating.gameObject.AddComponent<AnimatedText>();
    }

    // A tap marker: the placer (four corner pieces closing in on the brick) and the light that shows the rating.
    static PerfectTimeMarker2 Marker(Transform parent, int index)
    {
        var marker = UIKit.Add<PerfectTimeMarker2>("PerfectTimeMarker" + index, parent);
        marker.badColor = new Color(1f, 0.2f, 0.2f);
        marker.goodColor = new Color(1f, 0.9f, 0.2f);
        marker.perfectColor = new Color(0.2f, 1f, 0.4f);
        marker.offsetY = 0.6f;

        var placer = UIKit.Add<PlacerAnim>("PlacerAnim" + index, marker.transform);
        for (int c = 0; c < 4; c++)
        {
            var piece = UIKit.Obj("Corner" + c, placer.transform, typeof(MeshFilter), typeof(MeshRenderer));
            // The corners sit 1.5 units off centre on x and z. For c = 0 the piece is at (-1.5, 0,
            // -1.5), for c = 1 at (1.5, 0, -1.5), for c = 2 at (-1.5, 0, 1.5) and for c = 3 at
            // (1.5, 0, 1.5).
            piece.transform.localPosition = new Vector3(c % 2 == 0 ? -1.5f : 1.5f, 0, c < 2 ? -1.5f : 1.5f);
            // Each call to Quad builds a new mesh, so every corner piece gets its own unit quad.
            piece.GetComponent<MeshFilter>().mesh = Quad(1f);
            piece.GetComponent<MeshRenderer>().material = UIKit.Material("Placer", Color.white);
        }
        marker.placerAnim = placer;

        var light = UIKit.Obj("Light", marker.transform, typeof(MeshFilter), typeof(MeshRenderer));
        // The quad is 1 tall with its pivot on the bottom edge, so a y scale of 3 stretches the
        // light to 3 units upward from the marker.
        light.transform.localScale = new Vector3(1f, 3f, 1f);
        light.GetComponent<MeshFilter>().mesh = Quad(1f);
        light.GetComponent<MeshRenderer>().material = UIKit.Material("MarkerLight", Color.white);
        marker.lightMesh = light.GetComponent<MeshRenderer>();
        return marker;
    }

    // A flat quad with vertex colours: opaque at the bottom edge, clear at the top (the light's glow).
    public static Mesh Quad(float size)
    {
        var mesh = new Mesh();
        // h is half the width, so the quad runs from -h to h on x and from 0 to size on y. For
        // size 2 that is x from -1 to 1 and y from 0 to 2.
        float h = size / 2;
        mesh.vertices = new[] { new Vector3(-h, 0, 0), new Vector3(h, 0, 0), new Vector3(-h, size, 0), new Vector3(h, size, 0) };
        // The two triangles share the diagonal from vertex 2 to vertex 1 and together cover the
        // whole rectangle.
        mesh.triangles = new[] { 0, 2, 1, 2, 3, 1 };
        // The colours line up with the vertex order: the two bottom vertices are opaque and the
        // two top ones have alpha 0.
        mesh.colors = new[] { Color.white, Color.white, new Color(1, 1, 1, 0), new Color(1, 1, 1, 0) };
        return mesh;
    }

    static void BuildSceneLook()
    {
        var look = UIKit.Add<SceneLookManager>("SceneLookManager", null);
        var gradient = UIKit.Add<SpriteRenderer>("GradientBg", look.transform);
        gradient.material = UIKit.Material("GradientBg", Color.white);
        look.gradientBgSprite = gradient;
        look.defaultBrickSharedMaterial = UIKit.Material("BrickDefault", Color.white);
        look.disabledBrickSharedMaterial = UIKit.Material("BrickDisabled", Color.gray);
        look.bgWhitePlaneRend = UIKit.Add<SpriteRenderer>("BgWhitePlane", look.transform);
        // The white background plane is created switched off.
        look.bgWhitePlaneRend.enabled = false;
        var bgCamera = UIKit.Add<Camera>("BgCamera", look.transform);
        // A camera with a lower depth renders earlier, so a depth of -2 draws the background
        // before any camera with a higher depth.
        bgCamera.depth = -2;
        look.bgCameraGameobject = bgCamera.gameObject;

        // What the bake and the editor tools load by path.
        Resources.Register("Materials/Brick", UIKit.Material("Brick", Color.white));
        Resources.Register("Materials/BrickJump", UIKit.Material("BrickJump", Color.yellow));
        Resources.Register("Materials/BrickTeleportError", UIKit.Material("BrickTeleportError", Color.red));
    }

    // A "N%" marker over a brick: one text per corner of the screen it can show in, each with its animation.
    static PathMarker PathMarker(Transform parent, int index)
    {
        var marker = UIKit.Add<PathMarker>("PathMarker" + index, parent);
        // The marker is held 4 units above its brick. Each of the four positions below gets its
        // own animated holder.
        marker.trans = marker.transform;
        marker.offsetY = 4f;
        marker.mainCamera = MainScene.MainCamera;
        marker.anims = new Animation[4];
        marker.texts = new TextMesh[4];
        marker.rends = new MeshRenderer[4];
        marker.hiscoreRends = new MeshRenderer[4];
        for (int i = 0; i < 4; i++)
        {
            var anim = UIKit.Add<Animation>("Pos" + i, marker.transform);
            // The Show clip scales a holder from 0 to 1 over 0.5 s, and Hide does the reverse.
            // Because the text and both renderers are children of the holder, they scale with it.
            AddClip(anim, "Show", 0.5f, 0f, 1f);
            AddClip(anim, "Hide", 0.5f, 1f, 0f);
            marker.anims[i] = anim;
            marker.texts[i] = UIKit.Add<TextMesh>("MarkerText", anim.transform);
            marker.rends[i] = UIKit.Add<MeshRenderer>("MarkerBg", anim.transform);
            marker.rends[i].material = UIKit.Material("MarkerBg", Color.white);
            marker.hiscoreRends[i] = UIKit.Add<MeshRenderer>("MarkerHiscore", anim.transform);
            marker.hiscoreRends[i].material = UIKit.Material("MarkerHiscore", Color.yellow);
        }
        return marker;
    }

    // A clip that scales its object from one size to another.
    public static void AddClip(Animation anim, string name, float length, float from, float to)
    {
        // The legacy Animation component can only play clips marked legacy.
        var clip = new AnimationClip { name = name, legacy = true };
        foreach (string axis in new[] { "x", "y", "z" })
            clip.SetCurve("", typeof(Transform), "localScale." + axis, AnimationCurve.Linear(0, from, length, to));
        anim.AddClip(clip, name);
        // With playAutomatically off, nothing plays when the object is enabled until a clip is
        // played by name or set as the default clip.
        anim.playAutomatically = false;
    }

    // Background particles: a sprite and scales per level ID, the first particle cloned around it at start.
    static void BuildBgParticles()
    {
        var manager = UIKit.Add<BgParticlesManager>("BgParticlesManager", null);
        manager.bgWhitePlaneRend = UIKit.Add<SpriteRenderer>("BgParticlesWhitePlane", manager.transform);
        var first = UIKit.Add<SpriteRenderer>("BgParticle", UIKit.Obj("BgParticles", manager.transform).transform);
        first.gameObject.AddComponent<BgParticle>();
        manager.firstParticle = first.gameObject;
        manager.enableBgParticles = true;
        // Twelve particles are placed within the rectangle from (-40, -30) to (40, 30).
        manager.particlesCount = 12;
        manager.fromPos = new Vector2(-40f, -30f);
        manager.toPos = new Vector2(40f, 30f);
        manager.gameplayCamera = MainScene.MainCamera;
        // The sprite and scale arrays are sized by the level count so that they can be indexed by
        // level ID.
        int levels = Levels.Infos.Length;
        manager.sprites = new Sprite[levels];
        manager.minScales = new float[levels];
        manager.maxScales = new float[levels];
        for (int id = 0; id < levels; id++)
        {
            manager.sprites[id] = Sprite.Create(new Texture2D(16, 16), new Rect(0, 0, 16, 16), new Vector2(0.5f, 0.5f));
            // The minimum scale grows by 0.1 per level. For example, level 0 gets 0.5 and level 6
            // gets 1.1, while the maximum stays 4 for every level.
            manager.minScales[id] = 0.5f + 0.1f * id;
            manager.maxScales[id] = 4f;
        }
    }

    static void BuildParticles()
    {
        var manager = UIKit.Add<ParticlesManager>("ParticlesManager", null);
        manager.particles = UIKit.Add<ParticleSystem>("Particles", manager.transform);
        var target = UIKit.Rect("DiamondsAnimTarget", MainScene.Canvas);
        manager.diamondsAnimTarget = target;
        // The diamond animation's target and template are both images on the canvas. The manager
        // is given both the main camera and the GUI camera.
        manager.diamondAnimTemplate = UIKit.Image("DiamondAnim", MainScene.Canvas).gameObject.AddComponent<DiamondAnim>();
        manager.mainCamera = MainScene.MainCamera;
        manager.guiCamera = MainScene.GuiCamera;
    }

    static void BuildEffects()
    {
        var jump = UIKit.Add<JumpFx>("JumpFx", null);
        jump.fbxAnim = UIKit.Add<Animation>("JumpFxAnim", jump.transform);
        AddClip(jump.fbxAnim, "Jump", 0.5f, 1f, 2f);
        // Making Jump the default clip lets the effect call Play without a name. It scales from 1
        // to 2 over 0.5 s.
        jump.fbxAnim.clip = jump.fbxAnim["Jump"].clip;

        var gameOver = UIKit.Add<GameOverFx>("GameOverFx", null);
        gameOver.fbxAnim = UIKit.Add<Animation>("GameOverFxAnim", gameOver.transform);
        AddClip(gameOver.fbxAnim, "Explode", 1f, 0.5f, 3f);
        // Explode scales from 0.5 to 3 over one second.
        gameOver.fbxAnim.clip = gameOver.fbxAnim["Explode"].clip;
        gameOver.explosionMaterial = UIKit.Material("Explosion", Color.white);
        // The child renderer's sharedMaterial is the same Material instance stored in
        // explosionMaterial, so any change to that material shows on the explosion.
        UIKit.Add<MeshRenderer>("Explosion", gameOver.fbxAnim.transform).sharedMaterial = gameOver.explosionMaterial;
    }

    // The path diamond: a trigger box the ball runs into, with a gem that idles.
    static void BuildDiamonds()
    {
        var manager = UIKit.Add<SceneDiamondsRewardManager>("SceneDiamondsRewardManager", null);
        var diamond = UIKit.Add<DiamondOnPath>("DiamondOnPath", manager.transform);
        var box = diamond.gameObject.AddComponent<BoxCollider>();
        box.isTrigger = true;
        // The trigger is a 1.5-unit cube around the diamond.
        box.size = new Vector3(1.5f, 1.5f, 1.5f);
        var gem = UIKit.Add<Animation>("Gem", diamond.transform);
        // The Idle clip runs from scale 1 to scale 1, so it holds the gem's scale at 1 for one
        // second. It is not set as the default clip.
        AddClip(gem, "Idle", 1f, 1f, 1f);
        gem.gameObject.AddComponent<MeshFilter>();
        gem.gameObject.AddComponent<MeshRenderer>().material = UIKit.Material("Diamond", Color.cyan);
        // The manager gets this one built diamond.
        manager.diamond = diamond;
    }
}
