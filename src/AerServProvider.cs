/*
 * Adapts the AerServ ad SDK to the program's provider interfaces for banners, interstitials and
 * rewarded video. Initialize stores this component in a static field and gives the SDK its app id.
 * The Show, Cache and Hide methods start SDK requests and pass static callbacks that send every
 * SDK event, tagged by ad kind, into HandleAerServEvents. That handler reads and clears the shared
 * state flags, raises the matching public events, and defers video results to the end of the frame
 * through coroutines. Video and interstitial both use the SDK's interstitial calls, so separate
 * flags and separate callbacks keep them apart.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AerServ;

/// <summary>
/// The flag fields below form small state machines, one set per ad kind, that block duplicate SDK
/// requests and duplicate notifications.
/// </summary>
public class AerServProvider : MonoBehaviour, IProvider, IBannerProvider, IVideoAds, IVideoTracking, IInterstitialTracking, IAdsProvider, ICachedInterstitial
{
    /// <summary>
    /// These three switches are only stored and returned by their properties; no method here checks
    /// them before calling the SDK.
    /// </summary>
    private bool isProviderEnable = true;
    private bool isVideoEnable = true;
    private bool isBannerEnable = true;

    /// <summary>
    /// Static so that the static SDK callbacks can reach the live provider. Initialize sets it, so
    /// events that arrive while it is null are dropped, and a second Initialize sends later
    /// callbacks to the newer component.
    /// </summary>
    private static AerServProvider instance;
    /// <summary>
    /// True from ShowBanner until HideBanner, a failure or a dismissal clears it; banner failure,
    /// click and dismissal events are acted on only while it is set.
    /// </summary>
    private bool isBannerShow;
    /// <summary>
    /// CacheVideo sets whileVideoCaching, and PRELOAD_READY turns that into isVideoCached. A
    /// failure only clears whileVideoCaching, so caching can be retried. ShowVideoForCoin uses up
    /// isVideoCached.
    /// </summary>
    private bool isVideoCached;
    private bool whileVideoCaching;
	/// <summary>
	/// Set while a video is on screen. The first completed, failed or dismissed event clears it, so
	/// each show raises only one outcome event.
	/// </summary>
	private bool isVideoShowed;
    /// <summary>
    /// Works like the video pair: CacheInterstitial sets the caching flag, PRELOAD_READY marks an
    /// interstitial as cached, and ShowAd uses it up.
    /// </summary>
    private bool hasCachedInterstitial;
    private bool whileCachingInterstitial;

    private string bannerSmallId;
    private string bannerBigId;
    private string videoId;
    private string interstitialId;

    /// <summary>
    /// Set while an interstitial show, or a load that should lead to one, is in progress. ShowAd
    /// ignores calls while it is true, and completion, dismissal or a failure outside caching
    /// clears it.
    /// </summary>
    private bool isAdShow;
    /// <summary>
    /// Reward amount passed to VideoWatchedWithSuccessEvent; it is reset to 1 just before each
    /// success is reported.
    /// </summary>
    private int successPoints = 1;

    /// <summary>
    /// Raised for a completed or dismissed interstitial, a video success or cancel, and a banner
    /// click, but not for failures.
    /// </summary>
    public event AdAction FalseBackFromBackgroundEvent;
    void OnFalseBackFromBackground()
    {
        if (FalseBackFromBackgroundEvent != null)
        {
            FalseBackFromBackgroundEvent();
        }
    }

    /// <summary>
    /// Records which SDK callback delivered an event, because all three share one handler and the
    /// same integer event codes.
    /// </summary>
    private enum AerServType
    {
        banner,
        video,
        interstitial
    }

    /// <summary>
    /// ids needs at least five entries: index 0 is the SDK app id, then the small banner, big
    /// banner, video and interstitial placement ids. With fewer entries, an
    /// IndexOutOfRangeException is thrown after InitSdk has already run.
    /// </summary>
    public void Initialize(Transform parent, string[] ids)
    {
        if (PM.Utils.PMLogger.DEBUG)
        {
            PM.Utils.PMLogger.Log("START " + "AerServ" + " INITIALIZE");
        }

        // Set before the SDK is initialized so callbacks from any later request find this
        // component.
        instance = this;

        if (parent != null)
        {
            transform.parent = parent;
        }

        AerServ.SDK.InitSdk(ids[0]);

        bannerSmallId = ids[1];
        bannerBigId = ids[2];
        videoId = ids[3];
        interstitialId = ids[4];

        if (PM.Utils.PMLogger.DEBUG)
        {
            PM.Utils.PMLogger.Log("STOP " + "AerServ" + " INITIALIZE");
        }
    }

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

    /// <summary>
    /// eventType is the SDK's integer code, and the log text names each one; args is not read; type
    /// says which callback fired. Each branch checks the matching state flag first, so late or
    /// repeated events for an ad that is no longer pending raise nothing.
    /// </summary>
    private void HandleAerServEvents(int eventType, string args, AerServType type)
    {
        switch (eventType)
        {
            // AD_FAILED depends on state. A video failure during caching reports a cache failure,
            // and one during a show reports a watch failure next frame. An interstitial failure
            // during caching reports a cache failure; otherwise only an in-progress show raises
            // AdFailEvent.
            case 0:
                if (PM.Utils.PMLogger.DEBUG)
                {
                    PM.Utils.PMLogger.Log("AerServProvider :: HandleAerServEvents :: AD_FAILED :: " + type);
                }

                if (type == AerServType.banner)
                {
                    if (isBannerShow)
                    {
                        isBannerShow = false;
                        // The SDK banner is torn down before listeners hear that it was not shown.
                        AerServ.SDK.KillBanner();
                        OnBannerNotShown();
                    }
                }
                else if (type == AerServType.video)
                {
                    if (whileVideoCaching)
                    {
                        whileVideoCaching = false;
                        OnVideoCachedFailEvent("AS");
                    }
                    else if (isVideoShowed)
                    {
                        isVideoShowed = false;
                        StartCoroutine(WaitBeforeFailVideo());
                    }
                }
                else if (type == AerServType.interstitial)
                {
                    if (whileCachingInterstitial)
                    {
                        whileCachingInterstitial = false;
                        OnInterstitialCachedFailEvent("AS");
                    }
                    else if (type == AerServType.interstitial && isAdShow)
                    {
                        isAdShow = false;
                        OnAdFail();
                    }
                }
                break;

            // AD_LOADED is reported as a display event for video and interstitial; banners raise
            // nothing here.
            case 1:
                if (PM.Utils.PMLogger.DEBUG)
                {
                    PM.Utils.PMLogger.Log("AerServProvider :: HandleAerServEvents :: AD_LOADED :: " + type);
                }
                if (type == AerServType.video)
                {
                    OnVideoDisplayEvent("AS");
                }
                else if (type == AerServType.interstitial)
                {
                    OnInterstitialDisplayEvent("AS");
                }
                break;

            // AD_COMPLETED counts as success for a video and ends an interstitial. Both need the
            // showing flag, and clearing it means a later dismissal of the same ad is ignored.
            case 2:
                if (PM.Utils.PMLogger.DEBUG)
                {
                    PM.Utils.PMLogger.Log("AerServProvider :: HandleAerServEvents :: AD_COMPLETED :: " + type);
                }
                if (type == AerServType.video)
                {
                    if (isVideoShowed)
                    {
                        isVideoShowed = false;
                        successPoints = 1;
                        StartCoroutine(WaitBeforeSuccessVideo());
                    }
                }
                else if (type == AerServType.interstitial)
                {
                    if (isAdShow)
                    {
                        isAdShow = false;
                        OnFalseBackFromBackground();
                        OnEndOfAd();
                    }
                }
                break;

            // Banner clicks count only while the banner is marked shown, and they also raise the
            // back-from-background event. Video and interstitial clicks are reported whatever the
            // state.
            case 3:
                if (PM.Utils.PMLogger.DEBUG)
                {
                    PM.Utils.PMLogger.Log("AerServProvider :: HandleAerServEvents :: AD_CLICKED :: " + type);
                }
                if (type == AerServType.banner)
                {
                    if (isBannerShow)
                    {
                        OnFalseBackFromBackground();
                        OnClickOnBanner();
                    }
                }
                else if (type == AerServType.video)
                {
                    OnVideoClickEvent("AS");
                }
                else if (type == AerServType.interstitial)
                {
                    OnInterstitialClickedEvent("AS");
                }
                break;

            // A dismissed banner is reported as not shown without calling KillBanner. A dismissed
            // interstitial ends the ad the same way completion does. A dismissed video counts as
            // cancelled only if it did not complete first; for example, completion followed by
            // dismissal raises success only.
            case 4:
                if (PM.Utils.PMLogger.DEBUG)
                {
                    PM.Utils.PMLogger.Log("AerServProvider :: HandleAerServEvents :: AD_DISMISSED :: " + type);
                }
                if (type == AerServType.banner)
                {
                    if (isBannerShow)
                    {
                        isBannerShow = false;
                        OnBannerNotShown();
                    }
                }
                else if (type == AerServType.interstitial)
                {
                    if (isAdShow)
                    {
                        isAdShow = false;
                        OnFalseBackFromBackground();
                        OnEndOfAd();
                    }
                }
                else if (type == AerServType.video)
                {
                    if (isVideoShowed)
                    {
                        isVideoShowed = false;
                        StartCoroutine(WaitBeforeCancellVideo());
                    }
                }
                break;

            // PRELOAD_READY ends a cache request; banners are never preloaded, so they have no
            // branch here.
            case 5:
                if (PM.Utils.PMLogger.DEBUG)
                {
                    PM.Utils.PMLogger.Log("AerServProvider :: HandleAerServEvents :: PRELOAD_READY :: " + type);
                }
                if (type == AerServType.video)
                {
                    // The flags change before listeners run, so IsVideoAvailable() and IsCached
                    // already return true inside their handlers.
                    isVideoCached = true;
                    whileVideoCaching = false;
                    OnVideoCachedSuccessfulEvent("AS");
                }
                else if (type == AerServType.interstitial)
                {
                    hasCachedInterstitial = true;
                    whileCachingInterstitial = false;
                    OnInterstitialCachedSuccessfulEvent("AS");
                }
                break;

            // VC_READY and VC_REWARDED are only logged; the video reward comes from AD_COMPLETED
            // instead.
            case 7:
                if (PM.Utils.PMLogger.DEBUG)
                {
                    PM.Utils.PMLogger.Log("AerServProvider :: HandleAerServEvents :: VC_READY :: " + type);
                }
                break;

            case 8:
                if (PM.Utils.PMLogger.DEBUG)
                {
                    PM.Utils.PMLogger.Log("AerServProvider :: HandleAerServEvents :: VC_REWARDED :: " + type);
                }
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// MonoPInvokeCallback marks these static methods as entry points that native code can call
    /// under AOT. Each one fixes the ad kind and forwards to the stored instance.
    /// </summary>
    [MonoPInvokeCallback(typeof(AerServ.OnAerServEvent))]
    private static void AerServBannerEventCallBack(int eventType, string args)
    {
        if (instance != null)
        {
            instance.HandleAerServEvents(eventType, args, AerServType.banner);
        }
    }

    [MonoPInvokeCallback(typeof(AerServ.OnAerServEvent))]
    private static void AerServInterstitialEventCallBack(int eventType, string args)
    {
        if (instance != null)
        {
            instance.HandleAerServEvents(eventType, args, AerServType.interstitial);
        }
    }

    [MonoPInvokeCallback(typeof(AerServ.OnAerServEvent))]
    private static void AerServVideoEventCallBack(int eventType, string args)
    {
        if (instance != null)
        {
            instance.HandleAerServEvents(eventType, args, AerServType.video);
        }
    }

    // IBANER //
    public event AdActionString ClickOnBannerEvent;
    public event AdAction BannerHideEvent;
    public event AdAction BannerIsNotShownEvent;

    void OnBannerHide()
    {
        if (BannerHideEvent != null)
        {
            BannerHideEvent();
        }
    }

    void OnBannerNotShown()
    {
        if (BannerIsNotShownEvent != null)
        {
            BannerIsNotShownEvent();
        }
    }

    void OnClickOnBanner()
    {
        if (ClickOnBannerEvent != null)
        {
            ClickOnBannerEvent("AR");
        }
    }

    /// <summary>
    /// Always returns true and marks the banner shown before the SDK answers; a later failure or
    /// dismissal clears the mark. The three up positions map to 0 and every other position maps to
    /// 1; for example, up_right gives 0.
    /// </summary>
    public bool ShowBanner(BannerPosition bannerPosition)
    {
        int intPosition = 1;
        isBannerShow = true;

        if (bannerPosition == BannerPosition.up_center || bannerPosition == BannerPosition.up_left || bannerPosition == BannerPosition.up_right)
        {
            intPosition = 0;
        }

        // The listed iPad models get the big placement at 728x90. Every other device, including
        // any iPad type not listed, gets the small placement at 320x50.
        if (PluginManager.GetDeviceType() == PMDeviceType.iPad1 || PluginManager.GetDeviceType() == PMDeviceType.iPad2 || PluginManager.GetDeviceType() == PMDeviceType.iPad3 || PluginManager.GetDeviceType() == PMDeviceType.iPad4 || PluginManager.GetDeviceType() == PMDeviceType.iPadAir || PluginManager.GetDeviceType() == PMDeviceType.iPadMini || PluginManager.GetDeviceType() == PMDeviceType.iPadMiniRetina || PluginManager.GetDeviceType() == PMDeviceType.iPadMiniRetina2 || PluginManager.GetDeviceType() == PMDeviceType.iPadMiniRetina3 || PluginManager.GetDeviceType() == PMDeviceType.iPadPro || PluginManager.GetDeviceType() == PMDeviceType.iPadAir2)
        {
            AerServ.SDK.ShowBanner(bannerBigId, 728, 90, intPosition, AerServBannerEventCallBack, null);
        }
        else
        {
            AerServ.SDK.ShowBanner(bannerSmallId, 320, 50, intPosition, AerServBannerEventCallBack, null);
        }
        return true;
    }

    /// <summary>
    /// Calls KillBanner only if a banner is marked shown. It always clears the flag and raises
    /// BannerHideEvent at the end of the frame, even when nothing was showing.
    /// </summary>
    public bool HideBanner()
    {
        if (isBannerShow)
        {
            AerServ.SDK.KillBanner();
        }

        isBannerShow = false;

        StartCoroutine(WaitBeforeBannerHide());
        return true;
    }

    public bool IsBannerShowed
    {
        get
        {
            return isBannerShow;
        }
    }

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
    // IINTER //
    public event AdAction AdFailEvent;
    public event AdAction EndOfAdEvent;
    public event AdAction EndOfMoreGamesEvent;

    void OnEndOfAd()
    {
        if (EndOfAdEvent != null)
        {
            EndOfAdEvent();
        }
    }

    void OnAdFail()
    {
        if (AdFailEvent != null)
        {
            AdFailEvent();
        }
    }

    void OnEndOfMoreGames()
    {
        if (EndOfMoreGamesEvent != null)
        {
            EndOfMoreGamesEvent();
        }
    }

    /// <summary>
    /// Returns true whether or not anything starts. If an interstitial is preloaded, it shows it
    /// and uses up the cache. Otherwise it reports a request and asks the SDK to load one, and the
    /// result arrives through the interstitial callback.
    /// </summary>
    public bool ShowAd(string variant)
    {
        if (!isAdShow)
        {
            isAdShow = true;

            if (hasCachedInterstitial)
            {
                hasCachedInterstitial = false;
                AerServ.SDK.ShowInterstitial();
            }
            else
            {
                OnGetInterstitialRequestEvent("AS", variant);
                AerServ.SDK.LoadInterstitial(interstitialId, AerServInterstitialEventCallBack, null);
            }
        }

        return true;
    }

    /// <summary>
    /// Always returns false without calling the SDK.
    /// </summary>
    public bool ShowMoreGames(string variant)
    {
        return false;
    }

    public bool IsCached
    {
        get
        {
            return hasCachedInterstitial;
        }
    }

    public bool IsAdShowed
    {
        get
        {
            return isAdShow;
        }
    }

    /// <summary>
    /// Starts a preload only when none is cached or pending, so repeated calls make one SDK
    /// request. The request event is raised before the preload starts.
    /// </summary>
    public void CacheInterstitial(string variant)
    {
        if (!hasCachedInterstitial && !whileCachingInterstitial)
        {
            OnGetInterstitialRequestEvent("AS", variant);
            whileCachingInterstitial = true;
            AerServ.SDK.PreloadInterstitial(interstitialId, AerServInterstitialEventCallBack, null);
        }
    }

    public bool IsInterstitialCached()
    {
        return hasCachedInterstitial;
    }

    //IVIDEO
    public event AdActionInt VideoWatchedWithSuccessEvent;
    public event AdAction FailWhileWathchingVideoEvent;
    public event AdAction VideoWatchingCaneceledEvent;

    /// <summary>
    /// These coroutines wait for the end of the current frame before notifying listeners, so video
    /// results reach them outside the SDK callback's call stack. Cancel and success raise the
    /// back-from-background event first; failure does not.
    /// </summary>
    IEnumerator WaitBeforeCancellVideo()
    {
        yield return new WaitForEndOfFrame();
        OnFalseBackFromBackground();
        OnVideoWatchingCaneceled();
    }

    IEnumerator WaitBeforeFailVideo()
    {
        yield return new WaitForEndOfFrame();
        OnFailWhileWathchingVideo();
    }

    IEnumerator WaitBeforeSuccessVideo()
    {
        yield return new WaitForEndOfFrame();
        OnFalseBackFromBackground();
        OnVideoWatchedWithSuccess(successPoints);
    }

    void OnVideoWatchingCaneceled()
    {
        if (VideoWatchingCaneceledEvent != null)
        {
            VideoWatchingCaneceledEvent();
        }
    }

    void OnVideoWatchedWithSuccess(int points)
    {
        if (VideoWatchedWithSuccessEvent != null)
        {
            VideoWatchedWithSuccessEvent(points);
        }
    }

    void OnFailWhileWathchingVideo()
    {
        if (FailWhileWathchingVideoEvent != null)
        {
            FailWhileWathchingVideoEvent();
        }
    }

    /// <summary>
    /// A video counts as available only after a successful cache, which matches IsVideoAvailable
    /// returning isVideoCached.
    /// </summary>
    public PMVideoAvailability Availability
    {
        get
        {
            return PMVideoAvailability.after_cache;
        }
    }

    public bool IsVideoAvailable()
    {
        return isVideoCached;
    }

    /// <summary>
    /// Preloads through the SDK's interstitial preload, using the video placement id and the video
    /// callback, so its events are handled as video. It is guarded the same way as
    /// CacheInterstitial.
    /// </summary>
    public void CacheVideo(string variant)
    {
        if (!isVideoCached && !whileVideoCaching)
        {
            whileVideoCaching = true;
            OnGetVideoRequestEvent("AS", variant);
            AerServ.SDK.PreloadInterstitial(videoId, AerServVideoEventCallBack, null);
        }
    }

    /// <summary>
    /// Does nothing unless a video is cached. Otherwise it moves the state from cached to showing
    /// and calls the SDK's ShowInterstitial.
    /// </summary>
    public void ShowVideoForCoin(string variant)
    {
        if (isVideoCached)
        {
            isVideoShowed = true;
            isVideoCached = false;
            AerServ.SDK.ShowInterstitial();
        }
    }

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

    public event AdActionString VideoCachedSuccessfulEvent;
    public event AdActionString VideoCachedFailEvent;
    public event AdActionString VideoClickEvent;
    public event AdActionString VideoDisplayEvent;
    public event AdActionDoubleString GetVideoRequestEvent;

    /// <summary>
    /// Each of these virtual reporting methods logs when debug logging is on, then invokes its
    /// event only if it has subscribers.
    /// </summary>
    protected virtual void OnGetVideoRequestEvent(string providerTag, string variant)
    {
        if (PM.Utils.PMLogger.DEBUG)
        {
			PM.Utils.PMLogger.Log("-----> Reporting OnGetVideoRequestEvent for: " + providerTag);
        }

        if (GetVideoRequestEvent != null)
        {
            GetVideoRequestEvent(providerTag, variant);
        }
    }

    protected virtual void OnVideoCachedSuccessfulEvent(string providerTag)
    {
        if (PM.Utils.PMLogger.DEBUG)
        {
            PM.Utils.PMLogger.Log("-----> Reporting OnVideoCachedSuccessfulEvent for: " + providerTag);
        }

        if (VideoCachedSuccessfulEvent != null)
        {
            VideoCachedSuccessfulEvent(providerTag);
        }
    }

    protected virtual void OnVideoCachedFailEvent(string providerTag)
    {
        if (PM.Utils.PMLogger.DEBUG)
        {
            PM.Utils.PMLogger.Log("-----> Reporting OnVideoCachedFailEvent for: " + providerTag);
        }

        if (VideoCachedFailEvent != null)
        {
            VideoCachedFailEvent(providerTag);
        }
    }

    protected virtual void OnVideoClickEvent(string providerTag)
    {
        if (PM.Utils.PMLogger.DEBUG)
        {
            PM.Utils.PMLogger.Log("-----> Reporting OnVideoClickEvent for: " + providerTag);
        }

        if (VideoClickEvent != null)
        {
            VideoClickEvent(providerTag);
        }
    }

    protected virtual void OnVideoDisplayEvent(string providerTag)
    {
        if (PM.Utils.PMLogger.DEBUG)
        {
            PM.Utils.PMLogger.Log("-----> Reporting OnVideoDisplayEvent for: " + providerTag);
        }

        if (VideoDisplayEvent != null)
        {
            VideoDisplayEvent(providerTag);
        }
    }

    public event AdActionString InterstitialCachedSuccessfulEvent;
    public event AdActionString InterstitialCachedFailEvent;
    public event AdActionString InterstitialClickedEvent;
    public event AdActionString InterstitialDisplayEvent;
    public event AdActionDoubleString GetInterstitialRequestEvent;

    /// <summary>
    /// Non-virtual interstitial versions of the video reporting methods; HandleAerServEvents,
    /// ShowAd and CacheInterstitial call them.
    /// </summary>
    void OnGetInterstitialRequestEvent(string providerTag, string variant)
    {
        if (PM.Utils.PMLogger.DEBUG)
        {
			PM.Utils.PMLogger.Log("-----> Reporting GetInterstitialRequestEvent for: " + providerTag);
        }

        if (GetInterstitialRequestEvent != null)
        {
            GetInterstitialRequestEvent(providerTag, variant);
        }
    }

    void OnInterstitialCachedSuccessfulEvent(string providerTag)
    {
        if (PM.Utils.PMLogger.DEBUG)
        {
			PM.Utils.PMLogger.Log("-----> Reporting OnInterstitialCachedSuccessfulEvent for: "+providerTag);
        }

        if (InterstitialCachedSuccessfulEvent != null)
        {
			InterstitialCachedSuccessfulEvent(providerTag);
        }
    }

    void OnInterstitialCachedFailEvent(string providerTag)
    {
        if (PM.Utils.PMLogger.DEBUG)
        {
			PM.Utils.PMLogger.Log("-----> Reporting OnInterstitialCachedFailEvent for: "+providerTag);
        }

        if (InterstitialCachedFailEvent != null)
        {
			InterstitialCachedFailEvent(providerTag);
        }
    }

    void OnInterstitialClickedEvent(string providerTag)
    {
        if (PM.Utils.PMLogger.DEBUG)
        {
			PM.Utils.PMLogger.Log("-----> Reporting OnInterstitialClickedEvent for: "+providerTag);
        }

        if (InterstitialClickedEvent != null)
        {
			InterstitialClickedEvent(providerTag);
        }
    }

    void OnInterstitialDisplayEvent(string providerTag)
    {
        if (PM.Utils.PMLogger.DEBUG)
        {
			PM.Utils.PMLogger.Log("-----> Reporting OnInterstitialDisplayEvent for: "+providerTag);
        }

        if (InterstitialDisplayEvent != null)
        {
			InterstitialDisplayEvent(providerTag);
        }
    }

    /// <summary>
    /// Defers the hide notification to the end of the frame, so BannerHideEvent fires after
    /// HideBanner has returned.
    /// </summary>
    IEnumerator WaitBeforeBannerHide()
    {
        yield return new WaitForEndOfFrame();
        OnBannerHide();
    }
}
