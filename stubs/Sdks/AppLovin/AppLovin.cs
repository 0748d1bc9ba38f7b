// Stand-in for the AppLovin Unity plugin: AppLovin's static calls. Results go, as on a device, as a message
// "onAppLovinEventReceived" with the event name to the GameObject named in SetUnityAdListener.
using System;
using StandIns;
using UnityEngine;

public static class AppLovin
{
    private static string sdkKey;
    private static string listener;
    private static bool bannerShown;
    private static bool interstitialLoading, interstitialReady;
    private static bool rewardedLoading, rewardedReady;

    public static void SetSdkKey(string key)
    {
        sdkKey = key;
    }

    public static void InitializeSdk()
    {
        // Only logs in this stub, while the plugin's call starts the native AppLovin SDK.
        Debug.Log("[ads] applovin initialised with key " + sdkKey);
    }

    /// <summary>
    /// Empty in this stub, while the plugin's call turns on the native SDK's verbose logging.
    /// </summary>
    public static void SetVerboseLoggingOn(string enabled)
    {
    }

    public static void SetUnityAdListener(string gameObjectName)
    {
        listener = gameObjectName;
    }

    public static void ShowAd(float x, float y)
    {
        bannerShown = true;
        StandInRunner.ShowBanner("applovin", sdkKey + " at " + x + "," + y);
        Send("LOADEDBANNER");
    }

    public static void HideAd()
    {
        if (!bannerShown)
            return;
        bannerShown = false;
        StandInRunner.HideBanner("applovin", sdkKey);
    }

    public static void PreloadInterstitial()
    {
        if (interstitialLoading || interstitialReady)
            return;
        interstitialLoading = true;
        StandInRunner.After(StandInRunner.LoadSeconds, () =>
        {
            interstitialLoading = false;
            interstitialReady = true;
            Deliver("LOADEDINTER");
        });
    }

    public static void ShowInterstitial()
    {
        if (!interstitialReady)
        {
            Send("LOADINTERFAILED");
            return;
        }
        interstitialReady = false;
        StandInRunner.ShowAd("applovin", "interstitial", sdkKey, () => Deliver("DISPLAYEDINTER"), () => Deliver("HIDDENINTER"));
    }

    public static void LoadRewardedInterstitial()
    {
        if (rewardedLoading || rewardedReady)
            return;
        rewardedLoading = true;
        StandInRunner.After(StandInRunner.LoadSeconds, () =>
        {
            rewardedLoading = false;
            rewardedReady = true;
            Deliver("LOADEDREWARDED");
        });
    }

    public static void ShowRewardedInterstitial()
    {
        if (!rewardedReady)
        {
            Send("LOADREWARDEDFAILED");
            return;
        }
        rewardedReady = false;
        StandInRunner.ShowAd("applovin", "video", sdkKey, () => Deliver("VIDEOBEGAN"), () =>
        {
            Deliver("VIDEOSTOPPED");
            Deliver("HIDDENINTER");
        });
    }

    private static void Send(string evt)
    {
        StandInRunner.After(0f, () => Deliver(evt));
    }

    private static void Deliver(string evt)
    {
        GameObject target = listener == null ? null : GameObject.Find(listener);
        if (target != null)
            target.SendMessage("onAppLovinEventReceived", evt, SendMessageOptions.DontRequireReceiver);
    }
}
