/*
 * When hard mode is on and a level finishes loading, shows only the bricks up to the first turn
 * brick and turns the camera background white. It also points the scenery at copied materials that
 * use distance-fade shaders, with the fade centered on the balls' parent. Update moves that center
 * to the balls every frame. With useTransition, the game timer's step event starts a two-second
 * coroutine that shrinks the fade distances to zero and then deactivates the scenery. Without it,
 * the scenery is hidden at once. OnDisable restores the camera color and unsubscribes from both
 * events, and OnDestroy destroys the copied materials.
 */
using System.Collections.Generic;
using UnityEngine;

public class HardModeManager : MonoBehaviour
{
    /// <summary>
    /// Fade radii in world units. They are squared before reaching the shaders' _DistNear and
    /// _DistFar properties.
    /// </summary>
    private const float FadeDistanceNear = 80.0f;
    private const float FadeDistanceFar = 200.0f;

    private static HardModeManager _instance;

    [SerializeField] private GameObject bricksParent;
    [SerializeField] private GameObject sceneryParent;
    [SerializeField] private GameObject sceneElementsParent;
    [SerializeField] private bool useTransition;

    private Transform ballParent;
    private Camera mainCamera;

    private Shader darkShaderTexture;
    private Shader darkShaderVertexColor;
    private Shader darkShaderColor;
    private Shader darkShaderDiffuse;
    private Shader darkShaderSpecular;
    private Shader darkShaderCaustic;

    /// <summary>
    /// Depth of the first brick, by ascending depth key, that has a turnBrick. It stays 0 if none
    /// is found.
    /// </summary>
    private int firstTurnBrickId;
    private bool initialized;
    private bool transitionStarted;
    private Color baseClearColor;

    private List<Material> originalLevelMaterials;
    private List<Material> changedLevelMaterials;

    private Dictionary<int, Brick> bricks;
    /// <summary>
    /// Holds the second brick found at a depth. Any third or later brick at that depth is ignored.
    /// </summary>
    private Dictionary<int, Brick> duplicateBricks;

    void Awake()
    {
        // Subscription happens only in hard mode. Otherwise Initialize never runs and initialized
        // stays false, so Update and OnDisable return early.
        if (GameManager.Instance.useHardMode)
        {
            LevelManager.Instance.OnLevelLoadIsDone += Initialize;
        }
    }

    void OnDisable()
    {
        if (!initialized) return;

        if (mainCamera != null)
        {
            mainCamera.backgroundColor = baseClearColor;
        }

        LevelManager levelManager = LevelManager.Instance;
        if (levelManager != null)
        {
            levelManager.OnLevelLoadIsDone -= Initialize;
        }

        GameTimer gameTimer = GameTimer.Instance;
        if (gameTimer != null)
        {
            gameTimer.OnStep -= HandleOnStep;
        }
    }

    /// <summary>
    /// The level-load argument is ignored. The shaders must be found before SetupMaterialShaders
    /// assigns them.
    /// </summary>
    private void Initialize(int unused)
    {
        initialized = true;

        ballParent = GameObject.Find("BallsParent").transform;
        mainCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
        baseClearColor = mainCamera.backgroundColor;

        darkShaderTexture = Shader.Find("Custom/Dark Mode Fade/Unlit Texture");
        darkShaderColor = Shader.Find("Custom/Dark Mode Fade/Unlit Color");
        darkShaderVertexColor = Shader.Find("Custom/Dark Mode Fade/Vertex Color");
        darkShaderDiffuse = Shader.Find("Custom/Dark Mode Fade/Diffuse");
        darkShaderSpecular = Shader.Find("Custom/Dark Mode Fade/Specular");
        darkShaderCaustic = Shader.Find("Custom/Dark Mode Fade/Caustic");

        List<Brick> unsortedBricks = new List<Brick>();
        for (int i = 0; i < bricksParent.transform.childCount; i++)
        {
            Brick brick = bricksParent.transform.GetChild(i).GetComponent<Brick>();
            if (brick != null)
            {
                unsortedBricks.Add(brick);
            }
        }
        // After sorting, the first brick seen at each depth goes into bricks and the second into
        // duplicateBricks.
        unsortedBricks.Sort((a, b) => a.arrayDepth.CompareTo(b.arrayDepth));

        bricks = new Dictionary<int, Brick>();
        duplicateBricks = new Dictionary<int, Brick>();
        for (int i = 0; i < unsortedBricks.Count; i++)
        {
            if (!bricks.ContainsKey(unsortedBricks[i].arrayDepth))
            {
                bricks.Add(unsortedBricks[i].arrayDepth, unsortedBricks[i]);
            }
            else if (!duplicateBricks.ContainsKey(unsortedBricks[i].arrayDepth))
            {
                duplicateBricks.Add(unsortedBricks[i].arrayDepth, unsortedBricks[i]);
            }
        }

        // bricks[i] is a key lookup, so depths must run from 0 to Count-1 with no gap. For
        // example, if the first turn brick is at depth 12, firstTurnBrickId becomes 12.
        for (int i = 0; i < bricks.Count; i++)
        {
            if (bricks[i].turnBrick != null)
            {
                firstTurnBrickId = i;
                break;
            }
        }

        MeshRenderer[] meshRenderers = sceneryParent.GetComponentsInChildren<MeshRenderer>();
        originalLevelMaterials = new List<Material>();
        changedLevelMaterials = new List<Material>();
        for (int i = 0; i < meshRenderers.Length; i++)
        {
            // originalLevelMaterials and changedLevelMaterials stay index-aligned. A renderer
            // whose material is already listed gets the copy at that index, so one SetFloat
            // reaches every renderer sharing it.
            int index = originalLevelMaterials.IndexOf(meshRenderers[i].material);
            if (index == -1)
            {
                originalLevelMaterials.Add(meshRenderers[i].material);
                changedLevelMaterials.Add(new Material(meshRenderers[i].material));
                meshRenderers[i].sharedMaterial = changedLevelMaterials[changedLevelMaterials.Count - 1];
            }
            else
            {
                meshRenderers[i].sharedMaterial = changedLevelMaterials[index];
            }
        }

        RenderSettings.fogColor = Color.white;
        SetupMaterialShaders();

        // Runs after the material swap so SetHardMode can hide the scenery that now uses the
        // copies.
        SetHardMode();
        GameTimer.Instance.OnStep += HandleOnStep;
    }

    private void SetHardMode()
    {
        foreach (var brick in bricks.Values)
        {
            MeshRenderer meshRenderer = brick.GetComponentInChildren<MeshRenderer>(true);
            // With firstTurnBrickId 12, bricks at depths 0 to 12 are drawn and deeper ones are
            // hidden, duplicates included.
            meshRenderer.enabled = brick.arrayDepth <= firstTurnBrickId;
        }
        foreach (var brick in duplicateBricks.Values)
        {
            MeshRenderer meshRenderer = brick.GetComponentInChildren<MeshRenderer>(true);
            meshRenderer.enabled = brick.arrayDepth <= firstTurnBrickId;
        }

        mainCamera.backgroundColor = Color.white;

        // With a transition, the scenery stays visible until PaintItBlack finishes.
        if (!useTransition && sceneryParent != null)
        {
            sceneryParent.SetActive(false);
        }

        if (sceneElementsParent != null)
        {
            sceneElementsParent.SetActive(false);
        }
    }

    private void HandleOnStep(int step)
    {
        // Fires once, six steps before the first turn brick. For example, with firstTurnBrickId 12
        // it fires at step 6.
        if (useTransition && step >= firstTurnBrickId - 6 && !transitionStarted)
        {
            transitionStarted = true;
            StartCoroutine(PaintItBlack());
        }
    }

    private void SetupMaterialShaders()
    {
        for (int i = 0; i < changedLevelMaterials.Count; i++)
        {
            // The checks are ordered and the first match wins. A material with both USE_VC and
            // USE_TEXTURE gets the vertex color shader.
            if (changedLevelMaterials[i].shader.name.Contains("Underwater"))
            {
                changedLevelMaterials[i].shader = darkShaderCaustic;
            }
            else if (changedLevelMaterials[i].IsKeywordEnabled("USE_VC"))
            {
                changedLevelMaterials[i].shader = darkShaderVertexColor;
            }
            else if (changedLevelMaterials[i].IsKeywordEnabled("LIGHTING_BLINNPHONG"))
            {
                changedLevelMaterials[i].shader = darkShaderSpecular;
            }
            else if (changedLevelMaterials[i].IsKeywordEnabled("LIGHTING_VERTEXLIT") ||
                     changedLevelMaterials[i].IsKeywordEnabled("LIGHTING_LAMBERT"))
            {
                changedLevelMaterials[i].shader = darkShaderDiffuse;
            }
            else if (changedLevelMaterials[i].IsKeywordEnabled("USE_TEXTURE"))
            {
                changedLevelMaterials[i].shader = darkShaderTexture;
            }
            else if (changedLevelMaterials[i].IsKeywordEnabled("USE_COLOR"))
            {
                changedLevelMaterials[i].shader = darkShaderColor;
            }
            else
            {
                // A material matching no keyword still gets the plain color shader, so it fades
                // like the rest.
                Debug.LogError("Invalid shader used on map elements!");
                changedLevelMaterials[i].shader = darkShaderColor;
            }

            changedLevelMaterials[i].SetColor("_FadeCol", Color.white);
            changedLevelMaterials[i].SetVector("_Center", ballParent.position);
            // 6400 is 80 squared and 40000 is 200 squared, the same squared radii PaintItBlack
            // starts from.
            changedLevelMaterials[i].SetFloat("_DistNear", 6400.0f );
            changedLevelMaterials[i].SetFloat("_DistFar", 40000.0f);
        }
    }

    void Update()
    {
        if (!initialized) return;

        for (int i = 0; i < changedLevelMaterials.Count; i++)
        {
            // Keeps the fade sphere following the balls while they move.
            changedLevelMaterials[i].SetVector("_Center", ballParent.position);
        }
    }

    private System.Collections.IEnumerator PaintItBlack()
    {
        float duration = 2.0f;
        float ct = 0.0f;
        while (ct < duration)
        {
            ct += Time.deltaTime;
            float p = Mathf.Clamp01(ct / duration);
            // p goes from 0 to 1 over two seconds, while p2 reaches 1 after half a second.
            float p2 = Mathf.Clamp01(4.0f * p);

            float squaredNear = Mathf.Lerp(FadeDistanceNear, 0.0f, p);
            squaredNear *= squaredNear;

            // At 0.5 s, p is 0.25 and p2 is 1. Both radii are then 60, giving 3600. From then on
            // far equals near, and both shrink together to 0.
            float squaredFar = Mathf.Lerp(Mathf.Lerp(FadeDistanceFar, FadeDistanceNear, p2), 0.0f, p);
            squaredFar *= squaredFar;

            for (int i = 0; i < changedLevelMaterials.Count; i++)
            {
                changedLevelMaterials[i].SetFloat("_DistNear", squaredNear);
                changedLevelMaterials[i].SetFloat("_DistFar", squaredFar);
            }
            // Waits one frame so the fade animates across frames.
            yield return null;
        }

        // By this point both distances are zero, so the scenery is deactivated once fully faded.
        sceneryParent.SetActive(false);
    }

    void OnDestroy()
    {
        // The list is null when Initialize never ran.
        if (changedLevelMaterials == null) return;
        // The copies were created with new Material, so this component destroys them.
        for (int i = 0; i < changedLevelMaterials.Count; i++)
            Destroy(changedLevelMaterials[i]);
    }
}
