/*
 * Presents the onboarding SDK as a rewarded-video ad provider, treating one presentation in a
 * single zone as one video. Initialize creates the manager and a fresh AppOnboard instance,
 * registers the app id and zone, and subscribes the completion and failure handlers, which
 * OnDestroy removes again. isVideoShowed gates the flow: a show request sets it, and completion or
 * failure clears it, so outcomes are reported only for a presentation this provider started. A
 * permanent failure makes availability false, caching silent, and any later show fail one frame
 * after it is requested.
 */
using System.Collections;
using PM.Utils;
using UnityEngine;

public class AppOnboardProvider : MonoBehaviour, IProvider, IVideoAds, IVideoTracking
{
    private bool isProviderEnable = false;
    public bool IsProviderEnable
    {
        get { return isProviderEnable; }
        set { isProviderEnable = value; }
    }
    
    private string zoneId;

    /// <summary>
    /// zoneId = ids[1]
    /// </summary>
    /// <param name="ids"></param>
    public void Initialize(Transform parent, string[] ids)
    {
        // ids[0] is "app_id"
        zoneId = ids[1];
        
        GameObject aobManagerGo = new GameObject("AOBManager");
        manager = aobManagerGo.AddComponent<AOBManager>();
        manager.transform.parent = parent;
        
        // This replaces whatever AppOnboard.Instance held, so every later Instance call in this
        // class goes to this new component.
        AppOnboard newInstance = new GameObject("AppOnboard").AddComponent<AppOnboard>();
        DontDestroyOnLoad(newInstance.gameObject);
        AppOnboard.Instance = newInstance;
        // Only one zone is registered, so the native side receives a count of 1.
        AppOnboard.Instance.InitWithAppIdZoneIds(ids[0], new string[] {ids[1]});

        AppOnboard.Instance.OnExperienceCompleted += AppOnboardCompleted;
        AppOnboard.Instance.OnAppOnboardFailEvent += OnAppOnboardFail;
        // Completion can arrive both from the manager and from the native callback; the first call
        // clears isVideoShowed, so a second call for the same presentation reports nothing.
        manager.AOBSuccessEvent += AppOnboardCompleted;
    }
    void OnDestroy()
    {
        // Removes exactly the handlers added in Initialize, so the persistent AppOnboard stops
        // calling into a destroyed provider.
        AppOnboard.Instance.OnExperienceCompleted -= AppOnboardCompleted;
        AppOnboard.Instance.OnAppOnboardFailEvent -= OnAppOnboardFail;
        manager.AOBSuccessEvent -= AppOnboardCompleted;
    }

    public event AdAction FalseBackFromBackgroundEvent;
    public event AdActionInt VideoWatchedWithSuccessEvent;
    public event AdAction FailWhileWathchingVideoEvent;
    public event AdAction VideoWatchingCaneceledEvent;
    
    private void OnEndOfVideo()
    {
        
    }
    
    private bool isVideoEnable = true;
    public bool IsVideoEnable
    {
        get { return isVideoEnable; }
        set { isVideoEnable = value; }
    }
    
    public PMVideoAvailability Availability
    {
        get { return PMVideoAvailability.after_cache; }
    }

    
    private bool isVideoAvailable = false;

    public bool IsVideoAvailable()
    {
        if (permanentFail)
        {
            return false;
        }

        // Off iOS this is false, so the provider never reports a video there.
        bool result = AppOnboard.Instance.ShouldShowPresentationForZoneId(zoneId);
        isVideoAvailable = true;
        if (PMLogger.DEBUG)
        {
            PMLogger.Log("AppOnboard : is video available: " + result);
        }
        return result;
    }
    
    public void CacheVideo(string variant)
    {
        if (permanentFail)
        {
            return;
        }

        // Nothing is downloaded; caching is reported as successful at once, tagged "AOB".
        if (VideoCachedSuccessfulEvent != null)
        {
            VideoCachedSuccessfulEvent("AOB");
        }
    }

    public void ShowVideoForCoin(string variant)
    {
        if (permanentFail)
        {
            // Defers the failure to the end of the frame, so subscribers hear of it after this
            // call has returned.
            StartCoroutine(WaitBeforeFail());
            return;
        }

        // A second request while a presentation is still pending is ignored.
        if (!isVideoShowed)
        {
            if (PMLogger.DEBUG)
            {
                PMLogger.Log("AppOnboard : show ad");
            }
            AppOnboard.Instance.ShowPresentationForZoneId(zoneId);
            isVideoShowed = true;
        }
    }

    public event AdActionDoubleString GetVideoRequestEvent;
    public event AdActionString VideoCachedSuccessfulEvent;
    public event AdActionString VideoCachedFailEvent;
    public event AdActionString VideoClickEvent;
    public event AdActionString VideoDisplayEvent;

    public void AppOnboardCompleted(bool reachedEnd, bool visitedStore)
    {
        // Completions that arrive with no pending show are dropped.
        if (isVideoShowed)
        {
            Debug.LogError("============ apponboard completed");
            isVideoShowed = false;
            isVideoAvailable = false;
            // Ending early counts as a cancel, with no click, display or reward events.
            if (!reachedEnd)
            {
                if (VideoWatchingCaneceledEvent != null)
                {
                    VideoWatchingCaneceledEvent();
                }

                return;
            }

            // For example, reachedEnd true and visitedStore true fires the click, then the
            // display, then the success event with a reward of 1.
            if (visitedStore)
            {
                if (VideoClickEvent != null)
                {
                    VideoClickEvent("AOB");
                }
            }

            if (VideoDisplayEvent != null)
            {
                VideoDisplayEvent("AOB");
            }

            if (VideoWatchedWithSuccessEvent != null)
            {
                VideoWatchedWithSuccessEvent(1);
            }
        }
    }
    
    private bool isVideoShowed;
    private bool permanentFail;
    
    private AOBManager manager;

    public void OnAppOnboardFail(bool permanent)
    {
        // A failure during a pending show ends that show and reports it as failed while watching.
        if (isVideoShowed)
        {
            isVideoShowed = false;
            OnFailWhileWatchingVideo();
        }

        // The flag is overwritten on every failure, so a later non-permanent failure clears an
        // earlier permanent one.
        permanentFail = permanent;
    }

    IEnumerator WaitBeforeFail()
    {
        yield return new WaitForEndOfFrame();
        OnFailWhileWatchingVideo();
    }

    private void OnFailWhileWatchingVideo()
    {
        if (FailWhileWathchingVideoEvent != null)
        {
            FailWhileWathchingVideoEvent();
        }
    }
}
