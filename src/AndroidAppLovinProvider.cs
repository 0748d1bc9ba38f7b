/*
 * Bridges the AppLovin SDK to the game's ad manager. The SDK reports back by sending short event
 * strings to onAppLovinEventReceived, and the class turns them into flag changes and C# events.
 * Interstitials are tracked with isAdShow, hasCachedInterstitial and whileCachingInterstitial,
 * rewarded videos with isVideoAdCached, whileCaching and videoForCoinShowed, and the banner with
 * isBannerShow. Callers must run Initialize first, then cache with CacheInterstitial or
 * CacheVideo, then show with ShowAd or ShowVideoForCoin; ShowAd and ShowVideoForCoin only play an
 * ad whose load has already finished.
 */
using System.Collections.Generic;

using PM.Utils;

using UnityEngine;
using System.Collections;

/// <summary>
/// Every provider-tagged event raised by this class carries the same fixed tag "AL", so listeners
/// can tell this provider apart from others.
/// </summary>
public class AndroidAppLovinProvider : MonoBehaviour, IProvider, IAdsProvider, IBannerProvider, IKillShowedAd, IVideoAds, ICachedInterstitial, IVideoTracking, IInterstitialTracking
{

    public event AdAction FalseBackFromBackgroundEvent;

    public event AdAction AdFailEvent;

    public event AdAction EndOfAdEvent;

    public event AdAction EndOfMoreGamesEvent;

    public event AdAction BannerHideEvent;

    public event AdAction BannerIsNotShownEvent;

    public event AdActionString ClickOnBannerEvent;

    /// <summary>
    /// Each raiser checks its event for null before invoking it, so firing while nobody is
    /// subscribed does nothing.
    /// </summary>
    void OnFalseBackFromBackground()
    {
        if (FalseBackFromBackgroundEvent != null) FalseBackFromBackgroundEvent();
    }
    void OnAdFail()
    {
        if (AdFailEvent != null) AdFailEvent();
    }
    void OnEndOfAd()
    {
        if (EndOfAdEvent != null) EndOfAdEvent();
    }
    void OnEndOfMoreGames()
    {
        if (EndOfMoreGamesEvent != null) EndOfMoreGamesEvent();
    }
    void OnBannerHide()
    {
        if (BannerHideEvent != null) BannerHideEvent();
    }
    void OnBannerNotShown()
    {
        if (BannerIsNotShownEvent != null) BannerIsNotShownEvent();
    }
    void ClickOnBanner()
    {
        if (ClickOnBannerEvent != null) ClickOnBannerEvent("AL");
    }

    /// <summary>
    /// isAdShow becomes true only in ShowAd. Hide, click, failure, video end and KillShowedAd each
    /// clear it and raise EndOfAd or AdFail, so every shown interstitial is reported as finished
    /// once.
    /// </summary>
    bool isAdShow = false;
    bool isBannerShow = false;
    
    /// <summary>
    /// Together these two flags keep CacheInterstitial from starting a second preload while one is
    /// pending or already loaded.
    /// </summary>
    bool hasCachedInterstitial = false;
    bool whileCachingInterstitial = false;

    /// <summary>
    /// videoForCoinShowed marks a rewarded video that was actually started, so that only its end
    /// grants points and only its failure is reported to the player.
    /// </summary>
    bool videoForCoinShowed = false;
    bool whileCaching = false;
	
    /// All applovin events manager
	public void onAppLovinEventReceived( string evt )
	{
        // The SDK delivers these strings to the GameObject named in SetUnityAdListener, which is
        // why Initialize renames this object. A string that matches no branch is only logged.
        if (PMLogger.DEBUG) PMLogger.Log("PM_AppLovin EVENT: " + evt);		
		if( evt == "HIDDENINTER" )
		{            
			AdWasHidden( evt );
		}
		else if( evt == "CLICKED" )
		{            
			AdWasClicked( evt );
		}
		else if( evt == "LOADFAILED" )
		{
			// This failure string goes to AdDidFail, which works out from the current flags which
			// ad failed.
			AdDidFail( evt );
		}
        else if (evt == "LOADEDBANNER")
        {
            BannerDidLoad(evt);
        }
        else if (evt == "LOADEDINTER")
        {
            InterestitalDidLoad(evt);
        }
        else if (evt == "LOADINTERFAILED")
        {
            InterstitialFailedToLoad(evt);
        }
		else if( evt == "DISPLAYEDINTER" )
		{
            InterstitialDisplayed(evt);
		}
		else if( evt == "LOADEDREWARDED" )
		{
			VideoAdDidLoad( evt );
		}
		else if( evt == "LOADREWARDEDFAILED" )
		{
			VideoAdLoadFailed( evt );
		}
		else if( evt == "VIDEOBEGAN" )
		{ 
			VideoPlaybackBegin( evt );
		}
		else if( evt == "VIDEOSTOPPED" )
		{ 
			VideoPlaybackEnd( evt );
		}
	}

    #region Ad Interstitial Actions
	public void AdWasDisplayed( string text)
	{
        if (PMLogger.DEBUG) PMLogger.Log("PM_AppLovin AdWasDisplayed = " + text);
	}
	
	public void AdWasHidden( string text)
	{
        if (PMLogger.DEBUG) PMLogger.Log("PM_AppLovin AdWasHidden = " + text);
        // The guard stops a hide that arrives after a click, which has already ended the ad, from
        // raising EndOfAd a second time.
        if (isAdShow)
        {
            hasCachedInterstitial = false;
            OnEndOfAd();
            isAdShow = false;
        }
	}
	
	public void AdWasClicked( string text)
	{
        if (PMLogger.DEBUG) PMLogger.Log("PM_AppLovin AdWasClicked = " + text);
        // This is raised on every click, even when no interstitial is tracked as showing.
        OnFalseBackFromBackground();
        if (isAdShow)
        {
            hasCachedInterstitial = false;
            OnEndOfAd();
            isAdShow = false;
            // A click ends the ad: listeners get EndOfAd first and then InterstitialClicked.
            OnInterstitialClickedEvent("AL");
        }
	}
	
	public void AdDidFail( string text)
	{
        if (PMLogger.DEBUG) PMLogger.Log("PM_AppLovin AdDidFail = " + text);
        // The failure string does not say which ad failed, so precedence decides: any pending
        // interstitial preload is dropped, then the banner is blamed if it is flagged, else a
        // shown interstitial, else the rewarded video. For example, with both a banner and an
        // interstitial flagged, only BannerIsNotShown fires and isAdShow stays true.
        if (whileCachingInterstitial)
        {
            whileCachingInterstitial = false;
            hasCachedInterstitial = false;
        }
        if (isBannerShow)
        {
            isBannerShow = false;
            OnBannerNotShown();
        }
        else if (isAdShow)
        {
            hasCachedInterstitial = false;
            isAdShow = false;
            OnAdFail();
        }
        else
        {
            VideoAdDidFail(text);
        }
	}
    #endregion

    #region Banner Actions
	public void BannerDidLoad( string text)
	{
        if (PMLogger.DEBUG) PMLogger.Log("PM_AppLovin BannerDidLoad = " + text);
        // A banner that finishes loading when ShowBanner was not requested, or after HideBanner,
        // is hidden at once.
        if (!isBannerShow)
        {
            AppLovin.HideAd();
        }
	}
    #endregion

    #region Interstitial Actions
	public void InterestitalDidLoad( string text)
	{
        if (PMLogger.DEBUG) PMLogger.Log("PM_AppLovin InterestitalDidLoad = " + text);

        // The flags change before listeners run, so inside the handler IsInterstitialCached()
        // already returns true and ShowAd shows the ad.
        whileCachingInterstitial = false;
        hasCachedInterstitial = true;
        OnInterstitialCachedSuccessfulEvent("AL");
	}
	
	public void InterstitialFailedToLoad( string text)
	{
        PMLogger.Log("PM_AppLovin Failed To load Interstitial event: " + text);
        OnInterstitialCachedFailEvent("AL");
        whileCachingInterstitial = false;
        hasCachedInterstitial = false;
	}


	public void InterstitialDisplayed( string text)
	{
        PMLogger.Log("PM_AppLovin Interstitial Displayed = " + text);
        OnInterstitialDisplayEvent("AL");
        // ShowAd already cleared this flag. Clearing it again keeps the state right for a display
        // that ShowAd did not start.
        hasCachedInterstitial = false;
	}
    #endregion
	public void AdDidLoad( string text)
	{
        if (PMLogger.DEBUG) PMLogger.Log("PM_AppLovin AdDidLoad = " + text); 
	}
     
	public void VideoAdDidFail( string text)
	{
        if (PMLogger.DEBUG) PMLogger.Log("PM_AppLovin VideoAdDidFail = " + text); 
        // A failed load that no player was waiting on only clears whileCaching. Only a video
        // started through ShowVideoForCoin reports FailWhileWathchingVideo.
        if (videoForCoinShowed)
        {
            videoForCoinShowed = false;
            OnFailWhileWathchingVideo();
        }
		whileCaching = false;
	}
     
	public void VideoAdDidLoad( string text)
	{
        if (PMLogger.DEBUG) PMLogger.Log("PM_AppLovin VideoAdDidLoad = " + text); 
		// The flags are set before the event fires, so a handler calling IsVideoAvailable sees
		// true.
		isVideoAdCached = true;
		whileCaching = false;
        OnVideoCachedSuccessfulEvent("AL");
	}
     
	public void VideoAdLoadFailed( string text)
	{
		PMLogger.Log("PM_AppLovin VideoLoadFailed = " + text); 
		whileCaching = false;
        isVideoAdCached = false;
        OnVideoCachedFailEvent("AL");
	}
     

	public void VideoPlaybackBegin( string text)
	{
        // Clearing the flag at playback start keeps a second ShowVideoForCoin from replaying the
        // same ad during playback.
        isVideoAdCached = false;
        if (PMLogger.DEBUG) PMLogger.Log("PM_AppLovin VideoPlaybackBegin = " + text); 
		OnVideoDisplayEvent("AL");
	}
	
	public void VideoPlaybackEnd( string text)
	{
        if (PMLogger.DEBUG) PMLogger.Log("PM_AppLovin VideoPlaybackEnd = " + text);
        isVideoAdCached = false;
        // Rewarded playback also ends any interstitial still tracked as showing.
        if (isAdShow)
        {
            isAdShow = false;
            OnEndOfAd();
        }

        if(videoForCoinShowed)
		{
            OnFalseBackFromBackground();
            videoForCoinShowed = false;

            // pointsForVideo starts at -1, so the reward is computed on the first successful watch
            // and reused after that. If the remote value is "5" on the first watch, every later
            // watch in this instance grants 5.
            if (pointsForVideo <= 0)
            {
                pointsForVideo = CalculatePointsForVideo();
            }

            OnVideoWatchedWithSuccess(pointsForVideo);
		}
	}
	
    /// <summary>
    /// ids[0] is used as the SDK key, so ids needs at least one element. The key is set before
    /// InitializeSdk, and the listener name must match the name assigned just above.
    /// </summary>
    public void Initialize(Transform parent, string[] ids)
    {
        if (PMLogger.DEBUG) PMLogger.Log("Start AppLovin Initialization");
        if (parent != null)
            transform.parent = parent;
        name = "AppLovinProvider";

        AppLovin.SetSdkKey(ids[0]);
        AppLovin.InitializeSdk();
        
        // The SDK call takes the flag as the string "true" or "false", not as a bool.
        if (PMLogger.DEBUG) AppLovin.SetVerboseLoggingOn("true");
        else AppLovin.SetVerboseLoggingOn("false");

        AppLovin.SetUnityAdListener("AppLovinProvider");

        if (PMLogger.DEBUG) PMLogger.Log("End AppLovin Initialization");
    }

    public void Initialize(string[] ids)
    {
        Initialize(null, ids);
    }

    /// <summary>
    /// Returns true only when a preload has finished. Otherwise it starts one and returns false,
    /// and the caller has to try again later.
    /// </summary>
    public bool ShowAd(string variant)
    {
        if (hasCachedInterstitial)
        {
            isAdShow = true;
            hasCachedInterstitial = false;
            AppLovin.ShowInterstitial();
            return true;
        }
        else
        {
            CacheInterstitial(variant);
            return false;
        }
    }
    
    /// <summary>
    /// "More games" reuses the interstitial path with the same flags and events.
    /// </summary>
    public bool ShowMoreGames(string variant)
    {
        return ShowAd(variant);
    }

    /// <summary>
    /// isBannerShow is set before the SDK call, so a later BannerDidLoad leaves the banner visible
    /// and a load failure is reported as BannerIsNotShown. A position not listed here sets the flag
    /// without calling the SDK, and the method still returns true.
    /// </summary>
    public bool ShowBanner(BannerPosition bannerPosition)
    {
        Debug.Log("PM_AppLovin ShowBanner: " + bannerPosition);
        
        isBannerShow = true;

        if (bannerPosition == BannerPosition.bottom_center)
            AppLovin.ShowAd(-10000f, -50000f);
        else if (bannerPosition == BannerPosition.bottom_left)
            AppLovin.ShowAd(-20000f, -50000f);
        else if (bannerPosition == BannerPosition.bottom_right)
            AppLovin.ShowAd(-30000f, -50000f);
        else if (bannerPosition == BannerPosition.up_center)
            AppLovin.ShowAd(-10000f, -40000f);
        else if (bannerPosition == BannerPosition.up_left)
            AppLovin.ShowAd(-20000f, -40000f);
        else if (bannerPosition == BannerPosition.up_right)
            AppLovin.ShowAd(-30000f, -40000f);
        return true;
    }

    

    /// <summary>
    /// When no banner is flagged, this returns false and raises no event.
    /// </summary>
    public bool HideBanner()
    {
        if (isBannerShow)
        {
            isBannerShow = false;
            AppLovin.HideAd();
            OnBannerHide();
            return true;
        }
        else
        {
            return false;
        }
    }

    public bool IsAdShowed
    {
        get { return isAdShow; }
    }

    public bool IsBannerShowed
    {
        get { return isBannerShow; }
    }

    bool isProviderEnable = true;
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

    bool isBannerEnable = true;
    public bool IsBannerEnable
    {
        get
        {
            return isBannerEnable;
        }
        set
        {
            isBannerEnable = value;
        }
    }

    /// <summary>
    /// Does nothing if an interstitial is already loaded or a load is pending. The request event
    /// fires before the preload starts.
    /// </summary>
    public void CacheInterstitial(string variant)
    {
        if (!hasCachedInterstitial)
        {
            if (!whileCachingInterstitial)
            {
                OnGetInterstitialRequestEvent("AL",variant);
                whileCachingInterstitial = true;
                AppLovin.PreloadInterstitial();
            }
        }
    }

    public bool IsInterstitialCached()
    {
        return hasCachedInterstitial;
    }

    bool isCached = true;
    public bool IsCached
    {
        get
        {
            return isCached;
        }
    }

    /// <summary>
    /// Drops tracking of the shown interstitial without calling the SDK, and raises EndOfAd only if
    /// one was tracked.
    /// </summary>
    public void KillShowedAd()
    {
        if (isAdShow)
        {
            isAdShow = false;
            OnEndOfAd();
        }
    }

    /* Rewarded interstitial */
    #region RewardedInterstitial

    int pointsForVideo = -1;
    /// <summary>
    /// Every bad remote value falls back to 1 point: "" gives 1, "abc" gives 1, "0" or "-3" gives
    /// 1, and "7" gives 7.
    /// </summary>
    int CalculatePointsForVideo()
    {
        if (PMLogger.DEBUG) Debug.Log("PM_AppLovin CalculatePointsForVideo ");

        if (PluginManager.GetRemoteParameter("AL_POINTS_FOR_VIDEO") != string.Empty)
        {
            int numer = 0;
            if (int.TryParse(PluginManager.GetRemoteParameter("AL_POINTS_FOR_VIDEO"), out numer))
            {
                if (numer > 0)
                {
                    return numer;
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                return 1;
            }
        }
        else
        {
            return 1;
        }
    }
    public event AdActionInt VideoWatchedWithSuccessEvent;
    public event AdAction FailWhileWathchingVideoEvent;
    public event AdAction VideoWatchingCaneceledEvent;

    void OnVideoWatchedWithSuccess(int points)
    {
        if (VideoWatchedWithSuccessEvent != null) VideoWatchedWithSuccessEvent(points);
    }
    void OnFailWhileWathchingVideo()
    {
        if (FailWhileWathchingVideoEvent != null) FailWhileWathchingVideoEvent();
    }

    bool isVideoEnable = true;
    bool isVideoAdCached = false;

    /// <summary>
    /// Always after_cache, which matches IsVideoAvailable requiring a finished load.
    /// </summary>
    public PMVideoAvailability Availability
    {
        get
        {
            return PMVideoAvailability.after_cache;
        }
    }
    public bool IsVideoEnable
    {
        set
        {
            isVideoEnable = value;
        }
        get
        {
            return isVideoEnable;
        }
    }
   
    /// <summary>
    /// whileCaching is only logged; a pending load does not count as available.
    /// </summary>
    public bool IsVideoAvailable()
    {
        if (PMLogger.DEBUG) PMLogger.Log("PM_AppLovin IsVideoAvailable: isVideoAdCached ->" + isVideoAdCached + " whileCaching -> " + whileCaching);
        return isVideoAdCached;
    }

    /// <summary>
    /// Does nothing if a video is loaded or a load is pending. The request event fires before
    /// LoadRewardedInterstitial.
    /// </summary>
    public void CacheVideo(string variant)
    {
        if (PMLogger.DEBUG) PMLogger.Log("PM_AppLovin CacheVideo: isVideoAdCached ->" + isVideoAdCached + " whileCaching -> " + whileCaching);
        if (!isVideoAdCached)
        {
            if (!whileCaching)
            {
                OnGetVideoRequestEvent("AL", variant);
                PMLogger.Log("PM_AppLovin CacheVideoAd ");
                whileCaching = true;
                AppLovin.LoadRewardedInterstitial();
            }
        }
    }

    /// <summary>
    /// If no video is loaded, this starts a load when none is pending and still reports failure for
    /// this request; the player has to ask again after VideoCachedSuccessful.
    /// </summary>
    public void ShowVideoForCoin(string variant)
    {
        PMLogger.Log($"-----> ShowVideoForCoin: isVideoAdCached: {isVideoAdCached}, whileCaching {whileCaching}");
        if (isVideoAdCached)
        {            
            isVideoAdCached = false;
            videoForCoinShowed = true;

            if (PMLogger.DEBUG) PMLogger.Log("SHOW PM_AppLovin VIDEO FOR COIN YEAH");
            
            AppLovin.ShowRewardedInterstitial();
        }
        else
        {
            if (!whileCaching)
                CacheVideo(variant);
            
            // The failure is raised on a coroutine, so it reaches listeners after ShowVideoForCoin
            // has returned. This needs the GameObject to be active.
            StartCoroutine(WaitBeforeFailWatching());
        }
    }

    /// <summary>
    /// WaitForEndOfFrame moves the failure to the end of the current frame instead of raising it
    /// inside the caller's call stack.
    /// </summary>
    IEnumerator WaitBeforeFailWatching()
    {
        yield return new WaitForEndOfFrame();
        OnFailWhileWathchingVideo();
    }

    public event AdActionString VideoCachedSuccessfulEvent;

    public event AdActionString VideoCachedFailEvent;

    public event AdActionString VideoClickEvent;

    public event AdActionString VideoDisplayEvent;

    public event AdActionDoubleString GetVideoRequestEvent;

    #region Event Triggers
    /// <summary>
    /// The video raisers are protected virtual, so a subclass can change how they report. The
    /// interstitial raisers below are private.
    /// </summary>
    protected virtual void OnGetVideoRequestEvent(string providerTag, string variant)
    {
        if (PMLogger.DEBUG) PMLogger.Log("-----> Reporting OnGetVideoRequestEvent for: " + providerTag);
        if (GetVideoRequestEvent != null)
        {
            GetVideoRequestEvent(providerTag, variant);
        }
    }

    protected virtual void OnVideoCachedSuccessfulEvent(string providerTag)
    {
        if (PMLogger.DEBUG) PMLogger.Log("-----> Reporting OnVideoCachedSuccessfulEvent for: " + providerTag);
        if (VideoCachedSuccessfulEvent != null)
        {
            VideoCachedSuccessfulEvent(providerTag);
        }
    }

    protected virtual void OnVideoCachedFailEvent(string providerTag)
    {
        if (PMLogger.DEBUG) PMLogger.Log("-----> Reporting OnVideoCachedFailEvent for: " + providerTag);
        if (VideoCachedFailEvent != null)
        {
            VideoCachedFailEvent(providerTag);
        }
    }

    protected virtual void OnVideoClickEvent(string providerTag)
    {
        if (PMLogger.DEBUG) PMLogger.Log("-----> Reporting OnVideoClickEvent for: " + providerTag);
        if (VideoClickEvent != null)
        {
            VideoClickEvent(providerTag);
        }
    }

    protected virtual void OnVideoDisplayEvent(string providerTag)
    {
        if (PMLogger.DEBUG) PMLogger.Log("-----> Reporting OnVideoDisplayEvent for: " + providerTag);
        if (VideoDisplayEvent != null)
        {
            VideoDisplayEvent(providerTag);
        }
    }
    #endregion
    #endregion

    /* NORMAL INTERSTITIAL */
    #region Cached interstitial region

    public event AdActionString InterstitialCachedSuccessfulEvent;

    public event AdActionString InterstitialCachedFailEvent;

    public event AdActionString InterstitialClickedEvent;

    public event AdActionString InterstitialDisplayEvent;

    public event AdActionDoubleString GetInterstitialRequestEvent;

    #region Event Triggers
    /// <summary>
    /// Same pattern as the video raisers: the event is null-checked and carries the provider tag,
    /// plus the variant for requests.
    /// </summary>
    void OnGetInterstitialRequestEvent(string providerTag, string variant)
    {
        if (PMLogger.DEBUG) PMLogger.Log("-----> Reporting GetInterstitialRequestEvent for: " + providerTag);
        if (GetInterstitialRequestEvent != null)
        {
            GetInterstitialRequestEvent(providerTag, variant);
        }
    }

    void OnInterstitialCachedSuccessfulEvent(string providerTag)
    {
        if (PMLogger.DEBUG) PMLogger.Log("-----> Reporting OnInterstitialCachedSuccessfulEvent for: " + providerTag);
        if (InterstitialCachedSuccessfulEvent != null)
        {
            InterstitialCachedSuccessfulEvent(providerTag);
        }
    }

    void OnInterstitialCachedFailEvent(string providerTag)
    {
        if(PMLogger.DEBUG) PMLogger.Log("-----> Reporting OnInterstitialCachedFailEvent for: " + providerTag);
        if (InterstitialCachedFailEvent != null)
        {
            InterstitialCachedFailEvent(providerTag);
        }
    }

    void OnInterstitialClickedEvent(string providerTag)
    {
        if (PMLogger.DEBUG) PMLogger.Log("-----> Reporting OnInterstitialClickedEvent for: " + providerTag);
        if (InterstitialClickedEvent != null)
        {
            InterstitialClickedEvent(providerTag);
        }
    }

    void OnInterstitialDisplayEvent(string providerTag)
    {
        if (PMLogger.DEBUG) PMLogger.Log("-----> Reporting OnInterstitialDisplayEvent for: " + providerTag);
        if (InterstitialDisplayEvent != null)
        {
            InterstitialDisplayEvent(providerTag);
        }
    }
    #endregion
    #endregion

}
