/*
 * Wraps the ironSource rewarded-video agent behind the game's provider interfaces. Initialize
 * builds a host object for IronSourceEvents, sets the device id as the user id, subscribes the
 * handlers and only then starts the agent with ids[0]. ShowVideoForCoin checks availability,
 * reports the request and shows the video. The SDK callbacks then drive the public events: an
 * opened ad raises VideoDisplayEvent, a closed ad raises VideoWatchedWithSuccessEvent with 1 once
 * the reward callback has come (else VideoWatchingCaneceledEvent), and a show failure or an
 * unavailable video raises FailWhileWathchingVideoEvent at the end of the frame. Every raiser
 * checks for subscribers first, so raising an event with none attached does nothing.
 */
using System.Collections;
using System.Collections.Generic;
using PM.Utils;
using UnityEngine;

public class SupersonicProvider : MonoBehaviour, IProvider, IVideoAds, IVideoTracking, ITouchesDisablingPossible
{
    /// <summary>
    /// Both flags default to true and are only read and written through their properties; nothing
    /// in this class checks them before showing a video.
    /// </summary>
    private bool isProviderEnable = true;
    private bool isVideoEnable = true;

    private bool isVideoInited;
    private bool isVideoRewarded;

    private int touchesSamfor;

    /// <summary>
    /// Subscribes to the static IronSourceEvents events and is called once from Initialize before
    /// the agent starts, so callbacks sent during init already reach these handlers. Calling it a
    /// second time would attach each handler twice and double every report.
    /// </summary>
    private void InitEventHandlers()
    {
        IronSourceEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
        IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
        IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
        IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += VideoAvailabilityChangedEvent;
        IronSourceEvents.onRewardedVideoAdStartedEvent += VideoStartEvent;
        IronSourceEvents.onRewardedVideoAdEndedEvent += VideoEndEvent;
        IronSourceEvents.onRewardedVideoAdShowFailedEvent += VideoFailEvent;
    }

    private void RewardedVideoInitSuccessEvent()
    {
        if (PMLogger.DEBUG)
        {
            PMLogger.Log("SupersonicProvider :: RewardedVideoInitSuccessEvent");
        }

        isVideoInited = true;
    }

    private void RewardedVideoInitFailEvent(IronSourceError error)
    {
        if (PMLogger.DEBUG)
        {
            PMLogger.Log("SupersonicProvider :: RewardedVideoInitFailEvent :: " + error);
        }

        isVideoInited = false;
    }

    private void RewardedVideoAdOpenedEvent()
    {
        if (PMLogger.DEBUG)
        {
            PMLogger.Log("SupersonicProvider :: RewardedVideoAdOpenedEvent");
        }

        // SS is the provider tag sent with every report from this class, so listeners can tell
        // which network an event came from.
        OnVideoDisplayEvent("SS");
    }

    private void RewardedVideoAdClosedEvent()
    {
        if (PMLogger.DEBUG)
        {
            PMLogger.Log("SupersonicProvider :: RewardedVideoAdClosedEvent");
        }

        // Closing the ad counts as a successful watch worth 1 point only once
        // RewardedVideoAdRewardedEvent has fired; a close before it is a cancel.
        OnTouchesEnable();
        if (isVideoRewarded)
            OnVideoWatchedWithSuccess(1);
        else
            OnVideoWatchingCaneceled();
    }

    private void VideoAvailabilityChangedEvent(bool available)
    {
        if (PMLogger.DEBUG)
        {
            PMLogger.Log("SupersonicProvider :: VideoAvailabilityChangedEvent :: " + available);
        }
    }

    private void VideoStartEvent()
    {
        if (PMLogger.DEBUG)
        {
            PMLogger.Log("SupersonicProvider :: VideoStartEvent");
        }
    }

    private void VideoEndEvent()
    {
        if (PMLogger.DEBUG)
        {
            PMLogger.Log("SupersonicProvider :: VideoEndEvent");
        }
    }

    private void RewardedVideoAdRewardedEvent(IronSourcePlacement placement)
    {
        if (PMLogger.DEBUG)
        {
            // The placement is only read when DEBUG logging is on.
            PMLogger.Log("SupersonicProvider :: RewardedVideoAdRewardedEvent :: " + placement.getRewardName());
        }

        isVideoRewarded = true;
    }

    private void VideoFailEvent(IronSourceError error)
    {
        if (PMLogger.DEBUG)
        {
            PMLogger.Log("SupersonicProvider :: VideoFailEvent");
        }

        // A failed show takes the same path as an unavailable video in ShowVideoForCoin: the
        // failure event is deferred to the end of the frame instead of being raised inside the SDK
        // callback.
        OnTouchesEnable();

        StartCoroutine(WaitBeforeFailVideo());
    }

    public event AdAction TouchesEnableEvent;
    public event AdAction TouchesDisableEvent;

    private void OnTouchesEnable()
    {
    }

    private void OnTouchesDisable()
    {
    }

    public event AdAction FalseBackFromBackgroundEvent;

    private void OnFalseBackFromBackground()
    {
        if (FalseBackFromBackgroundEvent != null)
        {
            FalseBackFromBackgroundEvent();
        }
    }

    /// <summary>
    /// ids must hold at least one element, because ids[0] is the app key passed to init; an empty
    /// array throws before the agent starts. The events host takes this object's current parent
    /// before this object moves under parent, so the two end up apart whenever the parents differ.
    /// </summary>
    public void Initialize(Transform parent, string[] ids)
    {
        if (PMLogger.DEBUG)
        {
            PMLogger.Log("START Init SuperSonic");
        }

        var obj = new GameObject("SupersonicEvents", typeof(IronSourceEvents));
        obj.transform.parent = transform.parent;
        transform.parent = parent;

        var userId = SystemInfo.deviceUniqueIdentifier;

        IronSource.Agent.setUserId(userId);
        InitEventHandlers();
        IronSource.Agent.init(ids[0]);

        if (PMLogger.DEBUG)
        {
            PMLogger.Log("END Init SuperSonic");
        }
    }

    public bool IsProviderEnable
    {
        get { return isProviderEnable; }
        set { isProviderEnable = value; }
    }

    public event AdActionInt VideoWatchedWithSuccessEvent;
    public event AdAction FailWhileWathchingVideoEvent;
    public event AdAction VideoWatchingCaneceledEvent;

    private void OnVideoWatchingCaneceled()
    {
        if (VideoWatchingCaneceledEvent != null)
        {
            VideoWatchingCaneceledEvent();
        }
    }

    private void OnVideoWatchedWithSuccess(int points)
    {
        if (VideoWatchedWithSuccessEvent != null)
        {
            VideoWatchedWithSuccessEvent(points);
        }
    }

    private void OnFailWhileWathchingVideo()
    {
        if (FailWhileWathchingVideoEvent != null)
        {
            FailWhileWathchingVideoEvent();
        }
    }

    public PMVideoAvailability Availability
    {
        // Always reports instant availability: CacheVideo does nothing, and IsVideoAvailable reads
        // readiness from the SDK on each call.
        get { return PMVideoAvailability.instant; }
    }

    public bool IsVideoAvailable()
    {
        if (PMLogger.DEBUG)
        {
            PMLogger.Log("SupersonicProvider :: IsVideoAvailable " + IronSource.Agent.isRewardedVideoAvailable());
        }

        // The SDK is queried again here instead of reusing the logged value, so with DEBUG on it
        // is asked twice.
        return IronSource.Agent.isRewardedVideoAvailable();
    }

    public void CacheVideo(string variant)
    {
    }

    public void ShowVideoForCoin(string variant)
    {
        if (PMLogger.DEBUG)
        {
            PMLogger.Log("SupersonicProvider :: ShowVideoForCoin");
        }

        // Availability is checked right before showing. On success, the request is reported with
        // tag SS and the caller's variant before showRewardedVideo is called.
        if (IronSource.Agent.isRewardedVideoAvailable())
        {
            OnTouchesDisable();
            OnGetVideoRequestEvent("SS", variant);
            isVideoRewarded = false;
            IronSource.Agent.showRewardedVideo();
            if (PMLogger.DEBUG)
            {
                PMLogger.Log("SupersonicProvider :: showRewardedVideo OK");
            }
        }
        else
        {
            if (PMLogger.DEBUG)
            {
                PMLogger.Log("SupersonicProvider :: showRewardedVideo FAIL");
            }

            // When no video is ready, the failure goes through a coroutine, so
            // FailWhileWathchingVideoEvent fires after this call has returned rather than during
            // it.
            StartCoroutine(WaitBeforeFailVideo());
        }
    }

    public bool IsVideoEnable
    {
        get { return isVideoEnable; }
        set { isVideoEnable = value; }
    }

    public event AdActionString VideoCachedSuccessfulEvent;
    public event AdActionString VideoCachedFailEvent;
    public event AdActionString VideoClickEvent;
    public event AdActionString VideoDisplayEvent;
    public event AdActionDoubleString GetVideoRequestEvent;

    /// <summary>
    /// These protected virtual raisers let a subclass extend or replace reporting. Only
    /// OnGetVideoRequestEvent and OnVideoDisplayEvent are called from this class.
    /// </summary>
    protected virtual void OnGetVideoRequestEvent(string providerTag, string variant)
    {
        if (PMLogger.DEBUG)
        {
            PMLogger.Log("-----> Reporting OnGetVideoRequestEvent for: " + providerTag);
        }

        if (GetVideoRequestEvent != null)
        {
            GetVideoRequestEvent(providerTag, variant);
        }
    }

    protected virtual void OnVideoCachedSuccessfulEvent(string providerTag)
    {
        if (PMLogger.DEBUG)
        {
            PMLogger.Log("-----> Reporting OnVideoCachedSuccessfulEvent for: " + providerTag);
        }

        if (VideoCachedSuccessfulEvent != null)
        {
            VideoCachedSuccessfulEvent(providerTag);
        }
    }

    protected virtual void OnVideoCachedFailEvent(string providerTag)
    {
        if (PMLogger.DEBUG)
        {
            PMLogger.Log("-----> Reporting OnVideoCachedFailEvent for: " + providerTag);
        }

        if (VideoCachedFailEvent != null)
        {
            VideoCachedFailEvent(providerTag);
        }
    }

    protected virtual void OnVideoClickEvent(string providerTag)
    {
        if (PMLogger.DEBUG)
        {
            PMLogger.Log("-----> Reporting OnVideoClickEvent for: " + providerTag);
        }

        if (VideoClickEvent != null)
        {
            VideoClickEvent(providerTag);
        }
    }

    protected virtual void OnVideoDisplayEvent(string providerTag)
    {
        if (PMLogger.DEBUG)
        {
            PMLogger.Log("-----> Reporting OnVideoDisplayEvent for: " + providerTag);
        }

        if (VideoDisplayEvent != null)
        {
            VideoDisplayEvent(providerTag);
        }
    }

    /// <summary>
    /// Unity calls this on pause and resume, and the flag is forwarded to the agent unchanged.
    /// </summary>
    void OnApplicationPause(bool isPaused)
    {
        IronSource.Agent.onApplicationPause(isPaused);
    }

    /// <summary>
    /// Waits until the end of the current frame, after rendering, and then raises the failure
    /// event. This needs the component's GameObject to be active, because StartCoroutine cannot run
    /// on an inactive object.
    /// </summary>
    IEnumerator WaitBeforeFailVideo()
    {
        yield return new WaitForEndOfFrame();

        OnFailWhileWathchingVideo();
    }
}
