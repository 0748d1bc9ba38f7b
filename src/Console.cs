/*
 * Captures Unity log messages into a bounded list and shows them in an IMGUI window with search,
 * collapse, pause, touch and mail controls. HandleLog stores each message, splitting oversize
 * ones, and raises a flag. Update turns that flag into one rebuild of labelText, which holds only
 * the newest messagesToDisplay entries as rich-text GUIContent. Drawing the labels records each
 * line's cumulative height in linePositionInScroll, and search and auto-scroll use those offsets
 * to jump. Screen rectangles and styles are recomputed when the orientation changes.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using UnityEngine;

/// <summary>
/// Console controller which allow to see logs form device.
/// </summary>
public class Console : MonoBehaviour
{
  
    public static readonly Version version = new Version(2,4,2);

    /// <summary>
    /// Set in Awake. The static entry points RecalculateScreenSize and ChangeDebugButtonPosition do
    /// nothing while it is null.
    /// </summary>
    private static Console Instance;
    public static bool isInstance = false;

    private const Int32 windowMargin = 20;
    /// <summary>
    /// HandleLog drops the oldest entries once the count passes this, so storage and any mailed log
    /// hold at most 800 entries.
    /// </summary>
    private const int msgStorageLimit = 800;
    /// <summary>
    /// Upper bound for messagesToDisplay. ChangeNumberOfLoggedMessages wraps back to 100 once this
    /// is passed.
    /// </summary>
    private const int msgDisplayLimit = 400;
    /// <summary>
    /// HandleLog cuts longer messages into pieces of this many characters. Each piece is stored as
    /// its own entry with the same stack trace and type.
    /// </summary>
    private const int labelCapacityLimit = 8192;
    private const float buttonHeightRatio = 0.065f;
    private const float debugButtonHeightRatio = 0.075f;

    private const string sendDebugButtonText = "Mail text";
    private const string sendDebugButtonRtf = "RTF attachment";
    private const string sendDebugButtonCancel = "Cancel";

    private string logsDirPath;

    private Int32 scrollSpeed = 30;
    /// <summary>
    /// Entry k holds the scroll offset of the top of label k. Entry k+1 is written while label k is
    /// drawn.
    /// </summary>
    private float[] linePositionInScroll;

    private Rect rectDebug;
    private Rect rectDebugTopCenter;
    private Rect rectDebugTopRight;

    private ScreenOrientation orientation;
    private bool isTesterGUIShown;

    /// <summary>
    /// True from SendDebugToMail until FinishSendLogProcess. A popup click that arrives outside
    /// that span is treated as a cancel.
    /// </summary>
    private bool sendLogProcess = false;
    /// <summary>
    /// Stays true while RecalculateScreenCoroutine waits, so Update does not start another
    /// coroutine on every frame of the orientation change.
    /// </summary>
    private bool screenRecalculating = false;

    public struct ConsoleMessage
    {
        public readonly string message;
        public readonly string stackTrace;
        public readonly LogType type;

        public ConsoleMessage(string message, string stackTrace, LogType type)
        {
            this.message = message;
            this.stackTrace = stackTrace;
            this.type = type;
        }
    }

    /// <summary>
    /// Inclusive range of messageStorage covered by labelText. Label i shows storage entry
    /// dispStartIndex + i, and that storage index is the number printed in brackets.
    /// </summary>
    int dispStartIndex = 0;
    int dispEndIndex = 0;
    Vector2 scrollPos;

    bool show = false;
    bool collapse = false;
    bool enableTouch = false;
    bool stylesPrepared = false;
    /// <summary>
    /// Set by HandleLog and AdjustNumberOfMessagesToDisplay and cleared by Update, so a burst of
    /// messages causes at most one rebuild per frame.
    /// </summary>
    bool newMessageReceived = false;
    bool scrollToEndAfterRebuild = false;

    Int32 windowId = 12345;
    private int screenWidth = Screen.width;
    private int screenHeight = Screen.height;

    List<ConsoleMessage> messageStorage = new List<ConsoleMessage>();

    /// <summary>
    /// Number of newest stored messages turned into labels. AdjustNumberOfMessagesToDisplay keeps
    /// labelText this long.
    /// </summary>
    int messagesToDisplay = 200;
    bool continueLogging = true;
    bool intelligentAutoScroll = true;

    Color windowColor = new Color(0.0627451f, 0.19607843f, 0.21176471f);
    Color scrollColor = new Color(0f, 0.5f, 0.5f);
    Color highlightColor = Color.cyan;

    /// <summary>
    /// Label index of the current search hit, or -1 for none. DisplayLogLines highlights it, and
    /// the next Find starts beside it.
    /// </summary>
    int lastFound = -1;
    /// <summary>
    /// Index of the last filled slot in labelText after a rebuild, or -1 when no label was
    /// produced.
    /// </summary>
    int lastLabelIndex = -1;

    int scrollbarWidth;

    float scrollbarWidthRatio = 0.036f;

    int buttonHeight = PMUtils.GetPixelHeight(buttonHeightRatio);

    GUIStyle buttonStyle;
    GUIStyle labelStyle;
    GUIStyle textFieldStyle;
    GUIStyle toggleStyle;
    GUIStyle windowStyle;
    GUIStyle scrollbarStyle;

    Rect windowRect = new Rect(windowMargin, windowMargin, Screen.width - 2 * windowMargin, Screen.height - 2 * windowMargin);

    /// <summary>
    /// Starts with two slots. AdjustNumberOfMessagesToDisplay, called from Start, replaces it with
    /// an array of messagesToDisplay slots.
    /// </summary>
    GUIContent[] labelText = new GUIContent[2]; // Container for showing the debug text
    GUIContent clearLabel = new GUIContent("Clear", "Clear the contents of the console.");
    GUIContent collapseLabel = new GUIContent("Collapse", "Hide repeated messages.");

    private String stringDebug = "DEBUG";
    private String stringClose = "Hide";
    private String stringScrollUp = "Up";
    private String stringScrollDown = "Down";
    private String stringLogLevel = "Log";
    private String stringLogNumber = "Log";
    private String stringPause = "Pause";
    private String stringUnPause = "Unpause";
    private String stringDisableTouch = "Disable Touch";
    private String stringEnableTouch = "Enable Touch";
    private String stringStopLog = "Stop Log";
    private String stringStartLog = "Start Log";
    private String stringMail = "Send Log";
    private String stringFindNext = "Find Next";
    private String stringFindPrevious = "Find Prev";
    private String stringConsoleTitle = "Console";
	/// <summary>
	/// Ensures the DEBUG_LIMIT parameter is read only once, on the first debug frame after
	/// PluginManager reports ready.
	/// </summary>
	private bool haveLimit;

    String findText = "Plugin";

    string pmVersion = "2.60.0";

    private void OnEnable()
    {
        Application.logMessageReceived += HandleLog;
        continueLogging = true;
    }

    private void OnDisable()
    {
        Application.logMessageReceived -= HandleLog;
        continueLogging = false;
    }

    /// <summary>
    /// Runs before Start. isTesterGUIShown is still false here, so the debug button begins in the
    /// top-center rectangle.
    /// </summary>
    void Awake()
    {
        Instance = this; 
        AutoAdjustDebugButton(isTesterGUIShown);
    }

    /// <summary>
    /// Takes the current orientation as the baseline that Update compares against, then sizes the
    /// label arrays.
    /// </summary>
    void Start()
    {
        orientation = Screen.orientation;
        screenWidth = Screen.width;
        screenHeight = Screen.height;

        stringConsoleTitle = "Console v. " + Console.version + ". PM v. " + pmVersion;
        isInstance = true;
        AdjustNumberOfMessagesToDisplay();
    }

    void Update()
    {
        // All per-frame work, including consuming newMessageReceived, happens only while the
        // PMLogger debug flag is on.
        if (PM.Utils.PMLogger.DEBUG)
        {
            if (!haveLimit && PluginManager.IsPluginManagerReady)
            {
                haveLimit = true;
                int limit;
                // A missing or non-numeric parameter leaves messagesToDisplay unchanged. The
                // position array is reallocated either way, one slot longer than
                // messagesToDisplay; a new limit is bounded and labelText resized to it.
                if (int.TryParse(PluginManager.GetLocalParameter("DEBUG_LIMIT"), out limit))
                {
                    messagesToDisplay = limit;
                    AdjustNumberOfMessagesToDisplay();
                }
                linePositionInScroll = new float[messagesToDisplay + 1];
            }
            // A mismatch means the device rotated since the rectangles were last computed.
            if (!this.screenRecalculating && orientation != Screen.orientation)
            {
                RecalculateScreen();
            }
            if (newMessageReceived)
            {
                RebuildGUILogLabels();
                newMessageReceived = false;
            }
        }
    }
    //---------------Public interface--------------------

    public static void RecalculateScreenSize()
    {
        if (Instance != null)
        {
            Instance.RecalculateScreen();
        }
    }

    public static void ChangeDebugButtonPosition(bool isTesterGUIShown)
    {
        if (Instance != null)
        {
            Instance.AutoAdjustDebugButton(isTesterGUIShown);
        }
    }

    //---------------------------------------------------

    void ShowConsole()
    {
        // FinishSendLogProcess calls it after each mail attempt.
        show = true;
    }

    void OnGUI()
    {
        if (!PM.Utils.PMLogger.DEBUG) return;
        if (!stylesPrepared) PrepareStyles();
        if (show)
            windowRect = GUI.Window(windowId, windowRect, ConsoleWindow, stringConsoleTitle, windowStyle);
        else if (GUI.Button(rectDebug, stringDebug, buttonStyle))
            ShowConsole();
    }

    /// <summary>
    /// If the orientation changed while the window was open, the rectangles are refreshed at once.
    /// Touch forwarding is turned back on if the tester had disabled it.
    /// </summary>
    void HideConsole()
    {
        show = false;
        if (orientation != Screen.orientation)
        {
            RecalculateScreenRects();
        }
        if (!enableTouch)
        {
            EnableTouch();
        }
    }

    void RecalculateScreen()
    {
        screenRecalculating = true;
        StartCoroutine(RecalculateScreenCoroutine());
    }

    /// <summary>
    /// Reads the screen only after three end-of-frame points. screenRecalculating stays true until
    /// RecalculateScreenRects clears it.
    /// </summary>
    IEnumerator RecalculateScreenCoroutine()
    {
        WaitForEndOfFrame waitForEndOfFrame = new WaitForEndOfFrame();
        yield return waitForEndOfFrame;
        yield return waitForEndOfFrame;
        yield return waitForEndOfFrame;
        RecalculateScreenRects();
    }

    void RecalculateScreenRects()
    {
        orientation = Screen.orientation;
        screenWidth = Screen.width;
        screenHeight = Screen.height;
        // Clearing this flag asks for styles to be rebuilt, because PrepareStyles sizes fonts and
        // the scrollbar from the screen.
        stylesPrepared = false;

        windowRect = new Rect(windowMargin, windowMargin, screenWidth - 2 * windowMargin, screenHeight - 2 * windowMargin);
        AutoAdjustDebugButton(isTesterGUIShown);

        if (PM.Utils.PMLogger.DEBUG)
        {
            PM.Utils.PMLogger.Log("RecalculateScreenRects - window: " + windowRect + ". Screen: " + screenWidth + "x" + screenHeight + ". Rect debug TR: " + rectDebugTopRight, PM.Utils.PMLogLevel.NORMAL, this);
        }
        screenRecalculating = false;
    }

    /// <summary>
    /// Example on a 1080-pixel-wide screen: the center button starts at x 462.86 and is 154.29
    /// wide, so it is centered (3/7 + 1/14 = 0.5). The right button starts at 896.4 and is 183.6
    /// wide. Both are 7.5% of the screen height tall.
    /// </summary>
    void CalculateDebugRects()
    {
        rectDebugTopCenter = new Rect(0.42857143f * Screen.width, 0, Screen.width / 7f, debugButtonHeightRatio * Screen.height);
        rectDebugTopRight = new Rect(0.83f * Screen.width, 0, 0.17f * Screen.width, debugButtonHeightRatio * Screen.height);
    }

    /// <summary>
    /// Changes the shared skin's scrollbar thumb width and restores it at the end, so other IMGUI
    /// windows keep their thumb. The buttons are laid out before GUI.DragWindow, so they see input
    /// before dragging does.
    /// </summary>
    void ConsoleWindow(int windowID)
    {
        var v = GUI.skin.verticalScrollbarThumb.fixedWidth;
        GUI.skin.verticalScrollbarThumb.fixedWidth = scrollbarWidth;
        scrollPos = GUILayout.BeginScrollView(scrollPos, GUI.skin.horizontalScrollbar, scrollbarStyle);

        DisplayLogLines();

        GUILayout.EndScrollView();

        DisplayBottomSectionGUI();
        GUI.DragWindow();

        GUI.skin.verticalScrollbarThumb.fixedWidth = v;
    }

    /// <summary>
    /// Two horizontal rows. The first holds the clear, search, log level, count and up controls;
    /// the second holds the rest.
    /// </summary>
    private void DisplayBottomSectionGUI()
    {
        GUILayout.BeginVertical();
        GUILayout.BeginHorizontal();
        if (GUILayout.Button(clearLabel, buttonStyle, GUILayout.Height(buttonHeight)))
        {
            ClearConsole();
        }
        if (GUILayout.Button(stringFindPrevious, buttonStyle, GUILayout.Height(buttonHeight)))
        {
            if (messageStorage.Count > 0)
            {
                lastFound = FindPrevious(findText);
                if (lastFound >= 0)
                {
                    ScrollToFoundLine(lastFound);
                }
            }
        }
        // The field is read back on every frame, so an edit takes effect at the next Find press.
        findText = GUILayout.TextField(findText, textFieldStyle, GUILayout.Height(buttonHeight));
        if (GUILayout.Button(stringFindNext, buttonStyle, GUILayout.Height(buttonHeight)))
        {
            if (messageStorage.Count > 0)
            {
                lastFound = FindNext(findText);
                if (lastFound >= 0)
                {
                    ScrollToFoundLine(lastFound);
                }
            }
        }

        if (GUILayout.Button(stringLogLevel + " " + PM.Utils.PMLogger.LogLevel, buttonStyle, GUILayout.Height(buttonHeight)))
        {
            ToggleLogLevel(PM.Utils.PMLogger.LogLevel);
        }
        
        if (GUILayout.Button(stringLogNumber + " " + messagesToDisplay, buttonStyle, GUILayout.Height(buttonHeight)))
        {
            ChangeNumberOfLoggedMessages();
        }

        // RepeatButton reports true on every frame while held, so holding it keeps scrolling.
        if (GUILayout.RepeatButton(stringScrollUp, buttonStyle, GUILayout.Width(0.1f * screenWidth), GUILayout.Height(buttonHeight)))
        {
            ScrollUp(scrollSpeed);
        }
        
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();

        if (GUILayout.Button(stringClose, buttonStyle, GUILayout.Height(buttonHeight)))
        {
            HideConsole();
        }

        var newCollapseVal = GUILayout.Toggle(collapse, collapseLabel, toggleStyle, GUILayout.Height(buttonHeight));
        if (collapse != newCollapseVal)
        {
            collapse = newCollapseVal;
            RebuildGUILogLabels();
        }

        // At time scale 1 only Pause is drawn. At 0, short-circuiting skips Pause and draws
        // Unpause. At 0.5, if Pause is not clicked, the else branch also draws Unpause, so both
        // appear.
        if (Time.timeScale > 0 && GUILayout.Button(stringPause, buttonStyle, GUILayout.Height(buttonHeight)))
        {
            Time.timeScale = 0;
        }
        else if (Time.timeScale < 1 && GUILayout.Button(stringUnPause, buttonStyle, GUILayout.Height(buttonHeight)))
        {
            Time.timeScale = 1;
        }

        if (enableTouch)
        {
            if (GUILayout.Button(stringDisableTouch, buttonStyle, GUILayout.Height(buttonHeight)))
            {
                DisableTouch();
            }
        }
        else if (!enableTouch)
        {
            if (GUILayout.Button(stringEnableTouch, buttonStyle, GUILayout.Height(buttonHeight)))
            {
                EnableTouch();
            }
        }

        if (continueLogging)
        {
            if (GUILayout.Button(stringStopLog, buttonStyle, GUILayout.Height(buttonHeight)))
            {
                StopLog();
            }
        }
        else if (!continueLogging)
        {
            if (GUILayout.Button(stringStartLog, buttonStyle, GUILayout.Height(buttonHeight)))
            {
                StartLog();
            }
        }

        if (GUILayout.Button(stringMail, buttonStyle, GUILayout.Height(buttonHeight)))
        {
            SendDebugToMail();
        }

        if (GUILayout.RepeatButton(stringScrollDown, buttonStyle, GUILayout.Width(0.1f * screenWidth), GUILayout.Height(buttonHeight)))
        {
            ScrollDown(scrollSpeed);
        }

        GUILayout.EndHorizontal();
        GUILayout.EndVertical();
    }

    void HandleLog(string message, string stackTrace, LogType type)
    {
        if (PM.Utils.PMLogger.DEBUG)
        {
            // The decision is taken before the new lines are added, from where the user is
            // scrolled right now.
            if (intelligentAutoScroll)
            {
                scrollToEndAfterRebuild = IsNearEnd();
            }
            ConsoleMessage consoleMessage;
            // Example: a 20000-character message is stored as pieces of 8192 and 8192 characters,
            // then a final entry of 3616.
            if (message.Length > labelCapacityLimit)
            {
                while (message.Length > labelCapacityLimit)
                {
                    var piece = message.Substring(0, labelCapacityLimit);
                    message = message.Substring(labelCapacityLimit);
                    consoleMessage = new ConsoleMessage(piece, stackTrace, type);
                    messageStorage.Add(consoleMessage);
                }
            }
            consoleMessage = new ConsoleMessage(message, stackTrace, type);
            messageStorage.Add(consoleMessage);
            while (messageStorage.Count > msgStorageLimit)
            {
                // Trimming from the front shifts every stored index down, so the bracketed numbers
                // of the same message change after a trim.
                messageStorage.RemoveAt(0);
            }
            newMessageReceived = true;
        }
    }

    /// <summary>
    /// Example with 800 stored messages and 200 to display: start 600 and end 799, labels numbered
    /// [600] to [799]. Labels are packed from slot 0, so this relies on labelText having at least
    /// messagesToDisplay slots.
    /// </summary>
    void RebuildGUILogLabels()
    {
        if (messageStorage.Count <= messagesToDisplay)
        {
            dispStartIndex = 0;
            dispEndIndex = messageStorage.Count - 1;
        }
        else
        {
            dispStartIndex = messageStorage.Count - messagesToDisplay;
            dispEndIndex = messageStorage.Count - 1;
        }
        lastLabelIndex = 0;
        for (int i = 0; i + dispStartIndex <= dispEndIndex; i++)
        {
            var cm = messageStorage[dispStartIndex + i];
            // Collapse compares each message with the stored message just before it, not with the
            // last one shown. Only runs of identical consecutive messages shrink to one line.
            if (collapse && i > 0)
            {
                var previousMessage = messageStorage[dispStartIndex + i - 1].message;
                if (previousMessage == cm.message)
                {
                    continue;
                }
            }

            var msgType = cm.type;
            string msgText;
            switch (msgType)
            {
                case LogType.Error:
                case LogType.Exception:
                    {
                        msgText = "<color=red><b>[" + (dispStartIndex + i) + "] " + cm.message + "</b></color>";
                        break;
                    }
                case LogType.Warning:
                    {
                        msgText = "<color=yellow>[" + (dispStartIndex + i) + "] " + cm.message + "</color>";
                        break;
                    }
                default:
                    {
                        msgText = "[" + (dispStartIndex + i) + "] " + cm.message;
                        break;
                    }
            }

            labelText[lastLabelIndex++] = new GUIContent(msgText);
        }
        // Turns the post-increment count into the index of the last filled slot; an empty range
        // gives -1.
        lastLabelIndex--;
        if (scrollToEndAfterRebuild)
        {
            ScrollToEnd();
            scrollToEndAfterRebuild = false;
        }
        // Nulling rest of label array
        for (int i = lastLabelIndex+1; i < labelText.Length; i++)
        {
            labelText[i] = null;
        }
    }

    /// <summary>
    /// The chosen rectangle is kept in rectDebug, and the flag is remembered so later screen
    /// recalculations choose the same corner.
    /// </summary>
    void AutoAdjustDebugButton(bool isTesterGUIShown)
    {
        this.isTesterGUIShown = isTesterGUIShown;

        CalculateDebugRects();

        if (isTesterGUIShown)
        {
            rectDebug = rectDebugTopRight;
        }
        else
        {
            rectDebug = rectDebugTopCenter;
        }
    }

    #region Sending debug to mail

    /// <summary>
    /// The console is hidden before the popup and the popup event is subscribed before showing it.
    /// If showing the popup throws, the plain-text path runs directly.
    /// </summary>
    void SendDebugToMail()
    {
        string[] buttons = new string[] { sendDebugButtonText, sendDebugButtonRtf };
        HideConsole();
        sendLogProcess = true;
        PluginManager.PopupButtonClickEvent += SendDebugButtonClicked;
        try
        {
            PluginManager.ShowPopup("Send debug to mail", "Choose method", buttons);
        }
        catch (Exception ex)
        {
            PM.Utils.PMLogger.LogWarning("CAN'T SHOW POPUP! Sending text. Exception: " + ex, this);
            SendDebugButtonClicked(sendDebugButtonText);
        }
    }

    /// <summary>
    /// Every path ends in FinishSendLogProcess, which unsubscribes the popup handler, so later
    /// popups do not start another mail.
    /// </summary>
    void SendDebugButtonClicked(string button)
    {
        if (!sendLogProcess || string.IsNullOrEmpty(button) || sendDebugButtonCancel.Equals(button))
        {
            FinishSendLogProcess();
            return;
        }
        string emailAddress = "debug.logs@mail.example";
        var fileName = "PMDebugLog_" + PM.Utils.PMNativeUtils.GetBundleIdentifier();
        // The subject is the file name without its .rtf extension, plus the plugin manager
        // version.
        var emailSubject = fileName + " - PM v. " + pmVersion;
        fileName += ".rtf";
        if (button == sendDebugButtonText)
        {
            SendDebugInText(emailSubject, emailAddress, messageStorage);
        }
        else if (button == sendDebugButtonRtf)
        {
            try
            {
                SendDebugInAttachment(emailSubject, emailAddress, fileName, messageStorage);
            }
            catch (Exception exc)
            {
                PM.Utils.PMLogger.LogWarning("CAN'T SEND ATTACHMENT! Sending text. Exception: " + exc);
                SendDebugInText(emailSubject, emailAddress, messageStorage);
            }
        }
        else
        {
            if (PM.Utils.PMLogger.DEBUG)
            {
                PM.Utils.PMLogger.Log("Button " + button + " is UNKNOWN!", this);
            }
        }
        FinishSendLogProcess();
    }

    void ShowSendingInfo(string emailAddress)
    {
        if (PM.Utils.PMLogger.DEBUG)
        {
            PM.Utils.PMLogger.Log("Sending: " + messageStorage.Count + " messages to " + emailAddress + ". Console v. " + Console.version + ". PM v. " + pmVersion, PM.Utils.PMLogLevel.HIGH, this);
        }
    }

    void FinishSendLogProcess()
    {
        sendLogProcess = false;
        PluginManager.PopupButtonClickEvent -= SendDebugButtonClicked;
        ShowConsole();
    }

    /// <summary>
    /// Lines are numbered by storage index, which matches the bracketed numbers in the console. The
    /// whole stored list is sent, not only the displayed part.
    /// </summary>
    void SendDebugInText(String subject, String emailAddress, List<ConsoleMessage> fullLog)
    {
        ShowSendingInfo(emailAddress);
        var logText = new StringBuilder(subject + ". Console v. " + Console.version);
        logText.AppendLine();
        logText.AppendLine("Debug has: " + messageStorage.Count + " messages. Time created: " + DateTime.Now);
        logText.AppendLine();
        logText.AppendLine();
        for (int i = 0; i < fullLog.Count; i++)
        {
            logText.AppendLine("[" + i + "] " + fullLog[i].message);
        }
        PluginManager.ShowMailComposer(emailAddress, subject, logText.ToString(), false);
    }

    /// <summary>
    /// Ensures the temporary cache log directory exists and writes the RTF through PMRTFTool. The
    /// composer still opens with the path even when the file is found missing afterwards.
    /// </summary>
    void SendDebugInAttachment(String subject, String emailAddress, string fileName, List<ConsoleMessage> fullLog)
    {
        ShowSendingInfo(emailAddress);
        logsDirPath = PMUtils.TemporaryCachePath + PMUtils.DirSeparator + "PMLogs" + PMUtils.DirSeparator;

        var filePath = System.IO.Path.Combine(logsDirPath, fileName);
        var comment = "Debug has: " + messageStorage.Count + " messages. Time created: " + DateTime.Now;
        if (PM.Utils.PMLogger.DEBUG)
        {
            PM.Utils.PMLogger.Log("SendDebugInAttachment: " + filePath, PM.Utils.PMLogLevel.LOW, this);
        }
        if (!System.IO.Directory.Exists(logsDirPath))
        {
            System.IO.Directory.CreateDirectory(logsDirPath);
        }
        PMRTFTool.SaveLogToRTF(logsDirPath, fileName, fullLog, subject + ". Console v. " + Console.version, comment);
        if (!System.IO.File.Exists(filePath))
        {
            PM.Utils.PMLogger.LogWarning("FILE DOESN'T EXIST! " + filePath, this);
        }
        PluginManager.ShowMailComposerWithAttachment(filePath, "text/plain", fileName, emailAddress, subject, comment + "\nFile: '" + fileName + "' - is in attachment.", false);
    }

    #endregion//----------Sending debug to mail-----------

    #region Find next/previous
    /// <summary>
    /// Starts one past the previous hit. Both query and label text are upper-cased, so matching
    /// ignores case. Labels include the bracketed number and color tags, so those characters can
    /// match too.
    /// </summary>
    int FindNext(String text)
    {
        if (String.IsNullOrEmpty(text))
        {
            return -1;
        }
        var searchIndex = lastFound + 1;

        text = text.ToUpper();

        return FindNextMatchingEntry(text, searchIndex);
    }

    int FindPrevious(String text)
    {
        if (String.IsNullOrEmpty(text))
        {
            return -1;
        }
        var searchIndex = lastFound - 1;

        text = text.ToUpper();

        return FindPreviousMatchingEntry(text, searchIndex);
    }

    /// <summary>
    /// Scans forward until the first null slot or the end. On failure from a nonzero start it
    /// retries once from 0; a failure from 0 returns -1 and resets lastFound. Example: hit only at
    /// 3, lastFound 7 with labels 0 to 9: scans 8 and 9, fails, then finds 3.
    /// </summary>
    int FindNextMatchingEntry(string text, int searchIndex)
    {
        int index = searchIndex;
        bool isFound = false;
        try
        {
            for (; index < labelText.Length && index < messageStorage.Count; index++)
            {
                if (labelText[index] != null)
                {
                    if (labelText[index].text.ToUpper().Contains(text))
                    {
                        isFound = true;
                        break;
                    }
                }
                else
                {
                    break;
                }
            }
        }
        catch (Exception exc)
        {
            PM.Utils.PMLogger.LogWarning("Exception: " + exc, this);
            PM.Utils.PMLogger.LogWarning("Index: " + index + ", labelText.Length: " + labelText.Length + ", obj: " + labelText[index], this);
        }
        if (!isFound)
        {
            // Trying to search from beginning
            index = -1;
            lastFound = -1;
            if (searchIndex > 0)
            {
                return FindNextMatchingEntry(text, 0);
            }
        }
        return index;
    }

    /// <summary>
    /// Scans downward to 0, skipping null slots. On failure it retries from the last slot of
    /// labelText. Example: with lastFound -1, the start is -2 and the loop does not run, so the
    /// retry from the top finds the newest match.
    /// </summary>
    int FindPreviousMatchingEntry(string text, int searchIndex)
    {
        if (searchIndex > messageStorage.Count)
        {
            searchIndex = messageStorage.Count - 1;
        }
        int index = searchIndex;
        bool isFound = false;
        try
        {
            for (; index >= 0; index--)
            {
                if (labelText[index] != null && labelText[index].text.ToUpper().Contains(text))
                {
                    isFound = true;
                    break;
                }
            }
        }
        catch (Exception exc)
        {
            PM.Utils.PMLogger.LogWarning("Exception: " + exc, this);
            PM.Utils.PMLogger.LogWarning("Index: " + index + ", labelText.Length: " + labelText.Length + ", obj: " + labelText[index], this);
        }
        if (!isFound)
        {
            // Trying to search from end
            if (searchIndex < labelText.Length - 1 && searchIndex < messageStorage.Count - 1)
            {
                return FindPreviousMatchingEntry(text, labelText.Length - 1);
            }
        }
        return index;
    }
    #endregion

    /// <summary>
    /// Stops at the first null slot, which RebuildGUILogLabels places after the last label. The
    /// collapse check compares labels from their sixth character onward (a shorter label as empty).
    /// </summary>
    void DisplayLogLines()
    {
        linePositionInScroll[0] = 0;
        for (int i = 0; i < labelText.Length; i++)
        {
            if (labelText[i] == null)
            {
                break;
            }
            else
            {
                if (!collapse || i <= 0 || labelText[i].text.PadRight(5).Substring(5) != labelText[i - 1].text.PadRight(5).Substring(5))
                {
                    if (i == lastFound)
                    {
                        GUI.contentColor = highlightColor;
                        var text = labelText[i].text;
                        var index = text.ToUpper().IndexOf(findText.ToUpper());
                        if (index >= 0)
                        {
                            // The closing tags are inserted first, so the earlier index is still
                            // valid when the opening tags go in.
                            text = text.Insert(index + findText.Length, "</color></b>");
                            text = text.Insert(index, "<b><color=yellow>");
                        }
                        DisplayLogLine(text, i);
                        GUI.contentColor = Color.white;
                    }
                    else
                    {
                        DisplayLogLine(i);
                    }
                }
            }
        }
    }

    void DisplayLogLine(String message, int lineIndex)
    {
        var content = new GUIContent(message);
        GUILayout.Label(content, labelStyle);
        SaveLinePosition(content, lineIndex);
    }

    void DisplayLogLine(int lineIndex)
    {
        GUILayout.Label(labelText[lineIndex], labelStyle);
        SaveLinePosition(labelText[lineIndex], lineIndex);
    }

    /// <summary>
    /// Heights are measured at the window's width. Example: labels 20 and 30 pixels tall give
    /// offsets 0, 24 and 58, counting 4 pixels of spacing per line.
    /// </summary>
    void SaveLinePosition(GUIContent content, int lineIndex)
    {
        var labelHeight = labelStyle.CalcHeight(content, screenWidth - 2 * windowMargin);
        if (lineIndex + 1 < linePositionInScroll.Length)
        {
            linePositionInScroll[lineIndex + 1] = linePositionInScroll[lineIndex] + labelHeight + 4;
        }
    }

    void ScrollUp(int amount)
    {
        if (scrollPos.y > 0)
            scrollPos.y -= amount;
    }

    void ScrollDown(int amount)
    {
        scrollPos.y += amount;
    }

    /// <summary>
    /// Uses float.MaxValue, which is beyond any content height.
    /// </summary>
    void ScrollToEnd()
    {
        scrollPos.y = float.MaxValue;
    }
    void ScrollToFoundLine(int index)
    {
        scrollPos.y = linePositionInScroll[index];
    }

    /// <summary>
    /// Examples: a weak device asking for 400 gets 200; a good device asking for 500 gets 400, and
    /// one asking for 50 gets 100. A weak device asking for 150 keeps 150. Arrays are replaced only
    /// when the length differs, which also drops the search hit, and the flag makes the next debug
    /// Update rebuild the labels.
    /// </summary>
    private void AdjustNumberOfMessagesToDisplay()
    {
        if (!PluginManager.IsGoodDevice(false) && messagesToDisplay > 200)
        {
            messagesToDisplay = 200;
            if (PM.Utils.PMLogger.DEBUG)
            {
                PM.Utils.PMLogger.Log("Decrease messages displayed to " + messagesToDisplay + " to increase performance.", this);
            }
        }
        else
        {
            if (messagesToDisplay > msgDisplayLimit)
            {
                messagesToDisplay = msgDisplayLimit;
            }
            else if (messagesToDisplay < 100)
            {
                messagesToDisplay = 100;
            }
        }
        if (PM.Utils.PMLogger.DEBUG)
        {
            PM.Utils.PMLogger.Log("Messages displayed set: " + messagesToDisplay, this);
        }

        // Checked before the arrays may be replaced, while the old positions still describe what
        // is on screen.
        if (intelligentAutoScroll && IsNearEnd())
        {
            scrollToEndAfterRebuild = true;
        }
        if ((labelText == null) || (messagesToDisplay != (labelText.Length)))
        {
            labelText = new GUIContent[messagesToDisplay];
            linePositionInScroll = new float[messagesToDisplay];
            lastFound = -1;
        }

        newMessageReceived = true;
    }

    /// <summary>
    /// The scroll step is twice the button height. In portrait the scrollbar width is doubled. The
    /// scrollbar background is a one-pixel texture in scrollColor.
    /// </summary>
    void PrepareStyles()
    {
        var fontSize = PMDeviceInfo.GetFontSizeForGUI();

        buttonHeight = PMUtils.GetPixelHeight(buttonHeightRatio);
        scrollSpeed = 2 * buttonHeight;
        buttonStyle = PMUtils.CreateStyle(GUI.skin.button, fontSize);
        buttonStyle.wordWrap = true;

        textFieldStyle = PMUtils.CreateStyle(GUI.skin.textField, fontSize);
        textFieldStyle.wordWrap = true;

        labelStyle = PMUtils.CreateStyle(GUI.skin.label, fontSize);

        toggleStyle = PMUtils.CreateStyle(GUI.skin.toggle, fontSize);
        toggleStyle.wordWrap = true;

        windowStyle = PMUtils.CreateStyle(GUI.skin.window, windowColor, 0.85f, Color.white, fontSize);

        scrollbarStyle = new GUIStyle(GUI.skin.verticalScrollbar);
        scrollbarWidth = PMUtils.GetPixelWidth(scrollbarWidthRatio);
        if (Screen.width < Screen.height)
        {
            scrollbarWidth *= 2;
        }

        scrollbarStyle.fixedWidth = scrollbarWidth;
        scrollbarStyle.normal.background = PMUtils.CreateColorTexture(1, 1, scrollColor);

        stylesPrepared = true;
    }

    /// <summary>
    /// Cycles 100, 200, 300, 400, then back to 100, because 500 exceeds msgDisplayLimit.
    /// </summary>
    void ChangeNumberOfLoggedMessages()
    {
        messagesToDisplay += 100;
        if (messagesToDisplay > msgDisplayLimit)
        {
            messagesToDisplay = 100;
        }
        AdjustNumberOfMessagesToDisplay();
    }

    /// <summary>
    /// Empties storage and every label slot. Recorded line positions are left as they were.
    /// </summary>
    void ClearConsole()
    {
        messageStorage.Clear();
        for (int i = 0; i < labelText.Length; i++)
        {
            labelText[i] = null;
        }
    }

    /// <summary>
    /// True when the offset lies within one visible page of the top of the last label. The page is
    /// the window height minus two button rows. Example: window 1000, buttons 50, last label at
    /// 5000: true once the scroll offset passes 4100.
    /// </summary>
    private bool IsNearEnd()
    {
        return 0 <= lastLabelIndex && lastLabelIndex < (linePositionInScroll.Length)
            && scrollPos.y > linePositionInScroll[lastLabelIndex]  - (windowRect.height - 2 * buttonHeight)
            && linePositionInScroll[lastLabelIndex] > 0;
    }

    void EnableTouch()
    {
        if (PM.Utils.PMLogger.DEBUG)
        {
            PM.Utils.PMLogger.Log("Enabling touch", this);
        }
        PlatformPluginManager.EnableTouchesforPMTesterGUI();
        enableTouch = true;
    }

    void DisableTouch()
    {
        if (PM.Utils.PMLogger.DEBUG)
        {
            PM.Utils.PMLogger.Log("Disabling touch", this);
        }
        PlatformPluginManager.DisableTouchesforPMTesterGUI();
        enableTouch = false;
    }

    /// <summary>
    /// Steps to the next PMLogLevel and wraps from HIGHEST back to LOW. The change is logged at
    /// HIGHEST level.
    /// </summary>
    void ToggleLogLevel(PM.Utils.PMLogLevel level)
    {
        if (level >= PM.Utils.PMLogLevel.HIGHEST)
        {
            PM.Utils.PMLogger.LogLevel = PM.Utils.PMLogLevel.LOW;
        }
        else
        {
            PM.Utils.PMLogger.LogLevel = (PM.Utils.PMLogLevel)((int)level + 1);
        }
        PM.Utils.PMLogger.Log("Log Level set to: " + PM.Utils.PMLogger.LogLevel, PM.Utils.PMLogLevel.HIGHEST, this);
    }

    /// <summary>
    /// Mirrors OnEnable; StopLog mirrors OnDisable. While stopped, HandleLog receives nothing and
    /// the stored log stays frozen.
    /// </summary>
    void StartLog()
    {
        Application.logMessageReceived += HandleLog;
        continueLogging = true;
    }

    void StopLog()
    {
        Application.logMessageReceived -= HandleLog;
        continueLogging = false;
    }
}
