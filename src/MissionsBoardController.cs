/*
 * Drives the missions board UI. It builds the mission frames for this board and a copy for the
 * game-over board, shows mission progress, the diamond balance and the player level, and counts
 * down to the next mission refresh. Update ticks once per real-time second. When the saved
 * deadline passes, it pays out uncollected rewards, resets the deadline and asks MissionsManager
 * for new missions, unless a chest is still waiting to be opened. Opening the chest runs a
 * coroutine that collects missions, grants the chest reward, slides the frames out and may switch
 * to the push-registration board. Awake must run before Start and UpdateBoard, because it creates
 * the frame arrays they index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;

public class MissionsBoardController : MonoBehaviour
{
    public Color[] buttonStateColors;

    public Color[] buttonStateSecondColors;

    public Transform buttonsParent;
    public Transform gameOverBoardButtonsParent;
    /// <summary>
    /// Hidden in the inspector because Awake replaces the array with the frames it builds.
    /// </summary>
    [HideInInspector]
    public MissionFrame[] missionFrames;

    /// <summary>
    /// Whatever is assigned in the inspector is replaced in Awake by clones placed under
    /// gameOverBoardButtonsParent.
    /// </summary>
    public MissionFrame[] gameOverMissionFrames;

    Transform[] missionFramesTrans;

    public float hideRightPosX;

    public float hideLeftPosX;

    /// <summary>
    /// Per-frame slot positions and lerp speeds, indexed like missionFramesTrans and filled in
    /// Awake.
    /// </summary>
    Vector3[] hideRightPoss;
    Vector3[] hideLeftPoss;
    Vector3[] showPoss;
    float[] buttonsSpeed;

    BoardAnim myBoardAnim;

    public MissionsIcon[] missionsButtons;

    public Text levelTxt;

    public Text missionsTime;

    public Text toNewMissionsTime;
    public Text toNewMissionsTimeGameOver;

    public Image levelProgressBar;

    /// <summary>
    /// Target fill for levelProgressBar. Update eases toward it while lerpLevelUpProgress is true.
    /// </summary>
    float targetLevelUpProgress;
    public bool lerpLevelUpProgress;

    public Image missionsProgressBar;

    int chestRewardForMission = 20;

    public GuiRectAnim[] openChestAnims;

    public GuiRectAnim gameplayMissionNotificationAnim;
    MissionFrame gameplayMissionFrame;

    public GuiRectAnim missionsTimeAnim;
    public GuiRectAnim toNewMissionsTimeAnim;


    /// <summary>
    /// Font size indexed by the character count of the formatted balance, so longer numbers get
    /// smaller text.
    /// </summary>
    int[] diamondsFontSizes = new int[] { 120, 120, 120, 120, 100, 100, 90, 80, 65, 65, 60, 50, 50, 40 };

    public Text[] diamondsTxt;
    public Text chestDiamondsTxt;


    /// <summary>
    /// The balance is kept in an obscured int; the property converts it to a plain int.
    /// </summary>
    CodeStage.AntiCheat.ObscuredTypes.ObscuredInt diamonds = 0;
    /// <summary>
    /// Setting the balance also saves it, reports it as gems_balance, and refreshes every diamonds
    /// label.
    /// </summary>
    public int Diamonds
    {
        get
        {
            return diamonds;
        }
        set
        {
            diamonds = value;
            GameDataManager.SetInt(GameDataManager.PrefsType.diamonds, diamonds);

            ExponeaManager.Instance.UpdateGameState(ExponeaManager.GameStateParameters.gems_balance, diamonds);

            // N0 formats with group separators and no decimals, e.g. 1234 becomes "1,234" in an
            // English culture.
            string diamondsString = diamonds.ToString("N0");

            int length = diamondsString.Length;

            // Clamps the index to the last entry. For example "1,234" has length 5 and gets size
            // 100, while any string of 13 or more characters gets 40.
            if (length >= diamondsFontSizes.Length)
            {
                length = diamondsFontSizes.Length - 1;
            }

            for (int i = 0; i < diamondsTxt.Length; i++)
            {
                diamondsTxt[i].fontSize = diamondsFontSizes[length];
                diamondsTxt[i].text = diamondsString;
            }


        }
    }






    /// <summary>
    /// Sets up the frames once per instance. Start later depends on missionFramesTrans and the
    /// position arrays being filled here.
    /// </summary>
    void Awake()
    {
        availableWatchAdCounter = ParametersFromConfig.AVAILABLE_MISSION_SKIP_WATCH_AD_COUNTER;

        levelProgressBar.fillAmount = 0f;

        // Going through the setter also pushes the loaded value to the labels and analytics.
        Diamonds = GameDataManager.GetInt(GameDataManager.PrefsType.diamonds, 0);

        myBoardAnim = GetComponent<BoardAnim>();

        gameplayMissionFrame = gameplayMissionNotificationAnim.GetComponent<MissionFrame>();


        missionFramesTrans = new Transform[MissionsManager.constMissionsCount];

        hideRightPoss = new Vector3[MissionsManager.constMissionsCount];
        hideLeftPoss = new Vector3[MissionsManager.constMissionsCount];
        showPoss = new Vector3[MissionsManager.constMissionsCount];
        buttonsSpeed = new float[MissionsManager.constMissionsCount];


        missionFrames = new MissionFrame[MissionsManager.constMissionsCount];
        gameOverMissionFrames = new MissionFrame[MissionsManager.constMissionsCount];


        GameObject buttonToAdd = null;

        for (int i = 0; i < MissionsManager.constMissionsCount; i++)
        {
            // The first child of buttonsParent is the template. Every later frame, and every
            // game-over frame, is an Instantiate copy of it.
            if (i == 0)
            {
                buttonToAdd = buttonsParent.GetChild(i).gameObject;
                missionFramesTrans[i] = buttonToAdd.transform;
            }
            else
            {
                GameObject newFrame = Instantiate(buttonToAdd);
                missionFramesTrans[i] = newFrame.transform;
                // SetParent with false keeps the clone's local values, and the scale is then
                // forced to one.
                missionFramesTrans[i].SetParent(buttonsParent, false);
                missionFramesTrans[i].localScale = Vector3.one;
            }

            // Frames stack downward 140 units apart from y = -100: slot 0 at -100, slot 1 at -240,
            // slot 2 at -380. The hide positions share the same y and differ only in x.
            showPoss[i] = new Vector3(0f, -100f - 140f * i, 0f);
            hideRightPoss[i] = new Vector3(hideRightPosX, -100f - 140f * i, 0f);
            hideLeftPoss[i] = new Vector3(hideLeftPosX, -100f - 140f * i, 0f);
            // Speed falls by 0.5 per slot: slot 0 gets 5, slot 1 gets 4.5, slot 3 gets 3.5. Lower
            // frames therefore move more slowly.
            buttonsSpeed[i] = (4 - i) * 0.5f + 3f;

            missionFramesTrans[i].localPosition = showPoss[i];

            missionFrames[i] = missionFramesTrans[i].GetComponent<MissionFrame>();
            missionFrames[i].SetIndex(i);


            // Each game-over frame copies this frame's slot position, so both boards share one
            // layout.
            GameObject gameOverBoardFrame = Instantiate(buttonToAdd);
            gameOverBoardFrame.transform.SetParent(gameOverBoardButtonsParent, false);
            gameOverBoardFrame.transform.localPosition = missionFramesTrans[i].localPosition;
            gameOverBoardFrame.transform.localScale = Vector3.one;

            gameOverMissionFrames[i] = gameOverBoardFrame.GetComponent<MissionFrame>();

            gameOverMissionFrames[i].SetIndex(i);
        }



        // The deadline is stored as Unix seconds. With no saved value it defaults to now plus the
        // current change interval, which is not saved until SaveTimePrefs runs.
        timeOfNextMissionsChange = GameDataManager.GetInt(GameDataManager.PrefsType.nextMissionsChangeTime, GetNowSeconds() + GetMissionChangeInterval());

        // Schedules the local notification for the remaining seconds on every launch.
        PluginsBinding.Instance.SetLocalNotification(timeOfNextMissionsChange - GetNowSeconds(), "New missions available! Play now to open chest with gems!", true);
    }

    /// <summary>
    /// Subscribes to language changes here and unsubscribes in OnDestroy.
    /// </summary>
    void Start()
    {
        Translator.LanguageChanged += HandleLanguageChange;

        for (int i = 0; i < openChestAnims.Length; i++)
        {
            openChestAnims[i].Hide();
        }

        // After a chest has been opened and the timer is still running, the frames start
        // off-screen right, matching where StartOpenChestAnimCor leaves them.
        if (MissionsManager.Instance.AllMissionsAreDone && !MissionsManager.Instance.WaitingForOpenChest && GetSecondsToTimerEnd() > 0)
        {
            for (int i = 0; i < missionFramesTrans.Length; i++)
            {
                missionFramesTrans[i].localPosition = hideRightPoss[i];
            }
        }

        

        UpdateBoard();
    }

    /// <summary>
    /// Refreshes both frame sets from currentActiveMissions, picks which timer text and game-over
    /// panel to show, and sets the missions bar. onBoardShow gates the animations that should play
    /// only when the board opens.
    /// </summary>
    public void UpdateBoard(bool onBoardShow = false)
    {
        for (int i = 0; i < missionFrames.Length; i++)
        {
            // Assumes currentActiveMissions has at least as many entries as the frame arrays.
            missionFrames[i].UpdateView(MissionsManager.Instance.currentActiveMissions[i]);
            gameOverMissionFrames[i].UpdateView(MissionsManager.Instance.currentActiveMissions[i]);
        }

        bool allMissionsAreDone = MissionsManager.Instance.AllMissionsAreDone;
        bool waitingForOpenChest = MissionsManager.Instance.WaitingForOpenChest;

        

        if (allMissionsAreDone)
        {
            // All missions are done but the chest is unopened, so the chest button shows and the
            // countdown to new missions stays hidden.
            if (waitingForOpenChest)
            {

                if (onBoardShow)
                {
                    ShowOpenChestButtonAnim();
                }

                toNewMissionsTimeAnim.Hide();
                gameOverBoard_toNewMissionsTimeObject.SetActive(false);
                gameOverBoard_missionsObject.SetActive(true);

            }
            else
            {
                // The chest is already opened, so the countdown to new missions is shown. This
                // happens only when the board is being shown.
                if (onBoardShow)
                {
                    toNewMissionsTimeAnim.Show();
                    gameOverBoard_toNewMissionsTimeObject.SetActive(true);
                    gameOverBoard_missionsObject.SetActive(false);

                    ForceUpdateTimeText();
                }
            }

            missionsTimeAnim.Hide();
        }
        else
        {
            missionsTimeAnim.Show();
            toNewMissionsTimeAnim.Hide();
            gameOverBoard_toNewMissionsTimeObject.SetActive(false);
            gameOverBoard_missionsObject.SetActive(true);

            ForceUpdateTimeText();
        }


        int doneMissionsCount = MissionsManager.Instance.DoneMissionsCount;

        // Hides the chest diamonds label when nothing is done. Nothing in this method shows it
        // again.
        if (doneMissionsCount == 0)
        {
            chestDiamondsTxt.gameObject.SetActive(false);

        }

        // An opened chest empties the bar. Otherwise each done mission adds 0.25, e.g. 2 done
        // gives 0.5.
        if (allMissionsAreDone && !waitingForOpenChest)
        {
            missionsProgressBar.fillAmount = 0f;
        }
        else
        {
            missionsProgressBar.fillAmount = (float)doneMissionsCount * 0.25f;
        }

        
    }

    public GameObject gameOverBoard_toNewMissionsTimeObject;
    public GameObject gameOverBoard_missionsObject;


    /// <summary>
    /// Applies the same panel choice as UpdateBoard to the game-over board, without animations or
    /// timer refresh.
    /// </summary>
    public void UpdateInformationOnGameOverBoard()
    {
        

        if (MissionsManager.Instance.AllMissionsAreDone)
        {
            

            if (MissionsManager.Instance.WaitingForOpenChest)
            {
                gameOverBoard_toNewMissionsTimeObject.SetActive(false);
                gameOverBoard_missionsObject.SetActive(true);
            }
            else
            {
                gameOverBoard_toNewMissionsTimeObject.SetActive(true);
                gameOverBoard_missionsObject.SetActive(false);
            }
        }
        else
        {
            gameOverBoard_toNewMissionsTimeObject.SetActive(false);
            gameOverBoard_missionsObject.SetActive(true);
        }
    }


    public void ShowOpenChestButtonAnim()
    {
        if (BoardManager.Instance.currentBoard == BoardManager.Board.missions)
        {
            EventManager.TrackGAEvent(EventManager.GAEventType.ScrMissionScreen_OpenChestAvailable);
        }

        for (int i = 0; i < openChestAnims.Length; i++)
        {
            openChestAnims[i].Hide();
        }

        // Both coroutines were started by name, which is what lets these string StopCoroutine
        // calls stop them. A pending chest button reveal is restarted rather than doubled.
        StopCoroutine("ShowNewMissionsAnimCor");
        StopCoroutine("ShowOpenChestButton");

        StartCoroutine("ShowOpenChestButton");
    }

    IEnumerator ShowOpenChestButton()
    {
        // Realtime wait, so the chest button still appears after one second when Time.timeScale is
        // zero.
        yield return new WaitForSecondsRealtime(1f);
        for (int i = 0; i < openChestAnims.Length; i++)
        {
            openChestAnims[i].Show();
        }
    }

    /// <summary>
    /// Recomputes the done count for the small mission icons, refreshes the level label, and starts
    /// the level bar easing toward the manager's progress.
    /// </summary>
    public void UpdateMissionsIcons()
    {


        int missionDoneCount = 0;

        for (int i = 0; i < MissionsManager.Instance.currentActiveMissions.Length; i++)
        {
            if (MissionsManager.Instance.currentActiveMissions[i].isDone)
            {
                missionDoneCount++;
            }
        }

        // Once every mission is done and the chest is opened, the icons show state 0 again instead
        // of a full count.
        if (missionDoneCount == MissionsManager.Instance.currentActiveMissions.Length && MissionsManager.Instance.WaitingForOpenChest == false)
        {
            missionDoneCount = 0;
        }

        for (int i = 0; i < missionsButtons.Length; i++)
        {
            missionsButtons[i].UpdateView(missionDoneCount, MissionsManager.Instance.UncollectedMissionsCount, MissionsManager.Instance.PlayerLevel);
        }

        

        levelTxt.text = Translator.GetValidatedString("LEVEL") + " <color=#ffff00ff>" + MissionsManager.Instance.PlayerLevel + "</color>";

        targetLevelUpProgress = MissionsManager.Instance.PlayerLevelUpProgres;

        lerpLevelUpProgress = true;
    }

    void HandleLanguageChange(string langName)
    {
        levelTxt.text = Translator.GetValidatedString("LEVEL") + " <color=#ffff00ff>" + MissionsManager.Instance.PlayerLevel + "</color>";
    }

    void OnDestroy()
    {
        Translator.LanguageChanged -= HandleLanguageChange;
    }

    /// <summary>
    /// Guards StartOpenChestAnim so repeated taps cannot start a second chest sequence before the
    /// first finishes.
    /// </summary>
    bool openChestAnimCorIsRunning = false;

    public void StartOpenChestAnim()
    {
        if (openChestAnimCorIsRunning)
        {
            return;
        }

        EventManager.TrackGAEvent(EventManager.GAEventType.ScrMissionScreen_OpenChestTap);

        openChestAnimCorIsRunning = true;

        // The coroutine runs until its first yield before the chest buttons are hidden below.
        StartCoroutine(StartOpenChestAnimCor());

        for (int i = 0; i < openChestAnims.Length; i++)
        {
            openChestAnims[i].Hide();
        }
    }

    public Transform openChestParticlesTransform;

    /// <summary>
    /// Steps: hide controls, collect any remaining missions one every 0.25 s, grant the chest,
    /// drain the missions bar, slide the frames out right, show the countdown, then possibly open
    /// the push prompt.
    /// </summary>
    IEnumerator StartOpenChestAnimCor()
    {
        myBoardAnim.HideControls();

        yield return new WaitForSecondsRealtime(0.25f);

        //collect all missions

        if (MissionsManager.Instance.AllMissionsAreCollected == false)
        {
            // Skipped missions are passed over. Each collected frame adds another 0.25 s wait.
            for (int i = 0; i < MissionsManager.Instance.currentActiveMissions.Length; i++)
            {
                if (MissionsManager.Instance.currentActiveMissions[i].isSkipped == false)
                {
                    if (MissionsManager.Instance.currentActiveMissions[i].isCollected == false)
                    {
                        missionFrames[i].CollectMission(false);
                        yield return new WaitForSecondsRealtime(0.25f);
                    }
                }
            }
        }

        
        // The chest reward is granted only after the per-mission collects above.
        MissionsManager.Instance.CollectRewardForChest();

        ParticlesManager.Instance.ShowParticles(new Color(1.0f, 0.5f, 0.0f), openChestParticlesTransform.position, 125);

        SoundManager.Instance.Play(SoundManager.Sound.openChest);

        // Clearing this before UpdateMissionsIcons makes the icons reset to state 0.
        MissionsManager.Instance.WaitingForOpenChest = false;

        UpdateMissionsIcons();
        

        float startTime = Time.unscaledTime;
        float factor = 0;


        // fillAmount reaches 0 after about 0.25 s because of the factor of 4, but the loop keeps
        // running until one real second has passed.
        do
        {
            factor += Time.unscaledDeltaTime;
            missionsProgressBar.fillAmount = 1f - factor * 4f;
            yield return null;

        } while (factor < 1f);

        missionsProgressBar.fillAmount = 0f;
        





        



        bool animIsDone = false;





        // Only the last frame sets animIsDone. The loop ends once that frame comes within 100
        // units of hideRightPosX and snaps there.
        do
        {
            

            for (int i = 0; i < missionFramesTrans.Length; i++)
            {
                missionFramesTrans[i].localPosition = Vector3.Lerp(missionFramesTrans[i].localPosition, hideRightPoss[i], buttonsSpeed[i] * Time.unscaledDeltaTime);

                if (Mathf.Abs(missionFramesTrans[i].localPosition.x - hideRightPosX) < 100f)
                {
                    missionFramesTrans[i].localPosition = hideRightPoss[i];

                    if (i == missionFramesTrans.Length - 1)
                    {
                        animIsDone = true;
                    }
                }
            }

            yield return null;
        }
        while (animIsDone == false);

        // The countdown panel is shown only if more than one second remains. Otherwise Update is
        // about to refresh the missions anyway.
        if (GetSecondsToTimerEnd() > 1)
        {
            toNewMissionsTimeAnim.Show();
            gameOverBoard_toNewMissionsTimeObject.SetActive(true);
            gameOverBoard_missionsObject.SetActive(false);

            ForceUpdateTimeText();
        }
        myBoardAnim.Show();

        
        yield return new WaitForSecondsRealtime(0.5f);

        if (CanShowRegisterPushPopup())
        {
            BoardManager.Instance.SwitchBoard(BoardManager.Board.registerLocalNotifications);
        }

        

        yield return new WaitForSecondsRealtime(0.5f);

        // Cleared last, so the Update refresh and further chest taps wait for the whole sequence.
        openChestAnimCorIsRunning = false;
    }

    
    /// <summary>
    /// The stored counter works as follows. At 0 it returns true and sets the counter to 6. A
    /// negative value means never ask again. Any other value is decremented. So the prompt shows on
    /// the first call and then on every seventh call.
    /// </summary>
    bool CanShowRegisterPushPopup()
    {
        int d = GameDataManager.PlayerPrefsGetInt("rlnc", 0);


        if (d == 0)
        {
            GameDataManager.PlayerPrefsSetInt("rlnc", 6);
            return true;
        }
        else if (d < 0)
        {
            return false;
        }



        GameDataManager.PlayerPrefsSetInt("rlnc", d - 1);

        return false;
    }

    bool buttonRegisterLocalNotificationYESused = false;

    /// <summary>
    /// Accepts only the first tap per instance. It writes -1 so CanShowRegisterPushPopup never
    /// offers the prompt again.
    /// </summary>
    public void RegisterLocalNotificationYES()
    {
        if (buttonRegisterLocalNotificationYESused)
        {
            return;
        }

        buttonRegisterLocalNotificationYESused = true;

        SoundManager.Instance.Play(SoundManager.Sound.buttonDown);

        GameDataManager.PlayerPrefsSetInt("rlnc", -1);


        PluginsBinding.Instance.RegisterPush();
        // Leaves the board after a 0.66 s delay through Invoke.
        Invoke("BackAfterRegister", 0.66f);
    }

    void BackAfterRegister()
    {
        BoardManager.Instance.BackBoard();
    }

    public void RegisterLocalNotificationNO()
    {
        SoundManager.Instance.Play(SoundManager.Sound.buttonDown);
        BoardManager.Instance.BackBoard();
    }

    /// <summary>
    /// Started by name so ShowOpenChestButtonAnim can stop it by name.
    /// </summary>
    public void ShowNewMissionsAnim()
    {
        StopCoroutine("ShowNewMissionsAnimCor");
        StartCoroutine("ShowNewMissionsAnimCor");
    }

    /// <summary>
    /// Frames jump to the left and slide in. The loop tracks only the last frame, the slowest. At
    /// the end, every frame snaps to its exact slot.
    /// </summary>
    IEnumerator ShowNewMissionsAnimCor()
    {
        bool animIsDone = false;

        for (int i = 0; i < missionFramesTrans.Length; i++)
        {
            missionFramesTrans[i].localPosition = hideLeftPoss[i];
        }

        do
        {
            for (int i = 0; i < missionFramesTrans.Length; i++)
            {
                missionFramesTrans[i].localPosition = Vector3.Lerp(missionFramesTrans[i].localPosition, showPoss[i], buttonsSpeed[i] * Time.unscaledDeltaTime);

                if (i == missionFramesTrans.Length - 1)
                {
                    // Shown slots have x = 0, so being within 2 units of zero counts as arrived.
                    if (Mathf.Abs(missionFramesTrans[i].localPosition.x) < 2f)
                    {
                        animIsDone = true;
                    }
                }
            }

            yield return null;
        }
        while (animIsDone == false);

        for (int i = 0; i < missionFramesTrans.Length; i++)
        {
            missionFramesTrans[i].localPosition = showPoss[i];
        }
    }

    /// <summary>
    /// Refresh intervals in minutes for the first four index values.
    /// </summary>
    int[] missionChangeTimes = new int[] { 30, 60, 120, 240 };

    /// <summary>
    /// Index 0 gives 30 min, which is 1800 s. Index 4 or above uses the configured interval in
    /// minutes times 60.
    /// </summary>
    int GetMissionChangeInterval()
    {
        int missionChangeIndex = GameDataManager.GetInt(GameDataManager.PrefsType.missionChangeIntervalBrickIndex, 0);

        if (missionChangeIndex < missionChangeTimes.Length)
        {
            return missionChangeTimes[missionChangeIndex] * 60;
        }
        else
        {
            return ParametersFromConfig.GAME_NEW_MISSIONS_INTERVAL_IN_MIN * 60;
        }
    }

    /// <summary>
    /// Moves one step along missionChangeTimes and stops once the index equals its length, so later
    /// calls use the configured interval.
    /// </summary>
    public void IncrementMissionChangeIntervalIndex()
    {
        int missionChangeIndex = GameDataManager.GetInt(GameDataManager.PrefsType.missionChangeIntervalBrickIndex, 0);

        if (missionChangeIndex < missionChangeTimes.Length)
        {
            GameDataManager.SetInt(GameDataManager.PrefsType.missionChangeIntervalBrickIndex, ++missionChangeIndex);
        }
    }

    System.DateTime janFirst1970 = new System.DateTime(1970, 1, 1);

    /// <summary>
    /// Whole seconds since 1970-01-01 in UTC, the same scale as timeOfNextMissionsChange.
    /// </summary>
    int GetNowSeconds()
    {
        return System.Convert.ToInt32((System.DateTime.Now.ToUniversalTime() - janFirst1970).TotalSeconds);
    }

    /// <summary>
    /// Example: 3725 s gives hours = 1, minutes = 62 - 60 = 2 and seconds = 5, so the result is
    /// "01:02:05". Under an hour, 125 s gives "02:05".
    /// </summary>
    string GetTimeString(int sec)
    {
        int minutes = sec / 60;

        int hours = sec / 3600;

        minutes = minutes - hours * 60;

        int seconds = sec - minutes * 60 - hours * 3600;

        if (hours > 0)
        {
            return hours.ToString("00") + ":" + minutes.ToString("00") + ":" + seconds.ToString("00");
        }

        return minutes.ToString("00") + ":" + seconds.ToString("00");
    }

    string tmpTimeString = string.Empty;

    /// <summary>
    /// Negative remaining time shows as 00:00. Each label is rewritten only while its panel is
    /// visible or its board is active.
    /// </summary>
    void UpdateTxt(int sec)
    {
        if (sec < 0)
        {
            sec = 0;
        }

        tmpTimeString = GetTimeString(sec);

        for (int i = 0; i < missionsButtons.Length; i++)
        {
            if (missionsButtons[i].gameObject.activeSelf)
            {
                missionsButtons[i].UpdateTime(tmpTimeString);
            }
        }

        if (missionsTimeAnim.show)
        {
            missionsTime.text = Translator.GetValidatedString("TIMELEFT") + " <color=#ffff00ff>" + tmpTimeString + "</color>";
        }

        if (toNewMissionsTimeAnim.show)
        {
            toNewMissionsTime.text = Translator.GetValidatedString("NewMissionsAvailableIn") + " <color=#ffff00ff>" + tmpTimeString + "</color>";
        }

        if (BoardManager.Instance.currentBoard == BoardManager.Board.gameOver)
        {
            toNewMissionsTimeGameOver.text = Translator.GetValidatedString("NewMissionsAvailableIn") + " <color=#ffff00ff>" + tmpTimeString + "</color>";
        }
    }

    public void SaveTimePrefs()
    {
        GameDataManager.SetInt(GameDataManager.PrefsType.nextMissionsChangeTime, timeOfNextMissionsChange);
    }


    CodeStage.AntiCheat.ObscuredTypes.ObscuredInt timeOfNextMissionsChange;

    /// <summary>
    /// Remaining seconds, never below zero.
    /// </summary>
    int GetSecondsToTimerEnd()
    {
        int sec = timeOfNextMissionsChange - GetNowSeconds();

        if (sec < 0)
        {
            sec = 0;
        }

        return sec;
    }

    void ForceUpdateTimeText()
    {
        UpdateTxt(timeOfNextMissionsChange - GetNowSeconds());
    }


    /// <summary>
    /// Real-time moment of the next once-per-second tick.
    /// </summary>
    float nextStepTime = 0f;

    void Update()
    {

        // Uses realtimeSinceStartup, so the countdown keeps ticking while the game is paused
        // through timeScale.
        if (Time.realtimeSinceStartup > nextStepTime)
        {
            nextStepTime = Time.realtimeSinceStartup + 1f;

            int sec = timeOfNextMissionsChange - GetNowSeconds();

            if (sec <= 0)
            {
                UpdateTxt(sec);

                // While a finished chest is unopened, the expired timer does nothing. The refresh
                // waits for the chest.
                if (MissionsManager.Instance.AllMissionsAreDone && MissionsManager.Instance.WaitingForOpenChest)
                {

                }
                else
                {
                    // Order matters. Old rewards are paid out before ResetMissionsTime moves the
                    // deadline, so the next tick sees a positive remainder and does not repeat
                    // this. New missions are generated after the slide-in animation has started.
                    if (openChestAnimCorIsRunning == false)
                    {
                        MissionsManager.Instance.AddUncollectedMissionsReward();

                        availableWatchAdCounter = ParametersFromConfig.AVAILABLE_MISSION_SKIP_WATCH_AD_COUNTER;

                        ResetMissionsTime();

                        ShowNewMissionsAnim();

                        MissionsManager.Instance.GenerateNewMissions();
                    }
                }
            }
            else
            {
                UpdateTxt(sec);
            }
        }



        // Eases the level bar at a rate of 3 per real second and snaps once within 0.01 of the
        // target.
        if (lerpLevelUpProgress)
        {
            levelProgressBar.fillAmount = Mathf.Lerp(levelProgressBar.fillAmount, targetLevelUpProgress, Time.unscaledDeltaTime * 3f);

            if (Mathf.Abs(targetLevelUpProgress - levelProgressBar.fillAmount) < 0.01f)
            {
                levelProgressBar.fillAmount = targetLevelUpProgress;
                lerpLevelUpProgress = false;
            }

            // A full bar triggers a level up. ApplyLevelUp then calls UpdateMissionsIcons, which
            // re-targets the bar to the manager's progress.
            if (levelProgressBar.fillAmount == 1f)
            {
                ApplyLevelUp();
            }
        }
    }



    /// <summary>
    /// The sound plays on any board except gameplay. Particles and a reset of the bar to 0 happen
    /// only on the missions board.
    /// </summary>
    void ApplyLevelUp()
    {
        if (BoardManager.Instance.currentBoard != BoardManager.Board.gameplay)
        {
            SoundManager.Instance.Play(SoundManager.Sound.levelUp);
        }


        MissionsManager.Instance.PlayerLevel = MissionsManager.Instance.PlayerLevel + 1;

        EventManager.LogProgressionLevelUpEvent();

        if (BoardManager.Instance.currentBoard == BoardManager.Board.missions)
        {
            ParticlesManager.Instance.ShowParticles(new Color(1.0f, 0.5f, 0.0f), levelTxt.transform.position, 75);

            targetLevelUpProgress = 0f;
            lerpLevelUpProgress = true;
        }

        UpdateMissionsIcons();

        EventManager.LogResourcessEvent(GACurrencyDef.exp, GAResourceFlowType.Sink, EventManager.ResourceItemType.level_up, EventManager.ResourceItemID.level_up, (int)MissionsManager.Instance.expForLevelUp);

        MissionsManager.Instance.InvokeLevelUpEvent();

        PluginsBinding.Instance.ReportScore(MissionsManager.Instance.PlayerLevel, PluginsBinding.LeaderboardName.PlayerLevel);
    }

    /// <summary>
    /// Starts a new countdown, reschedules the notification with translated text, and saves the
    /// deadline.
    /// </summary>
    void ResetMissionsTime()
    {
        timeOfNextMissionsChange = GetNowSeconds() + GetMissionChangeInterval();

        PluginsBinding.Instance.SetLocalNotification(timeOfNextMissionsChange - GetNowSeconds(), Translator.GetValidatedString("NewMissionsAvailablePlayNowToOpenChestWithGems"), true);

        SaveTimePrefs();
    }

    /// <summary>
    /// Missions waiting for the in-game banner. Only ShowMissionNotififationCor removes entries.
    /// </summary>
    Queue<MissionsManager.ActiveMission> missionNotificationQueue = new Queue<MissionsManager.ActiveMission>();

    public void ShowGameplayNotification(MissionsManager.ActiveMission mission)
    {
        string log = "ShowGameplayNotification " + mission.type +
              ", showMissionCorutineRunning = " + this.showMissionCorutineRunning +
              ", missionNotificationQueue.Count = " + this.missionNotificationQueue.Count;
        Debug.Log(log); 

        missionNotificationQueue.Enqueue(mission);

        // The flag keeps a single coroutine draining the queue. Later calls only enqueue.
        if (showMissionCorutineRunning == false)
        {
            showMissionCorutineRunning = true;
            StartCoroutine("ShowMissionNotififationCor");
        }
    }

    bool showMissionCorutineRunning = false;

    /// <summary>
    /// Each mission occupies the banner for 3.5 real seconds: 2.5 s shown and 1 s hidden.
    /// </summary>
    IEnumerator ShowMissionNotififationCor()
    {
        while (missionNotificationQueue.Count > 0)
        {
            gameplayMissionFrame.UpdateView(missionNotificationQueue.Dequeue());

            gameplayMissionNotificationAnim.Show();

            SoundManager.Instance.Play(SoundManager.Sound.notification);

            yield return new WaitForSecondsRealtime(2.5f);

            gameplayMissionNotificationAnim.Hide();

            yield return new WaitForSecondsRealtime(1f);
        }

        showMissionCorutineRunning = false;
    }

    /// <summary>
    /// Remaining ad-based mission unlocks, reset from config in Awake and on each mission refresh.
    /// </summary>
    int availableWatchAdCounter = 0;

    public bool AllowWatchAd
    {
        get
        {
            return availableWatchAdCounter > 0;
        }
    }

    /// <summary>
    /// Decrements without checking; callers are expected to test AllowWatchAd first. If that unlock
    /// completes the set, the chest prompt appears on whichever board is active.
    /// </summary>
    public void UnlockMissionByVideoAd()
    {
        availableWatchAdCounter--;

        if (MissionsManager.Instance.AllMissionsAreDone)
        {
            if (BoardManager.Instance.currentBoard == BoardManager.Board.missions)
            {
                ShowOpenChestButtonAnim();
            }
            else if (BoardManager.Instance.currentBoard == BoardManager.Board.gameOver)
            {
                BoardManager.Instance.gameOverBoard.ShowOpenChestAnim();
            }
        }
    }
}
