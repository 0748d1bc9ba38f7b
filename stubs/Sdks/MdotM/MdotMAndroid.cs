// Stand-in for the MdotM Unity plugin for Android: MdotMAndroid, MdotMAndroidManager's events, MdotMBanner and
// MdotMAdLocation. An interstitial request loads after a short delay; a shown interstitial closes after a second.
using System;
using StandIns;
using UnityEngine;

public enum MdotMBanner
{
    Size_320x50,
    Size_728x90
}

public enum MdotMAdLocation
{
    TopLeft,
    TopCenter,
    TopRight,
    BottomLeft,
    BottomCenter,
    BottomRight
}

public class MdotMAndroidManager : MonoBehaviour
{
    /// <summary>
    /// adWillLeaveApplicationEvent and onReceiveClickInBannerAdEvent are never raised in this stub,
    /// because nothing here can be tapped, whereas the plugin raises them when the user taps an ad.
    /// </summary>
    public static event Action adWillLeaveApplicationEvent;
    public static event Action onReceiveInterstitialAdEvent;
    public static event Action onReceiveInterstitialAdErrorEvent;
    public static event Action onReceiveBannerAdErrorEvent;
    public static event Action onReceiveClickInBannerAdEvent;

    internal static void InterstitialReceived(bool ok)
    {
        Action handler = ok ? onReceiveInterstitialAdEvent : onReceiveInterstitialAdErrorEvent;
        if (handler != null)
            handler();
    }

    internal static void BannerFailed()
    {
        if (onReceiveBannerAdErrorEvent != null)
            onReceiveBannerAdErrorEvent();
    }
}

public static class MdotMAndroid
{
    private static string appKey;
    private static bool interstitialReady;
    private static bool bannerShown;

    public static void init(string key, int refreshSeconds, bool testMode, bool debug)
    {
        appKey = key;
    }

    public static void requestInterstitialAd()
    {
        StandInRunner.After(StandInRunner.LoadSeconds, () =>
        {
            interstitialReady = appKey != null;
            MdotMAndroidManager.InterstitialReceived(interstitialReady);
        });
    }

    public static void showInterstitialAd()
    {
        if (!interstitialReady)
            return;
        interstitialReady = false;
        StandInRunner.ShowAd("mdotm", "interstitial", appKey, null, () => Debug.Log("[ads] mdotm closes interstitial " + appKey));
    }

    public static void createBanner(MdotMBanner size, MdotMAdLocation location)
    {
        if (appKey == null)
        {
            StandInRunner.After(0f, MdotMAndroidManager.BannerFailed);
            return;
        }
        bannerShown = true;
        StandInRunner.ShowBanner("mdotm", appKey + " " + size + " " + location);
    }

    public static void destroyBanner()
    {
        if (!bannerShown)
            return;
        bannerShown = false;
        StandInRunner.HideBanner("mdotm", appKey);
    }
}
