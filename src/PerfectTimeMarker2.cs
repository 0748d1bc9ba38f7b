/*
 * Shows the timing marker for one queued brick. While the player approaches, it computes a perfect
 * factor from the player's remaining distance to the brick centre and drives the placer animation
 * frame from it. Once the tap is scored, it grades the tap, tints and scales the light mesh, bumps
 * mission and tap counters, and fades the light out. PerfectTimeManager owns a ring of these
 * markers, calling SetBrick when a brick is queued and ShowStrokeAnim when it is tapped. Start
 * caches transforms, the three light scales and per-vertex opacity, then deactivates the object
 * until SetBrick activates it.
 */
using UnityEngine;


public class PerfectTimeMarker2 : MonoBehaviour
{
    public enum Type
    {
        bad = 0,
        good = 1,
        perfect = 2,
    }


    public PlacerAnim placerAnim;

    public Color badColor;
    public Color goodColor;
    public Color perfectColor;

    Material mat;

    Transform trans;

    Vector3 currentBrickCenterPos;

    Transform playerTrans;
    Transform placerAnimTrans;

    public MeshRenderer lightMesh;
    Transform lightMeshTrans;

    public float offsetY;

    public float speed = 3.0f;

    /// <summary>
    /// Light heights per grade: good is 0.66 and bad is 0.33 of the prefab's perfect height.
    /// </summary>
    Vector3 scalePerfect;
    Vector3 scaleGood;
    Vector3 scaleBad;

    /// <summary>
    /// Vertices whose original mesh colour is opaque; SetMeshColor keeps the others fully
    /// transparent whatever colour is applied.
    /// </summary>
    bool[] isVertexOpaque;
    Color[] colors;
    Color lastSetColor;
    Color fadeStartColor;
    Mesh mesh;

    public bool isPerfect;
    public Brick myBrick;

    /// <summary>
    /// Player-to-centre distance at the moment SetBrick runs; SetPerfectFactor divides by it.
    /// </summary>
    float currentMaxDistance;
    float currentDistance;
    float showFactor;
    Color disableColor;
    float factor;
    /// <summary>
    /// True from SetBrick until ShowStrokeAnim; while true, Update tracks distance instead of
    /// fading.
    /// </summary>
    bool updatePerfectFactor;
    /// <summary>
    /// Fraction of the starting distance still left: 1 at the start or farther away, 0 at the brick
    /// centre.
    /// </summary>
    public float currentPerfectFactor;



    void Start()
    {
        trans = transform;
        playerTrans = PlayerMovingTowards.Instance.trans;

        placerAnimTrans = placerAnim.transform;
        // From here on the placer no longer follows this marker's transform, and SetBrick
        // positions it directly.
        placerAnimTrans.parent = PerfectTimeManager.Instance.transform;

        lightMeshTrans = lightMesh.transform;

        scalePerfect = lightMeshTrans.localScale;
        scaleGood = scalePerfect;
        scaleGood.y *= 0.66f;
        scaleBad = scalePerfect;
        scaleBad.y *= 0.33f;



        InitMeshInfo();

        // Stays inactive until SetBrick assigns a brick.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// With effects disabled this returns at once, leaving myBrick and the marker's state as they
    /// were.
    /// </summary>
    public void SetBrick(Brick brick)
    {
        if (!Settings.Instance.debugEnabledEffects) return;

        lightMesh.enabled = false;
        isPerfect = false;
        myBrick = brick;
        currentBrickCenterPos = brick.posCenter;

        // Places the placer at the brick's pivot, moved toward its centre by PerfectMarkerYOffset
        // along the unit direction between them.
        placerAnimTrans.position = brick.trans.position + (brick.posCenter - brick.trans.position).normalized * SceneLookManager.Instance.PerfectMarkerYOffset;
        placerAnimTrans.rotation = brick.trans.rotation;
        trans.rotation = placerAnimTrans.rotation;

        currentMaxDistance = Vector3.Distance(playerTrans.position, currentBrickCenterPos);

        gameObject.SetActive(true);

        // In dark mode the placer is hidden for the whole approach.
        if (GameManager.Instance.darkModeEnabled)
        {
            placerAnim.HideImmediately();
        }
        else
        {
            placerAnim.Show(badColor, perfectColor);
        }

        updatePerfectFactor = true;
        // Re-enables Update, which the marker turns off after its fade finishes.
        enabled = true;
    }


    /// <summary>
    /// Stops distance tracking and grades the stroke. With a trigger of 0.09, a factor below 0.09
    /// is perfect, below 0.135 is good and anything else is bad; for example, 0.1 is good.
    /// </summary>
    public void ShowStrokeAnim(float perfectFactor)
    {
        if (!Settings.Instance.debugEnabledEffects) return;

        updatePerfectFactor = false;
        Type currentType = Type.bad;

        // perfect < 0.09f
        if (perfectFactor < PerfectTimeManager.Instance.isPerfectTrigger)
        {
            currentType = Type.perfect;
        }
        else if (perfectFactor < PerfectTimeManager.Instance.isPerfectTrigger * 1.5f)
        {
            currentType = Type.good;
        }

        // Moves the marker to the player so the light appears where the tap happened.
        trans.position = playerTrans.position;

        switch (currentType)
        {
            case Type.bad:
                {
                    SetMeshColor(badColor);
                    disableColor = badColor;
                    lightMeshTrans.localScale = scaleBad;
                    MissionsManager.Instance.AddMissionCounter(MissionsManager.CounterType.tabBad, 1);

                    // Each grade records its counter by brick kind in the same way. A plain brick
                    // counts as a turn if it has a turnBrick, otherwise as a jump or barrier by
                    // the next brick's behaviour. Teleport bricks count as teleports, and other
                    // kinds add only the mission counter.
                    switch (myBrick.myBehaviourType)
                    {
                        case Brick.BehaviourType.none:

                            if (myBrick.turnBrick != null)
                            {
                                ExponeaManager.Instance.AddBadTapTurn();
                            }
                            else if (myBrick.nextBrick.myBehaviourType == Brick.BehaviourType.jump)
                            {
                                ExponeaManager.Instance.AddBadTapJump();
                            }
                            else if (myBrick.nextBrick.myBehaviourType == Brick.BehaviourType.barrier)
                            {
                                ExponeaManager.Instance.AddBadTapBarrier();
                            }

                            break;

                        case Brick.BehaviourType.teleport:

                            ExponeaManager.Instance.AddBadTapTeleport();

                            break;
                    }


                    break;
                }
            case Type.good:
                {
                    SetMeshColor(goodColor);
                    disableColor = goodColor;
                    lightMeshTrans.localScale = scaleGood;
                    MissionsManager.Instance.AddMissionCounter(MissionsManager.CounterType.tapGood, 1);


                    switch (myBrick.myBehaviourType)
                    {
                        case Brick.BehaviourType.none:

                            if (myBrick.turnBrick != null)
                            {
                                ExponeaManager.Instance.AddGoodTapTurn();
                            }
                            else if (myBrick.nextBrick.myBehaviourType == Brick.BehaviourType.jump)
                            {
                                ExponeaManager.Instance.AddGoodTapJump();
                            }
                            else if (myBrick.nextBrick.myBehaviourType == Brick.BehaviourType.barrier)
                            {
                                ExponeaManager.Instance.AddGoodTapBarrier();
                            }

                            break;

                        case Brick.BehaviourType.teleport:

                            ExponeaManager.Instance.AddGoodTapTeleport();

                            break;
                    }

                    break;
                }
            case Type.perfect:
                {
                    SetMeshColor(perfectColor);
                    disableColor = perfectColor;
                    // Only a perfect tap also sets the placer to frame 1.
                    placerAnim.SetFrame(1);
                    lightMeshTrans.localScale = scalePerfect;
                    MissionsManager.Instance.AddMissionCounter(MissionsManager.CounterType.tapPerfect, 1);
                    switch (myBrick.myBehaviourType)
                    {
                        case Brick.BehaviourType.none:

                            if (myBrick.turnBrick != null)
                            {
                                ExponeaManager.Instance.AddPerfectTapTurn();
                            }
                            else if (myBrick.nextBrick.myBehaviourType == Brick.BehaviourType.jump)
                            {
                                ExponeaManager.Instance.AddPerfectTapJump();
                            }
                            else if (myBrick.nextBrick.myBehaviourType == Brick.BehaviourType.barrier)
                            {
                                ExponeaManager.Instance.AddPerfectTapBarrier();
                            }

                            break;

                        case Brick.BehaviourType.teleport:

                            ExponeaManager.Instance.AddPerfectTapTeleport();

                            break;
                    }

                    break;
                }
        }


        // Resetting factor starts the fade in Update.
        factor = 0;

        if (!GameManager.Instance.darkModeEnabled)
        {
            lightMesh.enabled = true;
        }

        placerAnim.Stop(disableColor);

        // The fade runs from the grade colour to the same colour with zero alpha.
        fadeStartColor = disableColor;
        disableColor.a = 0;

        PerfectTimeManager.Instance.ShowTapTxt(currentType);

    }


    /// <summary>
    /// Stops updates, hides the light and placer, and deactivates the marker until the next
    /// SetBrick.
    /// </summary>
    public void DisableOnGameOver()
    {
        this.enabled = false;
        lightMesh.enabled = false;
        placerAnim.Hide();
        trans.gameObject.SetActive(false);
    }

    void Update()
    {
        if (updatePerfectFactor)
        {
            SetPerfectFactor();
            if (!GameManager.Instance.darkModeEnabled)
            {
                // Frames run from 0 when the player is at the start distance up to 1 at the brick
                // centre.
                placerAnim.SetFrame(1.0f - currentPerfectFactor);
            }
        }
        else if (factor < 1.0f)
        {
            // The fade takes about a second at any frame rate, after which the component disables
            // itself.
            factor += Time.deltaTime;
            SetMeshColor(Color.Lerp(fadeStartColor, disableColor, factor));
        }
        else
        {
            enabled = false;
        }
    }





    /// <summary>
    /// The factor is clamped to 1 when the player is farther than at the start. For example, a
    /// start distance of 10 and a current distance of 4 gives 0.4.
    /// </summary>
    void SetPerfectFactor()
    {
        currentDistance = Vector3.Distance(playerTrans.position, currentBrickCenterPos);

        if (currentDistance > currentMaxDistance)
        {
            currentPerfectFactor = 1.0f;
        }
        else
        {
            currentPerfectFactor = currentDistance / currentMaxDistance;
        }
    }




    void InitMeshInfo()
    {
        // MeshFilter.mesh gives this marker its own mesh instance, so tinting one marker does not
        // change the others.
        mesh = lightMesh.GetComponent<MeshFilter>().mesh;
        colors = new Color[mesh.vertexCount];
        isVertexOpaque = new bool[mesh.vertexCount];
        Color[] tempColors = mesh.colors;

        for (int i = 0; i < mesh.vertexCount; i++)
        {
            // Vertices with alpha above 0.1 count as opaque.
            isVertexOpaque[i] = tempColors[i].a > 0.1f;
        }
    }

    void SetMeshColor(Color color)
    {
        // A near-zero alpha hides the mesh instead of tinting it, which is how the fade ends.
        if (color.a < 0.01f)
        {
            lightMesh.enabled = false;
            return;
        }

        if (!lightMesh.enabled && !GameManager.Instance.darkModeEnabled)
        {
            lightMesh.enabled = true;
        }

        lastSetColor = color;

        for (int i = 0; i < colors.Length; i++)
        {
            colors[i] = color;
            if (!isVertexOpaque[i])
            {
                colors[i].a = 0;
            }
        }
        // The whole array has to be assigned back for the vertex colours to take effect.
        mesh.colors = colors;
    }



}
