// Stand-in for Prime31's AdMob plugin for Android: AdMobAndroid, AdMobAndroidManager's events, AdMobAndroidAd
// and AdMobAdPlacement. Banners and requests load after a short delay; a shown ad closes after a second.
using System;
using StandIns;
using UnityEngine;

public enum AdMobAndroidAd
{
    smartBanner
}

public enum AdMobAdPlacement
{
    TopLeft,
    TopCenter,
    TopRight,
    BottomLeft,
    BottomCenter,
    BottomRight
}

public class AdMobAndroidManager : Prime31.AbstractManager
{
    public static event Action receivedAdEvent;
    /// <summary>
    /// Neither this event nor interstitialFailedToReceiveAdEvent is ever raised in this stub, so
    /// every banner and interstitial request loads; the plugin raises them when AdMob has no ad to
    /// serve or the request fails.
    /// </summary>
    public static event Action<string> failedToReceiveAdEvent;
    public static event Action interstitialReceivedAdEvent;
    public static event Action<string> interstitialFailedToReceiveAdEvent;
    public static event Action interstitialDismissingScreenEvent;
    public static event Action rewardBasedAdReceivedEvent;
    public static event Action<string> rewardBasedAdFailedEvent;
    public static event Action<string, float> rewardBasedAdRewardedUserEvent;
    public static event Action rewardBasedAdDidClosedEvent;

    internal static void BannerLoaded() { if (receivedAdEvent != null) receivedAdEvent(); }
    internal static void InterstitialLoaded() { if (interstitialReceivedAdEvent != null) interstitialReceivedAdEvent(); }
    internal static void InterstitialDismissed() { if (interstitialDismissingScreenEvent != null) interstitialDismissingScreenEvent(); }
    internal static void RewardedLoaded() { if (rewardBasedAdReceivedEvent != null) rewardBasedAdReceivedEvent(); }
    internal static void RewardedFailed(string error) { if (rewardBasedAdFailedEvent != null) rewardBasedAdFailedEvent(error); }
    internal static void Rewarded(string type, float amount) { if (rewardBasedAdRewardedUserEvent != null) rewardBasedAdRewardedUserEvent(type, amount); }
    internal static void RewardedClosed() { if (rewardBasedAdDidClosedEvent != null) rewardBasedAdDidClosedEvent(); }
}

public static class AdMobAndroid
{
    private static string bannerId;
    private static string interstitialId;
    private static bool interstitialReady;
    private static string rewardedId;
    private static bool rewardedReady;

    /// <summary>
    /// Only logs the ids in this stub; the plugin hands them to AdMob so that those devices receive
    /// test ads.
    /// </summary>
    public static void setTestDevices(string[] testDevices)
    {
        Debug.Log("[ads] admob test devices " + string.Join(",", testDevices));
    }

    public static void createBanner(string adUnitId, AdMobAndroidAd type, AdMobAdPlacement placement)
    {
        destroyBanner();
        bannerId = adUnitId;
        StandInRunner.After(StandInRunner.LoadSeconds, () =>
        {
            if (bannerId != adUnitId)
                return;
            StandInRunner.ShowBanner("admob", adUnitId + " " + type + " " + placement);
            AdMobAndroidManager.BannerLoaded();
        });
    }

    public static void destroyBanner()
    {
        if (bannerId == null)
            return;
        StandInRunner.HideBanner("admob", bannerId);
        bannerId = null;
    }

    public static void requestInterstitial(string adUnitId)
    {
        interstitialId = adUnitId;
        interstitialReady = false;
        StandInRunner.After(StandInRunner.LoadSeconds, () =>
        {
            if (interstitialId != adUnitId || interstitialReady)
                return;
            interstitialReady = true;
            AdMobAndroidManager.InterstitialLoaded();
        });
    }

    public static bool isInterstitialReady()
    {
        return interstitialReady;
    }

    public static void displayInterstitial()
    {
        if (!interstitialReady)
            return;
        interstitialReady = false;
        StandInRunner.ShowAd("admob", "interstitial", interstitialId, null, AdMobAndroidManager.InterstitialDismissed);
    }

    public static void requestRewardBasedAd(string adUnitId)
    {
        rewardedId = adUnitId;
        rewardedReady = false;
        StandInRunner.After(StandInRunner.LoadSeconds, () =>
        {
            if (rewardedId != adUnitId || rewardedReady)
                return;
            rewardedReady = true;
            AdMobAndroidManager.RewardedLoaded();
        });
    }

    public static void showRewardBasedAd()
    {
        if (!rewardedReady)
        {
            StandInRunner.After(0f, () => AdMobAndroidManager.RewardedFailed("no rewarded ad loaded"));
            return;
        }
        rewardedReady = false;
        StandInRunner.ShowAd("admob", "video", rewardedId, null, () =>
        {
            AdMobAndroidManager.Rewarded("reward", 1f);
            AdMobAndroidManager.RewardedClosed();
        });
    }
}
