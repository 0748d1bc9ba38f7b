/*
 * An abstract MonoBehaviour that places a counter box at one of nine screen anchors and keeps a
 * touch area over it. Awake runs Initialize once, which adds a touch component whose touch-up
 * calls the subclass's Reset, records orientation and screen size, and hooks UpdateParameters to
 * configuration changes. While the counter is shown, Update watches for an orientation or
 * resolution change and starts a coroutine that re-reads the screen, then recomputes the
 * rectangle, the GUI style and the touch area. The recalculatingScreen flag stops Update from
 * starting another pass while one is pending. Subclasses supply Reset and UpdateParameters, and
 * can turn a remote string into a position with GetDisplayPosition.
 */
using System.Collections;
using System.Collections.Generic;
using PM.Utils;
using UnityEngine;

public abstract class PMCounter : MonoBehaviour
{
    /// <summary>
    /// Number of text lines; the box height is the GUI font size times this count plus one.
    /// </summary>
    protected int displayLinesCount = 4;

    protected DisplayPositionEnum displayPosition = DisplayPositionEnum.BottomLeft;

    protected string displayString;
    protected bool show;

    private Vector2 screenSize = Vector2.zero;

    protected bool recalculatingScreen;

    protected ScreenOrientation orientation;

    /// <summary>
    /// Box width as a fraction of screen width, so 0.2 on a 1080-wide screen gives 216 pixels.
    /// </summary>
    protected float counterWidthRatio = 0.2f;
    /// <summary>
    /// Pixel height divided by screen height, which SetDisplayOffset needs to place the middle and
    /// bottom anchors.
    /// </summary>
    private float counterHeightRatio;
    private float counterPixelHeight;
    private float counterOpacity = 0.8f;

    private Color counterColor = new Color(0.0f, 0.5f, 0.5f);

    protected Rect backgroundRect;
    protected GUIStyle counterStyle;

    /// <summary>
    /// Top-left corner of the box as fractions of the screen size, written by SetDisplayOffset.
    /// </summary>
    private Vector2 offset;

    private PMTouchArea touchArea;

    public bool IsInitialized { get; private set; }

    protected virtual void Awake()
    {
        // Initialize may already have run, and running it twice would add a second touch component
        // and subscribe twice.
        if (!IsInitialized)
        {
            Initialize();
        }
    }

    protected virtual void Update()
    {
        if (!show)
        {
            return;
        }
        if (recalculatingScreen)
        {
            return;
        }
        // A recalculation starts only when the orientation or resolution differs from the values
        // recorded on the last pass.
        if (orientation != Screen.orientation || IsScreenSizeChanged())
        {
            RecalculateScreen();
        }
    }

    private void OnDisable()
    {
        // Unity stops running coroutines on disable, so a pending recalculation is released here
        // and Update starts it again once the object is active.
        recalculatingScreen = false;
    }

    protected virtual void Initialize()
    {
        touchArea = gameObject.AddComponent<PMTouchArea>();
        touchArea.AreaTouchUpEvent += Reset;

        orientation = Screen.orientation;
        GetScreenSize();

        if (PluginManager.IsPluginManagerReady)
        {
            UpdateParameters();
        }

        PlatformPluginManager.ConfigurationWasChangedEvent += UpdateParameters;

        SetCounterStyle();

        IsInitialized = true;
    }

    public abstract void Reset();

    protected virtual void Show()
    {
        Debug.LogWarning("CAN'T SHOW " + name + " - OnGUI disabled!!! Add define: PM_USE_ON_GUI");
    }

    protected void Hide()
    {
        show = false;

        if (touchArea != null)
        {
            touchArea.Disable();
        }
    }

    protected abstract void UpdateParameters();

    protected void RecalculateScreen()
    {
        // Unity cannot start a coroutine on an inactive object, so no recalculation starts until
        // the object is active again.
        if (!gameObject.activeSelf || !gameObject.activeInHierarchy)
        {
            return;
        }
        StartCoroutine(RecalculateScreenCoroutine());
    }

    protected bool IsScreenSizeChanged()
    {
        return (screenSize.x != Screen.width || screenSize.y != Screen.height);
    }

    private IEnumerator RecalculateScreenCoroutine()
    {
        // Set before the first yield, so Update skips further checks until this pass ends.
        recalculatingScreen = true;

        // Screen values are read only after two frame ends have passed since the change was
        // detected.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        orientation = Screen.orientation;
        GetScreenSize();

        RecalculateCounterPosition();

        SetCounterStyle();

        SetAreaToMonitor();

        recalculatingScreen = false;
    }

    private void GetScreenSize()
    {
        screenSize.x = Screen.width;
        screenSize.y = Screen.height;
        if (PMLogger.DEBUG)
        {
            PMLogger.Log("GetScreenSize: " + screenSize.x + ", " + screenSize.y, PMLogLevel.NORMAL, this);
        }
    }

    protected void RecalculateCounterPosition()
    {
        // With a font size of 20 and 4 lines this gives 100 pixels, which on a 1920-high screen is
        // a ratio of about 0.052.
        counterPixelHeight = PMDeviceInfo.GetFontSizeForGUI() * (displayLinesCount + 1);
        counterHeightRatio = counterPixelHeight / Screen.height;

        SetDisplayOffset();

        // For BottomLeft on 1080x1920 with those numbers, the box is x 0, y about 1820, width 216
        // and height 100.
        backgroundRect.Set(offset.x * screenSize.x, offset.y * screenSize.y, counterWidthRatio * screenSize.x, counterPixelHeight);
        if (PMLogger.DEBUG)
        {
            PMLogger.Log("Counter rect: " + backgroundRect, PMLogLevel.LOW, this);
        }
    }

    private void SetCounterStyle()
    {
        counterStyle = PMUtils.CreateStyle(counterColor,
            counterOpacity,
            Color.white,
            PMDeviceInfo.GetFontSizeForGUI(),
            TextAnchor.UpperCenter);
    }

    private void SetAreaToMonitor()
    {
        // Uses the live Screen size. The height ratio times Screen.height gives back the pixel
        // height, so the touch area matches backgroundRect.
        touchArea.SetAreaToMonitor(offset.x * Screen.width, 
            offset.y * Screen.height,
            counterWidthRatio * Screen.width,
            counterHeightRatio * Screen.height);
    }

    protected void GetDisplayPosition(string remoteParameterName)
    {
        // The value is upper-cased so matching ignores case, and any string that matches no case
        // selects BottomRight.
        string posString = PluginManager.GetRemoteParameter(remoteParameterName).ToUpper();
        switch (posString)
        {
            case "TLEFT":
                displayPosition = DisplayPositionEnum.TopLeft;
                break;
            case "TCENTER":
                displayPosition = DisplayPositionEnum.TopCenter;
                break;
            case "TRIGHT":
                displayPosition = DisplayPositionEnum.TopRight;
                break;
            case "MLEFT":
                displayPosition = DisplayPositionEnum.MiddleLeft;
                break;
            case "MCENTER":
                displayPosition = DisplayPositionEnum.MiddleCenter;
                break;
            case "MRIGHT":
                displayPosition = DisplayPositionEnum.MiddleRight;
                break;
            case "BLEFT":
                displayPosition = DisplayPositionEnum.BottomLeft;
                break;
            case "BCENTER":
                displayPosition = DisplayPositionEnum.BottomCenter;
                break;
            case "BRIGHT":
                displayPosition = DisplayPositionEnum.BottomRight;
                break;
            default:
                displayPosition = DisplayPositionEnum.BottomRight;
                break;
        }
        if (PMLogger.DEBUG)
        {
            PMLogger.Log(remoteParameterName + " - display position: " + posString + " -> " + displayPosition, this);
        }
    }

    /// <summary>
    /// Centred anchors subtract half the box size from 0.5 and far-edge anchors subtract the whole
    /// size from 1. For example, a width ratio of 0.2 gives x 0.4 for centre and 0.8 for right.
    /// </summary>
    private void SetDisplayOffset()
    {
        switch (displayPosition)
        {
            case DisplayPositionEnum.TopLeft:
                offset.x = 0;
                offset.y = 0;
                break;
            case DisplayPositionEnum.TopCenter:
                offset.x = 0.5f - counterWidthRatio / 2;
                offset.y = 0;
                break;
            case DisplayPositionEnum.TopRight:
                offset.x = 1 - counterWidthRatio;
                offset.y = 0;
                break;
            case DisplayPositionEnum.MiddleLeft:
                offset.x = 0;
                offset.y = 0.5f - counterHeightRatio / 2;
                break;
            case DisplayPositionEnum.MiddleCenter:
                offset.x = 0.5f - counterWidthRatio / 2;
                offset.y = 0.5f - counterHeightRatio / 2;
                break;
            case DisplayPositionEnum.MiddleRight:
                offset.x = 1 - counterWidthRatio;
                offset.y = 0.5f - counterHeightRatio / 2;
                break;
            case DisplayPositionEnum.BottomLeft:
                offset.x = 0;
                offset.y = 1 - counterHeightRatio;
                break;
            case DisplayPositionEnum.BottomCenter:
                offset.x = 0.5f - counterWidthRatio / 2;
                offset.y = 1 - counterHeightRatio;
                break;
            case DisplayPositionEnum.BottomRight:
                offset.x = 1 - counterWidthRatio;
                offset.y = 1 - counterHeightRatio;
                break;
            default:
                offset.x = 0;
                offset.y = 0;
                break;
        }
        // The touch area follows every offset change, so touches always land on the current box
        // position.
        SetAreaToMonitor();
    }
}
