/*
 * Scores how precisely the player taps on bricks and drives the perfect-tap HUD: a fill bar, crown
 * icons that are earned at progress thresholds, and a combo counter. SetBrick hands each brick
 * that needs input to the next marker in a ring of PerfectTimeMarker2 objects. ShowStroke later
 * grades the tap, updates the perfect count and combo, and lets the marker holding that brick play
 * its animation. Progress is only stored as a target, and Update eases the bar and crown fills
 * toward it each frame. Handlers subscribed in Start reset or hide this state on level load,
 * unload, game start, game over, level win and colour changes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;


public class PerfectTimeManager : MonoBehaviour
{

    /// <summary>
    /// Cached by Instance on first lookup.
    /// </summary>
    private static PerfectTimeManager instance;
    /// <summary>
    /// Markers are reused round-robin, so a marker's brick is replaced once more input bricks have
    /// been queued than there are entries.
    /// </summary>
    public PerfectTimeMarker2[] strokeBuffer;
    /// <summary>
    /// Slot that the next queued brick goes to; wraps back to 0 at the end of strokeBuffer.
    /// </summary>
    private int currentMarkerIndex;


    /// <summary>
    /// A stroke's perfectFactor below this counts as perfect. PerfectTimeMarker2 grades anything
    /// below 1.5 times this as good, so with 0.09 a factor of 0.12 is good (0.12 &lt; 0.135).
    /// </summary>
    public float isPerfectTrigger = 0.09f;

    public GuiRectAnim guiAnim;
    public Image perfectBar;
    public GameObject[] crowns;
    public Image[] crownsImagesOnGameOverBoard;
    public Image[] crownsEnabledOnGameOverBoard;
    public Image[] crownsDisabledOnGameOverBoard;
    Transform[] crownsTrans;
    /// <summary>
    /// Progress at which each crown is full: crown i's fill target is targetProgress /
    /// crownTriggers[i], so a trigger of 0.5 is full at half the expected perfect taps.
    /// </summary>
    public float[] crownTriggers;
    Vector3[] crownsDefaultScale;
    bool[] animCrown;
    /// <summary>
    /// Because the lerped fills close in on their target slowly, reaching this level counts as
    /// earning the crown.
    /// </summary>
    private float maxFillAmountFactor = 0.9f;
    public Image[] crownFill;
    public Image[] imagesToColorChange;

    Vector3 scale1;
    Vector3 scale2;



    public GuiRectAnim comboGuiAnim;
    public Text comboValueTxt;
    public Text comboTxt;





    Vector3 particlesOffset = new Vector3(0, 75, 0);

    public Color currentColor;
    /// <summary>
    /// Perfect taps in the current level; reset on level load.
    /// </summary>
    int currentPerfectInputCount;
    float targetProgress;
    /// <summary>
    /// Set by SetProgress and cleared by Update once the bar has reached targetProgress.
    /// </summary>
    bool updateProgress;



    public Transform barTrans;






    Transform comboTrans;
    Vector3 comboScale0;
    Vector3 comboScale1;
    Color comboColor0;
    Color comboColor1;
    /// <summary>
    /// Consecutive perfect taps; any non-perfect stroke sets it back to 0.
    /// </summary>
    ObscuredInt comboCounter;
    /// <summary>
    /// Cleared by the first non-perfect stroke and only set again on level load.
    /// </summary>
    bool currentComboIsPerfect;
    /// <summary>
    /// Longest streak reached in the current level.
    /// </summary>
    public ObscuredInt currentMaxCombo;
    public bool currentComboIsBest;




    public AnimatedText badGoodPerfectTxt;

    bool firstTap = false;
    PerfectTimeMarker2.Type lastTapType;

    Color fromColor;
    Color toColor;
    float z;


    /// <summary>
    /// Finds the scene's component on first access and caches it; returns null while none exists.
    /// </summary>
    public static PerfectTimeManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(PerfectTimeManager)) as PerfectTimeManager;
                if (instance == null)
                {
                    return null;
                }
            }
            return instance;
        }
    }



    void Start()
    {

        currentMarkerIndex = 0;

        // Game over and level win both go to HandleGameOver, so either ending fills the board
        // crowns and shuts the markers down.
        LevelManager.Instance.OnLevelLoadIsDone += HandleLoadLevelIsDone;
        LevelManager.Instance.OnLevelUnload += HandleLevelUnload;
        GameManager.Instance.OnGameStart += HandleGameStart;
        GameManager.Instance.OnGameOver += HandleGameOver;
        GameManager.Instance.OnGameLevelWin += HandleGameOver;
        GameColorManager.Instance.OnColorChanged += HandleColorChanged;

        // Default crown scales are captured here so that level loads can undo the enlargement done
        // by AnimCrown.
        crownsTrans = new Transform[crowns.Length];
        crownsDefaultScale = new Vector3[crowns.Length];
        animCrown = new bool[crowns.Length];

        for (int i = 0; i < crownsTrans.Length; i++)
        {
            crownsTrans[i] = crowns[i].transform;
            crownsDefaultScale[i] = crownsTrans[i].localScale;
        }

        // Rest and peak scales for the bar pulse in Highlight.
        scale1 = new Vector3(1, 1, 1);
        float f = 1.15f;
        scale2 = new Vector3(f, f, f);

        InitCombo();

    }

    void HandleColorChanged()
    {
        for (int i = 0; i < imagesToColorChange.Length; i++)
        {
            imagesToColorChange[i].color = GameColorManager.Instance.GetGUIColor();
        }
    }

    /// <summary>
    /// Empties and shrinks every crown and sets the bar directly to 0, so the new level's bar does
    /// not ease down from the last level's value.
    /// </summary>
    void HandleLoadLevelIsDone(int levelID)
    {
        currentPerfectInputCount = 0;
        for (int i = 0; i < crownsTrans.Length; i++)
        {
            animCrown[i] = false;

            crowns[i].SetActive(true);
            crownFill[i].fillAmount = 0.0f;
            crownsTrans[i].localScale = crownsDefaultScale[i];
        }
        targetProgress = 0.0f;
        perfectBar.fillAmount = targetProgress;

        SetProgress(0.0f);


        comboCounter = 0;
        currentMaxCombo = 0;
        // Starts true so that a level with no miss keeps it true.
        currentComboIsPerfect = true;
        comboTxt.text = string.Empty;
        comboValueTxt.text = string.Empty;
        comboGuiAnim.Hide();
        currentComboIsBest = false;
    }


    void HandleGameStart()
    {
        // With the debug GUI setting off, the bar is never shown and the crowns keep their scale.
        if (!Settings.Instance.debugEnabledGUI) return;
        ResetCrowns();
        guiAnim.Show();
        firstTap = true;
    }

    void HandleLevelUnload()
    {
        guiAnim.HideImmediately();
        ResetCombo();
    }

    void HandleGameOver()
    {
        UpdateCrownsOnGameOverBoard();
        for (int i = 0; i < strokeBuffer.Length; i++)
        {
            strokeBuffer[i].DisableOnGameOver();
        }
        guiAnim.Hide();
    }

    /// <summary>
    /// Board crowns are yellow where the matching HUD crown object is active and faint white
    /// otherwise.
    /// </summary>
    void UpdateCrownsOnGameOverBoard()
    {
        for (int i = 0; i < crowns.Length; i++)
        {
            if (crowns[i].activeSelf)
            {
                crownsImagesOnGameOverBoard[i].color = Color.yellow;
            }
            else
            {
                crownsImagesOnGameOverBoard[i].color = new Color(1, 1, 1, 0.25f);
            }
        }
    }


    /// <summary>
    /// Update snaps an earned crown's fill to exactly 1, so this counts the crowns earned in the
    /// current level.
    /// </summary>
    public int CrownsCount
    {
        get
        {
            int result = 0;
            for (int i = 0; i < crowns.Length; i++)
            {
                if (crownFill[i].fillAmount >= 1.0f)
                {
                    result++;
                }
            }
            return result;
        }
    }





    /// <summary>
    /// Stop-and-wait bricks, game-over bricks and bricks needing no input get no marker. The others
    /// take the next slot in turn, so with 4 markers the fifth brick goes back to slot 0.
    /// </summary>
    public void SetBrick(Brick brick)
    {
        if (brick.BrickWithInputNeeded && !brick.gameOverBrick && brick.myBehaviourType != Brick.BehaviourType.stopAndWait)
        {
            strokeBuffer[currentMarkerIndex].SetBrick(brick);
            currentMarkerIndex++;

            if (currentMarkerIndex >= strokeBuffer.Length)
            {
                currentMarkerIndex = 0;
            }
        }
    }


    /// <summary>
    /// A perfect tap on a brick needing input raises the perfect count and the combo, and any other
    /// stroke ends the combo. Then the first marker holding this brick plays its animation; if no
    /// marker holds it, none plays.
    /// </summary>
    public void ShowStroke(Brick brick, float perfectFactor)
    {
        if (perfectFactor < isPerfectTrigger && brick.BrickWithInputNeeded)
        {
            AddPrefectCounter();
            AddCombo();
        }
        else
        {
            ResetCombo();
        }

        for (int i = 0; i < strokeBuffer.Length; i++)
        {
            if (strokeBuffer[i].myBrick == brick)
            {
                strokeBuffer[i].ShowStrokeAnim(perfectFactor);
                return;
            }
        }

    }




    void AddPrefectCounter()
    {
        // Restarting by name keeps repeated perfect taps from stacking pulses; StopCoroutine with
        // a string only stops coroutines that were started with a string.
        StopCoroutine("Highlight");
        StartCoroutine("Highlight");

        currentPerfectInputCount++;
        // The cast forces float division; for example, 6 perfect taps of 20 expected gives 0.3.
        SetProgress((float)currentPerfectInputCount / GameTimer.Instance.expectedInputTapCount);

    }

    void SetProgress(float p)
    {


        updateProgress = true;
        targetProgress = p;

    }



    /// <summary>
    /// The bar moves a fraction of the remaining gap each frame, at a rate of 2 per second, and
    /// snaps once it is within 0.001.
    /// </summary>
    void Update()
    {
        if (updateProgress)
        {
            perfectBar.fillAmount = Mathf.Lerp(perfectBar.fillAmount, targetProgress, Time.deltaTime * 2.0f);
            if (Mathf.Abs(perfectBar.fillAmount - targetProgress) < 0.001f)
            {
                perfectBar.fillAmount = targetProgress;
                updateProgress = false;
            }

            // Crowns fill in order: the loop breaks at the first crown still below the threshold,
            // so a later crown only starts filling after the earlier ones are earned.
            for (int i = 0; i < crownsTrans.Length; i++)
            {
                if (crownFill[i].fillAmount < maxFillAmountFactor)
                {
                    crownFill[i].fillAmount = Mathf.Lerp(crownFill[i].fillAmount, targetProgress / crownTriggers[i], Time.deltaTime * 2.0f);
                    break;
                }
                else
                {
                    // animCrown makes each crown animate and report to missions only once per
                    // level.
                    if (!animCrown[i])
                    {
                        crownFill[i].fillAmount = 1.0f;
                        animCrown[i] = true;
                        StartCoroutine(AnimCrown(i));
                        // Reports the crown count as 1-based, so earning the second crown sends 2.
                        MissionsManager.Instance.SetMissionCounter(MissionsManager.CounterType.crowns, i + 1);
                    }
                }
            }
        }
    }





    /// <summary>
    /// Grows the bar to 1.15 in about 1/8 s and shrinks it back in about 1/5 s. Vector3.Lerp clamps
    /// its factor, so overshooting 1 or 0 just holds the end scale for that frame.
    /// </summary>
    IEnumerator Highlight()
    {
        float f = 0.0f;
        do
        {
            f += Time.deltaTime * 8.0f;
            barTrans.localScale = Vector3.Lerp(scale1, scale2, f);
            yield return 0;
        } while (f < 1.0f);

        do
        {
            f -= Time.deltaTime * 5.0f;
            barTrans.localScale = Vector3.Lerp(scale1, scale2, f);
            yield return 0;
        } while (f > 0.0f);
    }






    /// <summary>
    /// Records the combo text's resting scale and colour, which ComboGlow lerps to 1.5 times the
    /// scale and white.
    /// </summary>
    void InitCombo()
    {
        comboTrans = comboValueTxt.transform;

        comboScale0 = comboTrans.localScale;
        comboScale1 = comboScale0 * 1.5f;

        comboColor0 = comboValueTxt.color;
        comboColor1 = Color.white;

    }

    /// <summary>
    /// True only for a won level with at least one perfect tap and no non-perfect stroke.
    /// </summary>
    public bool CurrentComboIsPerfect
    {
        get
        {
            return currentComboIsPerfect &&
                   currentMaxCombo > 0 &&
                   GameManager.Instance.levelWin;
        }
    }

    void AddCombo()
    {
        comboCounter = ++comboCounter;
        if (currentMaxCombo < comboCounter)
        {
            currentMaxCombo = comboCounter;
            MissionsManager.Instance.SetMissionCounter(MissionsManager.CounterType.combo, (int)comboCounter);
        }

        comboTxt.text = Translator.GetValidatedString("Combo").ToUpper();
        comboValueTxt.text = "x " + comboCounter;

        comboGuiAnim.Show();

        // The glow starts only from the second consecutive perfect tap.
        if (comboCounter > 1)
        {
            StartCoroutine(ComboGlow());
        }
    }

    /// <summary>
    /// Also marks the level as no longer all-perfect; currentMaxCombo is kept.
    /// </summary>
    void ResetCombo()
    {
        currentComboIsPerfect = false;
        comboCounter = 0;

        comboTxt.text = string.Empty;
        comboValueTxt.text = string.Empty;

        comboGuiAnim.Hide();
    }

    /// <summary>
    /// Each half of the glow takes about 0.1 s at speed 10.
    /// </summary>
    IEnumerator ComboGlow()
    {
        float speed = 10;
        float factor = 0;

        do
        {
            factor += Time.deltaTime * speed;

            comboTrans.localScale = Vector3.Lerp(comboScale0, comboScale1, factor);

            comboValueTxt.color = Color.Lerp(comboColor0, comboColor1, factor);

            yield return null;
        } while (factor < 1.0f);

        do
        {
            factor -= Time.deltaTime * speed;

            comboTrans.localScale = Vector3.Lerp(comboScale0, comboScale1, factor);

            comboValueTxt.color = Color.Lerp(comboColor0, comboColor1, factor);

            yield return null;
        } while (factor > 0.0f);
    }

    /// <summary>
    /// Sets the scale to one rather than to the defaults captured in Start.
    /// </summary>
    void ResetCrowns()
    {
        for (int i = 0; i < crowns.Length; i++)
        {
            crowns[i].transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Grows the crown to 1.66 times its current scale in about 0.1 s, bursting particles halfway
    /// with 50 + 25 × index as the third argument (75 for the second crown). It then settles to
    /// 1.33 times in about 1/15 s.
    /// </summary>
    IEnumerator AnimCrown(int crownIndex)
    {
        Transform targetTrans = crowns[crownIndex].transform;
        Vector3 scale0 = targetTrans.localScale;
        Vector3 scale = scale0 * 1.66f;
        Vector3 scale2 = scale0 * 1.33f;
        float speed = 10;
        float factor = 0;
        bool playParticle = true;
        do
        {
            factor += Time.deltaTime * speed;

            targetTrans.localScale = Vector3.Lerp(scale0, scale, factor);

            if (playParticle && factor > 0.5f)
            {
                playParticle = false;
                ParticlesManager.Instance.ShowParticles(Color.yellow, targetTrans.position, 50 + crownIndex * 25);
            }


            yield return null;
        } while (factor < 1.0f);

        factor = 0;
        speed = 15;
        do
        {
            factor += Time.deltaTime * speed;

            targetTrans.localScale = Vector3.Lerp(scale, scale2, factor);

            yield return null;
        } while (factor < 1.0f);

    }


    public void ShowTapTxt(PerfectTimeMarker2.Type type)
    {
    }



}
