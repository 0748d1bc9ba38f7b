/*
 * Tracks a single drag through screen corners and, when the visited corners end with the
 * configured order, toggles a set of tester panels. Start turns the Sequence string into a list of
 * corner tags. While EnableGUI is true, Update feeds each newly entered corner into inputSequence
 * through TrackTouch, and CheckSequence compares the latest entries with that list. Initialize
 * subscribes to plugin manager readiness and configuration changes, whose remote parameter
 * switches tracking on or off. It also adds four panel components to this GameObject. ShowScreen
 * hides all four panels before showing the one named by displayScreen, and an orientation change
 * triggers a deferred recalculation of the corner zones and the panel layouts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using PM.Utils;

/// <summary>
/// PMTesterGUI is used to show GUI for control parameters during development/testing.
/// </summary>
public class PMTesterGUI : MonoBehaviour
{
    /// <summary>
    /// These tags appear both in the parsed Sequence and in inputSequence, and matching compares
    /// them as plain strings, so they must stay identical to the tags in the regex in Start.
    /// </summary>
    private const string TopLeft = "TL";
    private const string TopRight = "TR";
    private const string BottomLeft = "BL";
    private const string BottomRight = "BR";

    private enum DisplayScreen
    {
        ConfigEditor,
        ProvidersList,
        Plist,
        Campaign
    }

    /// <summary>
    /// GetCorner returns None for any point outside the four zones. AddToInputSequence skips None,
    /// but TrackTouch still stores it as lastCorner, so leaving a corner and coming back counts as
    /// a new hit.
    /// </summary>
    private enum ScreenCorner
    {
        TopLeft,
        BottomLeft,
        TopRight,
        BottomRight,
        None,
    }

    /// <summary>
    /// Set by the first instance's Awake. IsShown reads hidden through this reference, so IsShown
    /// is false while it is null.
    /// </summary>
    public static PMTesterGUI Instance;
    public static event PMAction WasShownEvent;
    public static event PMAction ResetInappsEvent;
    private const float buttonHeightRatio = 0.075f;
    /// <summary>
    /// Gates all touch tracking in Update. Enable and Disable set it, and UpdateParameters calls
    /// those from the remote parameter.
    /// </summary>
    public bool EnableGUI = false;
    /// <summary>
    /// These are the inner corners of the four zones, in pixels with the origin at the bottom left,
    /// as Input positions use. On a 1000x2000 screen with CornerSize 0.2, vTopLeft is (200, 1600).
    /// </summary>
    private Vector2 vTopLeft;
    private Vector2 vBottomLeft;
    private Vector2 vTopRight;
    private Vector2 vBottomRight;
    private GUIStyle buttonStyle;
    private System.Version version = new System.Version(1, 8);

    private PMConfigEditorGUI configEditorGUI;
    private PMProvidersGUI providersGUI;
    private PMPlistGUI plistGUI;
    private PMXmlDisplayGUI xmlGUI;

    private DisplayScreen displayScreen;
    private ScreenOrientation orientation;
    private string helpDocUrl = "https://docs.example/tester-gui-help/";

    private bool initialized;
    private bool stylesPrepared;

    /// <summary>
    /// For example, "tl;br" becomes the list TL, BR in Start. Older tags such as UL and DR are
    /// converted first.
    /// </summary>
    public string Sequence = string.Empty;
    public string TestConfigSuffix = "_TEST";
    /// <summary>
    /// This is a fraction of both width and height for each zone. Above 0.5 the zones overlap, and
    /// the order of checks in GetCorner then decides which corner wins.
    /// </summary>
    public float CornerSize = 0.2f;

    public static bool WasShown { get; private set; }
    public static bool IsShown { get { return (Instance != null && !Instance.hidden); } }

    private ScreenCorner lastCorner = ScreenCorner.None;
    /// <summary>
    /// Stays empty when Sequence is empty or invalid, and CheckSequence then never matches.
    /// </summary>
    private List<string> sequenceArray = new List<string>();
    private List<string> inputSequence = new List<string>();

    /// <summary>
    /// CheckSequence shows the panel when this is true and hides it otherwise. HideAllTesterGUI
    /// sets it back to true.
    /// </summary>
    private bool hidden = true;

    private PMGUIButtonArranger buttonArranger = new PMGUIButtonArranger(6, buttonHeightRatio, 0);

    void Awake()
    {
        // The result includes this instance, so a length above one means another exists. The whole
        // GameObject is destroyed, including any other components on it.
        PMTesterGUI[] foundObjects = FindObjectsOfType<PMTesterGUI>();
        if (foundObjects != null && foundObjects.Length > 1)
        {
            Destroy(gameObject);
            return;
        }
        else
        {
            Instance = this;
        }
        // Stored so Update can notice an orientation change and recalculate.
        orientation = Screen.orientation;
        Initialize();
    }

    void OnDisable()
    {
        if (!hidden)
            HideAllTesterGUI();
    }

    void OnTesterGUIWasShown()
    {
        WasShown = true;
        if (WasShownEvent != null)
            WasShownEvent();
    }

    void OnResetInapps()
    {
        if (ResetInappsEvent != null)
            ResetInappsEvent();
    }

    /// <summary>
    /// Re-enables the component so Update runs again. Initialize(true) sets EnableGUI, and its
    /// setup part runs only once.
    /// </summary>
    public void Enable()
    {
        this.enabled = true;
        Initialize(true);
    }

    /// <summary>
    /// Leaves the component enabled, but with EnableGUI false Update tracks no touches.
    /// </summary>
    public void Disable()
    {
        if (!hidden)
            HideAllTesterGUI();

        EnableGUI = false;
    }

    public static void RecalculateScreenSize()
    {
        if (Instance != null)
            Instance.RecalculateScreen();
    }

    void Start()
    {
        if (PMLogger.DEBUG) PMLogger.Log("Start - Enabled: " + EnableGUI, this);
        // Matches a run of one or more tags, each followed by a semicolon.
        string sequencePattern = @"(TL;|TR;|BL;|BR;)+";

        // Upper-casing comes before ConvertSequence, so lower-case old tags such as "ul" are
        // converted too.
        Sequence = CheckSemicolonAtSequenceEnd(Sequence);
        Sequence = Sequence.ToUpper();

        Sequence = ConvertSequence(Sequence);

        Regex regex = new Regex(sequencePattern);
        MatchCollection matches = regex.Matches(Sequence);
        if (matches.Count == 0)
        {
            PMLogger.LogWarning("Sequence is empty.", this);
        }
        else if (matches[0].ToString().CompareTo(Sequence) != 0)
        {
            PMLogger.LogWarning("Sequence is invalid. Not possible to unlock screen with this sequence.", this);
            if (PMLogger.DEBUG)
                PMLogger.LogWarning("In Sequence use only tags: TL;TR;BL;BR; with semicolon after each one.", this);
        }
        else
        {
            // The trailing semicolon is trimmed so Split gives no empty last entry: "TL;BR;"
            // becomes TL and BR.
            if (Sequence.EndsWith(";"))
                Sequence = Sequence.TrimEnd(';');

            sequenceArray = new List<string>(Sequence.Split(';'));
        }

        GUI.depth = 0;
    }

    void Update()
    {
        if (EnableGUI)
        {
            if (orientation != Screen.orientation)
            {
                orientation = Screen.orientation;
                RecalculateScreen();
            }
            // Off-device, a left-button press resets tracking and every frame the button is held
            // tracks it. On device, the first touch resets on Began and tracks on Moved. Lifting
            // the finger or button starts the sequence over, so it must be drawn in one drag.
            if (Application.isEditor || !Application.isMobilePlatform)
            {
                if (Input.GetMouseButtonDown(0))
                    ResetTracking();
                else if (Input.GetMouseButton(0))
                    TrackTouch(Input.mousePosition);
            }
            else if (Input.touchCount > 0)
            {
                switch (Input.GetTouch(0).phase)
                {
                    case TouchPhase.Began:
                        ResetTracking();
                        break;
                    case TouchPhase.Moved:
                        TrackTouch(Input.GetTouch(0).position);
                        break;
                }
            }
        }
    }

    public void Initialize(Transform parent)
    {
        if (parent != null) this.transform.parent = parent;
        Initialize();
    }

    public void ShowTesterGUI()
    {
        hidden = false;
        ShowScreen();
        ChangeDebugButtonPosition(true);
        PlatformPluginManager.DisableTouchesforPMTesterGUI();
        OnTesterGUIWasShown();
    }

    void OnGUI()
    {
        if (hidden) return;
        if (!stylesPrepared) PrepareStyles();
        DisplaySwitchScreenButtons();
        if (GUI.Button(buttonArranger.NextButton(), "Force Debug", buttonStyle)) ForceDebug();
        if (GUI.Button(buttonArranger.NextButton(), "Reset Inapps", buttonStyle)) ResetInapps();
        if (GUI.Button(buttonArranger.NextButton(), "Clear Prefs", buttonStyle)) ClearAllPrefs();
        if (GUI.Button(buttonArranger.NextButton(), "Quit", buttonStyle)) QuitGame();
    }

    private void Initialize(bool enable)
    {
        EnableGUI = enable;
        Initialize();
    }

    /// <summary>
    /// The early return makes later calls do nothing. The events are subscribed and the four
    /// components added just once. Corners are computed before initialized is set, because
    /// ShowScreen and HideAllScreens check that flag before touching the panels.
    /// </summary>
    private void Initialize()
    {
        if (initialized) return;

        if (PMLogger.DEBUG) PMLogger.Log("Initialize.", PMLogLevel.NORMAL, this);

        PluginManager.PluginManagerIsReadyEvent += UpdateParameters;
        PlatformPluginManager.ConfigurationWasChangedEvent += UpdateParameters;
        if (!PluginManager.IsPluginManagerReady)
        {
            PluginManager.StartPluginManager();
        }

        providersGUI = gameObject.AddComponent<PMProvidersGUI>();
        configEditorGUI = gameObject.AddComponent<PMConfigEditorGUI>();
        plistGUI = gameObject.AddComponent<PMPlistGUI>();
        xmlGUI = gameObject.AddComponent<PMXmlDisplayGUI>();
        configEditorGUI.CampaignDownloadedEvent += ShowDownloadedCampaign;

        CalculateScreenCorners();
        initialized = true;
    }

    private void RecalculateScreen()
    {
        StartCoroutine(RecalculateScreenCoroutine());
    }

    /// <summary>
    /// Waits for the end of two frames before reading Screen size and orientation, then rebuilds
    /// the corner zones and the layouts of the config editor and providers panels.
    /// </summary>
    private IEnumerator RecalculateScreenCoroutine()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        orientation = Screen.orientation;
        stylesPrepared = false;
        CalculateScreenCorners();
        configEditorGUI.RecalculateScreenSizeNow();
        providersGUI.RefreshGUINow();

        if (PMLogger.DEBUG) PMLogger.Log("RecalculateScreen to: " + Screen.width + " x " + Screen.height, this);
    }

    private void CalculateScreenCorners()
    {
        // On 1000x2000 with CornerSize 0.2, vTopRight is (800, 1600) and vBottomLeft is (200,
        // 400).
        vTopLeft = new Vector2(Screen.width * CornerSize, Screen.height * (1f - CornerSize));
        vBottomLeft = new Vector2(Screen.width * CornerSize, Screen.height * CornerSize);
        vTopRight = new Vector2(Screen.width * (1f - CornerSize), Screen.height * (1f - CornerSize));
        vBottomRight = new Vector2(Screen.width * (1f - CornerSize), Screen.height * CornerSize);
        stylesPrepared = false;
    }

    private void PrepareStyles()
    {
        buttonStyle = PMUtils.CreateStyle(GUI.skin.button);

        stylesPrepared = true;
    }

    private void UpdateParameters()
    {
        string testerGuiOn = PluginManager.GetRemoteParameter("PM_TESTER_GUI_ON");
        if (PMLogger.DEBUG) PMLogger.Log("UpdateParameters - PM_TESTER_GUI_ON: " + testerGuiOn, PMLogLevel.HIGH, this);
        // Accepts "true" in any case. Any other value, or a missing or empty one, calls Disable,
        // which also hides an open panel.
        if (!string.IsNullOrEmpty(testerGuiOn) && "TRUE".Equals(testerGuiOn.ToUpper()))
            Enable();
        else
            Disable();
    }

    /// <summary>
    /// Only a change of zone is recorded, so sliding within one corner adds a single tag. Going
    /// from TL to the middle and back to TL adds TL twice.
    /// </summary>
    private void TrackTouch(Vector2 touchPosition)
    {
        ScreenCorner nextCorner = GetCorner(touchPosition);
        if (nextCorner != lastCorner)
        {
            AddToInputSequence(nextCorner);
            lastCorner = nextCorner;
            CheckSequence();
        }
    }

    /// <summary>
    /// Checked in the order TL, BL, TR, BR, and the first hit wins. On 1000x2000 with CornerSize
    /// 0.2, a touch at (100, 1900) is TopLeft, and one at (500, 1000) is None.
    /// </summary>
    private ScreenCorner GetCorner(Vector2 touchPosition)
    {
        if (touchPosition.x <= vTopLeft.x && touchPosition.y >= vTopLeft.y)
        {
            return ScreenCorner.TopLeft;
        }
        else if (touchPosition.x <= vBottomLeft.x && touchPosition.y <= vBottomLeft.y)
        {
            return ScreenCorner.BottomLeft;
        }
        else if (touchPosition.x >= vTopRight.x && touchPosition.y >= vTopRight.y)
        {
            return ScreenCorner.TopRight;
        }
        else if (touchPosition.x >= vBottomRight.x && touchPosition.y <= vBottomRight.y)
        {
            return ScreenCorner.BottomRight;
        }

        return ScreenCorner.None;
    }

    private void AddToInputSequence(ScreenCorner corner)
    {
        if (PMLogger.DEBUG && corner != ScreenCorner.None)
            PMLogger.Log("AddToInputSequence: " + corner, PMLogLevel.LOW, this);

        switch (corner)
        {
            case ScreenCorner.TopLeft:
                inputSequence.Add(TopLeft);
                break;
            case ScreenCorner.BottomLeft:
                inputSequence.Add(BottomLeft);
                break;
            case ScreenCorner.TopRight:
                inputSequence.Add(TopRight);
                break;
            case ScreenCorner.BottomRight:
                inputSequence.Add(BottomRight);
                break;
        }
    }

    private void ResetTracking()
    {
        inputSequence.Clear();
        lastCorner = ScreenCorner.None;
    }

    private void CheckSequence()
    {
        // An empty target list disables unlocking entirely. A successful match toggles between
        // showing and hiding.
        if (sequenceArray.Count <= 0) return;

        if (CheckInputSequence())
        {
            if (hidden == true)
                ShowTesterGUI();
            else
                HideAllTesterGUI();
        }
    }

    private void ShowScreen(DisplayScreen nextScreenToShow)
    {
        HideAllScreens();

        displayScreen = nextScreenToShow;

        ShowScreen();
    }

    /// <summary>
    /// Handler for configEditorGUI's CampaignDownloadedEvent. It shows xmlGUI directly, because
    /// ShowScreen() has no Campaign case and would fall back to the config editor.
    /// </summary>
    void ShowDownloadedCampaign(string name, string url, Dictionary<string, string> dict)
    {
        HideAllScreens();
        displayScreen = DisplayScreen.Campaign;
        xmlGUI.Show(dict, name, url);
    }

    private void DisplaySwitchScreenButtons()
    {
        // Each screen offers buttons for the other two. Campaign falls to the default branch,
        // which offers the config editor and the plist.
        switch (displayScreen)
        {
            case DisplayScreen.ConfigEditor:
                {
                    if (GUI.Button(buttonArranger.NextButton(), "Show Providers", buttonStyle)) ShowScreen(DisplayScreen.ProvidersList);
                    if (GUI.Button(buttonArranger.NextButton(), "Show Plist", buttonStyle)) ShowScreen(DisplayScreen.Plist);
                }
                break;
            case DisplayScreen.ProvidersList:
                {
                    if (GUI.Button(buttonArranger.NextButton(), "Show Config Editor", buttonStyle)) ShowScreen(DisplayScreen.ConfigEditor);
                    if (GUI.Button(buttonArranger.NextButton(), "Show Plist", buttonStyle)) ShowScreen(DisplayScreen.Plist);
                }
                break;
            case DisplayScreen.Plist:
                {
                    if (GUI.Button(buttonArranger.NextButton(), "Show Config Editor", buttonStyle)) ShowScreen(DisplayScreen.ConfigEditor);
                    if (GUI.Button(buttonArranger.NextButton(), "Show Providers", buttonStyle)) ShowScreen(DisplayScreen.ProvidersList);
                }
                break;
            default:
                {
                    if (GUI.Button(buttonArranger.NextButton(), "Show Config Editor", buttonStyle)) ShowScreen(DisplayScreen.ConfigEditor);
                    if (GUI.Button(buttonArranger.NextButton(), "Show Plist", buttonStyle)) ShowScreen(DisplayScreen.Plist);
                }
                break;
        }
    }

    private void ShowScreen()
    {
        // Guards against calls before the panel components exist.
        if (!initialized)
        {
            PMLogger.LogWarning("Not initialized!", this);
            return;
        }
        switch (displayScreen)
        {
            case DisplayScreen.ConfigEditor:
                configEditorGUI.ShowConfigEditorGUI(TestConfigSuffix, 0.15f);
                break;
            case DisplayScreen.ProvidersList:
                providersGUI.ShowProvidersGUI();
                break;
            case DisplayScreen.Plist:
                plistGUI.Show();
                break;
            default:
                configEditorGUI.ShowConfigEditorGUI(TestConfigSuffix, 0.15f);
                break;
        }
    }

    private void HideAllTesterGUI()
    {
        if (PMLogger.DEBUG) PMLogger.Log("HideAllTesterGUI", this);

        // Hiding also moves the debug button back, re-enables platform touches and, if the FPS
        // display is shown, resets its minimum.
        hidden = true;
        HideAllScreens();
        ChangeDebugButtonPosition(false);
        PlatformPluginManager.EnableTouchesforPMTesterGUI();

        if (PMFPS.IsFpsShown)
            PMFPS.ResetMinimumFPS(1.5f, 3);
    }

    private void HideAllScreens()
    {
        // The panel fields are null before Initialize, so nothing is hidden then.
        if (!initialized) return;

        if (PMLogger.DEBUG) PMLogger.Log("HideAllScreens", PMLogLevel.LOW, this);

        configEditorGUI.HideConfigEditorGUI();
        providersGUI.HideProvidersGUI();
        plistGUI.Hide();
        xmlGUI.Hide();
    }


    private void QuitGame()
    {
        if (PMLogger.DEBUG) PMLogger.Log("QuitGame", PMLogLevel.LOW, this);
        StartCoroutine(DelayedQuit());
    }

    private IEnumerator DelayedQuit()
    {
        // Quits only after the current frame has finished rendering.
        yield return new WaitForEndOfFrame();
        Application.Quit();
    }

    /*
     * INPUT
     */

    private bool CheckInputSequence()
    {
        // With too few entries nothing changes. Otherwise the oldest entries are dropped so only
        // the last N remain, then they are compared in order. For target TL, BR, the input TL, TR,
        // TL, BR is trimmed to TL, BR and matches. On a mismatch the trimmed list is kept, so the
        // next corner shifts the window.
        if (inputSequence.Count < sequenceArray.Count)
        {
            return false;
        }

        while (inputSequence.Count > sequenceArray.Count)
        {
            inputSequence.RemoveAt(0);
        }

        for (int i = 0; i < sequenceArray.Count; i++)
        {
            if (inputSequence[i].CompareTo(sequenceArray[i]) != 0)
            {
                return false;
            }
        }

        ResetTracking();
        return true;
    }

    private string CheckSemicolonAtSequenceEnd(string seq)
    {
        // A null sequence returns ";", which then matches nothing and is reported as empty in
        // Start.
        if (seq != null && seq.EndsWith(";")) return seq;
        return seq + ";";
    }

    private string ConvertSequence(string sequence)
    {
        bool isConverted = false;
        // Replacements run in the order UL, DL, DR, UR, so "UL;DR;" becomes "TL;BR;".
        if (sequence.Contains("UL"))
        {
            sequence = sequence.Replace("UL", TopLeft);
            isConverted = true;
        }
        if (sequence.Contains("DL"))
        {
            sequence = sequence.Replace("DL", BottomLeft);
            isConverted = true;
        }
        if (sequence.Contains("DR"))
        {
            sequence = sequence.Replace("DR", BottomRight);
            isConverted = true;
        }
        if (sequence.Contains("UR"))
        {
            sequence = sequence.Replace("UR", TopRight);
            isConverted = true;
        }

        if (isConverted && PMLogger.DEBUG)
            PMLogger.LogWarning("Sequence converted to: " + sequence + " - please use new sequence form.", this);

        return sequence;
    }

    private Rect MakeButtonRect(float posXFactor, float posYFactor, float widthFactor, float heightFactor)
    {
        // Factors are fractions of the screen. On 1000x2000, (0.1, 0.2, 0.5, 0.075) gives
        // Rect(100, 400, 500, 150).
        Rect r = new Rect(Screen.width * posXFactor, Screen.height * posYFactor,
                Screen.width * widthFactor, Screen.height * heightFactor);
        return r;
    }

    void ForceDebug()
    {
        PMLogger.DEBUG = true;

        // The flag is set before the console object is created, so only one console is added. It
        // is parented under this object.
        if (!Console.isInstance)
        {
            Console.isInstance = true;
            GameObject consoleGO = new GameObject("PluginManagerConsole", typeof(Console));
            consoleGO.transform.parent = this.transform;
        }

        ChangeDebugButtonPosition(true);
    }

    void ChangeDebugButtonPosition(bool toRightTop)
    {
        Console.ChangeDebugButtonPosition(toRightTop);
    }

    void ResetInapps()
    {
        // ResetInappsEvent is raised whether or not a provider was found.
        AndroidStoreKitProvider prov = FindObjectOfType<AndroidStoreKitProvider>();
        if (prov != null)
        {
            if (PMLogger.DEBUG) PMLogger.Log("Reset Inapps - Android", this);
            prov.ConsumeAllIAPs();
        }
        else if (PMLogger.DEBUG)
        {
            PMLogger.LogWarning("Can't Reset Inapps. AndroidStoreKitProvider not found!", this);
        }
        OnResetInapps();
    }

    void ClearAllPrefs()
    {

        // Deletes every PlayerPrefs key, not only the tester settings, and then resets the cloud
        // save values.
        PlayerPrefs.DeleteAll();
        PM.CloudSave.ResetValues();
        if (PMLogger.DEBUG) PMLogger.Log("Prefs cleared!", this);
    }
}
