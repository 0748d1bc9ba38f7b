// Stand-in for Prime31's Flurry plugin for Android (analytics and ads): FlurryAndroid, FlurryAndroidManager's
// events and FlurryAdPlacement. Events are logged as analytics lines; an ad space has an ad once fetched, and a
// displayed ad plays for a second, then completes and is dismissed.
using System;
using System.Collections.Generic;
using StandIns;
using UnityEngine;

public enum FlurryAdPlacement
{
    FullScreen
}

public class FlurryAndroidManager : Prime31.AbstractManager
{
    public static event Action<string> spaceDidReceiveAdEvent;
    public static event Action<string> spaceDidDismissEvent;
    public static event Action<string> spaceDidFailToReceiveAdEvent;
    public static event Action<string> onRenderFailedEvent;
    public static event Action<string> onApplicationExitEvent;
    public static event Action<string> onVideoCompletedEvent;
    public static event Action<string> adAvailableForSpaceEvent;
    public static event Action<string> adNotAvailableForSpaceEvent;

    /// <summary>
    /// Raise has no case for onRenderFailedEvent or onApplicationExitEvent, so this stub never
    /// fires them, while the plugin raises them when an ad fails to render and when an ad sends the
    /// user out of the app.
    /// </summary>
    internal static void Raise(string name, string space)
    {
        Action<string> handler = null;
        switch (name)
        {
            case "received": handler = spaceDidReceiveAdEvent; break;
            case "dismissed": handler = spaceDidDismissEvent; break;
            case "failed": handler = spaceDidFailToReceiveAdEvent; break;
            case "completed": handler = onVideoCompletedEvent; break;
            case "available": handler = adAvailableForSpaceEvent; break;
            case "notAvailable": handler = adNotAvailableForSpaceEvent; break;
        }
        if (handler != null)
            handler(space);
    }
}

public static class FlurryAndroid
{
    private static string apiKey;
    private static readonly HashSet<string> fetched = new HashSet<string>();

    public static void onStartSession(string key, bool initializeAds, bool enableTestAds)
    {
        apiKey = key;
        AnalyticsLog.Event("flurry", "startSession", null);
    }

    public static void logEvent(string eventName)
    {
        AnalyticsLog.Event("flurry", eventName, null);
    }

    public static void logEvent(string eventName, Dictionary<string, string> parameters)
    {
        AnalyticsLog.Event("flurry", eventName, parameters);
    }

    public static void checkIfAdIsAvailable(string adSpace, FlurryAdPlacement adSize, long timeout)
    {
        bool available = apiKey != null;
        StandInRunner.After(0f, () => FlurryAndroidManager.Raise(available ? "available" : "notAvailable", adSpace));
    }

    public static void fetchAdsForSpace(string adSpace, FlurryAdPlacement adSize)
    {
        StandInRunner.After(StandInRunner.LoadSeconds, () =>
        {
            if (apiKey == null)
            {
                FlurryAndroidManager.Raise("failed", adSpace);
                return;
            }
            fetched.Add(adSpace);
            FlurryAndroidManager.Raise("received", adSpace);
        });
    }

    public static void displayAd(string adSpace, FlurryAdPlacement adSize, long timeout)
    {
        if (apiKey == null)
        {
            StandInRunner.After(0f, () => FlurryAndroidManager.Raise("failed", adSpace));
            return;
        }
        Action show = () => StandInRunner.ShowAd("flurry", "video", adSpace, null, () =>
        {
            FlurryAndroidManager.Raise("completed", adSpace);
            FlurryAndroidManager.Raise("dismissed", adSpace);
        });
        if (fetched.Remove(adSpace))
            show();
        else
            StandInRunner.After(StandInRunner.LoadSeconds, show);
    }
}
