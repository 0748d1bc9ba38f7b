using UnityEngine;

/// <summary>
/// Device facts the plugin manager's debug GUI sizes itself by.
/// </summary>
public class PMDeviceInfo
{
    // 7 points, a small but readable GUI text on a phone.
    private const float guiFontPoints = 7f;

    /// <summary>
    /// Font size in pixels for IMGUI text: 7 points at the screen's dpi, kept between 1/80 and 1/30
    /// of the screen height. With no dpi reported it is 1/50 of the height. Example: 420 dpi on a
    /// 1920 px high screen gives 41.
    /// </summary>
    public static int GetFontSizeForGUI()
    {
        float height = Screen.height;
        if (Screen.dpi <= 0)
        {
            return Mathf.Max(1, Mathf.RoundToInt(height / 50f));
        }
        float size = Screen.dpi * guiFontPoints / 72f;
        size = Mathf.Clamp(size, height / 80f, height / 30f);
        return Mathf.Max(1, Mathf.RoundToInt(size));
    }
}
