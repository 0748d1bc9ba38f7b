/*
 * Static wrappers pass placement and tag strings straight to three native functions linked into
 * the app, to load a tag, show it and ask whether it is ready. Load and show write a log line when
 * PMLogger.DEBUG is set.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class PMTagsBinding : MonoBehaviour {


    /// <summary>
    /// Each EntryPoint must match a symbol in the natively linked code, and there is no managed
    /// fallback.
    /// </summary>
    [DllImport("__Internal", EntryPoint = "_PMTagsLoad")]
    private static extern void _PMTagsLoad(string placement, string tag);

    [DllImport("__Internal", EntryPoint = "_PMTagsShow")]
    private static extern void _PMTagsShow(string placement);

    [DllImport("__Internal", EntryPoint = "_PMTagsIsReady")]
    private static extern bool _PMTagsIsReady(string placement);

    public static void LoadTag(string placement, string tag)
    {
        if (PM.Utils.PMLogger.DEBUG)
        {
            PM.Utils.PMLogger.Log("PMTagsBinding LoadInterstitial");
        }
        _PMTagsLoad(placement, tag);
    }

    public static void ShowTag(string placement)
    {
        if (PM.Utils.PMLogger.DEBUG)
        {
            PM.Utils.PMLogger.Log("PMTagsBinding ShowInterstitial");
        }
        _PMTagsShow(placement);
    }

    /// <summary>
    /// Returns the native result directly, without logging.
    /// </summary>
    public static bool IsTagReady(string placement)
    {
        return _PMTagsIsReady(placement);
    }
}
