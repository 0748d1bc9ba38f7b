/*
 * Drives Audience Network banners and interstitials through the SDK's AdView and InterstitialAd
 * objects, and rewarded video through PMFANBinding, turning every ad callback into one of the
 * provider's events. Initialize must run first: it picks placement ids from remote settings with
 * local fallback, reads the retry delays and sets isInitialized, which ShowAd, ShowBanner and the
 * banner load all require. Interstitials and banners each follow a small state machine kept in the
 * private flags at the bottom, and SDK callbacks check those flags so stale or duplicate callbacks
 * are dropped. After a failed load, a per-format cooldown blocks new show requests, and most
 * game-facing events are raised from coroutines at the end of the frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using PM.Utils;
using AudienceNetwork;

/// <summary>
/// Must live on an active GameObject: StartCoroutine drives every delayed event and both ad objects
/// are registered on this.gameObject.
/// </summary>
public class FANProvider : MonoBehaviour, IProvider, IAdsProvider, IBannerProvider, ICachedInterstitial, ITouchesDisablingPossible, IInterstitialTracking, IVideoAds, IVideoTracking
{



    /// <summary>
    /// Raised just before an interstitial or rewarded video is shown, from ShowAd and
    /// ShowVideoForCoin.
    /// </summary>
    public event AdAction FalseBackFromBackgroundEvent;

	#region IProvider implementation

	// Use this for initialization
    public void Initialize(Transform parent,string[] ids)
	{	 
        // ids must hold at least three entries; only ids[2], the video id, is read, and a
        // non-empty remote fan_video_id replaces it.
        videoId = ids[2];       

        if (PluginManager.GetRemoteParameter("fan_video_id") != string.Empty)
        {
            videoId = PluginManager.GetRemoteParameter("fan_video_id");
        }


        // A missing or unparsable remote value makes TryParse fail, so the delay falls back to 30
        // seconds; a value of "45" gives a 45-second cooldown after a failed interstitial load.
        if (!float.TryParse(PluginManager.GetRemoteParameter("PM_FAN_INTER_DELAY"), NumberStyles.Float, CultureInfo.InvariantCulture, out InterstitialDelay))
        {
            InterstitialDelay = 30.0f;
        }

        if (!float.TryParse(PluginManager.GetRemoteParameter("PM_FAN_BANNER_DELAY"), NumberStyles.Float, CultureInfo.InvariantCulture, out bannerDelay))
        {
            bannerDelay = 30.0f;
        }

        // Local ids are the default; the remote pair replaces them only when both remote ids are
        // non-empty, so a half-filled remote config never mixes with local values.
        string[] placesIds = new string[2] { PluginManager.GetLocalParameter("fan_banner_id"), PluginManager.GetLocalParameter("fan_interstital_id")};

        if (PluginManager.GetRemoteParameter("fan_banner_id") != string.Empty && PluginManager.GetRemoteParameter("fan_interstital_id") != string.Empty)
        {
            placesIds[0] = PluginManager.GetRemoteParameter("fan_banner_id");
            placesIds[1] = PluginManager.GetRemoteParameter("fan_interstital_id");
        }



        // Initializes only if at least one source supplies both ids; otherwise isInitialized stays
        // false and ShowAd and ShowBanner return false.
        if (PluginManager.GetRemoteParameter("fan_banner_id") != string.Empty &&  PluginManager.GetRemoteParameter("fan_interstital_id") != string.Empty
           ||
            PluginManager.GetLocalParameter("fan_banner_id") != string.Empty && PluginManager.GetLocalParameter("fan_interstital_id") != string.Empty)
        {
			if(PMLogger.DEBUG)
            {
				PMLogger.Log("START FAN INITIALIZE");
            }
			
			// A null parent leaves the object's place in the hierarchy unchanged.
			if(parent != null)
			{
				transform.parent = parent;
			}

            bannerPlacementID = placesIds[0];
            interstitialPlacementID = placesIds[1];

            
            // Test devices are added only when PMLogger.DEBUG is set, with the remote value taking
            // precedence over the local one.
            if (PM.Utils.PMLogger.DEBUG && PluginManager.GetRemoteParameter("FAN_TEST_MODE") != string.Empty)
            {
                AdSettings.AddTestDevice(PluginManager.GetRemoteParameter("FAN_TEST_MODE"));
            }
            else if(PM.Utils.PMLogger.DEBUG && PluginManager.GetLocalParameter("FAN_TEST_MODE") != string.Empty)
            {
                AdSettings.AddTestDevice(PluginManager.GetLocalParameter("FAN_TEST_MODE"));
            }

			if(PMLogger.DEBUG)
			{
				PMLogger.Log("END FAN INITIALIZE");
			}

			// Set last and only on this branch; ShowAd, ShowBanner and SetUpBanner all check it.
			isInitialized = true;
		}
		
    }

	private bool isProviderEnable = true;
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

    private void OnFalseBackFromBackground()
    {
        if (FalseBackFromBackgroundEvent != null) FalseBackFromBackgroundEvent();
    }
	#endregion

	#region IBannerProvider implementation
	private void OnClickOnBanner(string providerTag)
	{
		if(ClickOnBannerEvent != null) ClickOnBannerEvent(providerTag);
	}
	
	private void OnBannerHide()
	{
		if(BannerHideEvent != null) BannerHideEvent();
	}
	
	private void OnBannerIsNotShownEvent()
	{
		if(BannerIsNotShownEvent != null) BannerIsNotShownEvent();
	}

    /// <summary>
    /// Polls once per frame until 30 seconds of real time, unaffected by Time.timeScale, have
    /// passed, then, if a banner is still loaded, disposes it and reports BannerIsNotShownEvent at
    /// the end of the frame.
    /// </summary>
    private IEnumerator RefreshBanner()
    {
        float timeFlag = Time.realtimeSinceStartup;
        AdView refreshedBanner = bannerAd;
        while (Time.realtimeSinceStartup - timeFlag < 30.0f)
        {
            yield return new WaitForEndOfFrame();
        }

        // HideBanner clears this flag when it disposes the banner, so a banner already hidden
        // during the wait is not disposed again, and a newer banner is left to its own timer.
        if (bannerDidActualyShoved && bannerAd == refreshedBanner)
        {
            bannerAd.Dispose();

            isBannerVisible = false;
            bannerDidActualyShoved = false;

            StartCoroutine(WaitBeforeFailBanner());
        }
    }

    #endregion

    #region IAdProvider implementation

	public event AdAction AdFailEvent;
	public event AdAction EndOfAdEvent;

	public event AdAction EndOfMoreGamesEvent;


    /// <summary>
    /// True from ShowVideoForCoin until the video completes or fails; VideoDidFail uses it to tell
    /// a playback failure from a caching failure.
    /// </summary>
    private Boolean isVideoShowed = false;


	/// <summary>
	/// Returns true whenever it accepts the request, even with no interstitial ready: it then
	/// starts a load and reports AdFailEvent at the end of the frame, after the caller already has
	/// its return value.
	/// </summary>
	public bool ShowAd(string variant)
	{
        
        if (!isInitialized || isAdShowed)
        {
            return false;
        }
        

        if (PM.Utils.PMLogger.DEBUG)
        {
            PMLogger.Log("FANProvider : ShowAd : isInterstitialLoaded=" + isInterstitialLoaded);
        }


        // Cooldown after a failed load: with a failure at 100 s and a 30 s delay, calls at 120 s
        // return false and calls from 130 s on go through. A zero timestamp means no failure yet,
        // so the check is skipped.
        if(lastNoFillInterestitial > 0.0f && Time.realtimeSinceStartup - lastNoFillInterestitial < InterstitialDelay)
        {
            return false;
        }

		if(isInterstitialLoaded)
		{
            OnFalseBackFromBackground();
            OnTouchesDisable();
            // isAdShowed must be set before Show because the impression, click and close callbacks
            // ignore calls while it is false; clearing isInterstitialLoaded keeps the same ad from
            // being shown twice.
            isAdShowed = true;
            isInterstitialLoaded = false;
            interstitialAd.Show();
        }
		else
		{                      
			CacheInterstitial(variant);
            StartCoroutine(WaitBeforeAdFail());
        }
        
        return true;
	}

	public bool ShowMoreGames(string variant)
	{
        UnityEngine.Debug.LogWarning("MORE GAMES IS NOT IMPLEMENTED!!!");
        return false;
	}

    

    /// <summary>
    /// Set when an interstitial is shown and cleared by its close or fail callback; it blocks
    /// further ShowAd calls meanwhile.
    /// </summary>
    private bool isAdShowed;

    public bool IsAdShowed
    {
        get
        {
            return isAdShowed;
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

    /// <summary>
    /// Deferring to the end of the frame lets ShowAd or the SDK callback return before AdFailEvent
    /// handlers run.
    /// </summary>
    private IEnumerator WaitBeforeAdFail()
    {
        yield return new WaitForEndOfFrame();

        OnAdFail();
    }

    private IEnumerator WaitBeforeEndOfAd()
    {
        yield return new WaitForEndOfFrame();

        OnTouchesEnable();
        OnEndOfAd();
    }


    #endregion

    #region ICached implementation
    /// <summary>
    /// Starts at most one load: nothing happens while a load is pending or a loaded ad is waiting.
    /// Each load builds a fresh InterstitialAd through SetUpInterstitial, and the caching flag is
    /// set before LoadAd so the load and fail callbacks accept the result.
    /// </summary>
    public void CacheInterstitial(string variant)
	{
        if (PM.Utils.PMLogger.DEBUG)
        {
            PMLogger.Log("FANProvider : CacheInterstitial : isCachingInterstitial=" + isCachingInterstitial);
        }
        if (!isCachingInterstitial && !isInterstitialLoaded)
		{
            // Reported once per real load request, tagged "FB" with the caller's variant.
            OnGetInterstitialRequestEvent("FB", variant);

            SetUpInterstitial();
			isCachingInterstitial = true;
			
			interstitialAd.LoadAd();
        }
	}

	public bool IsInterstitialCached()
	{
		return isInterstitialLoaded;
	}
	#endregion	

	#region IBannerProvider implementation
	public event AdActionString ClickOnBannerEvent;


	public event AdAction BannerHideEvent;


	public event AdAction BannerIsNotShownEvent;

    /// <summary>
    /// True only from Show in AdViewDidLoad until the banner is disposed; ShowBanner refuses while
    /// it is set.
    /// </summary>
    private bool isBannerVisible = false;

	/// <summary>
	/// Returns true when a load is started or already pending, and false during the cooldown after
	/// a failed banner load, before Initialize, or while a banner is visible. The position given
	/// with the first request wins; calls during that load keep the stored one.
	/// </summary>
	public bool ShowBanner(BannerPosition bannerPosition)
	{
        
        if (lastNoFillBanner > 0.0f && Time.realtimeSinceStartup - lastNoFillBanner < bannerDelay)
        {
            return false;
        }

        if (!isInitialized || isBannerVisible)
        {
            return false;
        }

        if(!tryShowBanner)
        {
            this.bannerPosition = bannerPosition;
            tryShowBanner = true;
            SetUpBanner();
        }       

        return true;
	}

	/// <summary>
	/// A loaded banner is disposed at once and BannerHideEvent follows at frame end; a banner still
	/// loading is flagged for AdViewDidLoad to dispose on arrival, and false is returned.
	/// </summary>
	public bool HideBanner()
	{        
		if(bannerDidActualyShoved)
		{
            bannerAd.Dispose();

            isBannerVisible = false;
            bannerDidActualyShoved = false;

            StartCoroutine(WaitBeforeHideBanner());

            return true;
		}
        else if(tryShowBanner)
        {
            bannerShouldBeDestroyed = true;
            return false;
        }
		else
		{
            return false;
		}
	}

	public bool IsBannerShowed
	{
		get
		{
            return isBannerVisible;
        }
	}

	private bool isBannerEnable = true;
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



	private IEnumerator WaitBeforeHideBanner()
	{
		yield return new WaitForEndOfFrame();
		
		OnBannerHide();
	}

    private IEnumerator WaitBeforeFailBanner()
    {
        yield return new WaitForEndOfFrame();

        OnBannerIsNotShownEvent();
    }

	#endregion	









    /// <summary>
    /// Creates a new interstitial for the stored placement id and wires its callbacks; each
    /// callback checks isCachingInterstitial or isAdShowed first, so callbacks arriving in an
    /// unexpected state are dropped.
    /// </summary>
    private void SetUpInterstitial()
    {
        interstitialAd = new InterstitialAd(interstitialPlacementID);

        interstitialAd.Register(this.gameObject);

        // Set delegates to get notified on changes or when the user interacts with the ad.
        interstitialAd.InterstitialAdDidLoad = (delegate ()
        {
            if (PM.Utils.PMLogger.DEBUG)
            {
                Debug.Log("FAN: Interstitial loaded. isCachingInterstitial=" + isCachingInterstitial);
            }
            
            // A load result arriving when no caching is pending is dropped without marking
            // anything loaded.
            if (!isCachingInterstitial) return;
            isCachingInterstitial = false;
            isInterstitialLoaded = true;

            OnInterstitialCachedSuccessfulEvent("FAN");
            // Indicate the interstitial has been successfully loaded
        });
        interstitialAd.InterstitialAdDidFailWithError = (delegate (string error)
        {
            if(PM.Utils.PMLogger.DEBUG)
            {
                Debug.Log("FAN: Interstitial ad failed to load with error: " + error);
            }
            // Every failure restarts the interstitial cooldown checked in ShowAd, whether it came
            // while caching or while showing.
            lastNoFillInterestitial = Time.realtimeSinceStartup;

            // A failure while the ad is on screen ends the show and reports AdFailEvent; otherwise
            // it counts as a caching failure, reported only if a load was pending.
            if (isAdShowed)
            {
                isAdShowed = false;
                interstitialAd.Dispose();

                OnTouchesEnable();
                StartCoroutine(WaitBeforeAdFail());
            }
            else
            {
                if (!isCachingInterstitial) return;

                isCachingInterstitial = false;
                interstitialAd.Dispose();

                OnInterstitialCachedFailEvent("FAN");
            }

            // Indicate an error has occurred during the loading process
        });
        interstitialAd.InterstitialAdWillLogImpression = (delegate ()
        {
            if (PM.Utils.PMLogger.DEBUG)
            {
                Debug.Log("FAN: Interstitial ad logged impression. isAdShowed=" + isAdShowed);
            }
            
            // Impressions and clicks are reported only while an ad is being shown.
            if (!isAdShowed) return;
            // The user has been shown the interstitial ad
            OnInterstitialDisplayEvent("FB");

        });
        interstitialAd.InterstitialAdDidClick = (delegate ()
        {
            if (PM.Utils.PMLogger.DEBUG)
            {
                Debug.Log("FAN: Interstitial ad clicked. isAdShowed=" + isAdShowed);
            }
            
            if (!isAdShowed) return;
            OnInterstitialClickedEvent("FB");
            // The user clicked on the interstitial ad and will go through to Facebook
        });
        interstitialAd.InterstitialAdDidClose = (delegate ()
        {
            if (PM.Utils.PMLogger.DEBUG)
            {
                Debug.Log("FAN: Interstitial ad Closed. isAdShowed=" + isAdShowed);
            }
            
            // DidClose and WillClose share this body; whichever arrives first clears isAdShowed,
            // so the other returns early and EndOfAdEvent is raised once per shown ad.
            if (!isAdShowed) return;

            isAdShowed = false;
            interstitialAd.Dispose();
            StartCoroutine(WaitBeforeEndOfAd());


            // The interstitial used has closed and can now be disposed.
        });
        interstitialAd.InterstitialAdWillClose = (delegate ()
        {
            if (PM.Utils.PMLogger.DEBUG)
            {
                Debug.Log("FAN: Interstitial ad WILL Closed. isAdShowed=" + isAdShowed);
            }
            
            if (!isAdShowed) return;

            isAdShowed = false;
            interstitialAd.Dispose();
            StartCoroutine(WaitBeforeEndOfAd());


            // The interstitial used has closed and can now be disposed.
        });
    }




    /// <summary>
    /// Builds a fresh AdView for each show request. Its callbacks work on four flags: tryShowBanner
    /// marks a pending load, bannerDidActualyShoved a loaded banner, isBannerVisible a shown one
    /// and bannerShouldBeDestroyed a hide asked for during loading.
    /// </summary>
    private void SetUpBanner()
    {
        // Height comes from the screen diagonal in inches: 1080x1920 at 420 dpi gives about 2203 /
        // 420 = 5.2, so BANNER_HEIGHT_50; 1536x2048 at 264 dpi gives 2560 / 264 = 9.7, so
        // BANNER_HEIGHT_90. A dpi of 0 makes the quotient infinite and picks 90.
        AdSize bannerSize = Mathf.Sqrt(Screen.height * Screen.height + Screen.width * Screen.width) / Screen.dpi <= 6.5f ? AdSize.BANNER_HEIGHT_50 : AdSize.BANNER_HEIGHT_90;
        bannerAd = new AdView(bannerPlacementID, bannerSize);

        bannerAd.Register(this.gameObject);

        bannerAd.AdViewDidLoad = (delegate ()
        {
            if (PM.Utils.PMLogger.DEBUG)
            {
                Debug.Log("FAN: Ad view loaded.");
            }
            
           // The loaded flag and the refresh timer start before the hide check below, so that
           // branch has to clear the flag again.
           bannerDidActualyShoved = true;
           StartCoroutine(RefreshBanner());

            // A HideBanner call made during loading is honoured here: the new banner is disposed
            // without being shown and BannerHideEvent is raised.
            if (bannerShouldBeDestroyed)
            {
                bannerAd.Dispose();
                bannerShouldBeDestroyed = false;
                bannerDidActualyShoved = false;
                isBannerVisible = false;
                tryShowBanner = false;
                StartCoroutine(WaitBeforeHideBanner());
                return;
            }

            if (!tryShowBanner && !bannerDidActualyShoved && !isBannerVisible)
            {
                bannerAd.Dispose();
                return;
            }
            


            tryShowBanner = false;
            isBannerVisible = true;


            



            // Top positions pin the banner at offset 0; every other position places it one banner
            // height above the screen bottom, with AdUtility.convert bringing Screen.height into
            // the units heightFromType uses.
            if (bannerPosition == BannerPosition.up_center || bannerPosition == BannerPosition.up_left || bannerPosition == BannerPosition.up_right)
            {
                bannerAd.Show(0.0f);
            }
            else
            {
                bannerAd.Show(AudienceNetwork.Utility.AdUtility.convert(Screen.height) - bannerAd.heightFromType(bannerSize));
            } 
        });
        // Set delegates to get notified on changes or when the user interacts with the ad.
        bannerAd.AdViewDidFailWithError = (delegate (string error)
        {
            // Any banner failure starts the banner cooldown, even one arriving with no load
            // pending.
            lastNoFillBanner = Time.realtimeSinceStartup;

			// Only a pending load is cleaned up and reported as BannerIsNotShownEvent; a stray
			// failure just updates the timestamp.
			if(tryShowBanner)
			{
				bannerAd.Dispose();
                tryShowBanner = false;


                if (PM.Utils.PMLogger.DEBUG)
                {
                    Debug.Log("FAN: Ad view failed to load with error: " + error);
                }
                

				isBannerVisible = false;
				StartCoroutine(WaitBeforeFailBanner());
			}

        });
        bannerAd.AdViewWillLogImpression = (delegate ()
        {
            if (PM.Utils.PMLogger.DEBUG)
            {
                Debug.Log("FAN: Ad view logged impression.");
            }
            

            // An impression on a banner asked to hide, or one no request owns, disposes it and
            // reports the hide; otherwise the banner counts as loaded and a refresh timer starts.
            if (bannerShouldBeDestroyed || (!tryShowBanner && !bannerDidActualyShoved && !isBannerVisible))
            {
                bannerAd.Dispose();
                bannerShouldBeDestroyed = false;
                bannerDidActualyShoved = false;
                isBannerVisible = false;
                StartCoroutine(WaitBeforeHideBanner());
            }
            else
            {
                bannerDidActualyShoved = true;
                StartCoroutine(RefreshBanner());
            }
            tryShowBanner = false;
            // Ad view logged impression.
        });
        bannerAd.AdViewDidClick = (delegate ()
        {
            if (PM.Utils.PMLogger.DEBUG)
            {
                Debug.Log("FAN: Ad view clicked.");
            }
            
            OnClickOnBanner("FB");
            // Ad view clicked.
        });

		// Loads only after Initialize succeeded, which ShowBanner already requires.
		if(isInitialized)
		{
            bannerAd.LoadAd();
        }
    }

    #region IInterstitialTracking
    
    public event AdAction TouchesEnableEvent;
    public event AdAction TouchesDisableEvent;

    private void OnTouchesEnable()
    {
    }
    
    private void OnTouchesDisable()
    {
    }

    public event AdActionString InterstitialCachedSuccessfulEvent;
    public event AdActionString InterstitialCachedFailEvent;
    public event AdActionString InterstitialClickedEvent;
    public event AdActionString InterstitialDisplayEvent;
    public event AdActionDoubleString GetInterstitialRequestEvent;
    
    /// <summary>
    /// Each raiser checks for null because an event with no subscribers is null.
    /// </summary>
    private void OnGetInterstitialRequestEvent(string providerTag, string variant)
    {
        if(PMLogger.DEBUG)
        {
            PMLogger.Log("-----> Reporting GetInterstitialRequestEvent for: " + providerTag);
        }

        if (GetInterstitialRequestEvent != null) GetInterstitialRequestEvent(providerTag,variant);
    }

    private void OnInterstitialCachedSuccessfulEvent(string providerTag)
    {
        if(PMLogger.DEBUG)
        {
            PMLogger.Log("-----> Reporting OnInterstitialCachedSuccessfulEvent for: " + providerTag);
        }
        
        if (InterstitialCachedSuccessfulEvent != null) InterstitialCachedSuccessfulEvent(providerTag);
    }
    
    private void OnInterstitialCachedFailEvent(string providerTag)
    {
        if (PMLogger.DEBUG)
        {
            PMLogger.Log("-----> Reporting OnInterstitialCachedFailEvent for: " + providerTag);
        }
        
        if (InterstitialCachedFailEvent != null) InterstitialCachedFailEvent(providerTag);
    }
    private void OnInterstitialClickedEvent(string providerTag)
    {
        if (PMLogger.DEBUG)
        {
            PMLogger.Log("-----> Reporting OnInterstitialClickedEvent for: " + providerTag);
        }
        
        if (InterstitialClickedEvent != null) InterstitialClickedEvent(providerTag);
    }
    private void OnInterstitialDisplayEvent(string providerTag)
    {
        if (PMLogger.DEBUG)
        {
            PMLogger.Log("-----> Reporting OnInterstitialDisplayEvent for: " + providerTag);
        }
        
        if (InterstitialDisplayEvent != null) InterstitialDisplayEvent(providerTag);
    }

    #endregion

    #region IVideoProvider
    /// <summary>
    /// The rewarded video ad was successfully loaded.
    /// </summary>
    public void VideoDidLoad()
    {
        if (PMLogger.DEBUG)
        {
            PMLogger.Log("FANProvider :: VideoDidLoad");
        }


        OnVideoCachedSuccessfulEvent("FAN");
    }

    /// <summary>
    /// The rewarded video ad was watched to the end.
    /// </summary>
    public void VideoDidComplete()
    {
        if (PMLogger.DEBUG)
        {
            PMLogger.Log("FANProvider :: VideoDidComplete");
        }


        // Clears the showing flag first, so a later VideoDidFail counts as a caching failure; the
        // reward is always 1 point.
        isVideoShowed = false;
        OnVideoWatchedWithSuccess(1);
    }

    /// <summary>
    /// Called when the rewarded video ad has been closed
    /// </summary>
    public void VideoDidClose()
    {
        if (PMLogger.DEBUG)
        {
            PMLogger.Log("FANProvider :: VideoDidClose");
        }

        if (isVideoShowed)
        {
            isVideoShowed = false;
            OnVideoWatchingCaneceled();
        }
    }

    public void VideoWillClose()
    {
        if (PMLogger.DEBUG)
        {
            PMLogger.Log("FANProvider :: VideoWillClose");
        }
    }

    /// <summary>
    /// The rewarded video ad failed to load or to play.
    /// </summary>
    public void VideoDidFail()
    {
        if (PMLogger.DEBUG)
        {
            PMLogger.Log("FANProvider :: VideoDidFail");
        }
        
        // During playback the failure raises FailWhileWathchingVideoEvent; otherwise it is a
        // caching failure reported with the "FAN" tag.
        if (isVideoShowed)
        {
            isVideoShowed = false;
            OnFailWhileWathchingVideo();
        }
        else
        {
            OnVideoCachedFailEvent("FAN");
        }

    }

    /// <summary>
    /// Reports a click on the rewarded video ad.
    /// </summary>
    public void VideoDidClick()
    {
        if (PMLogger.DEBUG)
        {
            PMLogger.Log("FANProvider :: VideoDidClick");
        }


        OnVideoClickEvent("FB");
    }

    /// <summary>
    /// Called when the rewarded video has been shown.
    /// </summary>
    public void VideoWillLogImpression()
    {
        if (PMLogger.DEBUG)
        {
            PMLogger.Log("FANProvider :: VideoWillLogImpression");
        }


        OnVideoDisplayEvent("FB");
    }



    public event AdActionInt VideoWatchedWithSuccessEvent;
    public event AdAction FailWhileWathchingVideoEvent;
    public event AdAction VideoWatchingCaneceledEvent;
    private void OnVideoWatchingCaneceled()
    {
        if (VideoWatchingCaneceledEvent != null) VideoWatchingCaneceledEvent();
    }

    private void OnVideoWatchedWithSuccess(int points)
    {
        if (VideoWatchedWithSuccessEvent != null) VideoWatchedWithSuccessEvent(points);
    }
    private void OnFailWhileWathchingVideo()
    {
        if (FailWhileWathchingVideoEvent != null) FailWhileWathchingVideoEvent();
    }
    #endregion

    #region IVideoAds
    public PMVideoAvailability Availability
    {
        get
        {
            return PMVideoAvailability.after_cache;
        }
    }

    /// <summary>
    /// Availability is read from PMFANBinding on every call rather than from a stored flag.
    /// </summary>
    public bool IsVideoAvailable()
    {
        return PMFANBinding.IsVideoReady();
    }

    /// <summary>
    /// Does nothing when a video is already ready, so no request event or cache call is made; the
    /// id is the one chosen in Initialize.
    /// </summary>
    public void CacheVideo(string variant)
    {
        if (!PMFANBinding.IsVideoReady())
        {
            OnGetVideoRequestEvent("FB", variant);
            PMFANBinding.CacheVideo(videoId);
        }
    }

    /// <summary>
    /// Does nothing when no video is ready. isVideoShowed is set before ShowVideo so a failure
    /// during playback is routed as a watching failure.
    /// </summary>
    public void ShowVideoForCoin(string variant)
    {
        if (PMFANBinding.IsVideoReady())
        {
            OnFalseBackFromBackground();
            isVideoShowed = true;
            PMFANBinding.ShowVideo();
        }
    }

    private bool isVideoEnable = true;
    public bool IsVideoEnable
    {
        get
        {
            return isVideoEnable;
        }
        set
        {
            isVideoEnable = value;
        }
    }

    private IEnumerator WaitBeforeWatchingSuccess()
    {
        yield return new WaitForEndOfFrame();

        OnVideoWatchedWithSuccess(1);
    }

    private IEnumerator WaitBeforeFailWatching()
    {
        yield return new WaitForEndOfFrame();

        OnFailWhileWathchingVideo();
    }
    #endregion

    #region IVideoTracking
    public event AdActionString VideoCachedSuccessfulEvent;
    public event AdActionString VideoCachedFailEvent;
    public event AdActionString VideoClickEvent;
    public event AdActionString VideoDisplayEvent;

    public event AdActionDoubleString GetVideoRequestEvent;

    protected virtual void OnGetVideoRequestEvent(string providerTag, string variant)
    {
        if(PMLogger.DEBUG)
        {
            PMLogger.Log("-----> Reporting OnGetVideoRequestEvent for: " + providerTag);
        }


        if (GetVideoRequestEvent != null) GetVideoRequestEvent(providerTag, variant);
    }

    protected void OnVideoCachedSuccessfulEvent(string providerTag)
    {
        if (PMLogger.DEBUG)
        {
            PMLogger.Log("-----> Reporting OnVideoCachedSuccessfulEvent for: " + providerTag);
        }


        if (VideoCachedSuccessfulEvent != null) VideoCachedSuccessfulEvent(providerTag);
    }

    protected void OnVideoCachedFailEvent(string providerTag)
    {
        if (PMLogger.DEBUG)
        {
            PMLogger.Log("-----> Reporting OnVideoCachedFailEvent for: " + providerTag);
        }


        if (VideoCachedFailEvent != null) VideoCachedFailEvent(providerTag);
    }

    protected void OnVideoClickEvent(string providerTag)
    {
        if (PMLogger.DEBUG)
        {
            PMLogger.Log("-----> Reporting OnVideoClickEvent for: " + providerTag);
        }


        if (VideoClickEvent != null) VideoClickEvent(providerTag);
    }

    protected void OnVideoDisplayEvent(string providerTag)
    {
        if (PMLogger.DEBUG)
        {
            PMLogger.Log("-----> Reporting OnVideoDisplayEvent for: " + providerTag);
        }


        if (VideoDisplayEvent != null) VideoDisplayEvent(providerTag);
    }
    #endregion

	#region Private state
		

    private bool isInitialized = false;

    /// <summary>
    /// Set by Initialize; SetUpInterstitial and SetUpBanner create each ad from these ids.
    /// </summary>
    private string interstitialPlacementID = string.Empty;
    private InterstitialAd interstitialAd;
    /// <summary>
    /// True from a successful load until ShowAd consumes the ad; CacheInterstitial starts no other
    /// load meanwhile.
    /// </summary>
    private bool isInterstitialLoaded = false;

    private string bannerPlacementID = string.Empty;
    private AdView bannerAd;
    private BannerPosition bannerPosition;
    /// <summary>
    /// Set by ShowBanner and cleared by the banner load, failure and impression callbacks; while
    /// set, ShowBanner starts no second load.
    /// </summary>
    private bool tryShowBanner;

    /// <summary>
    /// Real-time seconds of the last failed load per format; 0 means none yet, which disables the
    /// cooldown check.
    /// </summary>
    private float lastNoFillInterestitial = 0.0f;
    private float lastNoFillBanner = 0.0f;


    /// <summary>
    /// Cooldowns in seconds; Initialize overwrites them from remote settings or resets them to 30.
    /// </summary>
    private float InterstitialDelay = 30.0f;  
    private float bannerDelay = 30.0f;


    /// <summary>
    /// Marks an interstitial load in flight; the load and fail callbacks act only while it is set.
    /// </summary>
    private bool isCachingInterstitial = false;
    /// <summary>
    /// Set once an AdView has loaded or logged an impression; HideBanner and RefreshBanner dispose
    /// the banner only while it is set.
    /// </summary>
    private bool bannerDidActualyShoved = false;
    /// <summary>
    /// Set when HideBanner runs during loading and consumed by AdViewDidLoad or
    /// AdViewWillLogImpression.
    /// </summary>
    private bool bannerShouldBeDestroyed = false;

    private int semafor = 0;

    /// <summary>
    /// Filled by Initialize from ids[2] or the remote fan_video_id and passed to
    /// PMFANBinding.CacheVideo.
    /// </summary>
    private string videoId = string.Empty;
	#endregion
}
