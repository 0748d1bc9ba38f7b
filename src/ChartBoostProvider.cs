/*
 * Wraps the Chartboost SDK behind the game's ad-provider interfaces: public calls request caching
 * or showing, and the SDK's static callbacks later update this object's flags and raise the
 * matching C# events. Interstitials for the default location are tracked by
 * hasCachedInterestitial, whileCachingInterstitial and cacheAndShow, so a show request made before
 * an ad is ready is held until the cache callback arrives. Named locations are tracked separately
 * in haveCachedLocations. Rewarded videos use isVideoShowed and currentVideoPoints to decide
 * between paying a reward, reporting a watch failure or reporting a cache failure. Initialize must
 * run first, since it creates the location dictionary and subscribes the callbacks.
 */
using UnityEngine;
using System.Collections.Generic;
using PM.Utils;

public class ChartBoostProvider : MonoBehaviour, IProvider, IAdsProvider, ILocationAdsProvider, IVideoAds, ICachedInterstitial, IVideoTracking, IInterstitialTracking, ITouchesDisablingPossible
{
	#region Private members

	private bool isProviderEnable = true;
	/// <summary>
	/// Default location used by ShowAd, CacheInterstitial and the video calls; Initialize replaces
	/// it when the remote parameter CB_LOCATION is non-empty.
	/// </summary>
	private ChartboostSDK.CBLocation cbLocation = ChartboostSDK.CBLocation.Default;
	
	/// <summary>
	/// Set when ShowAd finds nothing cached, so that didCacheInterstitialEvent shows the ad as soon
	/// as it arrives; cleared there or by a load failure.
	/// </summary>
	private bool cacheAndShow;
	/// <summary>
	/// True from the moment a rewarded video is shown until its close or load-failure callback,
	/// which only act while it is set.
	/// </summary>
	private bool isVideoShowed;
	/// <summary>
	/// True while an interstitial or more-games screen is expected on screen; the close, click and
	/// failure callbacks use it so the end of an ad is reported once.
	/// </summary>
	private bool isAdShow;
	private bool hasCachedInterestitial;
	/// <summary>
	/// Guards against sending a second cache request for the default location while one is in
	/// flight.
	/// </summary>
	private bool whileCachingInterstitial;
	
	private int touchesSemafor;
	
	#endregion
	#region Video Private Members

	/// <summary>
	/// Set by the video display callback and cleared again on close.
	/// </summary>
	private bool videoWasDisplayed;
	/// <summary>
	/// -1 means no completion reward has been received; didCompleteRewardedVideo stores the reward
	/// here and the close callback pays it and resets it.
	/// </summary>
	private int currentVideoPoints = -1;
	private float lastTimeOfVideoClick;
	private bool isVideoEnable = true;
	#endregion

	#region Private methods
/// <summary>
/// Keyed by location name; true means an interstitial for that named location is cached and ready
/// to show.
/// </summary>
private Dictionary<string,bool> haveCachedLocations;
	private string moreGamesLocation;
	
	private void OnFalseBackFromBackground()
	{
		if (FalseBackFromBackgroundEvent != null)
		{
			FalseBackFromBackgroundEvent();
		}
	}
	
	private void OnAdFail()
	{
		if (AdFailEvent != null)
		{
			AdFailEvent();
		}
	}

	private void OnEndOfAd()
	{
		if (EndOfAdEvent != null)
		{
			EndOfAdEvent();
		}
	}
	
	private void OnEndOfMoreGames()
	{
		OnTouchesEnable();
		
		if (EndOfMoreGamesEvent != null)
		{
			EndOfMoreGamesEvent();
		}
	}
	
	/// <summary>
	/// Subscribes to the SDK's static events; Initialize calls it before its first cache request so
	/// that the result of that request is received.
	/// </summary>
	private void InitEventHandlers()
	{
		ChartboostSDK.Chartboost.didCacheInterstitial += didCacheInterstitialEvent;
		ChartboostSDK.Chartboost.didFailToLoadInterstitial += didFailToLoadInterstitialEvent;
		ChartboostSDK.Chartboost.didDismissInterstitial += didDismissInterstitialEvent;
		ChartboostSDK.Chartboost.didCloseInterstitial += didCloseInterstitialEvent;
		ChartboostSDK.Chartboost.didClickInterstitial += didClickInterstitialEvent;

		ChartboostSDK.Chartboost.didFailToLoadMoreApps += didFailToLoadMoreAppsEvent;
		ChartboostSDK.Chartboost.didCacheMoreApps += didCacheMoreAppsEvent;
		// A click on more-apps is treated like a close: both end the more-games screen.
		ChartboostSDK.Chartboost.didClickMoreApps += didFinishMoreAppsEvent;
		ChartboostSDK.Chartboost.didCloseMoreApps += didFinishMoreAppsEvent;
		
		ChartboostSDK.Chartboost.didDisplayRewardedVideo += (location) => {
			videoWasDisplayed = true;
			OnVideoDisplayEvent ("CB");
		};

		ChartboostSDK.Chartboost.didClickRewardedVideo += (location) => {
			if (PMLogger.DEBUG)
				PMLogger.Log ("CB VIDEO didClickRewardedVideo : location= " + location + " lastTimeOfClick=" + lastTimeOfVideoClick);
			
			// Debounces video clicks to one per second of real time. Example: a click counted at
			// 10.0 s, another at 10.5 s gives 0.5, not above 1, so it is ignored; one at 11.2 s
			// gives 1.2 and is reported.
			if (Time.realtimeSinceStartup - lastTimeOfVideoClick > 1f) {
				OnVideoClickEvent ("CB");
				lastTimeOfVideoClick = Time.realtimeSinceStartup;
			} else if (PMLogger.DEBUG)
				PMLogger.Log ("CB VIDEO didClickRewardedVideo : DOUBLE CLICK");
		};

		ChartboostSDK.Chartboost.didCloseRewardedVideo += (location) => {
			if (PMLogger.DEBUG)
				PMLogger.Log ("CB VIDEO didCloseRewardedVideo : location= " + location);

			if (isVideoShowed)
			{
				isVideoShowed = false;

				// The reward is paid only if the completion callback arrived before the close; a
				// video closed early leaves -1 and pays nothing.
				if (currentVideoPoints != -1)
					OnVideoWatchedWithSuccess(currentVideoPoints);
				else
					OnVideoWatchingCaneceled();

				OnTouchesEnable();
				currentVideoPoints = -1;
				videoWasDisplayed = false;
			}
		};
		
		ChartboostSDK.Chartboost.didCompleteRewardedVideo += (location, reward) => {
			if (PMLogger.DEBUG)
				PMLogger.Log ("CB VIDEO  didCompleteRewardedVideoEvent : points= " + reward);

			currentVideoPoints = reward;
		};

		ChartboostSDK.Chartboost.didCacheRewardedVideo += (location) => {
			whileCachingVideo = false;
		
			if (PMLogger.DEBUG)
				PMLogger.Log ("CB VIDEO  didCacheRewardedVideoEvent : location= " + location);

			OnVideoCachedSuccessfulEvent ("CB");
		};
		
		ChartboostSDK.Chartboost.didFailToLoadRewardedVideo += (location, error) => {
			if (PMLogger.DEBUG)
				PMLogger.Log ("CB VIDEO didFailToLoadRewardedVideoEvent : location= " + location + " with error: " + error);

			// A failure during an active show counts as a failed watch; otherwise it can only be
			// the answer to a cache request.
			if (isVideoShowed)
			{
				isVideoShowed = false;
				
				OnTouchesEnable();
				OnFailWhileWathchingVideo();
			}
			else
			{
				whileCachingVideo = false;
				OnVideoCachedFailEvent ("CB");
			}
		};
	}

	/// <summary>
	/// Routes a failed interstitial load either to the default-location state or to the
	/// per-location dictionary, then ends any ad still marked as showing.
	/// </summary>
	private void didFailToLoadInterstitialEvent(ChartboostSDK.CBLocation location, ChartboostSDK.CBImpressionError error)
	{
		PMLogger.Log("didFailToLoadInterstitialEvent: " + location + "with error: " + error);
		OnInterstitialCachedFailEvent ("CB");

		// A location equal to the default, or one whose name is empty or "NULL", is handled as the
		// default location.
		if (location == cbLocation || string.IsNullOrEmpty(location.ToString()) || location.ToString().ToUpper() == "NULL")
		{
			whileCachingInterstitial = false;
			
			// A show was waiting on this cache request, so the failure is reported to the caller
			// as a failed ad.
			if (cacheAndShow)
			{
				cacheAndShow = false;
				isAdShow = false;

				OnTouchesEnable();
				OnAdFail();
			}

			hasCachedInterestitial = false;
		}
		else if (!haveCachedLocations.ContainsKey (location.ToString()))
		{
			OnGetInterstitialRequestEvent("CB","save");
			isAdShow = false;
			OnTouchesEnable();
			OnAdFail();

			haveCachedLocations.Add(location.ToString(), false);
			ChartboostSDK.Chartboost.cacheInterstitial(location);
		}
		else
			haveCachedLocations[location.ToString()] = false;



		// Any ad still marked as showing is closed out here so callers are not left waiting for an
		// end event.
		if (isAdShow)
		{
			isAdShow = false;
			OnTouchesEnable();
			OnEndOfAd();
		}
	}

	private void didDismissInterstitialEvent(ChartboostSDK.CBLocation location)
	{
		PMLogger.Log("didDismissInterstitia lEvent: " + location);
	}

	private void didCloseInterstitialEvent(ChartboostSDK.CBLocation location)
	{
		PMLogger.Log("didCloseInterstitialEvent: " + location);
		
		// The display event is reported on close, and only for an ad this provider started.
		if (isAdShow)
		{
			OnInterstitialDisplayEvent("CB");
			OnTouchesEnable();
			OnEndOfAd();		
			isAdShow = false;
		}
	}

	private void didClickInterstitialEvent(ChartboostSDK.CBLocation location)
	{
		// A click ends the ad: listeners hear FalseBackFromBackground first, then the click, then
		// EndOfAd.
		if (isAdShow)
		{
			PMLogger.Log("didClickInterstitialEvent: " + location);
			
			OnFalseBackFromBackground();
			OnInterstitialClickedEvent("CB");
		
			OnTouchesEnable();
			OnEndOfAd();
			isAdShow = false;
		}
	}

	/// <summary>
	/// On success for the default location, either marks the ad ready or, when a show is waiting,
	/// shows it at once and requests the next one. Named locations are recorded in
	/// haveCachedLocations.
	/// </summary>
	private void didCacheInterstitialEvent(ChartboostSDK.CBLocation location)
	{
		OnInterstitialCachedSuccessfulEvent ("CB");
		if (location == cbLocation || string.IsNullOrEmpty(location.ToString()) || location.ToString().ToUpper() == "NULL")
		{
			whileCachingInterstitial = false;
			
			if (!cacheAndShow)
			{
				hasCachedInterestitial = true;
			}
			else
			{
				OnGetInterstitialRequestEvent("CB","auto");
				cacheAndShow = false;
				hasCachedInterestitial = false;
				// Showing and then recaching right away keeps a fresh interstitial loading for the
				// next ShowAd call.
				ChartboostSDK.Chartboost.showInterstitial(cbLocation);
				ChartboostSDK.Chartboost.cacheInterstitial(cbLocation);
				whileCachingInterstitial = true;
			}		
		}
		else if (!haveCachedLocations.ContainsKey(location.ToString()))
		{
			haveCachedLocations.Add(location.ToString(), true);
		}
		else
			haveCachedLocations[location.ToString()] = true;

		PMLogger.Log("didCacheInterstitialEvent: " + location);
	}

	private void didFailToLoadMoreAppsEvent(ChartboostSDK.CBLocation location, ChartboostSDK.CBImpressionError error)
	{
		PMLogger.Log("didFailToLoadMoreAppsEvent: location: " + location + "with error: " + error);
		
		// The end of more-games is reported only if a more-games or ad show was marked as active.
		if (isAdShow)
		{
			OnEndOfMoreGames();
		}

		isAdShow = false;
	}

	private void didFinishMoreAppsEvent(ChartboostSDK.CBLocation location)
	{
		PMLogger.Log("didFinishMoreAppsEvent: " + location);
		
		if (isAdShow)
		{		
			OnEndOfMoreGames();
		}
		
		isAdShow = false;
	}

	private void didCacheMoreAppsEvent(ChartboostSDK.CBLocation location)
	{
		PMLogger.Log("didCacheMoreAppsEvent " + location);
	}

	#endregion

	#region IAdsProvider implementation

	public event AdAction FalseBackFromBackgroundEvent;
	public event AdAction AdFailEvent;
	public event AdAction EndOfAdEvent;
	public event AdAction EndOfMoreGamesEvent;

	/// <summary>
	/// Needs ids with at least two elements: ids[0] is the app id and ids[1] the app signature
	/// passed to CBSettings.setAppId.
	/// </summary>
	public void Initialize(Transform parent, string[] ids)
	{
		haveCachedLocations = new Dictionary<string, bool>();

		if (PMLogger.DEBUG)
			PMLogger.Log("Start ChartBoost Initialization");

		if (parent != null)
		{
			this.transform.parent = parent;
		}

		// A non-empty remote CB_LOCATION value overrides the default location for every later
		// default-location call.
		if (PluginManager.GetRemoteParameter ("CB_LOCATION") != string.Empty) {
			cbLocation = ChartboostSDK.CBLocation.locationFromName (PluginManager.GetRemoteParameter ("CB_LOCATION"));
		}

		string appId = ids[0];
		string ChartboostAppSignature  = ids[1];

		ChartboostSDK.CBSettings.Instance.selectedAndroidPlatformIndex = 0;

		ChartboostSDK.CBSettings.setAppId(appId, ChartboostAppSignature);

		ChartboostSDK.Chartboost chartboostInstance = ChartboostSDK.Chartboost.Create();
		
		if (parent != null)
		{
			chartboostInstance.transform.parent = parent;
		}
		
		if (PMLogger.DEBUG)
		{
			ChartboostSDK.CBSettings.enableLogging(true);
		}

		// Also creates a GameObject carrying the Chartboost component, parented under the same
		// parent when one is given.
		GameObject chartboostAdsGO = new GameObject("Chartboost", new System.Type[]{typeof(ChartboostSDK.Chartboost)});
		
		if (parent != null)
		{
			chartboostAdsGO.transform.parent = parent;
		}
		
		InitEventHandlers();
		
		// Starts caching the first default interstitial right away, so it can be ready before the
		// first ShowAd call.
		OnGetInterstitialRequestEvent("CB","auto");
		hasCachedInterestitial = false;
		
		ChartboostSDK.Chartboost.cacheInterstitial(cbLocation);
		whileCachingInterstitial = true;

		// If a CPChartBoostProvider exists in the scene, it is handed a reference to this
		// provider.
		CPChartBoostProvider cb = (CPChartBoostProvider)FindObjectOfType (typeof(CPChartBoostProvider));

		if (cb != null)
			cb.SetCBProvider (this);

		if (PMLogger.DEBUG)
			PMLogger.Log("Finish ChartBoost Initialization");
	}

	public void Initialize(string[] ids)
	{
		Initialize(null, ids);
	}

	/// <summary>
	/// Shows the ad.
	/// </summary>
	public bool ShowAd(string variant)
	{
		if (hasCachedInterestitial)
		{
			if (PMLogger.DEBUG)
				PMLogger.Log ("HAS CACHED INTERESTITIAL");

			OnGetInterstitialRequestEvent("CB",variant);

			OnTouchesDisable();
			
			ChartboostSDK.Chartboost.showInterstitial(cbLocation);
			// The cached flag is cleared before recaching so the next call waits for
			// didCacheInterstitialEvent to set it again.
			hasCachedInterestitial = false;
			ChartboostSDK.Chartboost.cacheInterstitial(cbLocation);
			whileCachingInterstitial = true;
		}
		else
		{
			if (PMLogger.DEBUG)
				PMLogger.Log ("DO NOT HAS CACHED INTERESTITIAL, CACHE AND SHOW");
			
			OnGetInterstitialRequestEvent("CB",variant);
			ChartboostSDK.Chartboost.cacheInterstitial(cbLocation);
			whileCachingInterstitial = true;
			// With nothing cached, the show is deferred: didCacheInterstitialEvent will show it,
			// or didFailToLoadInterstitialEvent will report AdFail.
			cacheAndShow = true;
		}
		isAdShow = true;
		return true;
	}
	/// <summary>
	/// Shows the more games.
	/// </summary>
	public bool ShowMoreGames(string variant)
	{
		
		OnTouchesDisable();
		
		ChartboostSDK.Chartboost.showMoreApps(cbLocation);
		isAdShow = true;
		
		return true;
	}
	
	public bool IsAdShowed{ get {
			return isAdShow;
		}
	}
	
	public bool IsBannerShowed { get {
			return false;
		}
	}
	
	public bool IsProviderEnable { get {
			return isProviderEnable;
		} set {
			isProviderEnable = value;
		}
	}

	#endregion
	
	#region ICachedInterstitial implementation
	
	/// <summary>
	/// Does nothing when an ad is already cached or a request is in flight, so repeated calls send
	/// no duplicate requests.
	/// </summary>
	public void CacheInterstitial(string variant)
	{
		if (!hasCachedInterestitial && !whileCachingInterstitial)
		{
			OnGetInterstitialRequestEvent("CB",variant);
			ChartboostSDK.Chartboost.cacheInterstitial(cbLocation);
			whileCachingInterstitial = true;
			// A plain cache request must not trigger a show when it completes.
			cacheAndShow = false;
		}
	}
	
	public bool IsInterstitialCached()
	{
		return hasCachedInterestitial;
	}

	/// <summary>
	/// Defers AdFail to the end of the frame instead of raising it inside the caller's
	/// ShowAdWithLocation call.
	/// </summary>
	private System.Collections.IEnumerator WaitBeforeFail()
	{
		yield return new WaitForEndOfFrame();
		OnAdFail();
	}

	#endregion

	#region ITouchesDisablingPossible implementation


	
	public event AdAction TouchesEnableEvent;
	public event AdAction TouchesDisableEvent;

	private void OnTouchesEnable()
	{
	}
	
	private void OnTouchesDisable()
	{
	}
	#endregion

	#region IRewardGain implementation

	public event AdActionString VideoCachedSuccessfulEvent;
	public event AdActionString VideoCachedFailEvent;
	public event AdActionString VideoClickEvent;
	public event AdActionString VideoDisplayEvent;
	
	public event AdActionDoubleString GetVideoRequestEvent;
	protected virtual void OnGetVideoRequestEvent (string providerTag, string variant)
	{
		if (PMLogger.DEBUG)
			PMLogger.Log ("-----> Reporting OnGetVideoRequestEvent for: " + providerTag);

		if (GetVideoRequestEvent != null)
			GetVideoRequestEvent (providerTag, variant);
	}
	
	protected virtual void OnVideoCachedSuccessfulEvent (string providerTag)
	{
		if (PMLogger.DEBUG)
			PMLogger.Log ("-----> Reporting OnVideoCachedSuccessfulEvent for: " + providerTag);

		if (VideoCachedSuccessfulEvent != null)
			VideoCachedSuccessfulEvent (providerTag);
	}
	
	protected virtual void OnVideoCachedFailEvent (string providerTag)
	{
		if (PMLogger.DEBUG)
			PMLogger.Log ("-----> Reporting OnVideoCachedFailEvent for: " + providerTag);

		if (VideoCachedFailEvent != null)
			VideoCachedFailEvent (providerTag);
	}
	
	protected virtual void OnVideoClickEvent (string providerTag)
	{
		if (PMLogger.DEBUG)
			PMLogger.Log ("-----> Reporting OnVideoClickEvent for: " + providerTag);

		if (VideoClickEvent != null)
			VideoClickEvent (providerTag);
	}
	
	protected virtual void OnVideoDisplayEvent (string providerTag)
	{
		if (PMLogger.DEBUG)
			PMLogger.Log ("-----> Reporting OnVideoDisplayEvent for: " + providerTag);

		if (VideoDisplayEvent != null)
			VideoDisplayEvent (providerTag);
	}


	#endregion

	#region InterstitialTrack members
	
	public event AdActionString InterstitialCachedSuccessfulEvent;
	public event AdActionString InterstitialCachedFailEvent;
	public event AdActionString InterstitialClickedEvent;
	public event AdActionString InterstitialDisplayEvent;
	
	public event AdActionDoubleString GetInterstitialRequestEvent;
	private void OnGetInterstitialRequestEvent (string providerTag, string variant)
	{
		if (PMLogger.DEBUG)
			PMLogger.Log ("-----> Reporting GetInterstitialRequestEvent for: " + providerTag);

		if (GetInterstitialRequestEvent != null)
			GetInterstitialRequestEvent (providerTag, variant);
	}
	
	private void OnInterstitialCachedSuccessfulEvent (string providerTag)
	{
		if (PMLogger.DEBUG)
			PMLogger.Log ("-----> Reporting OnInterstitialCachedSuccessfulEvent for: " + providerTag);

		if (InterstitialCachedSuccessfulEvent != null)
			InterstitialCachedSuccessfulEvent (providerTag);
	}
	
	private void OnInterstitialCachedFailEvent (string providerTag)
	{
		if (PMLogger.DEBUG)
			PMLogger.Log ("-----> Reporting OnInterstitialCachedFailEvent for: " + providerTag);

		if (InterstitialCachedFailEvent != null)
			InterstitialCachedFailEvent (providerTag);
	}
	
	private void OnInterstitialClickedEvent (string providerTag)
	{
		if (PMLogger.DEBUG)
			PMLogger.Log ("-----> Reporting OnInterstitialClickedEvent for: " + providerTag);

		if (InterstitialClickedEvent != null)
			InterstitialClickedEvent (providerTag);
	}
	
	private void OnInterstitialDisplayEvent (string providerTag)
	{
		if (PMLogger.DEBUG)
			PMLogger.Log ("-----> Reporting OnInterstitialDisplayEvent for: " + providerTag);

		if (InterstitialDisplayEvent != null)
			InterstitialDisplayEvent (providerTag);
	}
	#endregion
		
	#region ILocationAdsProvider implementation

	/// <summary>
	/// Shows a ready interstitial for a named location, or reports failure at the end of the frame
	/// when the location is known but not ready. An unknown location is only cached, with no show
	/// and no failure event. Always returns true.
	/// </summary>
	public bool ShowAdWithLocation(string locationName)
	{
		ChartboostSDK.CBLocation location = ChartboostSDK.CBLocation.locationFromName(locationName);


		if (haveCachedLocations.ContainsKey(location.ToString()))
		{
			
			// The flag is cleared after showing, so a second call needs a new cache callback for
			// this location.
			if (haveCachedLocations[location.ToString()])
			{
				if (PMLogger.DEBUG)
					PMLogger.Log ("HAS CACHED INTERESTITIAL for location: " + location);
				
				OnTouchesDisable();
				ChartboostSDK.Chartboost.showInterstitial(location);
				isAdShow = true;
				
				haveCachedLocations[location.ToString()] = false;
			}
			else
			{
				if (PMLogger.DEBUG)
					PMLogger.Log ("DO NOT HAS CACHED INTERESTITIAL for location " + location);
				
			
				
				StartCoroutine(WaitBeforeFail());
			}
			
			// Requests the next interstitial for this location whether or not one was just shown.
			ChartboostSDK.Chartboost.cacheInterstitial(location);
			
		}
		else
		{
			ChartboostSDK.Chartboost.cacheInterstitial(location);
		}
		return true;
		
		
	}
	
	public bool ShowMoreGamesWithLocation(string locationName)
	{
		ChartboostSDK.CBLocation location = ChartboostSDK.CBLocation.locationFromName(locationName);
		
		OnTouchesDisable();
		
		ChartboostSDK.Chartboost.showMoreApps(location);
		isAdShow = true;
		
		return true;
	}

	#endregion

	#region IVideoTracking implementation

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
	
	public event AdActionInt VideoWatchedWithSuccessEvent;
	public event AdAction FailWhileWathchingVideoEvent;
	public event AdAction VideoWatchingCaneceledEvent;
	
	/// <summary>
	/// Videos can be shown only after they have been cached.
	/// </summary>
	public PMVideoAvailability Availability { get { return PMVideoAvailability.after_cache; } }
	
	public bool IsVideoEnable { get { return isVideoEnable; } set { isVideoEnable = value; } }

	#endregion
	#region IVideoAds implementation

	/// <summary>
	/// Set by CacheVideo and cleared by the video cache or load-failure callback, so only one video
	/// cache request is in flight.
	/// </summary>
	bool whileCachingVideo;

	public bool IsVideoAvailable ()
	{
		return ChartboostSDK.Chartboost.hasRewardedVideo (cbLocation);
	}

	public void CacheVideo (string variant)
	{
		if (PMLogger.DEBUG)
			PMLogger.Log ("ChartBoostProvider :: CacheVideo");
		
		// Turns on video prefetching before every default-location cache request.
		ChartboostSDK.Chartboost.setShouldPrefetchVideoContent (true);
		CacheVideo (cbLocation, variant);
	}
	


	public void ShowVideoForCoin (string variant)
	{
		if (PMLogger.DEBUG)
			PMLogger.Log ("ChartBoostProvider :: ShowVideoForCoin");
		
		ShowVideoForCoin (cbLocation, variant);
	}
	
	public void CacheVideo (ChartboostSDK.CBLocation location, string variant)
	{
		// Skips the request when a video is already available, a request is pending, or a video is
		// playing.
		if (!ChartboostSDK.Chartboost.hasRewardedVideo(location) && !whileCachingVideo && !isVideoShowed)
		{
			whileCachingVideo = true;

			OnGetVideoRequestEvent("CB",variant);
			ChartboostSDK.Chartboost.cacheRewardedVideo(location);
		}
	}

	public void ShowVideoForCoin (ChartboostSDK.CBLocation location, string variant)
	{
		// The video path runs only when the SDK reports a video ready for the location;
		// isVideoShowed lets the close and failure callbacks know a show is active.
		if (ChartboostSDK.Chartboost.hasRewardedVideo(location))
		{
			if (PMLogger.DEBUG)
				PMLogger.Log ("ChartBoostProvider :: ShowVideoForCoin :: hasRewardedVideo");
			
			OnTouchesDisable();
			
			isVideoShowed = true;
			OnFalseBackFromBackground();
			ChartboostSDK.Chartboost.showRewardedVideo(location);
		}
		else
		{
			if (PMLogger.DEBUG)
				PMLogger.Log ("ChartBoostProvider :: ShowVideoForCoin :: HASN'T RewardedVideo");

			OnGetVideoRequestEvent("CB",variant);
			// With no video ready, a cache request is sent for later use, but the current watch is
			// reported as failed at the end of the frame.
			ChartboostSDK.Chartboost.cacheRewardedVideo(location);

			StartCoroutine(WaitBeforeFailWatching());
		}		
	}

	private System.Collections.IEnumerator WaitBeforeFailWatching()
	{
		yield return new WaitForEndOfFrame();
		OnFailWhileWathchingVideo();
	}



	#endregion
}
