using UnityEngine;
using System.Collections;
using PM.Interfaces;

#if UNITY_ANDROID
public class AndroidLeadboltProvider : MonoBehaviour, IProvider, IAdsProvider, ICachedInterstitial, IVideoAds, IVideoTracking, IInterstitialTracking {

	private bool isInitialized = false;
	private bool _isProviderEnable = true;
	private bool _isAdShown = false;
    private bool isAdCached = false;
	private bool adWhileCaching = false;
	private bool videoCached = false;
	private bool videoWhileCaching = false;
	private bool videoWasViewed = false;
	private bool isVideoEnable = true;

	public AndroidLeadboltProvider() {
	}

	public event AdAction FalseBackFromBackgroundEvent;
	
	private void OnFalseBackFromBackground() {
		if (FalseBackFromBackgroundEvent != null)
			FalseBackFromBackgroundEvent();
	}
	
	public void Initialize(Transform parent, string[] ids) {
		if(PM.Utils.PMLogger.DEBUG)	PM.Utils.PMLogger.Log("START LEADBOLT INITIALIZE");

		if (parent != null)
			transform.parent = parent;
		GameObject appTracker = new GameObject("AppTrackerAndroid", typeof(AppTrackerUnitySDK.AppTrackerAndroid));
		if (parent != null)
			appTracker.transform.parent = parent;
		AppTrackerUnitySDK.AppTrackerAndroid.startSession (ids[0]);
		
		AppTrackerUnitySDK.AppTrackerAndroid.onMediaFinishedEvent += HandleOnMediaFinishedEvent;
		AppTrackerUnitySDK.AppTrackerAndroid.onModuleCachedEvent += HandleOnModuleCachedEvent;
		AppTrackerUnitySDK.AppTrackerAndroid.onModuleClosedEvent += HandleOnModuleClosedEvent;
		AppTrackerUnitySDK.AppTrackerAndroid.onModuleFailedEvent += HandleOnModuleFailedEvent;
		AppTrackerUnitySDK.AppTrackerAndroid.onModuleLoadedEvent += HandleOnModuleLoadedEvent;

		isInitialized = true;

		if(PM.Utils.PMLogger.DEBUG)	PM.Utils.PMLogger.Log("END LEADBOLT INITIALIZE");
	}

    public bool IsProviderEnable { get { return _isProviderEnable; } set { _isProviderEnable = value; } }

	void HandleOnModuleLoadedEvent (string placement)
	{
		if(PM.Utils.PMLogger.DEBUG)	PM.Utils.PMLogger.Log("LB : onModuleLoadedEvent : " + placement);
		if (placement == "video") {
			OnVideoDisplayEvent("LB");
        } else if (placement == "inapp") {
			OnInterstitialDisplayEvent("LB");
		}
	}

	void HandleOnModuleFailedEvent (string placement, string error, bool cached)
	{
		if(PM.Utils.PMLogger.DEBUG)	PM.Utils.PMLogger.Log("LB : onModuleFailedEvent : " + placement + " : " + error + " : " + cached);

		if (placement == "inapp") {
			if(cached) {
				adWhileCaching = false;
				isAdCached = false;
				OnInterstitialCachedFailEvent("LB");
			} else {
				_isAdShown = false;
				StartCoroutine("WaitBeforeAdFail");
			} 
			
		} else if (placement == "video") {
			if(cached) {
				OnVideoCachedFailEvent("LB");
				videoWhileCaching = false;
				videoCached = false;
			} else {
				StartCoroutine("WaitBeforeFailWatching");
			}
		}
	}

	void HandleOnModuleClosedEvent (string placement)
	{
		if(PM.Utils.PMLogger.DEBUG)	PM.Utils.PMLogger.Log("LB : onModuleClosedEvent : " + placement);

		if (placement == "inapp") {
			adWhileCaching = false;
			isAdCached = false;
			_isAdShown = false;
			StartCoroutine("WaitBeforeEndOfAd");

		} else if (placement == "video") {
			videoWhileCaching = false;
			videoCached = false;
			if(!videoWasViewed) {
				StartCoroutine("WaitBeforeFailWatching");	
			}
			videoWasViewed = false;
		}
	}

	void HandleOnModuleCachedEvent (string placement)
	{
		if(PM.Utils.PMLogger.DEBUG)	PM.Utils.PMLogger.Log("LB : onModuleCachedEvent : " + placement);

		if (placement == "inapp") {
			if (adWhileCaching) {
				adWhileCaching = false;
				isAdCached = true;
				OnInterstitialCachedSuccessfulEvent("LB");
			}
		} else if (placement == "video") {
			if(videoWhileCaching) {
				OnVideoCachedSuccessfulEvent("LB");
				videoWhileCaching = false;
				videoCached = true;
			}
		}
	}

	void HandleOnMediaFinishedEvent (bool viewCompleted)
	{
		if(PM.Utils.PMLogger.DEBUG)	PM.Utils.PMLogger.Log("LB : onMediaFinishedEvent : " + viewCompleted.ToString());
		videoWasViewed = true;

		//once the video has completed, use the viewCompleted flag to determine if the 
		//user gained credit for watching or not.
		if (viewCompleted) {
			StartCoroutine("WaitBeforeWatchingSuccess");
		}
		else {
			StartCoroutine("WaitBeforeFailWatching");
		}
	}

	public event AdAction AdFailEvent;
	public event AdAction EndOfAdEvent;
	public event AdAction EndOfMoreGamesEvent;

	private void OnEndOfAd() {
		if (EndOfAdEvent != null) EndOfAdEvent();
		
	}
	
	private void OnAdFail() {
		if (AdFailEvent != null) AdFailEvent();
		
	}
	
	private void OnEndOfMoreGames() {
		if (EndOfMoreGamesEvent != null) EndOfMoreGamesEvent();
		
	}

    public bool ShowAd(string variant) {
		if (!isInitialized) {
			return false;
		}
		if (adWhileCaching) {
			return false;
		}
		Debug.Log("LB : ShowAd : " + isAdCached);
		if (isAdCached) {
			OnFalseBackFromBackground();
			_isAdShown = true;
			isAdCached = false;
			Debug.Log("LB : ShowAd : YES ");
			AppTrackerUnitySDK.AppTrackerAndroid.loadModule("inapp");
			return true;
		} else {
			Debug.Log("LB : ShowAd : NO : " + adWhileCaching);
			_isAdShown = false;
			adWhileCaching = false;
			CacheInterstitial(variant);
			return false;
		}
    }

    public bool ShowMoreGames(string variant) {
        return false;
    }

    public bool IsAdShowed {
		get {
			return _isAdShown;
		}
	}

    public bool IsBannerShowed {
		get {
			return false;
		}
	}

	public void CacheInterstitial(string variant) {
		if (!isInitialized) {
			return;
		}
		Debug.Log("LB : CacheInterstitial : before if");
		if (!isAdCached && !_isAdShown && !adWhileCaching) {
			OnGetInterstitialRequestEvent("LB", variant);
			Debug.Log("LB : CacheInterstitial : in if");
			adWhileCaching = true;
			AppTrackerUnitySDK.AppTrackerAndroid.loadModuleToCache("inapp");
		}
		Debug.Log("LB : CacheInterstitial : after if");
	}

	public bool IsInterstitialCached() {
		if(!isInitialized) {
			return false;
		}
		return isAdCached;
	}

	public event AdActionInt VideoWatchedWithSuccessEvent;
	public event AdAction FailWhileWathchingVideoEvent;
	public event AdAction VideoWatchingCaneceledEvent;

	private void OnVideoWatchingCaneceled() {
		if (VideoWatchingCaneceledEvent != null) VideoWatchingCaneceledEvent();
		
	}
	private void OnVideoWatchedWithSuccess(int points) {
		if (VideoWatchedWithSuccessEvent != null) VideoWatchedWithSuccessEvent(points);
		
	}
	private void OnFailWhileWathchingVideo() {
		if (FailWhileWathchingVideoEvent != null) FailWhileWathchingVideoEvent();
		
	}

	public bool IsVideoEnable {
		get {
			return isVideoEnable;
		}
		set {
			isVideoEnable = value;
		}
	}
	public bool IsVideoAvailable() {
		if(!isInitialized) {
			return false;
		}
		return videoCached;
	}
	public void CacheVideo(string variant) {
		if (!isInitialized) {
			return;
		}
		if(videoCached) {
			return;
		}
		OnGetVideoRequestEvent("LB", variant);
		videoWhileCaching = true;
		AppTrackerUnitySDK.AppTrackerAndroid.loadModuleToCache("video");
	}

	public void ShowVideoForCoin(string variant) {
		if (!isInitialized) {
			return;
		}
		if (videoCached) {
			videoCached = false;
			OnFalseBackFromBackground();
			AppTrackerUnitySDK.AppTrackerAndroid.loadModule("video");
		} else {
			videoWhileCaching = false;
			OnFalseBackFromBackground();
			AppTrackerUnitySDK.AppTrackerAndroid.loadModule("video");
		}
	}

    public PMVideoAvailability Availability {
        get { return PMVideoAvailability.after_cache; }
    }

	IEnumerator WaitBeforeAdFail() {
		yield return new WaitForEndOfFrame();
		OnAdFail();
	}
	
	IEnumerator WaitBeforeEndOfAd() {
		yield return new WaitForEndOfFrame();
		OnEndOfAd();
	}

	IEnumerator WaitBeforeFailWatching() {
		yield return new WaitForEndOfFrame();
		OnFailWhileWathchingVideo();
	}

	IEnumerator WaitBeforeWatchingSuccess() {
		yield return new WaitForEndOfFrame();
		OnVideoWatchedWithSuccess(1);
	}

	public event AdActionString VideoCachedSuccessfulEvent;
	public event AdActionString VideoCachedFailEvent;
	public event AdActionString VideoClickEvent;
	public event AdActionString VideoDisplayEvent;
	public event AdActionDoubleString GetVideoRequestEvent;

	protected virtual void OnGetVideoRequestEvent (string providerTag, string variant) {
		if(PM.Utils.PMLogger.DEBUG) PM.Utils.PMLogger.Log("-----> Reporting OnGetVideoRequestEvent for: " + providerTag);
		if (GetVideoRequestEvent != null) GetVideoRequestEvent(providerTag, variant);
	}
	
	protected virtual void OnVideoCachedSuccessfulEvent (string providerTag) {
		if(PM.Utils.PMLogger.DEBUG) PM.Utils.PMLogger.Log("-----> Reporting OnVideoCachedSuccessfulEvent for: " + providerTag);
		if (VideoCachedSuccessfulEvent != null) VideoCachedSuccessfulEvent(providerTag);
	}
	
	protected virtual void OnVideoCachedFailEvent (string providerTag) {
		if(PM.Utils.PMLogger.DEBUG) PM.Utils.PMLogger.Log("-----> Reporting OnVideoCachedFailEvent for: " + providerTag);
		if (VideoCachedFailEvent != null) VideoCachedFailEvent(providerTag);
	}
	
	protected virtual void OnVideoClickEvent (string providerTag) {
		if(PM.Utils.PMLogger.DEBUG) PM.Utils.PMLogger.Log("-----> Reporting OnVideoClickEvent for: " + providerTag);
		if (VideoClickEvent != null) VideoClickEvent(providerTag);
	}
	
	protected virtual void OnVideoDisplayEvent (string providerTag) {
		if(PM.Utils.PMLogger.DEBUG) PM.Utils.PMLogger.Log("-----> Reporting OnVideoDisplayEvent for: " + providerTag);
		if (VideoDisplayEvent != null) VideoDisplayEvent(providerTag);
	}

	public event AdActionString InterstitialCachedSuccessfulEvent;
	public event AdActionString InterstitialCachedFailEvent;
	public event AdActionString InterstitialClickedEvent;
	public event AdActionString InterstitialDisplayEvent;
	public event AdActionDoubleString GetInterstitialRequestEvent;

	private void OnGetInterstitialRequestEvent (string providerTag, string variant) {
		if(PM.Utils.PMLogger.DEBUG) PM.Utils.PMLogger.Log("-----> Reporting GetInterstitialRequestEvent for: " + providerTag);
		if (GetInterstitialRequestEvent != null) GetInterstitialRequestEvent(providerTag, variant);
	}

	private void OnInterstitialCachedSuccessfulEvent (string providerTag) {
		if(PM.Utils.PMLogger.DEBUG) PM.Utils.PMLogger.Log("-----> Reporting OnInterstitialCachedSuccessfulEvent for: " + providerTag);
		if (InterstitialCachedSuccessfulEvent != null) InterstitialCachedSuccessfulEvent(providerTag);
	}
	
	private void OnInterstitialCachedFailEvent (string providerTag) {
		if(PM.Utils.PMLogger.DEBUG) PM.Utils.PMLogger.Log("-----> Reporting OnInterstitialCachedFailEvent for: " + providerTag);
		if (InterstitialCachedFailEvent != null) InterstitialCachedFailEvent(providerTag);
	}
	
	private void OnInterstitialClickedEvent (string providerTag) {
		if(PM.Utils.PMLogger.DEBUG) PM.Utils.PMLogger.Log("-----> Reporting OnInterstitialClickedEvent for: " + providerTag);
		if (InterstitialClickedEvent != null) InterstitialClickedEvent(providerTag);
	}
	
	private void OnInterstitialDisplayEvent (string providerTag) {
		if(PM.Utils.PMLogger.DEBUG) PM.Utils.PMLogger.Log("-----> Reporting OnInterstitialDisplayEvent for: " + providerTag);
		if (InterstitialDisplayEvent != null) InterstitialDisplayEvent(providerTag);
	}

}
#endif
