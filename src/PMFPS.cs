using System.Globalization;
using PM.Utils;
using UnityEngine;

/// <summary>
/// On-screen FPS counter: current, minimum, maximum and average frames per second, measured over
/// periods of PM_FPS_FRQ seconds (0.5 by default). PM_SHOW_FPS switches it on, PM_FPS_POS places
/// it, and a tap on the box starts the figures over.
/// </summary>
public class PMFPS : PMCounter
{
    private static PMFPS instance;

    public static bool IsFpsShown
    {
        get { return instance != null && instance.show; }
    }

    private float frequency = 0.5f;

    private float periodStart;
    private int periodFrames;

    private float fps;
    private float minFps;
    private float maxFps;
    private float fpsSum;
    private int periods;

    // The minimum ignores periods until this time and this many more periods have passed.
    private float minimumFrom;
    private int periodsToSkip;

    protected override void Awake()
    {
        instance = this;
        Reset();
        base.Awake();
    }

    /// <summary>
    /// Forgets the minimum and leaves it alone for the next seconds and periods, so a drop caused
    /// by something the tester did (opening the tester GUI) does not stay on screen.
    /// </summary>
    public static void ResetMinimumFPS(float seconds, int skippedPeriods)
    {
        if (instance == null)
        {
            return;
        }
        instance.minFps = 0;
        instance.minimumFrom = Time.realtimeSinceStartup + seconds;
        instance.periodsToSkip = skippedPeriods;
    }

    public override void Reset()
    {
        periodStart = Time.realtimeSinceStartup;
        periodFrames = 0;
        fps = minFps = maxFps = fpsSum = 0;
        periods = 0;
        periodsToSkip = 0;
        minimumFrom = 0;
        displayString = string.Empty;
    }

    protected override void Update()
    {
        base.Update();
        if (!show)
        {
            return;
        }
        periodFrames++;
        float now = Time.realtimeSinceStartup;
        if (now - periodStart < frequency)
        {
            return;
        }
        fps = periodFrames / (now - periodStart);
        periodStart = now;
        periodFrames = 0;

        periods++;
        fpsSum += fps;
        maxFps = Mathf.Max(maxFps, fps);
        if (periodsToSkip > 0)
        {
            periodsToSkip--;
        }
        else if (now >= minimumFrom && (minFps == 0 || fps < minFps))
        {
            minFps = fps;
        }
        displayString = "FPS " + Format(fps) + "\nMIN " + Format(minFps) + "\nMAX " + Format(maxFps) + "\nAVG " + Format(fpsSum / periods);
    }

    void OnGUI()
    {
        if (show && !recalculatingScreen)
        {
            GUI.Box(backgroundRect, displayString);
        }
    }

    protected override void Show()
    {
        show = true;
        // Hide disabled the tap area; a shown box takes taps again.
        GetComponent<PMTouchArea>().Enable();
        Reset();
        RecalculateScreen();
    }

    protected override void UpdateParameters()
    {
        float configFrequency;
        if (float.TryParse(PluginManager.GetRemoteParameter(PMRemoteParameters.PM_FPS_FRQ), NumberStyles.Float, CultureInfo.InvariantCulture, out configFrequency) && configFrequency > 0)
        {
            frequency = configFrequency;
        }
        GetDisplayPosition(PMRemoteParameters.PM_FPS_POS);

        bool showFps = PluginManager.GetRemoteParameter(PMRemoteParameters.PM_SHOW_FPS).ToUpper() == PMPlistValues.TRUE;
        if (showFps && !show)
        {
            Show();
        }
        else if (showFps)
        {
            RecalculateScreen();
        }
        else
        {
            Hide();
        }
    }

    private static string Format(float value)
    {
        return value > 0 ? value.ToString("0.0", CultureInfo.InvariantCulture) : "-";
    }
}
