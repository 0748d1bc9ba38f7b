/*
 * Moves the player ball along a chain of Brick objects. Handlers on the game, level and timer
 * events place the ball on its first brick when a level loads, enable Update when the game starts
 * and freeze everything when the level unloads. Each frame Update reads a tap or a debug auto
 * input and advances currentPlayerBrick through GetInputNextBrick. It moves the ball toward
 * targetPoint and ends the game at dead ends. Jump, teleport and stop-and-wait bricks alter the
 * motion through a vertical offset on ballsParent, an instant move, and a coroutine that pauses
 * motion and input. After game over, Update only applies the falling translation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class PlayerMovingTowards : MonoBehaviour
{

    /// <summary>
    /// Found with FindObjectOfType on first access and cached; the getter stays null while no such
    /// component exists in the scene.
    /// </summary>
    private static PlayerMovingTowards instance;
    public static PlayerMovingTowards Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(PlayerMovingTowards)) as PlayerMovingTowards;

                if (instance == null)
                    return null;
            }

            return instance;
        }
    }

    /// <summary>
    /// Shared by all instances; when set, InputDown may return the single pending debug auto input.
    /// </summary>
    public static bool autoplay = false;
    public static bool showTargetMarker = false;
    /// <summary>
    /// When true, reaching a dead end ends the game at once instead of letting the ball roll to the
    /// brick's posGameOver.
    /// </summary>
    public bool instantExplosion = false;


    [HideInInspector]
    public Transform trans;

    /// <summary>
    /// The point the ball moves toward each frame; brick steps, teleports and dead ends rewrite it.
    /// </summary>
    Vector3 _targetPoint;

    Vector3 targetPoint
    {
        get
        {
            return _targetPoint;
        }
        set
        {
            _targetPoint = value;
        }
    }

    Vector3 startPos;
    Quaternion startRot;

    public PlayerBallsContainer playerBallsContainer;

    public Brick currentPlayerBrick;

    private MeshRenderer currentMeshRendererFixed;

    private MeshRenderer[] hatRenderers;

    /// <summary>
    /// In dark mode every renderer is switched off, whatever b is; otherwise the ball and all hat
    /// renderers follow b.
    /// </summary>
    public void SetRenderer(bool b) 
    {
        if (GameManager.Instance.darkModeEnabled)
        {
            currentMeshRendererFixed.enabled = false;
            if(hatRenderers != null)
            {
                for(int i=0; i<hatRenderers.Length; i++)
                {
                    hatRenderers[i].enabled = false;
                }
            }
            return;
        }

        if(currentMeshRendererFixed)
            currentMeshRendererFixed.enabled = b;

        if(hatRenderers != null)
            for(int i=0; i<hatRenderers.Length; i++)
            {
                hatRenderers[i].enabled = b;
            }

    }

    public Transform fixedObjectTrans;
    public Transform parentToLookAt;
    public Transform parentBall0;
    public Transform hatParent;

    private Transform ball;
    private Transform hat;

    public Stroke stroke;

    public TeleportEffect teleportEffect;

    public Transform projectorTrans;

    public Transform ballsParent;

    /// <summary>
    /// The projector rotations for bricks on the X, Y and Z planes, eased toward in
    /// UpdateProjectorRotation.
    /// </summary>
    Quaternion projectorRotationPlaneX = Quaternion.Euler(0, 270, 270),
        projectorRotationPlaneY = Quaternion.Euler(90, 0, 0),
        projectorRotationPlaneZ = Quaternion.Euler(0, 0, 270);

    public float ballRotationSpeed = 500f;
    Vector3 rotVector;

    private float jumpHeight = 3f,
        jumpSpeed = 0.7f;

    public AnimationCurve jumpCurve;
    public AnimationCurve jumpZjebanyCurve;

    private float jumpTime;
    /// <summary>
    /// Converts distance travelled since the jump start into jump progress; for example, 5 units
    /// gives 0.15.
    /// </summary>
    private float distanceToTimeFactor = 0.03f;
    private bool jump;

    private Brick jumpBrick;
    private Vector3 jumpStartPos;

    //Autoplay
    private bool autoplayInput;
    private float autoplayDelay = 0.2f;
    private float autoplayAllowNextInputTime;

    public bool blockPlayerInput;
    private bool gameOver;
    private float gameOverTime;

    /// <summary>
    /// Reset to 1 when the game starts and raised by 0.1 each frame while falling, so after 10
    /// frames the fall step is twice as long.
    /// </summary>
    private float gameOverSpeedMultiplierStartValue = 1f;
    private float gameOverSpeedMultiplier = 1f;
    private float gameOverAcceleration = 0.1f;

    private float gameOverTranslateSpeed = 21f;
    private Vector3 gameOverTranslate;

    Vector3 transPos;


    bool waiting;
    Vector3 tmpLookRotationVector;
    Vector3 tmpVectorZero = Vector3.zero;

    /// <summary>
    /// Fixed tilt applied to the jump brick's up direction before it offsets the balls.
    /// </summary>
    private Quaternion fixBallJumpRotationQuaternion = Quaternion.Euler(-15, 18, 0);

    float lastCSF;

    /// <summary>
    /// Distance to posGameOver within which an untapped dead end ends the game; kept between 3 and
    /// 5 by UpdateGameOverDistanceTxt.
    /// </summary>
    float gameOverDistance = 3f;
    public Text gameOverDistanceTxt;





    /// <summary>
    /// Records the starting pose that ResetTrans and level unload return to; the projector stays
    /// hidden until a game starts.
    /// </summary>
    void Awake()
    {
        trans = transform;
        startPos = trans.position;
        startRot = trans.rotation;
        targetPoint = startPos;

        projectorTrans.gameObject.SetActive(false);
        // Spins the ball about its local X axis at ballRotationSpeed degrees per second.
        rotVector = new Vector3(ballRotationSpeed, 0, 0);
    }

    /// <summary>
    /// Needs the manager singletons to exist already. Update stays off until HandleGameStart, so no
    /// movement or input runs between levels.
    /// </summary>
    void Start()
    {
        GameManager.Instance.OnGameStart += HandleGameStart;
        GameManager.Instance.OnGameOver += HandleGameOver;
        GameManager.Instance.OnGameLevelWin += HandleGameLevelWin;

        LevelManager.Instance.OnLevelLoadIsDone += HandleLevelLoadIsDone;
        LevelManager.Instance.OnLevelUnload += HandleOnLevelUnload;
        GameTimer.Instance.OnExpectInput += HandleInput;

        enabled = false;
    }

    /// <summary>
    /// Places the ball on the brick at the timer's start depth and turns it toward the next brick,
    /// using that brick's up vector.
    /// </summary>
    void FindFirstBrick() 
    {
        Brick firstBrick = SceneLookManager.Instance.GetBrickWithDepth(GameTimer.Instance.startStep);
        currentPlayerBrick = firstBrick;

        trans.position = currentPlayerBrick.posCenter;

        tmpLookRotationVector = currentPlayerBrick.GetTargetNextBrick().pos0 - trans.position;
        // LookRotation cannot build a rotation from a zero vector, so the turn is skipped when the
        // next brick's pos0 is the current position.
        if(tmpLookRotationVector != tmpVectorZero)
            parentToLookAt.rotation = Quaternion.LookRotation(tmpLookRotationVector, currentPlayerBrick.trans.up);

        MissionsManager.Instance.AddMissionCounter(MissionsManager.CounterType.brick, 1);
    }



    /// <summary>
    /// MoveGameObjectToScene only accepts root objects, so the transform is detached from its
    /// parent first.
    /// </summary>
    public void ResetTrans() 
    {
        trans.parent = null;

        trans.position = startPos;
        trans.rotation = startRot;
        jump = false;

        ballsParent.localPosition = Vector3.zero;

        SceneManager.MoveGameObjectToScene(gameObject, SceneManager.GetSceneByName(LevelManager.mainSceneName));
    }

    /// <summary>
    /// Stopping coroutines drops a pending wait, so it cannot fire in the next level. Clearing the
    /// brick makes Update skip everything until a new level sets one.
    /// </summary>
    void HandleOnLevelUnload()
    {
        SetRenderer(false);

        trans.position = startPos;
        trans.rotation = startRot;

        projectorTrans.gameObject.SetActive(false);
        gameOver = false;

        StopAllCoroutines();
        waiting = false;
        currentPlayerBrick = null;

        enabled = false;
    }

    /// <summary>
    /// Order matters: FindFirstBrick sets the brick that SpawnFirstBricks starts from, and InitBall
    /// fills the renderer fields that SetRenderer uses.
    /// </summary>
    void HandleLevelLoadIsDone(int levelID)
    {
        FindFirstBrick();
        InitBall();
        SpawnFirstBricks();

        SetRenderer(true);
    }

    /// <summary>
    /// The ball first aims at the next brick's posGameOver. Later brick steps replace that target.
    /// </summary>
    void HandleGameStart()
    {
        Debug.Log("[GalmeLor] PlayerMovingTowards.HandleGameStart: Time.time = "+Time.time);

        blockPlayerInput = false;
        gameOverSpeedMultiplier = gameOverSpeedMultiplierStartValue;

        currentPlayerBrick.SetHighlight();
        projectorTrans.gameObject.SetActive(true);
        gameOver = false;

        trans.position = currentPlayerBrick.posCenter;
        targetPoint = currentPlayerBrick.GetTargetNextBrick().posGameOver;

        enabled = true;
    }

    /// <summary>
    /// Returns the previous ball and hat to the container, then takes the ones whose indices the
    /// shop reports. A negative hat index yields no hat. Without a container, the first child of
    /// parentToLookAt is used as the ball.
    /// </summary>
    void InitBall() 
    {
        if(ball != null && playerBallsContainer != null)
            playerBallsContainer.ResetBall(ball);

        if(hat != null)
            playerBallsContainer.ResetHat(hat);

        if(playerBallsContainer == null)
            ball = parentToLookAt.GetChild(0);
        else
        {
            ball = playerBallsContainer.GetBall(BoardManager.Instance.shop.GetCurrentBall());
            hat = playerBallsContainer.GetHat(BoardManager.Instance.shop.GetCurrentEquippedHat());
        }

        // fixedObjectTrans is the object Update spins and the spot where the game-over effect is
        // shown.
        fixedObjectTrans = ball;
        ball.parent = parentToLookAt;

        ball.localPosition = Vector3.zero;
        ball.localRotation = Quaternion.identity;

        if(hat != null)
        {
            hat.parent = hatParent;

            hat.localPosition = Vector3.zero;
            hat.localRotation = Quaternion.identity;
        }

        currentMeshRendererFixed = ball.GetComponent<MeshRenderer>();

        if(hat != null)
            hatRenderers = hat.GetComponentsInChildren<MeshRenderer>();
        else
            hatRenderers = null;
    }

    /// <summary>
    /// Records a death cause from the current brick. At a crossroad, a turn brick means a missed
    /// turn; otherwise the next brick's type picks jump, barrier or an unneeded tap. Other brick
    /// types leave the recorded cause unchanged. The explosion is skipped while the game is paused.
    /// </summary>
    void HandleGameOver()
    {
        currentPlayerBrick.InvokeEvent();

        gameOver = true;
        gameOverTime = Time.time;

        projectorTrans.gameObject.SetActive(false);        

        switch (currentPlayerBrick.myBehaviourType)
        {
            case Brick.BehaviourType.crossroad:
                if(currentPlayerBrick.turnBrick != null)
                    ExponeaManager.Instance.endLevelParameters.deathCause = ExponeaManager.EndLevelParameters.DeathCause.missed_turn;
                else if(currentPlayerBrick.nextBrick.myBehaviourType == Brick.BehaviourType.jump)
                    ExponeaManager.Instance.endLevelParameters.deathCause = ExponeaManager.EndLevelParameters.DeathCause.missed_jump;
                else if(currentPlayerBrick.nextBrick.myBehaviourType == Brick.BehaviourType.barrier)
                    ExponeaManager.Instance.endLevelParameters.deathCause = ExponeaManager.EndLevelParameters.DeathCause.missed_barrier;
                else
                    ExponeaManager.Instance.endLevelParameters.deathCause = ExponeaManager.EndLevelParameters.DeathCause.unnecessary_tap;
                break;

            case Brick.BehaviourType.teleport:
                ExponeaManager.Instance.endLevelParameters.deathCause = ExponeaManager.EndLevelParameters.DeathCause.missed_teleport;
                break;
        }

        SetRenderer(false);

        if(!GameManager.Instance.paused)
        {
            ShowGameOverExplosion();
        }
    }

    void HandleGameLevelWin()
    {
        ExponeaManager.Instance.endLevelParameters.deathCause = ExponeaManager.EndLevelParameters.DeathCause.level_completed;
    }
        
    void SpawnFirstBricks()
    {
        currentPlayerBrick.ShowSpawnAnimRecursive(LevelManager.Instance.currentLevelInfo.showBricksAheadCounter, true);
    }


    /// <summary>
    /// The crash sound is skipped when the level has been won.
    /// </summary>
    public void ShowGameOverExplosion() 
    {
        if (!GameManager.Instance.levelWin)
            SoundManager.Instance.Play(SoundManager.Sound.crash);

        if(GameOverFx.Instance)
            GameOverFx.Instance.Show(fixedObjectTrans);
    }


    /// <summary>
    /// At a dead end, other than a stop-and-wait brick, the game either ends at once or the ball
    /// aims at posGameOver. Otherwise it advances to the next brick and counts it for missions.
    /// </summary>
    void PerformNextPlayerBrickStep()
    {
        if (currentPlayerBrick.myBehaviourType != Brick.BehaviourType.stopAndWait && currentPlayerBrick.GetInputNextBrick() == null)
        {
            Debug.Log("currentPlayerBrick: name = "+currentPlayerBrick.name+", myBehaviourType = "+currentPlayerBrick.myBehaviourType+", InputDown = "+currentPlayerBrick.InputDown);
            if(instantExplosion)
                GameManager.Instance.GameOver(GameManager.GameOverType.defaultFalling);
            else
                targetPoint = currentPlayerBrick.posGameOver;
            return;
        }

        currentPlayerBrick = currentPlayerBrick.GetInputNextBrick();

        MissionsManager.Instance.AddMissionCounter(MissionsManager.CounterType.brick, 1);

        currentPlayerBrick.SetHighlight();
        currentPlayerBrick.visited = true;

        // Aims 10% of the way from the brick centre toward posGameOver; with the centre at (0,0,0)
        // and posGameOver at (0,0,10), the target is (0,0,1).
        targetPoint = Vector3.Lerp(currentPlayerBrick.posCenter, currentPlayerBrick.posGameOver, 0.1f);

        // The final brick wins the level as soon as it is entered.
        if (currentPlayerBrick.gameOverBrick)
        {
            GameManager.Instance.GameLevelWin();
            SetTargetBrick(currentPlayerBrick);
        }
    }

    void HandleInput()
    {
        if (autoplay)
            autoplayInput = true;
    }

    /// <summary>
    /// Gives no input while blocked or waiting. Taps in the top 20% of the screen are ignored; with
    /// a 1000-pixel-high screen, y must be below 800.
    /// </summary>
    bool InputDown()
    {
        if (blockPlayerInput || waiting)
            return false;

        if (autoplay && DebugStartFrom.AUTO_INPUT)
        {
            DebugStartFrom.AUTO_INPUT = false;
            return true;
        }

        return (Input.GetMouseButtonDown(0)) && Input.mousePosition.y < Screen.height * 0.8f;
    }

    /// <summary>
    /// Adds the steps to the game timer and pauses movement and input until WaitingCoroutine clears
    /// waiting.
    /// </summary>
    public void WaitFor(int steps)
    {
        GameTimer.Instance.AddSteps(steps);

        waiting = true;
        StartCoroutine(WaitingCoroutine(steps));
    }

    /// <summary>
    /// With steps = 3 and a 0.25 s interval, the wait lasts 0.75 s. A brick that waits for input is
    /// then marked as tapped, followed by one more interval.
    /// </summary>
    IEnumerator WaitingCoroutine(int steps)
    {
        yield return new WaitForSeconds(steps * GameTimer.Instance.currentStepInterval);

		waiting = false;

        if(currentPlayerBrick.waitForInput)
        {
            currentPlayerBrick.InputDown = true;
        }

        yield return new WaitForSeconds(GameTimer.Instance.currentStepInterval);

        waiting = false;

        yield break;
    }



    void Update()
    {
        // After game over only the fall runs; a crash game-over leaves the ball where it stopped.
        if(gameOver)
        {
            switch(GameManager.Instance.gameOverType)
            {
                case GameManager.GameOverType.defaultFalling:
                case GameManager.GameOverType.jumpFalling:
                    trans.Translate(gameOverTranslate * gameOverSpeedMultiplier, Space.World);
                    gameOverSpeedMultiplier += gameOverAcceleration;
                    break;
                case GameManager.GameOverType.crash:
                    break;
            }
            return;
        }

        if (null != currentPlayerBrick)
        {
            transPos = trans.position;

            // A tap counts once per brick and never on the first brick.
            if (InputDown() && !currentPlayerBrick.firstBrick && !currentPlayerBrick.InputDown)
            {
                currentPlayerBrick.InputDown = true;
                if(currentPlayerBrick.myBehaviourType == Brick.BehaviourType.crossroad)
                    MissionsManager.Instance.AddMissionCounter(MissionsManager.CounterType.turn, 1);

                if (currentPlayerBrick.myBehaviourType == Brick.BehaviourType.teleport)
                {
                    MissionsManager.Instance.AddMissionCounter(MissionsManager.CounterType.teleport, 1);
                    Teleport(currentPlayerBrick.teleportNextBrick);
                }
                else if (currentPlayerBrick.waitForInput && currentPlayerBrick.GetInputNextBrick() != null && currentPlayerBrick.GetInputNextBrick().myBehaviourType == Brick.BehaviourType.jump)
                {
                    MissionsManager.Instance.AddMissionCounter(MissionsManager.CounterType.jump, 1);
                    Jump();
                }


                // A tap registered more than 4.2 units from the current brick's transform ends the
                // game, except on teleport bricks, which have already moved the ball.
                if(Vector3.Distance(transPos, currentPlayerBrick.trans.position) > 4.2f && currentPlayerBrick.myBehaviourType != Brick.BehaviourType.teleport)
                    GameManager.Instance.GameOver(GameManager.GameOverType.defaultFalling);
                else
                {
                    SetTargetBrick(currentPlayerBrick, true);
                    PerformNextPlayerBrickStep();
                }
            }

            // This is the dead-end branch. MoveTowards lands exactly on its target, so the
            // zero-distance test fires once the ball has arrived.
            if (currentPlayerBrick.myBehaviourType != Brick.BehaviourType.stopAndWait && currentPlayerBrick.GetInputNextBrick() == null)
            {
                if (!currentPlayerBrick.gameOverBrick && Vector3.Distance(transPos, targetPoint) == 0)
                {
                    // Tapping at a dead end is fatal. Without a tap, the ball heads for
                    // posGameOver and the game ends once it is within gameOverDistance.
                    if (currentPlayerBrick.InputDown)
                    {
                        GameManager.Instance.GameOver(GameManager.GameOverType.defaultFalling);
                    }
                    else
                    {
                        targetPoint = currentPlayerBrick.posGameOver;
                        if (Vector3.Distance(transPos, targetPoint) <= gameOverDistance)
                        {
                            GameManager.Instance.GameOver(GameManager.GameOverType.defaultFalling);
                        }
                    }
                }
                else if (currentPlayerBrick.gameOverBrick && Vector3.Distance(transPos, targetPoint) <= 0.333f)
                {
                    enabled = false;
                }
            }
            else
            {
                // Steps on when the ball is within 2.5 units of the next brick's centre or within
                // 0.5 units of its target.
                if (Vector3.Distance(transPos, currentPlayerBrick.GetInputNextBrick().posCenter) < 2.5f || Vector3.Distance(transPos, targetPoint) < 0.5f)
                {
                    SetTargetBrick(currentPlayerBrick);
                    if (currentPlayerBrick.myBehaviourType == Brick.BehaviourType.teleport)
                    {
                        MissionsManager.Instance.AddMissionCounter(MissionsManager.CounterType.teleport, 1);
                        Teleport(currentPlayerBrick.teleportNextBrick, false);
                    }


                    PerformNextPlayerBrickStep();
                }
            }

            if (jump)
            {
                // Jump progress comes from distance travelled, not time. The jump ends past 0.25,
                // about 8.3 units from its start.
                jumpTime = Vector3.Distance(jumpStartPos, transPos) * distanceToTimeFactor;

                // The balls are lifted along the tilted brick up direction by the curve value
                // times jumpHeight, which is 3.
                ballsParent.localPosition = fixBallJumpRotationQuaternion * jumpBrick.trans.up * (jumpZjebanyCurve.Evaluate(jumpTime) * jumpHeight);

                jumpTime += Time.deltaTime * jumpSpeed;

                if (jumpTime > 0.25f)
                {
                    jump = false;
                    ballsParent.localPosition = Vector3.zero;
                }
            }
            
            if(!waiting)
            {
                // Movement and turning freeze while waiting. The ball spins at a fixed rate and
                // turns toward the target with a 12 × deltaTime lerp factor.
                trans.position = Vector3.MoveTowards(transPos, targetPoint, Time.deltaTime * GameTimer.Instance.playerSpeed);

                tmpLookRotationVector = targetPoint - trans.position;
                if(tmpLookRotationVector != tmpVectorZero)
                {
                    parentToLookAt.rotation = Quaternion.Lerp(parentToLookAt.rotation, Quaternion.LookRotation(tmpLookRotationVector, currentPlayerBrick.trans.up), Time.deltaTime * 12f);
                }
                fixedObjectTrans.Rotate(rotVector * Time.deltaTime, Space.Self);

                UpdateProjectorRotation();
            }
        }
    }

    /// <summary>
    /// The X plane wins over Y, and Y over Z, when a brick has more than one flag set. A brick with
    /// no flag leaves the projector as it is.
    /// </summary>
    private void UpdateProjectorRotation() 
    {
        if(currentPlayerBrick == null)
            return;

        if(currentPlayerBrick.planeX)
        {
            projectorTrans.rotation = Quaternion.Lerp(projectorTrans.rotation, projectorRotationPlaneX, Time.deltaTime * 8);
        }
        else if(currentPlayerBrick.planeY)
        {
            projectorTrans.rotation = Quaternion.Lerp(projectorTrans.rotation, projectorRotationPlaneY, Time.deltaTime * 8);
        }
        else if(currentPlayerBrick.planeZ)
        {
            projectorTrans.rotation = Quaternion.Lerp(projectorTrans.rotation, projectorRotationPlaneZ, Time.deltaTime * 8);
        }
    }

    /// <summary>
    /// transPos is refreshed so the rest of this Update frame works from the new position.
    /// </summary>
    void Teleport(Brick toBrick, bool showVisualAndSoundEffect = true)
    {
        if(showVisualAndSoundEffect)
            teleportEffect.Show();

        trans.position = toBrick.posCenter;
        transPos = trans.position;

        targetPoint = toBrick.GetTargetNextBrick().posCenter;
    }

    /// <summary>
    /// Tells the current brick that the ball is at its centre; a stop-and-wait brick also starts
    /// the wait.
    /// </summary>
    private void SetTargetBrick(Brick brick, bool afterInput = false)
    {
        currentPlayerBrick.BallOnCenterOfThisBrick(afterInput);

        if (currentPlayerBrick.myBehaviourType == Brick.BehaviourType.stopAndWait)
        {
            WaitFor(currentPlayerBrick.waitForSteps);
        }
    }

    public void IncreaseGameOverDistance() 
    {
        gameOverDistance += 0.25f;

        UpdateGameOverDistanceTxt();
    }

    public void DecreaseGameOverDistance() 
    {
        gameOverDistance -= 0.25f;

        UpdateGameOverDistanceTxt();
    }

    /// <summary>
    /// Clamps the distance to 3 to 5 and shows 5 minus it: 3 shows 2 (max), 5 shows 0 (min), and
    /// 4.25 shows 0.75.
    /// </summary>
    private void UpdateGameOverDistanceTxt() 
    {
        gameOverDistance = Mathf.Clamp(gameOverDistance, 3.0f, 5.0f);

        if(gameOverDistance == 3.0f)
            gameOverDistanceTxt.text = "GameOver dist: " + (-gameOverDistance + 5.0f) +" (max)";
        else if(gameOverDistance == 5.0f)
            gameOverDistanceTxt.text = "GameOver dist: " + (-gameOverDistance + 5.0f) +" (min)";
        else
            gameOverDistanceTxt.text = "GameOver dist: " + (-gameOverDistance + 5.0f);
    }





    /// <summary>
    /// Stores the start position and the brick whose up direction orients the arc that Update
    /// draws.
    /// </summary>
    public void Jump()
    {
        jumpStartPos = trans.position;

        jumpTime = 0;
        jump = true;

        jumpBrick = currentPlayerBrick;

        JumpFx.Instance.Show(trans, currentPlayerBrick.trans);
    }
}
