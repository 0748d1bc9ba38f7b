// Stand-in for the ironSource Unity SDK's rewarded video: IronSource.Agent, IronSourceEvents, IronSourcePlacement
// and IronSourceError. After init a video loads by itself; a shown video plays for a second, rewards, closes and
// the next one loads.
using System;
using StandIns;
using UnityEngine;

public class IronSourceError
{
    private readonly int code;
    private readonly string description;

    public IronSourceError(int code, string description)
    {
        this.code = code;
        this.description = description;
    }

    public override string ToString()
    {
        return code + " : " + description;
    }
}

public class IronSourcePlacement
{
    private readonly string placementName;
    private readonly string rewardName;
    private readonly int rewardAmount;

    public IronSourcePlacement(string placementName, string rewardName, int rewardAmount)
    {
        this.placementName = placementName;
        this.rewardName = rewardName;
        this.rewardAmount = rewardAmount;
    }

    public string getRewardName()
    {
        return rewardName;
    }

    public override string ToString()
    {
        return placementName + " : " + rewardName + " : " + rewardAmount;
    }
}

public class IronSourceEvents : MonoBehaviour
{
    public static event Action onRewardedVideoAdOpenedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static event Action onRewardedVideoAdStartedEvent;
    public static event Action onRewardedVideoAdEndedEvent;
    public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;

    internal static void Availability(bool available) { if (onRewardedVideoAvailabilityChangedEvent != null) onRewardedVideoAvailabilityChangedEvent(available); }
    internal static void ShowFailed(IronSourceError error) { if (onRewardedVideoAdShowFailedEvent != null) onRewardedVideoAdShowFailedEvent(error); }

    internal static void Opened()
    {
        if (onRewardedVideoAdOpenedEvent != null) onRewardedVideoAdOpenedEvent();
        if (onRewardedVideoAdStartedEvent != null) onRewardedVideoAdStartedEvent();
    }

    internal static void Finished(IronSourcePlacement placement)
    {
        if (onRewardedVideoAdEndedEvent != null) onRewardedVideoAdEndedEvent();
        if (onRewardedVideoAdRewardedEvent != null) onRewardedVideoAdRewardedEvent(placement);
        if (onRewardedVideoAdClosedEvent != null) onRewardedVideoAdClosedEvent();
    }
}

public class IronSource
{
    public static readonly IronSource Agent = new IronSource();

    private string appKey;
    private string userId;
    private bool available;
    private bool paused;

    public void setUserId(string id)
    {
        userId = id;
    }

    public void init(string key)
    {
        appKey = key;
        LoadVideo();
    }

    public bool isRewardedVideoAvailable()
    {
        return available;
    }

    public void showRewardedVideo()
    {
        if (!available)
        {
            StandInRunner.After(0f, () => IronSourceEvents.ShowFailed(new IronSourceError(509, "No ads to show")));
            return;
        }
        SetAvailable(false);
        // Every shown video rewards this one fixed placement, whereas the SDK reports the
        // placement and reward set up for the app.
        IronSourcePlacement placement = new IronSourcePlacement("DefaultRewardedVideo", "Virtual Item", 1);
        StandInRunner.ShowAd("ironsource", "video", appKey, IronSourceEvents.Opened, () =>
        {
            IronSourceEvents.Finished(placement);
            LoadVideo();
        });
    }

    /// <summary>
    /// Only stores the flag and nothing here reads it, while the SDK uses this call to pause and
    /// resume itself along with the app.
    /// </summary>
    public void onApplicationPause(bool isPaused)
    {
        paused = isPaused;
    }

    private void LoadVideo()
    {
        StandInRunner.After(StandInRunner.LoadSeconds, () => SetAvailable(true));
    }

    private void SetAvailable(bool value)
    {
        if (available == value)
            return;
        available = value;
        IronSourceEvents.Availability(value);
    }
}
