/*
 * Represents one tile of a path and works out, from the scene around it, how a player moves across
 * it. InitBrickBeforeSetArray first finds adjacent tiles by raycasting. SetArrayDepth then numbers
 * tiles outward from a start tile. InitFirstBrickArrayAfterSetDepth or InitBrickArrayAfterSetDepth
 * uses those numbers to pick the previous, next and turn tiles and the waypoint positions. At run
 * time, SetHighlight reveals tiles ahead through ShowSpawnAnimRecursive and runs a color coroutine
 * that finally hides the tiles already passed. Input handling goes through waitForInput, the
 * InputDown setter and GetInputNextBrick, and colors are written through one
 * MaterialPropertyBlock.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

[SelectionBase]
public class Brick : MonoBehaviour
{
    /// <summary>
    /// Grid spacing used by the gizmo snapping in OnDrawGizmosSelected; being static, one value
    /// applies to every brick.
    /// </summary>
    public static float snapStep = 2.5f;
    /// <summary>
    /// Shared by all bricks. ShowSpawnAnimRecursive resets it to 0.9 for a first brick and lowers
    /// it by 0.1 for each later brick it shows, down to 0. The value each brick receives is where
    /// its show animation starts.
    /// </summary>
    static float startFactor = 0.9f;

    /// <summary>
    /// BallOnCenterOfThisBrick raises this first, through InvokeEvent, whose null check allows it
    /// to stay unassigned.
    /// </summary>
    public UnityEvent OnBall = null;
    /// <summary>
    /// Raised at the end of StartSpawnAnimCor. It is not raised in dark mode, which exits early, or
    /// for bricks shown with firstBrick set, since no show coroutine starts for them.
    /// </summary>
    public System.Action OnShowBrickAnimCompleted = null;
    /// <summary>
    /// When false, AnimHighlight keeps its timing and its final hide step but leaves the renderer
    /// color untouched.
    /// </summary>
    public bool animColorOnHighlight = true;
    public bool debigHideRenderer = false;

    [Space(5)]
    public bool changeColorsOnThisBrick = false;

    [SerializeField]
    LevelColorsDescription levelColorsDescription = null;

    [Space(5)]
    [HideInInspector]
    public BrickAnimType animShowType = BrickAnimType.defaultRotation;
    [HideInInspector]
    public BrickAnimType animHideType = BrickAnimType.defaultRotation;

    [Space(5)]
    [HideInInspector]
    public GameObject objToDisableIf_disableAndFbxAnim = null;

    [HideInInspector]
    public Vector3 animRotationIf_disableAndFbxAnim = Vector3.zero;

    [Space(5)]
    [HideInInspector]
    public BrickHighlightAnimType animHighlightType = BrickHighlightAnimType.scale;
    [HideInInspector]
    public BehaviourType myBehaviourType = BehaviourType.normal;
    [HideInInspector]
    public BrickBarrier barrier = null;
    [HideInInspector]
    public BrickToJumpOver toJumpOver = null;
    [HideInInspector]
    public int waitForSteps = -1;


    [Space(5)]
    [HideInInspector]
    public bool changeCameraMoveSettingsOnThisBrick = false;
    [HideInInspector]
    public CameraMove.CameraMoveMode newCameraMoveMode = CameraMove.CameraMoveMode.disabled;
    [HideInInspector]
    public float newCameraMoveSpeed = 8f;
    [HideInInspector]
    public float newCameraRotationSpeed = 1f;
    [HideInInspector]
    public Vector3 newCameraTargetPos = Vector3.zero;
    [HideInInspector]
    public Vector3 newCameraTargetRotEuler = Vector3.zero;




    [Space(5)]
    public Renderer obstacleRenderer = null;

    [Space(5)]
    public int brickType = 99999;

    [Space(5)]
    public GameObject[] typeObject = null;

    [Space(5)]
    public GameObject bottomObject = null;

    #region [BrickLinks]
    [Space(10)]
    public List<Brick> neighbors = new List<Brick>();
    #endregion

    /// <summary>
    /// Most position math reads this rather than transform, so it must be assigned before any of
    /// the init methods run.
    /// </summary>
    public Transform trans = null;

    #region [Planes]
    [Space(10)]
    public bool planeX = false;
    public bool planeY = false;
    public bool planeZ = false;
    #endregion

    #region [GalmeLor]
    public bool firstBrick = false;
    /// <summary>
    /// SetHighlight blocks player input on this brick, AnimHighlight does not start hiding it, and
    /// BrickWithInputNeeded reports false.
    /// </summary>
    public bool gameOverBrick = false;
    /// <summary>
    /// SetHighlight turns the player renderer off when this brick is reached.
    /// </summary>
    public bool hideBall = false;
    /// <summary>
    /// SetHighlight blocks input and starts the end-of-level camera animation at posCenter.
    /// </summary>
    public bool stopCameraBrick = false;
    #endregion

    /// <summary>
    /// Show and hide animations move, rotate and scale this child instead of trans. The brick's own
    /// position, which the path math reads, therefore stays where the level placed it.
    /// </summary>
    public Transform typeObjectParent;

    public GameObject myCoin;

    /// <summary>
    /// Visible only in the editor outside play mode for jump bricks, and destroyed once play
    /// starts.
    /// </summary>
    public GameObject jumpPlaceholder;

    Renderer brickRenderer = null;
    /// <summary>
    /// Created only in InitOnAwake, and only when a SceneLookManager exists. Every color write
    /// reads it and writes it back.
    /// </summary>
    MaterialPropertyBlock propertyBlock;

    Color _defaultColor;

    /// <summary>
    /// Lazy cache flag. The first read of defaultColor fetches from GameColorManager and clears the
    /// flag, and RefreshColors sets it again so the next read refetches. The two flags below work
    /// the same way.
    /// </summary>
    bool updateMyDefaultColor = true;
    Color defaultColor
    {
        get
        {
            if (updateMyDefaultColor)
            {
                updateMyDefaultColor = false;
                _defaultColor = GameColorManager.Instance.DefaultColor();
            }
            return _defaultColor;
        }
    }

    Color _enabledColor;

    bool updateMyEnabledColor = true;
    Color enabledColor
    {
        get
        {
            if (updateMyEnabledColor)
            {
                updateMyEnabledColor = false;
                _enabledColor = GameColorManager.Instance.EnabledColor();
            }
            return _enabledColor;
        }
    }

    Color _disabledColor;

    bool updateMyDisabledColor = true;
    Color disabledColor
    {
        get
        {
            if (updateMyDisabledColor)
            {
                updateMyDisabledColor = false;
                _disabledColor = GameColorManager.Instance.DisabledColor();
            }

            return _disabledColor;
        }
    }

    /// <summary>
    /// Chooses between the two scale curves in AnimScale.
    /// </summary>
    public bool onBeat;
    public bool visited;

    /// <summary>
    /// Maximum distance for the neighbor raycasts and for GetBrick, so a tile farther than 5 units
    /// away is never linked.
    /// </summary>
    float rayLength = 5f;
    Quaternion startRot0 = Quaternion.identity;
    /// <summary>
    /// Tilted start pose for the show animations; they lerp from here back to identity.
    /// </summary>
    Quaternion startRot1 = Quaternion.Euler(30f, 30f, 30f);
    /// <summary>
    /// End pose of the rotating hide animations.
    /// </summary>
    Quaternion startRot1b = Quaternion.Euler(90f, 90f, 90f);
    Vector3 v3One = Vector3.one;
    Vector3 v3Zero = Vector3.zero;

    private static int lastColorIndex = -1;
    private bool isHighlighted;

    [HideInInspector] public AnimationCurve scallingCurve;
    [HideInInspector] public AnimationCurve scallingYCurve;
    [HideInInspector] public AnimationCurve scallingCurveOnBeat;
    /// <summary>
    /// Set once AnimDisableObject starts and never cleared in this class, so ShowSpawnAnimRecursive
    /// will not show a hidden brick again.
    /// </summary>
    bool disabledBrick = false;

    [HideInInspector]
    public bool brickIsShown = false;

    /// <summary>
    /// Chosen by InitBrickArrayAfterSetDepth. AnimHighlight and ForceDisable walk backward along it
    /// to hide tiles already passed.
    /// </summary>
    public Brick prevBrick;
    /// <summary>
    /// Side neighbor the player can take when the input goes down instead of going straight; set by
    /// InitBrickArrayAfterSetDepth.
    /// </summary>
    public Brick turnBrick;

    public int neighborsCount;

    /// <summary>
    /// For teleport bricks, reads return teleportNextBrick and writes are dropped, so _nextBrick
    /// keeps whatever it held before. For every other type, it simply wraps _nextBrick.
    /// </summary>
    public Brick nextBrick
    {
        get
        {
            if (myBehaviourType == BehaviourType.teleport)
            {
                return teleportNextBrick;
            }

            return _nextBrick;
        }
        set
        {
            if (myBehaviourType != BehaviourType.teleport)
            {
                _nextBrick = value;
            }
        }
    }

    [HideInInspector]
    public Brick _nextBrick;
    [HideInInspector]
    public Brick teleportNextBrick;
    /// <summary>
    /// When non-null, InitBrickArrayAfterSetDepth takes it as the previous brick instead of
    /// searching neighbors by depth.
    /// </summary>
    [HideInInspector]
    public Brick teleportPrevBrick;

    [SerializeField]
    bool _waitForInput = false;

    public bool waitForInput
    {
        get
        {
            return _waitForInput;
        }
        set
        {
            _waitForInput = value;
        }
    }

    #region [Vector3]
    //used for GameOver
    const float brickHalfSize = 2.5f;
    /// <summary>
    /// Waypoints filled by the two AfterSetDepth methods. pos0 is the entry edge and pos1 the exit
    /// edge, each half a brick from the center. pos1turn is the exit toward the turn. posGameOver
    /// and posTurnGameOver lie a full brick out. All are raised by the plane offset.
    /// </summary>
    public Vector3 pos0;
    public Vector3 pos1;
    public Vector3 pos1turn;
    public Vector3 posCenter;
    public Vector3 posGameOver;
    public Vector3 posTurnGameOver;
    #endregion

    /// <summary>
    /// Stays 0 until InitBrickBeforeSetArray sets it. A zero mask makes the raycasts in GetBrick
    /// hit nothing, so DistanceToNearestTurn needs that init first.
    /// </summary>
    int bricksLayerMask;

    void Awake()
    {
        // Does nothing outside play mode; in play it applies the behaviour type and sets up
        // coloring.
        InitOnAwake();

        if (debigHideRenderer)
        {
            typeObject[0].GetComponent<MeshRenderer>().enabled = false;
        }
    }

    #region [Init]
    /// <summary>
    /// Shows only the typeObject entry whose index equals the new type and deactivates all others.
    /// </summary>
    public void SetBrickType(int newBrickType)
    {
        brickType = newBrickType;
        for (int i = 0; i < typeObject.Length; i++)
        {
            typeObject[i].SetActive(i == brickType);
        }
    }

    /// <summary>
    /// Casts straight to the enum: 0 to 4 select normal, barrier, jump, teleport and stopAndWait.
    /// The alias names all share normal's value.
    /// </summary>
    public void SetBrickBehaviourType(int newBrickBehaviourType)
    {
        SetBrickBehaviourType((BehaviourType)newBrickBehaviourType);
    }

    /// <summary>
    /// Applies a behaviour type in edit mode as well as play mode. It configures the helpers and
    /// the visibility of typeObjectParent, clears the previous target's back-link when the brick
    /// leaves a linked type, and in play mode destroys every helper the new type does not use.
    /// </summary>
    public void SetBrickBehaviourType(BehaviourType newBrickBehaviourType)
    {
        // Holds the type before the change, so the cases below can tell whether the old teleport
        // target still points back at this brick.
        var test = myBehaviourType;
        myBehaviourType = newBrickBehaviourType;
        jumpPlaceholder.SetActive(false);

        switch (myBehaviourType)
        {
            case BehaviourType.normal:
                //if playing and anim(not nothing) on hide then hide object and show after anim
                if (Application.isPlaying && animShowType != Brick.BrickAnimType.nothing)
                {
                    // Hidden now so the show animation started by ShowSpawnAnimRecursive can
                    // reveal it.
                    typeObjectParent.gameObject.SetActive(false);
                }
                else
                {
                    typeObjectParent.gameObject.SetActive(true);
                }

                barrier.SetInactive();
                toJumpOver.SetInactive();
                // When the brick was teleport or stopAndWait, the old target's back-link is
                // cleared. This dereferences teleportNextBrick, so that target must be set in that
                // case.
                if (test == BehaviourType.teleport || test == BehaviourType.stopAndWait)
                {
                    teleportNextBrick.teleportPrevBrick = null;
                }

                break;
            case BehaviourType.barrier:

                //if playing and anim(not nothing) on hide then hide object and show after anim
                if (Application.isPlaying && animShowType != Brick.BrickAnimType.nothing)
                {
                    typeObjectParent.gameObject.SetActive(false);
                }
                else
                {
                    typeObjectParent.gameObject.SetActive(true);
                }

                // Reads pos1 as it stands at the time of the call; during Awake that is the
                // serialized value, because the array setup writes pos1 later.
                barrier.SetActive(pos1, trans.position);
                barrier.Init();
                toJumpOver.SetInactive();
                if (test == BehaviourType.teleport || test == BehaviourType.stopAndWait)
                {
                    teleportNextBrick.teleportPrevBrick = null;
                }

                break;
            case BehaviourType.jump:
                // Always hidden. ShowSpawnAnimRecursive never reactivates it for jump bricks, so
                // only the toJumpOver helper stays visible.
                typeObjectParent.gameObject.SetActive(false);
                barrier.SetInactive();
                toJumpOver.Init();
                // Only a previous teleport type clears the back-link here; a previous stopAndWait
                // type leaves it in place.
                if (test == BehaviourType.teleport)
                {
                    teleportNextBrick.teleportPrevBrick = null;
                }
                // Editor-only preview that makes jump tiles visible while editing, since their
                // mesh is hidden.
                if (Application.isEditor && !Application.isPlaying)
                {
                    jumpPlaceholder.GetComponent<MeshRenderer>().material = Resources.Load ("Materials/BrickJump") as Material;
                    jumpPlaceholder.SetActive(true);
                }

                break;
            // Unlike the other cases, no back-link is cleared here, even when the brick was
            // already a teleport.
            case BehaviourType.teleport:
                //if playing and anim(not nothing) on hide then hide object and show after anim
                if (Application.isPlaying && animShowType != Brick.BrickAnimType.nothing)
                {
                    typeObjectParent.gameObject.SetActive(false);
                }
                else
                {
                    typeObjectParent.gameObject.SetActive(true);
                }

                barrier.SetInactive();
                toJumpOver.SetInactive();

                break;
            case BehaviourType.stopAndWait:

                //if playing and anim(not nothing) on hide then hide object and show after anim
                if (Application.isPlaying && animShowType != Brick.BrickAnimType.nothing)
                {
                    typeObjectParent.gameObject.SetActive(false);
                }
                else
                {
                    typeObjectParent.gameObject.SetActive(true);
                }

                barrier.SetInactive();
                toJumpOver.SetInactive();
                if (test == BehaviourType.teleport || test == BehaviourType.stopAndWait)
                {
                    teleportNextBrick.teleportPrevBrick = null;
                }

                break;
        }

        // Play-mode cleanup: removes the editor placeholder and every helper the chosen type does
        // not use. The coin is destroyed for every type.
        if (Application.isPlaying)
        {
            Destroy(jumpPlaceholder);
            switch (myBehaviourType)
            {
                case BehaviourType.normal:
                    Destroy(barrier.gameObject);
                    Destroy(toJumpOver.gameObject);
                    break;
                case BehaviourType.barrier:
                    Destroy(toJumpOver.gameObject);
                    break;
                case BehaviourType.jump:
                    Destroy(barrier.gameObject);
                    break;
                case BehaviourType.teleport:
                    Destroy(barrier.gameObject);
                    Destroy(toJumpOver.gameObject);
                    break;
                case BehaviourType.stopAndWait:
                    Destroy(barrier.gameObject);
                    Destroy(toJumpOver.gameObject);
                    break;
            }

            Destroy(myCoin);
        }

    }

    public void SetCoinEnabled(bool state)
    {
        // Toggles the coin object. In play mode, SetBrickBehaviourType has already destroyed it
        // during Awake.
        myCoin.SetActive(state);
    }

    /// <summary>
    /// Subscribed in InitOnAwake, this resets the brick to the current default color at sorting
    /// order -1. The null check covers bricks whose renderer was never set up because no
    /// SceneLookManager existed.
    /// </summary>
    void HandleColorsChanged()
    {
        //null reference if:  released after game ended
        if (brickRenderer == null)
        {
            Debug.Log("NULL");
            return; 
        }

        brickRenderer.sortingOrder = -1;
        // The block is read back first, so only _Color changes and any other properties already
        // set on the renderer are kept.
        brickRenderer.GetPropertyBlock(propertyBlock);
        propertyBlock.SetColor("_Color", GameColorManager.Instance.DefaultColor());
        if (bottomObject != null)
        {
            // The bottom object receives the same block, so both meshes show one color.
            bottomObject.GetComponent<MeshRenderer>().SetPropertyBlock(propertyBlock);
        }

        brickRenderer.SetPropertyBlock(propertyBlock);
    }

    void OnDestroy()
    {
        // Removes the handler added in InitOnAwake. The Instance check avoids dereferencing a
        // manager that no longer exists.
        if (GameColorManager.Instance != null)
        {
            GameColorManager.Instance.OnColorChanged -= HandleColorsChanged;
        }
    }

    /// <summary>
    /// While the brick is selected in the editor, this snaps its position to the snapStep grid on
    /// each axis, corrects its rotation for the plane, and checks the link of a teleport or
    /// stopAndWait brick.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        bool ix = true;
        bool iy = true;
        bool iz = true;
        Vector3 posn = transform.position;
        // Grid indices run from -1000 to 999, which covers coordinates from -2500 up to 2497.5
        // with the default step. For each axis, the first grid point above the coordinate is
        // compared with the point below it.
        for (int i = -1 * 1000; i < 1000; ++i)
        {
            float index = i * snapStep;
            // Worked example for x = 3.4 with a step of 2.5: i = 2 gives 5.0, the first point
            // above. Since |3.4 - 2.5| = 0.9 is less than |3.4 - 5.0| = 1.6, x snaps to 2.5. The
            // flag then stops later indices from changing x.
            if (ix && index > posn.x)
            {
                if (Mathf.Abs(posn.x - (i - 1) * snapStep) <
                    Mathf.Abs(posn.x - (index)))
                    posn.x = (i - 1) * snapStep;
                else
                    posn.x = index;
                ix = false;
            }

            if (iy && index > posn.y)
            {
                if (Mathf.Abs(posn.y - (i - 1) * snapStep) <
                    Mathf.Abs(posn.y - (index)))
                    posn.y = (i - 1) * snapStep;
                else
                    posn.y = index;

                iy = false;
            }

            if (iz && index > posn.z)
            {
                if (Mathf.Abs(posn.z - (i - 1) * snapStep) <
                    Mathf.Abs(posn.z - (index)))
                    posn.z = (i - 1) * snapStep;
                else
                    posn.z = index;
                iz = false;
            }

        }

        // Assigns only on a change, so an already snapped brick is not marked as moved on every
        // gizmo draw.
        if (transform.position != posn)
            transform.position = posn;

        UpdateRotation();

        // A linked brick with a target gets a yellow line drawn to it. Without a target, every
        // type mesh gets the error material, which shows the missing link in the scene view.
        if (myBehaviourType == BehaviourType.teleport || myBehaviourType == BehaviourType.stopAndWait)
        {
            if (teleportNextBrick != null)
            {
                Debug.DrawLine(transform.position, teleportNextBrick.transform.position, Color.yellow);
            }
            else
            {
                Material mat = Resources.Load("Materials/BrickTeleportError") as Material;
                for (int i = 0; i < typeObject.Length; i++)
                {
                    typeObject[i].GetComponent<MeshRenderer>().material = mat;
                }
            }
        }

    }

    /// <summary>
    /// Adds rotY degrees around X on a vertical plane and around Y otherwise; the plane test is the
    /// one IsOnVerticalPlane uses.
    /// </summary>
    public void Rotate(float rotY)
    {
        if (IsOnVerticalPlane())
        {
            transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles + new Vector3(rotY, 0, 0));
        }
        else
        {
            transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles + new Vector3(0, rotY, 0));
        }
    }

    /// <summary>
    /// Offsets the position and then reapplies the plane rotation, because a move can carry the
    /// brick from one plane onto another.
    /// </summary>
    public void Move(Vector3 moveVector)
    {
        transform.position += moveVector;
        UpdateRotation();
    }

    /// <summary>
    /// Derives the rotation from the position. A whole-number height means the brick lies on a
    /// horizontal plane, and z rotation 0 is used. Any other height stands the brick up with z =
    /// 90, with y = 270 for a whole-number x and y = 180 otherwise.
    /// </summary>
    private void UpdateRotation()
    {
        Vector3 rot = transform.rotation.eulerAngles;

        float y = transform.position.y;
        // Example: y = 5 gives z rotation 0. y = 2.5, a half step on the grid, counts as vertical;
        // with x = 5 that gives y = 270 and z = 90.
        if (y == Mathf.Round(y)) //on horizontal plane
        {
            rot.z = 0;
        }
        else //on vertical plane
        {
            rot.z = 90;

            float x = transform.position.x;
            if (x == Mathf.Round(x))
            {
                rot.y = 270;
            }
            else
            {
                rot.y = 180;
            }
        }

        transform.rotation = Quaternion.Euler(rot);
    }

    /// <summary>
    /// Uses the same whole-number height test as UpdateRotation, so both agree on which plane the
    /// brick is on.
    /// </summary>
    private bool IsOnVerticalPlane()
    {
        float y = transform.position.y;
        if (y == Mathf.Round(y))// on horizontal plane
        {
            return false;
        }

        return true;//on vertical plane
    }

    // Use this for initialization
    void InitOnAwake()
    {
        // In edit mode nothing is applied, so the serialized state shown in the inspector stays
        // untouched.
        if (!Application.isPlaying)
        {
            return;
        }

        SetBrickBehaviourType(myBehaviourType);

        if (SceneLookManager.Instance)
        {
            // brickRenderer and propertyBlock are created only here, so the coloring code depends
            // on a SceneLookManager being present when the brick wakes.
            brickRenderer = typeObject[0].GetComponent<MeshRenderer>();
            // All bricks share one material, and per-brick colors go through property blocks
            // rather than separate material copies.
            brickRenderer.material = SceneLookManager.Instance.defaultBrickMaterialInstance;

            propertyBlock = new MaterialPropertyBlock();
            // Paired with the removal in OnDestroy.
            GameColorManager.Instance.OnColorChanged += HandleColorsChanged;
        }
    }

    /// <summary>
    /// First step of path setup. It clears the links and the depth, sets the material, detects the
    /// plane, and collects up to one neighbor in each of the four in-plane directions.
    /// SetArrayDepth and the AfterSetDepth methods need this to have run on every brick first.
    /// </summary>
    public void InitBrickBeforeSetArray()
    {
        waitForInput = false;
        brickIsShown = false;
        visited = false;
        arrayDepth = -1;
        // For teleport bricks, the nextBrick setter drops this write, so _nextBrick keeps its old
        // value.
        nextBrick = null;
        prevBrick = null;
        turnBrick = null;
        neighbors = new List<Brick>();

        // Raycasts hit only this layer, so only colliders on it count as neighbors.
        bricksLayerMask = 1 << LayerMask.NameToLayer("BricksForLevelInit");

        Material deafaultBrickMaterial = (Material)Resources.Load("Materials/Brick");

        typeObject[0].GetComponent<MeshRenderer>().material = deafaultBrickMaterial;
        obstacleRenderer.material = deafaultBrickMaterial;

        // A dot product above 0.99 means trans.up lies within about 8 degrees of a world axis. For
        // example, up = (0,1,0) marks planeY, and a tile standing on a wall with up = (1,0,0)
        // marks planeX.
        if (Mathf.Abs(Vector3.Dot(trans.up, Vector3.up)) > 0.99f)
        {
            planeX = false;
            planeY = true;
            planeZ = false;
        }
        else if (Mathf.Abs(Vector3.Dot(trans.up, Vector3.right)) > 0.99f)
        {
            planeX = true;
            planeY = false;
            planeZ = false;
        }
        else if (Mathf.Abs(Vector3.Dot(trans.up, Vector3.forward)) > 0.99f)
        {
            planeX = false;
            planeY = false;
            planeZ = true;
        }

        // The offset lifts waypoints 1.7 units off the face along the plane normal; on the Z plane
        // the lift is toward negative Z.
        if (planeX)
        {
            playerOffsetTmp = new Vector3(1.7f, 0, 0);
        }
        else if (planeY)
        {
            playerOffsetTmp = new Vector3(0, 1.7f, 0);
        }
        else if (planeZ)
        {
            playerOffsetTmp = new Vector3(0, 0, -1.7f);
        }

        RaycastHit[] targetHits;

        // Origin plus (forward - origin) reduces to trans.forward, so this ray runs along the
        // brick's local forward. The next three rays use -forward, right and -right. Each ray adds
        // at most one Brick, the first one found among its hits.
        targetHits = Physics.RaycastAll(new Ray(trans.position, trans.position + (trans.forward - trans.position)), rayLength, bricksLayerMask);
        foreach (RaycastHit targetHit in targetHits)
        {
            Brick neighborBrick = targetHit.collider.GetComponent<Brick>();
            if (neighborBrick != null)
            {
                neighbors.Add(neighborBrick);
                break;
            }
        }

        targetHits = Physics.RaycastAll(new Ray(trans.position, trans.position + (-trans.forward - trans.position)), rayLength, bricksLayerMask);
        foreach (RaycastHit targetHit in targetHits)
        {
            Brick neighborBrick = targetHit.collider.GetComponent<Brick>();
            if (neighborBrick != null)
            {
                neighbors.Add(neighborBrick);
                break;
            }
        }

        targetHits = Physics.RaycastAll(new Ray(trans.position, trans.position + (trans.right - trans.position)), rayLength, bricksLayerMask);
        foreach (RaycastHit targetHit in targetHits)
        {
            Brick neighborBrick = targetHit.collider.GetComponent<Brick>();
            if (neighborBrick != null)
            {
                neighbors.Add(neighborBrick);
                break;
            }
        }

        targetHits = Physics.RaycastAll(new Ray(trans.position, trans.position + (-trans.right - trans.position)), rayLength, bricksLayerMask);
        foreach (RaycastHit targetHit in targetHits)
        {
            Brick neighborBrick = targetHit.collider.GetComponent<Brick>();
            if (neighborBrick != null)
            {
                neighbors.Add(neighborBrick);
                break;
            }
        }

        // A linked brick treats its target as one more neighbor even though the target is not
        // adjacent, so depth and reveal pass across the link. Contains avoids adding the target
        // twice.
        if (myBehaviourType == BehaviourType.teleport || myBehaviourType == BehaviourType.stopAndWait)
        {
            if (!neighbors.Contains(teleportNextBrick))
            {
                neighbors.Add(teleportNextBrick);
            }
        }

        // Snapshot of the final neighbor count; later edits to the list do not update it.
        neighborsCount = neighbors.Count;

        // Center waypoint, raised by the plane offset. SetArrayDepth compares it across planes,
        // and SetHighlight uses it for the end camera.
        posCenter = trans.position + playerOffsetTmp;
    }

    /// <summary>
    /// Counts how many bricks forward along playerForward the path runs before a brick has a
    /// neighbor in rayDirection. It returns 0 when this brick already has one, and int.MaxValue
    /// when the forward chain breaks first. Example: if this brick has no side brick, the first
    /// brick ahead has none, and the second has one, the count is 2.
    /// </summary>
    public int DistanceToNearestTurn(Vector3 rayDirection, Vector3 playerForward, bool rightDebug)
    {
        Color debugRayColor = Color.green;
        if (rightDebug)
        {
            debugRayColor = Color.red;
        }

        int result = 0;
        Brick debugBrick = GetBrick(rayDirection, debugRayColor);
        if (debugBrick != null)
        {
            debugBrick.name += string.Empty + Random.Range(10, 100);
            Debug.Log("START return count: " + result + ", rayDirection = " + rayDirection + ", bTurn.name = " + debugBrick.name);
            return result;
        }

        Brick playerForwardBrick = GetBrick(playerForward, Color.yellow);
        if (playerForwardBrick == null)
        {
            return int.MaxValue;
        }

        // The search stops after 10 forward steps; a path with no side brick within that range
        // returns 10, not int.MaxValue.
        int maxBricksToFind = 10;
        for (int i = 0; i < maxBricksToFind; ++i)
        {
            result++;
            debugBrick = playerForwardBrick.GetBrick(rayDirection, debugRayColor);
            if (debugBrick != null)
            {
                Debug.Log("return count: " + result + ", i = " + i + ", rayDirection = " + rayDirection);
                return result;
            }

            playerForwardBrick = playerForwardBrick.GetBrick(playerForward, Color.yellow);
            if (null == playerForwardBrick)
            {
                return int.MaxValue;
            }
        }

        Debug.Log("END return count: " + result + ", rayDirection = " + rayDirection);
        return result;
    }

    /// <summary>
    /// Returns the Brick of the last hit in the raycast results. It returns null when nothing is
    /// hit or when that last collider has no Brick. The debug line stays visible for 2 seconds.
    /// </summary>
    Brick GetBrick(Vector3 raycastDir, Color colorDebug)
    {
        Brick result = null;
        Debug.DrawLine(trans.position, trans.position + (trans.position + raycastDir - trans.position) * rayLength, colorDebug, 2);
        RaycastHit[] targetHits = Physics.RaycastAll(trans.position, raycastDir, rayLength, bricksLayerMask);
        foreach (RaycastHit targetHit in targetHits)
        {
            result = targetHit.collider.GetComponent<Brick>();
        }
        return result;
    }

    public void SetHighlight()
    {
        // Makes highlighting happen once per brick. Nothing in this class clears the flag, so
        // later calls return at once.
        if (isHighlighted)
        {
            return;
        }

        isHighlighted = true;

        if (gameOverBrick || stopCameraBrick)
        {
            PlayerMovingTowards.Instance.blockPlayerInput = true;
        }

        if (hideBall)
        {
            PlayerMovingTowards.Instance.SetRenderer(false);
        }

        // Hands the brick the player should reach next, straight or turn, to the timing manager.
        if (GetTargetNextBrick() != null)
        {
            PerfectTimeManager.Instance.SetBrick(GetTargetNextBrick());
        }

        if (stopCameraBrick)
        {
            CameraMove.Instance.ShowEndLevelAnimation(posCenter, true);
        }

        //dark stuff
        if (!GameManager.Instance.darkModeEnabled)
        {
            // The coroutines are started by name so that the matching StopCoroutine can end a run
            // already in progress.
            StopCoroutine("AnimHighlight");
            StartCoroutine("AnimHighlight");

            switch (animHighlightType)
            {
                case BrickHighlightAnimType.none:
                    break;
                case BrickHighlightAnimType.scale:
                    StopCoroutine("AnimScale");
                    StartCoroutine("AnimScale");
                    break;
                case BrickHighlightAnimType.moveDown:
                    StopCoroutine("AnimMoveDown");
                    StartCoroutine("AnimMoveDown");
                    break;
            }                
        }

        // Reveals bricks up to the level's look-ahead count, walking outward through neighbors.
        AnimBricksAhead(LevelManager.Instance.currentLevelInfo.showBricksAheadCounter);

        if (GameplayProgressController.Instance != null)
        {
            // Progress is checked before the overall progress is updated; both run only when the
            // controller exists.
            GameplayProgressController.Instance.CheckBrickProgressAtPlayerOn(this);
            GameplayProgressController.Instance.UpdateCurrentPlayerProgress();
        }
    }

    private void RefreshColors()
    {
        updateMyDisabledColor = true;
        updateMyEnabledColor = true;
        updateMyDefaultColor = true;
    }

    public void InvokeEvent()
    {
        if (OnBall != null)
        {
            OnBall.Invoke();
        }
    }

    public void BallOnCenterOfThisBrick(bool afterInput = false)
    {
        InvokeEvent();


        // prevBrick may still be running AnimHighlight, which reads its cached colors every frame,
        // so its cache is cleared too before the palette changes.
        if (changeColorsOnThisBrick)
        {
            RefreshColors();
            if (prevBrick != null)
            {
                prevBrick.RefreshColors();
            }
            GameColorManager.Instance.ChangeGameColors(levelColorsDescription);
        }

        CameraMove.Instance.SetCameraTargetRotation(this);
        // afterInput is passed through unchanged to the timer's correction.
        GameTimer.Instance.CorrectTime(this, afterInput);
    }

    /// <summary>
    /// Fades the brick from the default to the enabled color at speed 3, taking about 0.33 s. It
    /// then fades to the disabled color at speed 2, taking about 0.5 s, and sets the exact disabled
    /// color. Color.Lerp clamps the factor, so overshooting 1 on the last frame is harmless. The
    /// passed bricks are hidden afterward.
    /// </summary>
    IEnumerator AnimHighlight()
    {
        float factor = 0;
        float speed = 3;

        //color
        do
        {
            factor += Time.deltaTime * speed;
            if (animColorOnHighlight)
            {
                // Each phase writes its own sorting order (-2, then -3, then -4), while
                // HandleColorsChanged writes -1.
                brickRenderer.sortingOrder = -2;
                brickRenderer.GetPropertyBlock(propertyBlock);
                propertyBlock.SetColor("_Color", Color.Lerp(defaultColor, enabledColor, factor));
                brickRenderer.SetPropertyBlock(propertyBlock);

                if (bottomObject != null)
                {
                    bottomObject.GetComponent<MeshRenderer>().SetPropertyBlock(propertyBlock);
                }
            }
            yield return 0;
        }
        while (factor < 1);

        factor = 0;
        speed = 2;

        do
        {
            factor += Time.deltaTime * speed;
            if (animColorOnHighlight)
            {
                brickRenderer.sortingOrder = -3;
                brickRenderer.GetPropertyBlock(propertyBlock);
                propertyBlock.SetColor("_Color", Color.Lerp(enabledColor, disabledColor, factor));
                brickRenderer.SetPropertyBlock(propertyBlock);

                if (bottomObject != null)
                {
                    bottomObject.GetComponent<MeshRenderer>().SetPropertyBlock(propertyBlock);
                }
            }
            yield return 0;
        }
        while (factor < 1);

        if (animColorOnHighlight)
        {
            brickRenderer.sortingOrder = -4;
            brickRenderer.GetPropertyBlock(propertyBlock);
            // Reads straight from the manager, not the cache, so the final color reflects any
            // palette change made during the fade.
            propertyBlock.SetColor("_Color", GameColorManager.Instance.DisabledColor());
            brickRenderer.SetPropertyBlock(propertyBlock);

            if (bottomObject != null)
            {
                bottomObject.GetComponent<MeshRenderer>().SetPropertyBlock(propertyBlock);
            }
        }

        typeObjectParent.localRotation = startRot0;
        // Hiding goes ahead during play and after a win, but not when the game is over without a
        // win.
        if (!GameManager.Instance.gameOver || GameManager.Instance.levelWin)
        {
            if (prevBrick != null && prevBrick.brickIsShown && prevBrick.gameObject.activeSelf)
            {
                // Hides the whole chain of shown, active bricks behind, in case earlier ones are
                // still visible.
                prevBrick.ForceDisable();
            }

            // A game-over brick stays visible after its highlight.
            if (!gameOverBrick)
            {
                StartCoroutine(AnimDisableObject());
            }
        }
    }

    /// <summary>
    /// Walks back along prevBrick first, so the oldest still-shown brick starts hiding before this
    /// one. Hiding stops at the first brick that is not shown or not active.
    /// </summary>
    public void ForceDisable()
    {
        if (prevBrick != null && prevBrick.brickIsShown && prevBrick.gameObject.activeSelf)
        {
            prevBrick.ForceDisable();
        }

        if (brickIsShown)
        {
            StartCoroutine(AnimDisableObject());
        }
    }

    /// <summary>
    /// Scales X and Z along one of two curves over about 2.5 s (speed 0.4) and holds Y at 1.02. The
    /// scale is then reset to one.
    /// </summary>
    IEnumerator AnimScale()
    {
        float speed = 0.4f;
        float factor = 0;

        float val = 0;
        do
        {
            factor += Time.deltaTime * speed;

            if (onBeat)
            {
                val = scallingCurveOnBeat.Evaluate(factor);
            }
            else
            {
                val = scallingCurve.Evaluate(factor);
            }

            trans.localScale = new Vector3(val, 1.02f, val);
            yield return 0;
        }
        while (factor < 1);

        trans.localScale = Vector3.one;
    }

    /// <summary>
    /// Moves trans itself, not the child, 0.55 units down in world Y. It waits 0.1 s, drops at
    /// speed 8, pauses 0.1 s, rises at half that speed, then restores the exact start position.
    /// Vector3.Lerp clamps the factor, so overshoot past 0 or 1 does not move the brick past its
    /// end points.
    /// </summary>
    IEnumerator AnimMoveDown()
    {
        float factor = 0;

        Vector3 defaultPos = trans.position;
        Vector3 deltaPos = defaultPos;
        deltaPos.y -= (0.55f);
        float speed = 8;

        yield return new WaitForSeconds(0.1f);

        do
        {
            factor += Time.deltaTime * speed;
            trans.position = Vector3.Lerp(defaultPos, deltaPos, factor);
            yield return 0;
        }
        while (factor < 1);
        yield return new WaitForSeconds(0.1f);

        speed = 4;
        do
        {
            factor -= Time.deltaTime * speed;
            trans.position = Vector3.Lerp(defaultPos, deltaPos, factor);
            yield return 0;
        }
        while (factor > 0);

        trans.position = defaultPos;
    }

    IEnumerator AnimDisableObject(float delay = 0)
    {
        // Both flags are set before any delay, so ShowSpawnAnimRecursive and ForceDisable already
        // treat the brick as hidden while the animation runs.
        brickIsShown = false;
        disabledBrick = true;

        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }

        float speed = 2;

        float factor = 0;
        switch (animHideType)
        {
            case BrickAnimType.defaultRotation:
                do
                {
                    factor += Time.deltaTime * speed;
                    // Speed starts at 2 and grows by 20 per second, so the turn speeds up toward
                    // its end.
                    speed += Time.deltaTime * 20;
                    typeObjectParent.localRotation = Quaternion.Lerp(startRot0, startRot1b, factor);
                    yield return 0;
                }
                while (factor < 1);
                typeObjectParent.localRotation = startRot0;
                break;

            // Sinks the tile 10 units. Each frame lerps from the current position, so it covers
            // part of the remaining distance each time. At speed 0.1 with no acceleration, the
            // factor needs about 20 s to reach 2 before the object deactivates.
            case BrickAnimType.moveUp:
                Vector3 startDeltaPos0 = new Vector3(0, -10, 0);

                speed = 0.1f;

                Vector3 startTargetPos0 = typeObjectParent.localPosition;
                Vector3 startTargetPos = startTargetPos0 + startDeltaPos0;

                do
                {

                    factor += Time.deltaTime * speed;

                    if (factor < 1)
                    {
                        typeObjectParent.localPosition = Vector3.Lerp(typeObjectParent.localPosition, startTargetPos, factor);
                    }

                    yield return 0;
                }
                while (factor < 2);

                typeObjectParent.localPosition = startTargetPos;
                break;

            case BrickAnimType.moveDownFromSky:
                // Same approach as moveUp, but it rises 40 units.
                Vector3 startDeltaPos1 = new Vector3(0, 40, 0);

                speed = 0.1f;

                Vector3 startTargetPos1 = typeObjectParent.localPosition;
                Vector3 startTargetPos_ = startTargetPos1 + startDeltaPos1;

                do
                {

                    factor += Time.deltaTime * speed;

                    if (factor < 1)
                    {
                        typeObjectParent.localPosition = Vector3.Lerp(typeObjectParent.localPosition, startTargetPos_, factor);
                    }

                    yield return 0;
                }
                while (factor < 2);

                typeObjectParent.localPosition = startTargetPos_;
                break;

            case BrickAnimType.disableAndFbxAnim:
                // Deactivates at once and leaves the visual to HideBrickFbxAnimManager. All three
                // branches below make the same call.
                gameObject.SetActive(false);

                if (HideBrickFbxAnimManager.Instance)
                {
                    if (nextBrick != null)
                    {
                        HideBrickFbxAnimManager.Instance.ShowFbxAnim(this);
                    }
                    else if (turnBrick != null)
                    {
                        HideBrickFbxAnimManager.Instance.ShowFbxAnim(this);
                    }
                    else
                    {
                        HideBrickFbxAnimManager.Instance.ShowFbxAnim(this);
                    }
                }
                break;

            case BrickAnimType.rotateAndScale:
                // Rotation finishes at factor 1. Scale shrinks at half rate and reaches zero at
                // factor 2.
                do
                {
                    factor += Time.deltaTime * speed;
                    speed += Time.deltaTime * 20;
                    if (factor < 1)
                    {
                        typeObjectParent.localRotation = Quaternion.Lerp(startRot0, startRot1b, factor);
                    }
                    typeObjectParent.localScale = Vector3.Lerp(v3One, v3Zero, factor * 0.5f);
                    yield return 0;
                }
                while (factor < 2);
                typeObjectParent.localRotation = startRot0;
                typeObjectParent.localScale = v3Zero;
                break;

            case BrickAnimType.moveUpAndScale:
                Vector3 startDeltaPos2 = new Vector3(0, -10, 0);

                speed = 0.1f;

                Vector3 startTargetPos2 = typeObjectParent.localPosition;
                Vector3 startTargetPos3 = startTargetPos2 + startDeltaPos2;

                do
                {
                    factor += Time.deltaTime * speed;
                    // Unlike moveUp, speed accelerates here, so the 10-unit drop and the shrink
                    // finish quickly.
                    speed += Time.deltaTime * 20;
                    if (factor < 1)
                    {
                        typeObjectParent.localPosition = Vector3.Lerp(typeObjectParent.localPosition, startTargetPos3, factor);
                    }
                    typeObjectParent.localScale = Vector3.Lerp(v3One, v3Zero, factor * 0.5f);

                    yield return 0;
                }
                while (factor < 2);

                typeObjectParent.localRotation = startRot0;
                typeObjectParent.localScale = v3Zero;
                typeObjectParent.localPosition = startTargetPos3;
                break;


        }

        // Every type except nothing ends by deactivating the brick; with nothing, it stays in the
        // scene.
        if (animHideType != BrickAnimType.nothing)
        {
            gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// Shows this brick and then recurses through its neighbors with depth - 1, continuing while
    /// the next depth is above 0. Depth 4 therefore covers this brick and bricks up to three links
    /// away. Shown bricks are visited again but skip the body, so the depth limit alone ends the
    /// recursion.
    /// </summary>
    public void ShowSpawnAnimRecursive(int depth, bool firstBrick = false)
    {
        int nextStep = depth - 1;
        // Only bricks not yet shown, still active and never hidden are revealed, so reaching a
        // brick again does nothing.
        if (!brickIsShown && gameObject.activeSelf && !disabledBrick)
        {
            // Jump bricks keep their tile mesh hidden.
            if (myBehaviourType != Brick.BehaviourType.jump)
            {
                typeObjectParent.gameObject.SetActive(true);
            }

            // firstBrick is passed down through the recursion. Every brick reached in that call
            // appears at once without a show coroutine, and the shared start factor is reset to
            // 0.9.
            if (firstBrick)
            {
                startFactor = 0.9f;
            }
            else
            {
                // Example: after a first-brick reset, the next bricks start their show animation
                // at 0.8, 0.7 and so on. The earliest-revealed bricks start nearest to done, and
                // from about the ninth brick on they play in full from 0.
                if (startFactor > 0)
                {
                    startFactor -= 0.1f;
                }
                else
                {
                    startFactor = 0;
                }

                StartCoroutine(StartSpawnAnimCor(startFactor));
            }

            brickIsShown = true;

            if (GameplayProgressController.Instance)
            {
                GameplayProgressController.Instance.CheckBrickProgressAtSpawn(this);
            }
        }

        if (nextStep > 0)
        {
            foreach (Brick item in neighbors)
            {
                item.ShowSpawnAnimRecursive(nextStep, firstBrick);
            }
        }
    }

    /// <summary>
    /// Plays the show animation from a starting factor; the parameter hides the static field of the
    /// same name. In dark mode it disables the renderer and ends without the completion callback.
    /// </summary>
    private IEnumerator StartSpawnAnimCor(float startFactor = 0)
    {
        if (GameManager.Instance.darkModeEnabled)
        {
            brickRenderer.enabled = false;
            yield break;
        }

        float speed = 6;

        float factor = (startFactor);
        switch (animShowType)
        {
            // At speed 6, the rotation lerp finishes at factor 1, taking about 0.03 s from 0.8.
            // The loop keeps running until factor 2, about 0.2 s, before the callback fires.
            case BrickAnimType.defaultRotation:

                typeObjectParent.localRotation = startRot1;
                do
                {

                    factor += Time.deltaTime * speed;

                    if (factor < 1)
                    {
                        typeObjectParent.localRotation = Quaternion.Lerp(startRot1, startRot0, factor);
                    }

                    yield return 0;
                }
                while (factor < 2);

                typeObjectParent.localRotation = startRot0;
                break;
            // Rises 10 units at speed 1, in about (1 - startFactor) seconds; a brick started at
            // 0.8 appears already near its place.
            case BrickAnimType.moveUp:
                Vector3 startDeltaPos0 = new Vector3(0, -10, 0);
                speed = 1;
                Vector3 startTargetPos0 = typeObjectParent.localPosition;
                Vector3 startTargetPos1 = startTargetPos0 + startDeltaPos0;

                do
                {
                    factor += Time.deltaTime * speed;
                    typeObjectParent.localPosition = Vector3.Lerp(startTargetPos1, startTargetPos0, factor);

                    yield return 0;
                }
                while (factor < 1);

                typeObjectParent.localPosition = startTargetPos0;
                break;

            // Falls 40 units at speed 1. The scale grows from zero while factor is under 0.2, and
            // is then set once to the size saved at the start.
            case BrickAnimType.moveDownFromSky:
                Vector3 startDeltaPos1 = new Vector3(0, 40, 0);
                speed = 1;
                Vector3 startTargetPos2 = typeObjectParent.localPosition;
                Vector3 startTargetPos3 = startTargetPos2 + startDeltaPos1;

                Vector3 scale0 = new Vector3(0, 0, 0);
                Vector3 scale = typeObjectParent.localScale;

                bool fixScale = true;
                do
                {
                    factor += Time.deltaTime * speed;

                    // With a start factor of 0.2 or more this branch never runs, so the brick
                    // shows at full scale from the first frame.
                    if (factor < 0.2f)
                    {
                        typeObjectParent.localScale = Vector3.Lerp(scale0, scale, factor * 5);
                    }
                    else
                    {
                        if (fixScale)
                        {
                            fixScale = false;
                            typeObjectParent.localScale = scale;
                        }
                    }

                    typeObjectParent.localPosition = Vector3.Lerp(startTargetPos3, startTargetPos2, factor);

                    yield return 0;
                }
                while (factor < 1);

                typeObjectParent.localPosition = startTargetPos2;

                break;

            case BrickAnimType.rotateAndScale:
                typeObjectParent.localRotation = startRot1;
                typeObjectParent.localScale = v3Zero;
                do
                {

                    factor += Time.deltaTime * speed;

                    if (factor < 1)
                    {
                        typeObjectParent.localRotation = Quaternion.Lerp(startRot1, startRot0, factor);
                    }

                    // Scale grows at half rate and reaches full size only at factor 2, after the
                    // rotation has finished.
                    typeObjectParent.localScale = Vector3.Lerp(v3Zero, v3One, factor * 0.5f);

                    yield return 0;
                }
                while (factor < 2);

                typeObjectParent.localRotation = startRot0;
                typeObjectParent.localScale = v3One;
                break;
            case BrickAnimType.moveUpAndScale:
                Vector3 startDeltaPos2 = new Vector3(0, -10, 0);
                speed = 1;
                Vector3 startTargetPos4 = typeObjectParent.localPosition;
                Vector3 startTargetPos5 = startTargetPos4 + startDeltaPos2;
                typeObjectParent.localScale = v3Zero;
                do
                {
                    factor += Time.deltaTime * speed;
                    typeObjectParent.localPosition = Vector3.Lerp(startTargetPos5, startTargetPos4, factor);
                    // Scale reaches full size at factor 1 because Lerp clamps; the loop still runs
                    // on to 2 before the final values are set.
                    typeObjectParent.localScale = Vector3.Lerp(v3Zero, v3One, factor);
                    yield return 0;
                }
                while (factor < 2);

                typeObjectParent.localPosition = startTargetPos4;
                typeObjectParent.localScale = v3One;
                break;
        }

        if (OnShowBrickAnimCompleted != null)
        {
            OnShowBrickAnimCompleted();
        }
    }

    /// <summary>
    /// Default look-ahead of 4; SetHighlight passes the level's own count instead.
    /// </summary>
    void AnimBricksAhead(int count = 4)
    {
        ShowSpawnAnimRecursive(count);
    }

    /// <summary>
    /// Sets up the start brick after depths are set. It needs exactly one neighbor and takes it as
    /// nextBrick. The waypoints follow trans.forward, so the brick must face its neighbor. pos1turn
    /// and posTurnGameOver are not set here.
    /// </summary>
    public void InitFirstBrickArrayAfterSetDepth()
    {
        if (name == "BrickPrefab1")
        {
            Debug.LogWarning("first?");
        }

        // Resets the input state so a new run starts with no input pressed.
        inputDown = false;

        if (neighbors.Count == 1)
        {
            nextBrick = neighbors[0];

            pos0 = trans.position - trans.forward * brickHalfSize + playerOffsetTmp;
            pos1 = trans.position + trans.forward * brickHalfSize + playerOffsetTmp;
            posGameOver = trans.position + trans.forward * brickHalfSize * 2 + playerOffsetTmp;
        }
        else
        {
            Debug.LogError("First Brick must have neighbors count = 1! Now: neighbors.Count = " + neighbors.Count);
        }
    }
    

    private Vector3 playerOffsetTmp = Vector3.zero;
    private bool inputDown;
    public int arrayDepth = -1;
    /// <summary>
    /// Works out prevBrick, nextBrick, turnBrick, waitForInput and the waypoints from the depths
    /// set by SetArrayDepth. It needs every neighbor to have a depth, and needs a previous brick to
    /// be found.
    /// </summary>
    public void InitBrickArrayAfterSetDepth()
    {
        if (name.Contains("DEBUG"))
        {
            Debug.LogError(arrayDepth + ". InitBrickArrayAfterSetDepth");
        }

        //get _prevBrick brick
        Brick _prevBrick = null;
        // The previous brick is a neighbor one depth lower. Failing that, it is a neighbor at the
        // same depth, which covers the corner bricks that SetArrayDepth gives equal depth across a
        // change of plane.
        if (teleportPrevBrick != null)
        {
            _prevBrick = teleportPrevBrick;
        }
        else
        {
            foreach (Brick item in neighbors)
            {
                if (item != null && item.arrayDepth == (arrayDepth - 1))
                {
                    _prevBrick = item;
                    break;
                }
            }

            if (_prevBrick == null)
            {
                foreach (Brick item in neighbors)
                {
                    if (item != null && item.arrayDepth == (arrayDepth))
                    {
                        _prevBrick = item;
                        break;
                    }
                }
            }
        }

        inputDown = false;

        if (_prevBrick == null)
        {
            Debug.Log(arrayDepth + " _prevBrick == null; name = " + name + ", (teleportPrevBrick == null) = " + (teleportPrevBrick == null) + ", (trans == null) = " + (trans == null) + ", (_prevBrick == null) = " + (_prevBrick == null));
        }

        // The travel direction is the vector from the previous brick's center to this one. For
        // bricks 5 units apart it has length 5, which the dot threshold further down relies on.
        Vector3 playerForward = trans.position - _prevBrick.trans.position;

        Vector3 trans_Forward = trans.forward;
        Vector3 trans_Right = trans.right;

        if (myBehaviourType == BehaviourType.teleport)
        {
            Debug.DrawLine(trans.position, _prevBrick.trans.position, Color.cyan, 3f);
        }

        if (myBehaviourType == BehaviourType.stopAndWait)
        {
            Debug.DrawLine(trans.position, _prevBrick.trans.position, Color.green, 3f);
        }

        // A single neighbor means an end of path, or the exit of a linked brick, whose only
        // adjacent tile is the way out. There, the travel direction points from this brick to that
        // neighbor.
        if (neighbors.Count == 1)
        {
            if (teleportPrevBrick != null)
            {
                playerForward = neighbors[0].trans.position - trans.position;
                nextBrick = neighbors[0];
            }

            // The offset is already set by InitBrickBeforeSetArray; writing the same component
            // again leaves it as it was.
            if (planeX)
            {
                playerOffsetTmp.x = 1.7f;
            }
            else if (planeY)
            {
                playerOffsetTmp.y = 1.7f;
            }
            else if (planeZ)
            {
                playerOffsetTmp.z = -1.7f;
            }

            pos0 = trans.position - playerForward.normalized * brickHalfSize + playerOffsetTmp;
            pos1 = trans.position + playerForward.normalized * brickHalfSize + playerOffsetTmp;

            //turn is not exist
            Vector3 tmpTurn = Vector3.zero;

            // The turn direction is the first local axis, in the order +forward, -forward, +right,
            // -right, that points along travel; at a dead end it matches straight ahead.
            if (Vector3.Dot(trans_Forward, playerForward) > 0.0001f)
            {
                tmpTurn = trans_Forward;
            }
            else if (Vector3.Dot(-trans_Forward, playerForward) > 0.0001f)
            {
                tmpTurn = -trans_Forward;
            }
            else if (Vector3.Dot(trans_Right, playerForward) > 0.0001f)
            {
                tmpTurn = trans_Right;
            }
            else if (Vector3.Dot(-trans_Right, playerForward) > 0.0001f)
            {
                tmpTurn = -trans_Right;
            }

            pos1turn = trans.position + tmpTurn * brickHalfSize + playerOffsetTmp;

            posTurnGameOver = trans.position + tmpTurn * brickHalfSize * 2 + playerOffsetTmp;



            posGameOver = trans.position + playerForward.normalized * brickHalfSize * 2 + playerOffsetTmp;


            prevBrick = _prevBrick;

            // The previous brick must wait for input before a barrier or jump. A teleport reads
            // its flag from the input file, and a stopAndWait brick never waits.
            switch (myBehaviourType)
            {
                case BehaviourType.barrier:
                    prevBrick.waitForInput = true;
                    break;
                case BehaviourType.jump:
                    prevBrick.waitForInput = true;
                    break;
                case BehaviourType.teleport:
                    waitForInput = CheckInputTabForThisBrick();
                    break;
                case BehaviourType.stopAndWait:
                    waitForInput = false;
                    break;
            }

            return;
        }

        if (planeX)
        {
            playerOffsetTmp.x = 1.7f;
        }
        else if (planeY)
        {
            playerOffsetTmp.y = 1.7f;
        }
        else if (planeZ)
        {
            playerOffsetTmp.z = -1.7f;
        }

        Vector3 deltaTmp = new Vector3();

        prevBrick = _prevBrick;

        switch (myBehaviourType)
        {
            case BehaviourType.barrier:
                prevBrick.waitForInput = true;
                break;
            case BehaviourType.jump:
                prevBrick.waitForInput = true;
                break;
            case BehaviourType.teleport:
                waitForInput = CheckInputTabForThisBrick();
                break;
            case BehaviourType.stopAndWait:
                waitForInput = false;
                break;
        }

        // Finds the straight-ahead neighbor: the one with the largest dot product with the travel
        // direction, above 12.
        float id = float.MinValue;
        int indx = -1;


        bool found = false;
        //get _nextBrick
        for (int i = 0; i < neighbors.Count; ++i)
        {
            Vector3 playerForward_to_neighbor = neighbors[i].trans.position - trans.position;
            float dot = Vector3.Dot(playerForward, playerForward_to_neighbor);
            // Example: previous brick at (0,0,-5) and this brick at (0,0,0) give a travel vector
            // of (0,0,5). A neighbor at (0,0,5) scores 25 and becomes next. A neighbor at (5,0,0)
            // scores 0 and is left for the turn search.
            if (dot > 12)
            {
                found = true;
                if (id < dot)
                {
                    indx = i;
                    id = dot;
                }
            }
        }

        if (found)
        {
            // If the best match is already prevBrick or turnBrick, nextBrick is not set and the
            // name gets a random suffix to mark the brick in logs.
            if ((neighbors[indx] == prevBrick) || (neighbors[indx] == turnBrick))
            {
                name += UnityEngine.Random.Range(0, 100);
                Debug.LogError("quickfix! name = " + name);
            }
            else
            {
                nextBrick = neighbors[indx];
                Vector3 playerForward_to_neighbor = nextBrick.trans.position - trans.position;

                // The travel direction is replaced by the unit local axis that points at
                // nextBrick, so the waypoints below follow the brick's own axes. When no next is
                // found, the raw vector from the previous brick stays in use.
                if (Vector3.Dot(trans_Forward, playerForward_to_neighbor) > 0.0001f)
                {
                    playerForward = trans_Forward;
                }
                else if (Vector3.Dot(-trans_Forward, playerForward_to_neighbor) > 0.0001f)
                {
                    playerForward = -trans_Forward;
                }
                else if (Vector3.Dot(trans_Right, playerForward_to_neighbor) > 0.0001f)
                {
                    playerForward = trans_Right;
                }
                else if (Vector3.Dot(-trans_Right, playerForward_to_neighbor) > 0.0001f)
                {
                    playerForward = -trans_Right;
                }

            }
        }

        for (int i = 0; i < neighbors.Count; ++i)
        {
            Vector3 playerForward_to_neighbor = neighbors[i].trans.position - trans.position;
            float dot = Vector3.Dot(playerForward, playerForward_to_neighbor);
            // A turn neighbor has a dot product between 0 and 12, so it sits sideways rather than
            // ahead or behind. When more than one matches, the last in the list wins, along with
            // its axis.
            if (dot <= 12 && dot >= -0.0001f && neighbors[i] != nextBrick && neighbors[i] != prevBrick)
            {
                turnBrick = neighbors[i];
                if (Vector3.Dot(trans_Forward, playerForward_to_neighbor) > 0.0001f)
                {
                    deltaTmp = trans_Forward;
                }
                else if (Vector3.Dot(-trans_Forward, playerForward_to_neighbor) > 0.0001f)
                {
                    deltaTmp = -trans_Forward;
                }
                else if (Vector3.Dot(trans_Right, playerForward_to_neighbor) > 0.0001f)
                {
                    deltaTmp = trans_Right;
                }
                else if (Vector3.Dot(-trans_Right, playerForward_to_neighbor) > 0.0001f)
                {
                    deltaTmp = -trans_Right;
                }
            }
        }

        Vector3 offsetTmp = Vector3.zero;
        if (planeX)
        {
            offsetTmp.x = 1.7f;
        }
        else if (planeY)
        {
            offsetTmp.y = 1.7f;
        }
        else if (planeZ)
        {
            offsetTmp.z = -1.7f;
        }

        pos0 = trans.position - playerForward.normalized * brickHalfSize + offsetTmp;
        pos1 = trans.position + playerForward.normalized * brickHalfSize + offsetTmp;

        posGameOver = trans.position + playerForward.normalized * brickHalfSize * 2 + offsetTmp;

        // With no turn neighbor, a fallback axis is still chosen. It is forward when travel runs
        // along right; otherwise it is whichever of ±right points toward world back. pos1turn is
        // therefore always defined.
        if (turnBrick == null)
        {
            if (Mathf.Abs(Vector3.Dot(playerForward, trans_Right)) > 0.0001f)
            {
                deltaTmp = trans_Forward;
            }
            else
            {
                if (Vector3.Dot(trans_Right, Vector3.back) > 0.0001f)
                {
                    deltaTmp = trans_Right;
                }
                else
                {
                    deltaTmp = -trans_Right;
                }
            }
        }

        pos1turn = trans.position + deltaTmp * brickHalfSize + offsetTmp;
        posTurnGameOver = trans.position + deltaTmp * brickHalfSize * 2 + offsetTmp;

    }

    
    /// <summary>
    /// For teleport bricks, reads the input file named by EditorSceneController under Resources.
    /// The character at this brick's depth decides: '1' means wait for input. Any exception gives
    /// false, whether the controller is missing, the file is missing, or the depth is past the end
    /// of the text.
    /// </summary>
    bool CheckInputTabForThisBrick()
    {
        //check file
        bool defaultWaitForInput = false;
        try
        {
            EditorSceneController sceneController = FindObjectOfType<EditorSceneController>();
            string textTmp = System.IO.File.ReadAllText(Application.dataPath + "/Resources/" + sceneController.inputFileName + ".txt");
            defaultWaitForInput = textTmp[arrayDepth] == '1' ? true : false;
        }
        catch (System.Exception e)
        {
            Debug.LogError("[GalmeLor] exception: " + e);
            defaultWaitForInput = false;
        }

        return defaultWaitForInput;
    }

    /// <summary>
    /// Game-over bricks and bricks with no way onward need no input. A brick with only a turn needs
    /// it. Linked types use waitForInput. Otherwise input is needed only when the brick ahead is a
    /// jump or a barrier.
    /// </summary>
    public bool BrickWithInputNeeded
    {
        get
        {
            if (gameOverBrick)
            {
                return false;
            }

            if (nextBrick == null && turnBrick == null)
            {
                return false;
            }

            if (nextBrick == null)
            {
                return true;
            }


            if (myBehaviourType == BehaviourType.teleport)
            {
                return waitForInput;
            }

            if (myBehaviourType == BehaviourType.stopAndWait)
            {
                return waitForInput;
            }

            return nextBrick.myBehaviourType == BehaviourType.jump || nextBrick.myBehaviourType == BehaviourType.barrier;
            
        }
        
    }

    /// <summary>
    /// Setting it true acts at once. A waiting brick clears the active barrier or jump on the brick
    /// ahead, checking the straight brick first and the turn brick if there is none. A brick that
    /// is not waiting switches its exit to the turn waypoints instead.
    /// </summary>
    public bool InputDown
    {
        get
        {
            return inputDown;
        }
        set
        {
            inputDown = value;
            if (inputDown)
            {
                if (waitForInput)
                {
                    if (nextBrick != null)
                    {
                        if (nextBrick.myBehaviourType == BehaviourType.barrier && nextBrick.barrier.isActive)
                        {
                            nextBrick.barrier.HideBarrierAnim();
                        }
                        else if (nextBrick.myBehaviourType == BehaviourType.jump && nextBrick.toJumpOver.isActive)
                        {
                            nextBrick.toJumpOver.Hide();
                        }
                    }
                    else if (turnBrick != null)
                    {
                        if (turnBrick.myBehaviourType == BehaviourType.barrier && turnBrick.barrier.isActive)
                        {
                            turnBrick.barrier.HideBarrierAnim();
                        }
                        else if (turnBrick.myBehaviourType == BehaviourType.jump && turnBrick.toJumpOver.isActive)
                        {
                            turnBrick.toJumpOver.Hide();
                        }
                    }
                }
                else
                {
                    // Overwrites the straight exit for the rest of the run, so the player leaves
                    // toward pos1turn, and a miss ends at posTurnGameOver.
                    pos1 = pos1turn;
                    posGameOver = posTurnGameOver;
                }
            }
        }
    }

    /// <summary>
    /// Assigns depths by depth-first recursion from the start brick. Each brick keeps the first
    /// depth it receives, so a depth counts steps along the recursion, not the shortest route.
    /// InitBrickBeforeSetArray must reset every depth to -1 first.
    /// </summary>
    public void SetArrayDepth(int _depth = 0)
    {
        if (arrayDepth != -1)
        {
            return;
        }

        arrayDepth = _depth;

        // A teleport target shares its source's depth, so the far side continues the numbering as
        // if adjacent.
        if (myBehaviourType == BehaviourType.teleport)
        {
            if (teleportNextBrick != null)
            {
                if (teleportNextBrick.arrayDepth == -1)
                {
                    teleportNextBrick.SetArrayDepth(_depth);
                }
            }
        }


        for (int i = 0; i < neighbors.Count; ++i)
        {
            if (neighbors[i] != null && neighbors[i].arrayDepth == -1)
            {
                // A neighbor on another plane whose center lies within half a brick gets the same
                // depth, since both form one corner of the path. Otherwise a neighbor gets depth +
                // 1.
                if (planeX && !neighbors[i].planeX
                    || planeY && !neighbors[i].planeY
                    || planeZ && !neighbors[i].planeZ)
                {
                    if (Vector3.Distance(posCenter, neighbors[i].posCenter) < brickHalfSize)
                    {
                        neighbors[i].SetArrayDepth(_depth);
                    }
                    else
                    {
                        neighbors[i].SetArrayDepth(_depth + 1);
                    }
                }
                else
                {
                    neighbors[i].SetArrayDepth(_depth + 1);
                }
            }
        }

    }

    /// <summary>
    /// Prefers the straight brick and falls back to the turn; this is the target SetHighlight
    /// reports for timing.
    /// </summary>
    public Brick GetTargetNextBrick()
    {
        if (nextBrick != null)
        {
            return nextBrick;
        }
        if (turnBrick != null)
        {
            return turnBrick;
        }
        return null;
    }

    /// <summary>
    /// A stopAndWait brick always leads to its target. Otherwise, pressed input gives nextBrick
    /// when waiting and turnBrick when not. No input gives null while waiting, which holds the
    /// player, and nextBrick otherwise. A pressed jump brick that is waiting falls to the default
    /// and gives null.
    /// </summary>
    public Brick GetInputNextBrick()
    {
        if (myBehaviourType == BehaviourType.stopAndWait)
        {
            return teleportNextBrick;
        }

        if (InputDown)
        {
            if (waitForInput)
            {
                switch (myBehaviourType)
                {
                    case BehaviourType.normal:
                        return nextBrick;
                    case BehaviourType.barrier:
                        return nextBrick;
                    case BehaviourType.teleport:
                        return nextBrick;
                    case BehaviourType.stopAndWait:
                        return nextBrick;
                    default:
                        return null;
                }
            }
            else
            {
                return turnBrick;
            }
        }
        else
        {
            if (waitForInput)
            {
                return null;
            }
            else
            {
                return nextBrick;
            }
        }
    }
    #endregion

    public enum BrickAnimType
    {
        defaultRotation,
        moveUp,
        moveDownFromSky,
        disableAndFbxAnim,
        nothing,
        rotateAndScale,
        moveUpAndScale
    }

    public enum BrickHighlightAnimType
    {
        /// <summary>
        /// none is -1, so scale is 0 and moveDown is 1.
        /// </summary>
        none = -1,
        scale,
        moveDown
    }

    public enum BehaviourType
    {
        normal,
        barrier,
        jump,
        teleport,
        stopAndWait,
        /// <summary>
        /// These aliases share the value of normal, so any switch that handles normal handles them
        /// too.
        /// </summary>
        crossroad = normal, none = normal, Zigzag = normal // other names of the ordinary tile
    }
}
