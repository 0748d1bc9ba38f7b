/*
 * Static wrappers around four native functions for ad loaded, load failure, click and dismissal,
 * which NativeAdProvider calls in mediation mode. "__Internal" makes Unity bind them to code
 * statically linked into the player binary, so they resolve only on builds that link such code.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class NativeAdMediationBinding : MonoBehaviour
{
    public static void AdLoaded()
    {
        _adMobNativeAdLoaded();
    }

    [DllImport("__Internal")]
    private static extern void _adMobNativeAdLoaded();

    public static void AdLoadFail()
    {
        _adMobNativeAdLoadedFail();
    }

    [DllImport("__Internal")]
    private static extern void _adMobNativeAdLoadedFail();

    public static void AdClicked()
    {
        _adMobNativeAdClicked();
    }

    [DllImport("__Internal")]
    private static extern void _adMobNativeAdClicked();

    public static void AdDismiss()
    {
        _adMobNativeAdDismiss();
    }

    [DllImport("__Internal")]
    private static extern void _adMobNativeAdDismiss();
}
