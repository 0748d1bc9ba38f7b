using UnityEngine;
using System.Collections;
using System.Collections.Generic;

#if UNITY_ANDROID && FLURRY_PROVIDER_ENABLED
public class AndroidFlurryProvider : MonoBehaviour, IProvider, IAdsProvider, IVideoAds, IVideoTracking {

    private bool showVideo;
    private bool videoFetching;
    private bool isAdAvailable;
    private bool videoRecentlyChecked;
    private float adTimeCounterStart;
    private float currentTime;
    private float adTimeDelay = 0.5f;
    private bool availableRecently;

    bool isProviderEnable = true;
    string videoSpace = string.Empty;
    bool isVideoEnable = true;
    
    //-------------------------------------------------------
    // IProvider implementation
    //-------------------------------------------------------

    public void LogEvent(string eventName)
    {
        if (PM.Utils.PMLogger.DEBUG)
            PM.Utils.PMLogger.Log("[PM] [FL] FLURRY LogEvent " + eventName);
        FlurryAndroid.logEvent(eventName);
    }

    public void LogEvent(string eventName, Dictionary<string, string> parameters)
    {
        if (PM.Utils.PMLogger.DEBUG)
            PM.Utils.PMLogger.Log("[PM] [FL] FLURRY LogEvent " + eventName);
        FlurryAndroid.logEvent(eventName, parameters);
    }

    public void InitNormal(Transform parent, string[] ids)
    {
        if (parent != null)
            transform.parent = parent;

        // FlurryAnalytics instance init
        if (PM.Utils.PMLogger.DEBUG)
            PM.Utils.PMLogger.Log("[PM] [FL] START FLURRY INITIALIZE " + ids[0]);

        if (PluginManager.GetRemoteParameter("FL_VIDEO_AD_SPACE") != string.Empty)
        {
            videoSpace = PluginManager.GetRemoteParameter("FL_VIDEO_AD_SPACE");
        }

        FlurryAndroid.onStartSession(ids[0], true, PM.Utils.PMLogger.DEBUG);

        if (PM.Utils.PMLogger.DEBUG)
            PM.Utils.PMLogger.Log("END FLURRY INITIALIZE " + ids[0]);
    }

    #region IAdsProvider implementation

    public event AdAction FalseBackFromBackgroundEvent;
    public event AdAction AdFailEvent;
    public event AdAction EndOfAdEvent;
    public event AdAction EndOfMoreGamesEvent;

    public void Initialize(Transform parent, string[] ids)
    {
        if (parent != null)
            transform.parent = parent;

        // FlurryAnalytics instance init
        if (PM.Utils.PMLogger.DEBUG)
            PM.Utils.PMLogger.Log("[PM] [FL] START FLURRY INITIALIZE " + ids[0]);
        InitNormal(parent, ids);
        videoSpace = ids[0];
        FlurryAndroidManager.spaceDidDismissEvent += delegate (string s) {
            if (PM.Utils.PMLogger.DEBUG)
                PM.Utils.PMLogger.Log("[PM] [FL] spaceDidDismissEvent " + s);
            if (showVideo && s == videoSpace)
            {
                showVideo = false;
                OnVideoWatchingCaneceled();
            }
		};
		FlurryAndroidManager.spaceDidFailToReceiveAdEvent += delegate (string s) {
			if (PM.Utils.PMLogger.DEBUG)
				PM.Utils.PMLogger.Log("[PM] [FL] spaceDidFailToReceiveAdEvent " + s);
            if (showVideo && s == videoSpace)
            {
                showVideo = false;
                OnFailWhileWathchingVideo();
            }
		};
		FlurryAndroidManager.onRenderFailedEvent += delegate (string s) {
			if (PM.Utils.PMLogger.DEBUG)
				PM.Utils.PMLogger.Log("[PM] [FL] onRenderFailedEvent " + s);
		};
		FlurryAndroidManager.spaceDidReceiveAdEvent += delegate (string s) {
			if (PM.Utils.PMLogger.DEBUG)
				PM.Utils.PMLogger.Log("[PM] [FL] spaceDidReceiveAdEvent " + s);
            if (videoFetching)
            {
                OnVideoCachedSuccessfulEvent("FL");
                videoFetching = false;
            }
		};
		FlurryAndroidManager.spaceDidFailToReceiveAdEvent += delegate (string s) {
			if (PM.Utils.PMLogger.DEBUG)
				PM.Utils.PMLogger.Log("[PM] [FL] spaceDidFailToReceiveAdEvent " + s);
            if (videoFetching)
            {
                OnVideoCachedFailEvent("FL");
                videoFetching = false;
            }
		};
		FlurryAndroidManager.onApplicationExitEvent += delegate (string s) {
			if (PM.Utils.PMLogger.DEBUG)
				PM.Utils.PMLogger.Log("[PM] [FL] onApplicationExitEvent " + s);
		};
        FlurryAndroidManager.onVideoCompletedEvent += delegate (string s) {
			if (PM.Utils.PMLogger.DEBUG)
				PM.Utils.PMLogger.Log("[PM] [FL] videoDidFinishEvent " + s);
            if (showVideo && s == videoSpace)
            {
                showVideo = false;
                OnVideoWatchedWithSuccess(1);
            }
		};
        FlurryAndroidManager.adNotAvailableForSpaceEvent += delegate (string s) {
			if (PM.Utils.PMLogger.DEBUG)
				PM.Utils.PMLogger.Log("[PM] [FL] adNotAvailableForSpaceEvent " + s);
            isAdAvailable = false;
		};
        FlurryAndroidManager.adAvailableForSpaceEvent += delegate (string s) {
			if (PM.Utils.PMLogger.DEBUG)
				PM.Utils.PMLogger.Log("[PM] [FL] adAvailableForSpaceEvent " + s);
            isAdAvailable = true;
            if (!videoFetching)
            {
                FlurryAndroid.fetchAdsForSpace(videoSpace, FlurryAdPlacement.FullScreen);
                videoFetching = true;
            }
		};
         FlurryAndroid.checkIfAdIsAvailable(videoSpace, FlurryAdPlacement.FullScreen, 1000);
    }

    public void Initialize(string[] ids)
    {
        Initialize(null, ids);
    }

    public bool ShowAd(string variant)
    {
        return false;
        
    }

    public bool ShowMoreGames(string variant)
    {
        return false;
    }

    public bool IsAdShowed
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether to show offerwall and more games button
    /// </summary>
    /// <value><c>true</c> if is offerwall visible; otherwise, <c>false</c>.</value>
    public bool IsProviderEnable
    {
        get
        {
            return isProviderEnable;
        }

        set
        {
            isProviderEnable = value;
        }
    }

    #endregion

    #region IVideoAds implementation

    public event AdActionInt VideoWatchedWithSuccessEvent;
    public event AdAction FailWhileWathchingVideoEvent;
    public event AdAction VideoWatchingCaneceledEvent;

    private void OnVideoWatchingCaneceled()
    {
        if (VideoWatchingCaneceledEvent != null)
            VideoWatchingCaneceledEvent();
    }

    private void OnVideoWatchedWithSuccess(int points)
    {
        if (VideoWatchedWithSuccessEvent != null)
            VideoWatchedWithSuccessEvent(points);
    }

    private void OnFailWhileWathchingVideo()
    {
        if (FailWhileWathchingVideoEvent != null)
            FailWhileWathchingVideoEvent();
    }

    public PMVideoAvailability Availability { get { return PMVideoAvailability.after_cache; } }

    public bool IsVideoEnable
    {
        get { return isVideoEnable; }
        set { isVideoEnable = value; }
    }

    bool IsCheckedRecently()
    {
        Debug.Log("AndroidAdColony IsCheckedRecently time: " + Time.realtimeSinceStartup);
        currentTime = Time.realtimeSinceStartup;

        if (!videoRecentlyChecked)
        {
            adTimeCounterStart = currentTime;
            videoRecentlyChecked = true;
            Debug.Log("1 IsCheckedRecently: false");
            return false;
        }

        Debug.Log("AndroidAdColony IsCheckedRecently -> " + (adTimeCounterStart + adTimeDelay) + " " + currentTime + " " + Time.realtimeSinceStartup);
        if (videoRecentlyChecked &&
            adTimeCounterStart + adTimeDelay <= currentTime)
        {
            videoRecentlyChecked = false;
            Debug.Log("2 IsCheckedRecently: false");
            return false;
        }

        Debug.Log("3 IsCheckedRecently: true");
        return true;
    }

    public bool IsVideoAvailable()
    {
        Debug.Log("[PM] [FL] IsVideoAvailable");
        if (IsCheckedRecently())
        {
            return availableRecently;
        }
        FlurryAndroid.checkIfAdIsAvailable(videoSpace, FlurryAdPlacement.FullScreen, 1000);
        availableRecently = isAdAvailable;
        return isAdAvailable;
    }

    public void CacheVideo(string variant)
    {
        //do NOT call for Flurry here!!
    }

    public void ShowVideoForCoin(string variant)
    {
        Debug.Log("[PM] [FL] ShowVideoForCoin");
        if (isAdAvailable)
        {
            FlurryAndroid.displayAd(videoSpace, FlurryAdPlacement.FullScreen, 1000);
            showVideo = true;
        }
        else
        {
            StartCoroutine(WaitBeforeFailVideo());
        }
        FlurryAndroid.checkIfAdIsAvailable(videoSpace, FlurryAdPlacement.FullScreen, 1000);
    }

    IEnumerator WaitBeforeFailVideo()
    {
        yield return new WaitForEndOfFrame();
        OnFailWhileWathchingVideo();
    }
    #endregion

    #region IVideoTracking implementation

    public event AdActionString VideoCachedSuccessfulEvent;
    public event AdActionString VideoCachedFailEvent;
    public event AdActionString VideoClickEvent;
    public event AdActionString VideoDisplayEvent;
    public event AdActionDoubleString GetVideoRequestEvent;


	protected virtual void OnGetVideoRequestEvent(string providerTag, string variant)
	{
        if (PM.Utils.PMLogger.DEBUG)
            PM.Utils.PMLogger.Log("-----> Reporting OnGetVideoRequestEvent for: " + providerTag);

		if (GetVideoRequestEvent != null)
		    GetVideoRequestEvent(providerTag, variant);
        
	}

	protected virtual void OnVideoCachedSuccessfulEvent(string providerTag)
	{
        if (PM.Utils.PMLogger.DEBUG)
            PM.Utils.PMLogger.Log("-----> Reporting OnVideoCachedSuccessfulEvent for: " + providerTag);

		if (VideoCachedSuccessfulEvent != null)
			VideoCachedSuccessfulEvent(providerTag);
	}

	protected virtual void OnVideoCachedFailEvent(string providerTag)
	{
        if (PM.Utils.PMLogger.DEBUG)
            PM.Utils.PMLogger.Log("-----> Reporting OnVideoCachedFailEvent for: " + providerTag);

		if (VideoCachedFailEvent != null)
			VideoCachedFailEvent(providerTag);
	}


	protected virtual void OnVideoClickEvent(string providerTag)
	{
        if (PM.Utils.PMLogger.DEBUG)
            PM.Utils.PMLogger.Log("-----> Reporting OnVideoClickEvent for: " + providerTag);

		if (VideoClickEvent != null)
			VideoClickEvent(providerTag);
	}

	protected virtual void OnVideoDisplayEvent(string providerTag)
	{
        if (PM.Utils.PMLogger.DEBUG)
            PM.Utils.PMLogger.Log("-----> Reporting OnVideoDisplayEvent for: " + providerTag);

		if (VideoDisplayEvent != null)
			VideoDisplayEvent(providerTag);
	}

    #endregion
}
#endif
