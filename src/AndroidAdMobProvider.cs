/*
 * Connects the game's ad-provider interfaces to the AdMob plugin on Android, covering banners,
 * cached interstitials and reward videos. Initialize must run first. It stores the four ad unit
 * ids, subscribes handlers to the plugin's callbacks, publishes Instance and raises the ready
 * event. Requests go out through plugin calls, and the plugin's callbacks set the loaded and
 * showing flags that later calls check before acting. Most outcomes reach subscribers through
 * coroutines that wait for the end of the frame, so listeners run one frame after the plugin call
 * or callback. Three banner flags together follow a banner that can still arrive after the game
 * has asked to hide it.
 */
using UnityEngine;
using System.Collections;
using PM.Utils;
using System.Collections.Generic;

/// <summary>
/// AdMob provider
/// </summary>
public class AndroidAdMobProvider : MonoBehaviour, IProvider, IAdsProvider, IBannerProvider, IKillShowedAd, ICachedInterstitial, IInterstitialTracking, IVideoAds {

    /// <summary>
    /// Instance of this class
    /// </summary>
    public static AndroidAdMobProvider Instance;
    /// <summary>
    /// Event for setting to PM manager
    /// </summary>
    public static event AdAction AndroidAdMobReadyEvent;

    /// <summary>
    /// Reward rewardedId
    /// </summary>
    private string rewardedId;
    /// <summary>
    /// Interstital rewardedId
    /// </summary>
    private string interstitalId;
    /// <summary>
    /// Banner rewardedId
    /// </summary>
    private string bannerId;
    /// <summary>
    /// HouseBanner rewardedId
    /// </summary>
    private string houseBannerId;
    /// <summary>
    /// Current state of the provider
    /// </summary>
    private bool isProviderEnable = true;
    /// <summary>
    /// Current state of the banner
    /// </summary>
    private bool isBannerEnable = true;
    /// <summary>
    /// Flag, indicating that Provider is Cached
    /// </summary>
    private bool isCached = true;
    /// <summary>
    /// Flag, indicating that the Banner Shown
    /// </summary>
    private bool isBannerShow;
    /// <summary>
    /// Flag, indicating that the Ad Shown
    /// </summary>
    private bool isAdShowed;
    /// <summary>
    /// Flag, indicating that Cached Interestitial exist or not
    /// </summary>
    private bool hasCachedInterestitial;
    /// <summary>
    /// Flag, indicating that while caching Interestitial
    /// </summary>
    private bool whileCachingInterstitial;
    /// <summary>
    /// Flag, indicating that banner should be hidden
    /// </summary>
    private bool shouldHideBanner;
    /// <summary>
    /// Flag, indicating that banner has been displayed
    /// </summary>
    private bool isBannerViewShowed;
    /// <summary>
    /// Flag indicating that player has reward
    /// </summary>
    private bool hasReward;
    /// <summary>
    /// Flag indicating that video has showed
    /// </summary>
    private bool videoShowed;
    /// <summary>
    /// Flag indicating that video is already cached or not
    /// </summary>
    private bool isVideoCached;
    /// <summary>
    /// Flag, indicating that video is currently starting
    /// </summary>
    private bool whileVideoCache;
    /// <summary>
    /// Is video enable or not
    /// </summary>
    private bool isVideoEnable = true;

    /// <summary>
    /// OnFalseBackFromBackground Event
    /// </summary>
    public event AdAction FalseBackFromBackgroundEvent;
    /// <summary>
    /// OnAdFail Event
    /// </summary>
    public event AdAction AdFailEvent;
    /// <summary>
    /// EndOfAd Event
    /// </summary>
    public event AdAction EndOfAdEvent;
    /// <summary>
    /// EndOfMoreGames
    /// </summary>
    public event AdAction EndOfMoreGamesEvent;
    /// <summary>
    /// ShowAdEvent
    /// </summary>
    public event AdAction ShowAdEvent;
    /// <summary>
    /// ShowMoreGamesEvent
    /// </summary>
    public event AdAction ShowMoreGamesEvent;
    /// <summary>
    /// BannerHideEvent
    /// </summary>
    public event AdAction BannerHideEvent;
    /// <summary>
    /// BannerIsNotShown
    /// </summary>
    public event AdAction BannerIsNotShownEvent;
    /// <summary>
    /// ClickOnBanner
    /// </summary>
    public event AdActionString ClickOnBannerEvent;

    /// <summary>
    /// On false back background event
    /// </summary>
    private void OnFalseBackFromBackground() {
        // Raised by WaitBeforeAdEnd after an interstitial is displayed, and by ShowVideoForCoin
        // just before a reward video starts.
        if (FalseBackFromBackgroundEvent != null) {
            FalseBackFromBackgroundEvent();
        }
    }

    /// <summary>
    /// OnEndOfAd event activation
    /// </summary>
    private void OnEndOfAd() {
        // Reached one frame after an interstitial is displayed through WaitBeforeAdEnd, and at
        // once through KillShowedAd.
        if (EndOfAdEvent != null) {
            EndOfAdEvent();
        }
    }

    /// <summary>
    /// OnAdFail Event activation
    /// </summary>
    private void OnAdFail() {
        // Reached only through WaitBeforeFail: after an interstitial load fails, or when ShowDFPAd
        // finds nothing cached.
        if (AdFailEvent != null) {
            AdFailEvent();
        }
    }

    /// <summary>
    /// OnEndOfMoreGames Event activation
    /// </summary>
    private void OnEndOfMoreGames() {
        if (EndOfMoreGamesEvent != null) {
            EndOfMoreGamesEvent();
        }
    }

    /// <summary>
    /// OnShowAd Event activation
    /// </summary>
    private void OnShowAd() {
        if (ShowAdEvent != null) {
            ShowAdEvent();
        }
    }

    /// <summary>
    /// OnShowMoreGames Event activation
    /// </summary>
    private void OnShowMoreGames() {
        if (ShowMoreGamesEvent != null) {
            ShowMoreGamesEvent();
        }
    }

    /// <summary>
    /// OnBannerHide Event activation
    /// </summary>
    private void OnBannerHide() {
	    if (PMLogger.DEBUG) {
		    PMLogger.Log ("AndroidAdMobProvider OnBannerHide");
	    }
        // Only WaitBeforeHideBanner calls this, so subscribers hear of the hide one frame after
        // HideBanner has already destroyed the banner.
        if (BannerHideEvent != null) {
            BannerHideEvent();
        }
    }
    
    /// <summary>
    /// OnBannerNotShown Event activation
    /// </summary>
    private void OnBannerNotShown() {
        // Called from ShowBannerFail after the banner flags are cleared, so subscribers see a
        // provider with no banner pending.
        if (BannerIsNotShownEvent != null) {
            BannerIsNotShownEvent();
        }
    }

    /// <summary>
    /// ClickOnBanner Event activation
    /// </summary>
    private void ClickOnBanner() {
        if (ClickOnBannerEvent != null) {
            // The tag passed is the fixed "AdMob" string.
            ClickOnBannerEvent("AdMob");
        }
    }

    /// <summary>
    /// Initialize the provider
    /// </summary>
    public void Initialize(Transform parent, string[] ids) {
        if (PMLogger.DEBUG) {
            PMLogger.Log("[PM] [AdMob] Start AdMob Initialization");
        }

        // With a null parent the object keeps its current place in the scene hierarchy.
        if (parent != null) {
            transform.parent = parent;
        }

		// Only a parameter that upper-cases to "TRUE" skips test mode; any other value registers
		// the listed test device with the plugin.
		if (PluginManager.GetLocalParameter ("AdMob_On").ToUpper () == "TRUE") {
			if (PMLogger.DEBUG) {
				PMLogger.Log ("Admob NOT FOR TEST");
			}

		} else {
			if (PMLogger.DEBUG) {
				PMLogger.Log ("Admob TEST");
			}

			AdMobAndroid.setTestDevices( new string[] { "6ADECD1E8F4415A9E3A74E3D082DF7E4" } );
		}

        // The ids array must hold at least four entries in the order banner, interstitial,
        // rewarded, house banner. A shorter array throws here, before any callback is wired,
        // Instance is set or the ready event is raised.
        bannerId = ids[0];
        interstitalId = ids[1];
        rewardedId = ids[2];
        houseBannerId = ids[3];

        // Banner load results go to named handlers. BannerWasShow decides whether a late-arriving
        // banner is kept or destroyed.
        AdMobAndroidManager.failedToReceiveAdEvent += ShowBannerFail;
        AdMobAndroidManager.receivedAdEvent += BannerWasShow;
        
        // A loaded interstitial fills the cache and ends the pending request. CacheInterstitialDFP
        // will not request again until ShowDFPAd uses this ad.
        AdMobAndroidManager.interstitialReceivedAdEvent += () => {
            hasCachedInterestitial = true;
            whileCachingInterstitial = false;
            OnInterstitialCachedSuccessfulEvent("AM");
            if (PMLogger.DEBUG) {
                PMLogger.Log("ADMOB::interstitialReceivedAdEvent");
            }
        };

        // Clearing both flags lets the next CacheInterstitial call retry. Subscribers get the
        // cache-fail event at once and the general ad-fail event one frame later.
        AdMobAndroidManager.interstitialFailedToReceiveAdEvent += (string text) => {
            hasCachedInterestitial = false;
            whileCachingInterstitial = false;

            if (PMLogger.DEBUG) {
                PMLogger.Log("ADMOB::interstitialFailedToReceiveAdEvent with text=" + text);
            }

            OnInterstitialCachedFailEvent("AM");

            StartCoroutine(WaitBeforeFail());
        };

        // A failed reward-ad load clears isVideoCached so CacheVideoDFP will request again, and
        // the fail event follows one frame later.
        AdMobAndroidManager.rewardBasedAdFailedEvent += (string param) => {
            if (PMLogger.DEBUG) {
                PMLogger.Log("AndroidAdMobProvider :: rewardBasedAdFailedEvent :: " + param);
            }
            isVideoCached = false;
            StartCoroutine(WaitBeforeFailWatching());
        };
        AdMobAndroidManager.rewardBasedAdReceivedEvent += () => {
            if (PMLogger.DEBUG) {
                PMLogger.Log("AndroidAdMobProvider :: rewardBasedAdReceivedEvent");
            }
            isVideoCached = true;
        };

        // Only sets hasReward. The amount the plugin reports in rewardAmount is logged but never passed
        // on.
        AdMobAndroidManager.rewardBasedAdRewardedUserEvent += (string rewardType, float rewardAmount) => {
            if (PMLogger.DEBUG) {
                PMLogger.Log("AndroidAdMobProvider :: rewardBasedAdRewardedUserEvent :: " + rewardType + ", " + rewardAmount);
            }
            hasReward = true;
        };

        AdMobAndroidManager.interstitialDismissingScreenEvent += () => {
            isAdShowed = false;
            if (PMLogger.DEBUG) {
                PMLogger.Log("ADMOB::interstitialDidDismissEvent");
            }
        };

        // Closing decides the outcome. hasReward is cleared in ShowVideoForCoin and set only by
        // the rewarded callback, so a video closed before the reward fires reports a cancel, and
        // one closed after it reports success.
        AdMobAndroidManager.rewardBasedAdDidClosedEvent += () => {
            if (PMLogger.DEBUG) {
                PMLogger.Log("ADMOB::rewardBasedAdDidClosedEvent");
            }

            if (hasReward) {
                StartCoroutine(WaitBeforeWatchingSuccess());
            } else {
                StartCoroutine(WaitBeforeCancelWatching());
            }
        };
        // Instance is published only after every callback is wired, so ready-event subscribers can
        // use it at once.
        Instance = this;


        if (AndroidAdMobReadyEvent != null) {
            AndroidAdMobReadyEvent();
        }

        if (PMLogger.DEBUG) {
            PMLogger.Log("Finish AdMob Initialization");
        }
    }

    /// <summary>
    /// Show Ad
    /// </summary>
    /// <returns>returns true if ad is shown</returns>
    public bool ShowAd(string variant) {
        // Uses the interstitial id stored by Initialize.
        return ShowDFPAd(variant, interstitalId);
    }

    /// <summary>
    /// Show DFPAd
    /// </summary>
    /// <param name="DFP interstitalId"></param>
    /// <returns>returns true if ad is shown</returns>
    public bool ShowDFPAd(string variant, string interstitalId) {
        if (PMLogger.DEBUG) {
            PMLogger.Log("[PM] [AdMob] SHOW AdMob Interstitial: isInterstitialReady -> " + AdMobAndroid.isInterstitialReady());
        }

        // Clearing the cache flag lets the next CacheInterstitial load a fresh ad. The end-of-ad
        // events are queued for the next frame, not tied to the user closing the ad.
        if (hasCachedInterestitial) {
            AdMobAndroid.displayInterstitial();
            isAdShowed = true;
            hasCachedInterestitial = false;
            StartCoroutine(WaitBeforeAdEnd());
        } else {
            // With nothing cached, one call both starts a load (unless one is already pending) and
            // reports a failure a frame later, while the caller still receives true.
            CacheInterstitial(variant);
            StartCoroutine(WaitBeforeFail());
        }
        // always shown - even after caching => error will be when ad failed to open
        return true;
    }

    /// <summary>
    /// Show MoreGames
    /// </summary>
    /// <returns>returns true if more games is shown</returns>
    public bool ShowMoreGames(string variant) {
        // More-games requests are served as ordinary interstitials, so they raise the interstitial
        // events and not the more-games events.
        return ShowAd(variant);
    }

    /// <summary>
    /// Show banner
    /// </summary>
    /// <param name="banner position"></param>
    /// <returns>returns true if banner is shown</returns>
    public bool ShowBanner(BannerPosition bannerPosition) {
        return ShowBanner(bannerPosition, bannerId);
    }

    /// <summary>
    /// Show DFP banner
    /// </summary>
    /// <param name="banner position"></param>
    /// <returns>returns true if banner is shown</returns>
    public bool ShowBanner(BannerPosition bannerPosition, string bannerId) {
        if (PMLogger.DEBUG) {
            PMLogger.Log("[PM] [AdMob] SHOW AdMob Banner");
        }

        // Showing again cancels a hide left pending by HideBanner, so a banner that arrives after
        // this call is kept.
        if (shouldHideBanner) {
            shouldHideBanner = false;
        }

        // Set before the plugin call so BannerWasShow knows a banner is wanted when the load
        // completes.
        isBannerShow = true;
        AdMobAndroidAd bannerAdSize = AdMobAndroidAd.smartBanner;

        // Each BannerPosition maps to the matching AdMob placement. Any other value creates no
        // banner, yet the method still returns true and leaves isBannerShow set.
        if (bannerPosition == BannerPosition.bottom_center) {
            AdMobAndroid.createBanner(bannerId, bannerAdSize, AdMobAdPlacement.BottomCenter);
        } else if (bannerPosition == BannerPosition.bottom_left) {
            AdMobAndroid.createBanner(bannerId, bannerAdSize, AdMobAdPlacement.BottomLeft);
        } else if (bannerPosition == BannerPosition.bottom_right) {
            AdMobAndroid.createBanner(bannerId, bannerAdSize, AdMobAdPlacement.BottomRight);
        } else if (bannerPosition == BannerPosition.up_center) {
            AdMobAndroid.createBanner(bannerId, bannerAdSize, AdMobAdPlacement.TopCenter);
        } else if (bannerPosition == BannerPosition.up_left) {
            AdMobAndroid.createBanner(bannerId, bannerAdSize, AdMobAdPlacement.TopLeft);
        } else if (bannerPosition == BannerPosition.up_right) {
            AdMobAndroid.createBanner(bannerId, bannerAdSize, AdMobAdPlacement.TopRight);
        }
        
        return true;
    }

    /// <summary>
    /// A failed banner load clears every banner flag, so a later HideBanner takes its plain branch
    /// and no late destroy stays pending.
    /// </summary>
    private void ShowBannerFail(string text) {
	    if (PMLogger.DEBUG) {
		    PMLogger.Log ("AndroidAdMobProvider ShowBannerFail");
	    }
        isBannerShow = false;
        isBannerViewShowed = false;
        shouldHideBanner = false;
        OnBannerNotShown();
    }

    /// <summary>
    /// Runs when a banner finishes loading. If a hide is pending or the banner is no longer wanted,
    /// the banner is destroyed. Otherwise it is marked visible. Example: ShowBanner then HideBanner
    /// before the load completes leaves shouldHideBanner true, so the arriving banner is destroyed
    /// and the flag is reset.
    /// </summary>
    private void BannerWasShow() {
	    if (PMLogger.DEBUG) {
		    PMLogger.Log ("AndroidAdMobProvider BannerWasShow");
	    }
        if (shouldHideBanner == false) {
            if (isBannerShow == false) {
                if (PMLogger.DEBUG) {
                    PMLogger.Log("AndroidAdMobProvider :: BannerWasShow :: DESTROY :: " + shouldHideBanner + " " + isBannerShow);
                }
                AdMobAndroid.destroyBanner();
                isBannerViewShowed = false;
            } else {
                isBannerViewShowed = true;
            }
        } else {
            if (PMLogger.DEBUG) {
                PMLogger.Log("AndroidAdMobProvider :: BannerWasShow :: DESTROY :: " + shouldHideBanner + " " + isBannerShow);
            }
            isBannerViewShowed = false;
            shouldHideBanner = false;
            AdMobAndroid.destroyBanner();
        }
    }

    /// <summary>
    /// Hide Banner
    /// </summary>
    /// <returns>returns true if banner is hide</returns>
    public bool HideBanner() {
        if (PMLogger.DEBUG) {
            PMLogger.Log("[PM] [AdMob] HIDE AdMob Banner");
        }

        // if the banner state is not viewing and banner is not getting shown
        // than should be hidden when it arrives
        if (isBannerViewShowed == false && isBannerShow == true) {
            // The banner is still loading, so the flag makes BannerWasShow destroy it when it
            // arrives.
            shouldHideBanner = true;
        } else {
            // A banner already visible, or none requested, needs no later destroy, so both view
            // flags are cleared.
            isBannerViewShowed = false;
            shouldHideBanner = false;
        }

        // The plugin destroy runs on every call, even with no banner, and the hide event always
        // follows one frame later.
        isBannerShow = false;
        AdMobAndroid.destroyBanner();
        StartCoroutine(WaitBeforeHideBanner());

        return true;
    }

    /// <summary>
    /// Is theAd is showing or not
    /// </summary>
    public bool IsAdShowed {
        get {
            return isAdShowed;
        }
    }

    /// <summary>
    /// IsBannerShowed flag
    /// </summary>
    public bool IsBannerShowed {
        get {
            // Reports that a banner was requested and not yet hidden or failed, not that it has
            // loaded. isBannerViewShowed tracks loading.
            return isBannerShow;
        }
    }

    public bool IsProviderEnable {
        get {
            return isProviderEnable;
        }
        set {
            isProviderEnable = value;
        }
    }

    public bool IsBannerEnable {
        get {
            return isBannerEnable;
        }
        set {
            isBannerEnable = value;
        }
    }

    /// <summary>
    /// Flag, indicating that Provider is Cached
    /// </summary>
    public bool IsCached {
        get {
            return isCached;
        }
    }

    /// <summary>
    /// Cache Interestitial ad
    /// </summary>
    public void CacheInterstitial(string variant) {
        CacheInterstitialDFP(variant, interstitalId);
    }

    /// <summary>
    /// Cache DFP Interestitial ad
    /// </summary>
    /// <param name="DPF interstitialId"></param>
    public void CacheInterstitialDFP(string variant, string interstitalId) {
        // Nothing happens while a request is pending or an ad is already cached. Example: two
        // CacheInterstitial calls in a row send one request and raise one request event.
        if (hasCachedInterestitial == false && whileCachingInterstitial == false) {
            OnGetInterstitialRequestEvent("AdMob", variant);
            whileCachingInterstitial = true;
            AdMobAndroid.requestInterstitial(interstitalId);
        }
    }

    /// <summary>
    /// Check if Interestitial is cached or not
    /// </summary>
    /// <returns>returns flag, indicating that interestitial is cached</returns>
    public bool IsInterstitialCached() {
        // A single flag covers whichever interstitial id was last requested.
        return hasCachedInterestitial;
    }

    /// <summary>
    /// Check if Interestitial is cached or not
    /// </summary>
    /// <returns>returns flag, indicating that interestitial is cached</returns>
    public bool IsInterstitialDFPCached() {
        // Returns the same flag as IsInterstitialCached, whatever id was used for the load.
        return hasCachedInterestitial;
    }

    private IEnumerator WaitBeforeAdEnd() {
        // Waiting for the end of the frame means subscribers run outside the caller and the plugin
        // callback.
        yield return new WaitForEndOfFrame();
        OnEndOfAd();
        // End-of-ad is raised before the false-back event.
        OnFalseBackFromBackground();
    }

    private IEnumerator WaitBeforeFail() {
        yield return new WaitForEndOfFrame();
        OnAdFail();
    }

    private IEnumerator WaitBeforeHideBanner() {
        yield return new WaitForEndOfFrame();
        OnBannerHide();
    }

    public void KillShowedAd() {
        // Clears the showing flag and raises end-of-ad at once, without calling the plugin.
        isAdShowed = false;
        OnEndOfAd();
    }

    public event AdActionString InterstitialCachedSuccessfulEvent;
    public event AdActionString InterstitialCachedFailEvent;
    public event AdActionString InterstitialClickedEvent;
    public event AdActionString InterstitialDisplayEvent;
    public event AdActionDoubleString GetInterstitialRequestEvent;

    /// <summary>
    /// The variant reaches subscribers only through this event. The plugin request itself does not
    /// use it.
    /// </summary>
    private void OnGetInterstitialRequestEvent(string providerTag, string variant) {
        if (PMLogger.DEBUG) {
            PMLogger.Log("-----> Reporting GetInterstitialRequestEvent for: " + providerTag);
        }

        if (GetInterstitialRequestEvent != null) {
            GetInterstitialRequestEvent(providerTag, variant);
        }
    }

    private void OnInterstitialCachedSuccessfulEvent(string providerTag) {
        if (PMLogger.DEBUG) {
            PMLogger.Log("-----> Reporting OnInterstitialCachedSuccessfulEvent for: " + providerTag);
        }

        if (InterstitialCachedSuccessfulEvent != null) {
            InterstitialCachedSuccessfulEvent(providerTag);
        }
    }

    private void OnInterstitialCachedFailEvent(string providerTag) {
        if (PMLogger.DEBUG) {
            PMLogger.Log("-----> Reporting OnInterstitialCachedFailEvent for: " + providerTag);
        }

        if (InterstitialCachedFailEvent != null) {
            InterstitialCachedFailEvent(providerTag);
        }
    }

    private void OnInterstitialClickedEvent(string providerTag) {
        if (PMLogger.DEBUG) {
            PMLogger.Log("-----> Reporting OnInterstitialClickedEvent for: " + providerTag);
        }

        if (InterstitialClickedEvent != null) {
            InterstitialClickedEvent(providerTag);
        }
    }

    private void OnInterstitialDisplayEvent(string providerTag) {
        if (PMLogger.DEBUG) {
            PMLogger.Log("-----> Reporting OnInterstitialDisplayEvent for: " + providerTag);
        }

        if (InterstitialDisplayEvent != null) {
            InterstitialDisplayEvent(providerTag);
        }
    }

    public event AdActionInt VideoWatchedWithSuccessEvent;
    public event AdAction VideoWatchingCaneceledEvent;
    public event AdAction FailWhileWathchingVideoEvent;

    private void OnVideoWatchingCaneceled() {
        if (VideoWatchingCaneceledEvent != null) {
            VideoWatchingCaneceledEvent();
        }
    }

    private void OnVideoWatchedWithSuccess(int points) {
        if (VideoWatchedWithSuccessEvent != null) {
            VideoWatchedWithSuccessEvent(points);
        }
    }

    private void OnFailWhileWathchingVideo() {
        if (FailWhileWathchingVideoEvent != null) {
            FailWhileWathchingVideoEvent();
        }
    }

    /// <summary>
    /// Is video enabled or not
    /// </summary>
    public bool IsVideoEnable {
        get {
            return isVideoEnable;
        }
        set {
            isVideoEnable = value;
        }
    }

    /// <summary>
    /// Check if video is available or not
    /// </summary>
    /// <returns></returns>
    public bool IsVideoAvailable() {
        // True from a successful reward-ad load until ShowVideoForCoin starts that video or a load
        // fails.
        return isVideoCached;
    }

    /// <summary>
    /// Cache video
    /// </summary>
    public void CacheVideo(string variant) {
        CacheVideoDFP(variant, rewardedId);
    }

    /// <summary>
    /// Cache DFP video
    /// </summary>
    /// <param name="rewId">RewardID</param>
    public void CacheVideoDFP(string variant, string rewId) {
        // The passed rewId replaces the stored rewarded id. No request goes out while a video is
        // already loaded.
        if (isVideoCached == false) {
            AdMobAndroid.requestRewardBasedAd(rewId);
        }
    }

    /// <summary>
    /// Show Video for Coin
    /// </summary>
    public void ShowVideoForCoin(string variant) {
        // With no video loaded the call does nothing and raises no event. Clearing isVideoCached
        // first lets CacheVideo load the next video, and resetting hasReward stops an earlier
        // reward from counting for this showing.
        if (isVideoCached == true) {
            isVideoCached = false;
            OnFalseBackFromBackground();
            hasReward = false;
            AdMobAndroid.showRewardBasedAd();
        }
    }

    private IEnumerator WaitBeforeCancelWatching() {
        yield return new WaitForEndOfFrame();
        OnVideoWatchingCaneceled();
    }

    private IEnumerator WaitBeforeFailWatching() {
        yield return new WaitForEndOfFrame();
        OnFailWhileWathchingVideo();
    }

    private IEnumerator WaitBeforeWatchingSuccess() {
        yield return new WaitForEndOfFrame();
        // Success always reports 1, whatever amount the rewarded callback received.
        OnVideoWatchedWithSuccess(1);
    }

    public PMVideoAvailability Availability {
        get {
            // A fixed answer: a video is offered only after CacheVideo has loaded one
            // successfully.
            return PMVideoAvailability.after_cache;
        }
    }
}
