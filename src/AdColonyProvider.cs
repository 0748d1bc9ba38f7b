/*
 * Wraps the AdColony SDK as a rewarded-video provider. Initialize configures the SDK with an app
 * id and a single zone, and subscribes this object's handlers to the SDK's static events.
 * CacheVideo requests an interstitial for that zone, and ShowVideoForCoin plays the ad held in
 * cachedVideo. The SDK callbacks set and clear cachedVideo and whileVideoCache, which together let
 * at most one request be pending and one ad be held at a time. Each stage is reported through the
 * IVideoTracking events with the tag "AC". Touches are disabled before a show and re-enabled by
 * the success or failure report that ends it.
 */
using System.Collections.Generic;

using UnityEngine;
using System.Collections;

public class AdColonyProvider : MonoBehaviour, IProvider, IVideoAds, ITouchesDisablingPossible, IVideoTracking
{
    /// <summary>
    /// Zone id taken from ids[1] in Initialize; every CacheVideo request is sent for this zone, so
    /// Initialize must run first.
    /// </summary>
    private string zoneID;
    private bool useCurrency;
    public event AdAction FalseBackFromBackgroundEvent;

    private void OnFalseBackFromBackground()
    {
        if (FalseBackFromBackgroundEvent != null)
            FalseBackFromBackgroundEvent();
    }

    #region Initialization

    private bool isProviderEnable = true;
    private bool isVideoEnable = true;
    /// <summary>
    /// ids[0] is passed to Configure as the app id and ids[1] becomes the only zone, so ids needs
    /// at least two entries or the indexing throws.
    /// </summary>
    public void Initialize(Transform parent, string[] ids)
    {
        if (PM.Utils.PMLogger.DEBUG)
            PM.Utils.PMLogger.Log("Start Ads Initialization");


        // A null parent, as the one-argument overload passes, leaves the object where it already
        // is in the hierarchy.
        if (parent != null)
            this.transform.parent = parent;

        ConfigureEvents();

        string[] zoneIds = new[] { ids[1] };

        zoneID = ids[1];
        AdColony.AppOptions options = new AdColony.AppOptions();
        options.AdOrientation = AdColony.AdOrientationType.AdColonyOrientationAll;

        AdColony.Ads.Configure(ids[0], options, zoneIds);

        if (PM.Utils.PMLogger.DEBUG)
            PM.Utils.PMLogger.Log("End Ads Initialization");
    }

    public void Initialize(string[] ids)
    {
        Initialize(null, ids);
    }

    public bool IsProviderEnable
    {
        get { return isProviderEnable; }
        set { isProviderEnable = value; }
    }

    /// <summary>
    /// These handlers are what move cachedVideo and whileVideoCache through their states; without
    /// them no request would ever end or deliver an ad.
    /// </summary>
    private void ConfigureEvents()
    {
        AdColony.Ads.OnRequestInterstitial += OnRequestInterstitial;
        AdColony.Ads.OnExpiring += AdExpired;
        AdColony.Ads.OnRequestInterstitialFailed += OnRequestInterstitialFail;
        AdColony.Ads.OnRequestInterstitialFailedWithZone += OnRequestInterstitialFailWithZone;
        AdColony.Ads.OnOpened += VideoStarted;
        AdColony.Ads.OnClosed += VideoFinished;
        AdColony.Ads.OnRewardGranted += OnAdRewardGranted;
    }

    #endregion
    /// <summary>
    /// The ad ready to show, or null when none is held; IsVideoAvailable reads only this, and
    /// CacheVideo sends nothing while it is set.
    /// </summary>
    AdColony.InterstitialAd cachedVideo;
    /// <summary>
    /// Dropping the expired ad makes IsVideoAvailable false and clears the pending flag, so the
    /// next CacheVideo call requests again.
    /// </summary>
    private void AdExpired(AdColony.InterstitialAd ad)
    {
        if (PM.Utils.PMLogger.DEBUG)
            PM.Utils.PMLogger.Log("AdColonyProvider :: AdExpired");
        whileVideoCache = false;
        cachedVideo = null;
    }

    /// <summary>
    /// The ad is stored and the pending flag cleared before the report, so a listener checking
    /// IsVideoAvailable from the report already sees true.
    /// </summary>
    private void OnRequestInterstitial(AdColony.InterstitialAd ad)
    {
        if (PM.Utils.PMLogger.DEBUG)
            PM.Utils.PMLogger.Log("AdColonyProvider :: OnRequestInterstitial");
        whileVideoCache = false;
        cachedVideo = ad;
        OnVideoCachedSuccessfulEvent("AC");
    }

    /// <summary>
    /// Clears the pending flag so a later CacheVideo can retry; cachedVideo is left untouched.
    /// </summary>
    private void OnRequestInterstitialFail()
    {
        if (PM.Utils.PMLogger.DEBUG)
            PM.Utils.PMLogger.Log("AdColonyProvider :: OnRequestInterstitialFail");
        whileVideoCache = false;
        OnVideoCachedFailEvent("AC");
    }

    private void OnRequestInterstitialFailWithZone(string zoneId)
    {
        if (PM.Utils.PMLogger.DEBUG)
            PM.Utils.PMLogger.Log("AdColonyProvider :: OnRequestInterstitialFailWithZone :: " + zoneID);
    }

    /// <summary>
    /// Only logs: the points reported on close come from VideoFinished, not from currencyAmount
    /// here.
    /// </summary>
    public void OnAdRewardGranted(string zoneId, bool success, string currencyName, int currencyAmount)
    {
        if (PM.Utils.PMLogger.DEBUG)
            PM.Utils.PMLogger.Log("AdColonyProvider :: OnAdRewardGranted");
    }

    private void VideoStarted(AdColony.InterstitialAd ad)
    {
        if (PM.Utils.PMLogger.DEBUG)
            PM.Utils.PMLogger.Log("AdColonyProvider :: VideoStarted");
        OnVideoDisplayEvent("AC");
    }

    private void VideoFinished(AdColony.InterstitialAd ad)
    {
        if (PM.Utils.PMLogger.DEBUG)
            PM.Utils.PMLogger.Log("AdColonyProvider :: VideoFinished");
        // The shown ad is released before the report, so a CacheVideo call from a listener
        // requests a new one.
        cachedVideo = null;
        // Every close is reported as a success worth 1 point, whatever the reward callback said.
        OnVideoWatchedWithSuccess(1);
    }

    #region Reporting

    public event AdActionInt VideoWatchedWithSuccessEvent;
    public event AdAction FailWhileWathchingVideoEvent;
    public event AdAction VideoWatchingCaneceledEvent;

    /// <summary>
    /// Each outcome report raises its event before TouchesEnableEvent, so listeners run before
    /// touches are re-enabled.
    /// </summary>
    private void OnVideoWatchingCaneceled()
    {
        if (VideoWatchingCaneceledEvent != null)
            VideoWatchingCaneceledEvent();

        OnTouchesEnable();
    }

    private void OnVideoWatchedWithSuccess(int points)
    {
        if (VideoWatchedWithSuccessEvent != null)
            VideoWatchedWithSuccessEvent(points);

        OnTouchesEnable();
    }

    private void OnFailWhileWathchingVideo()
    {
        if (FailWhileWathchingVideoEvent != null)
            FailWhileWathchingVideoEvent();

        OnTouchesEnable();
    }

    #endregion

    /// <summary>
    /// Constant after_cache, matching IsVideoAvailable, which turns true only once a request has
    /// delivered an ad.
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
        if (cachedVideo == null)
            return false;
        else
            return true;
    }

    public bool IsVideoEnable
    {
        get { return isVideoEnable; }
        set { isVideoEnable = value; }
    }

    /// <summary>
    /// True from a sent request until the success, failure or expiring callback; it stops
    /// CacheVideo from sending a second request meanwhile.
    /// </summary>
    bool whileVideoCache = false;
    /// <summary>
    /// Does nothing while an ad is held or a request is pending, so repeated calls send at most one
    /// request. GetVideoRequestEvent is raised only when a request is actually sent, with the pre-
    /// and post-popups turned off in its options.
    /// </summary>
    public void CacheVideo(string variant)
    {
        if (cachedVideo == null && !whileVideoCache)
        {
            whileVideoCache = true;
            AdColony.AdOptions options = new AdColony.AdOptions();
            options.ShowPrePopup = false;
            options.ShowPostPopup = false;
            AdColony.Ads.RequestInterstitialAd(zoneID, options);
            OnGetVideoRequestEvent("AC", variant);
        }
    }

    /// <summary>
    /// With an ad held, touches are disabled and FalseBackFromBackgroundEvent is raised before
    /// ShowAd is called; without one, the failure comes from a coroutine rather than within this
    /// call.
    /// </summary>
    public void ShowVideoForCoin(string variant)
    {
        if (cachedVideo != null)
        {
            OnTouchesDisable();
            OnFalseBackFromBackground();
            AdColony.Ads.ShowAd(cachedVideo);
        }
        else
        {
            StartCoroutine(WaitBeforeFailVideo());
        }
    }

    /// <summary>
    /// Waiting for the end of the frame makes the failure reach listeners after ShowVideoForCoin
    /// has returned. The failure report also fires TouchesEnableEvent, though touches were never
    /// disabled on this path.
    /// </summary>
    IEnumerator WaitBeforeFailVideo()
    {
        yield return new WaitForEndOfFrame();
        OnFailWhileWathchingVideo();
    }


    public event AdAction TouchesEnableEvent;
    public event AdAction TouchesDisableEvent;

    private void OnTouchesEnable()
    {
        if (TouchesEnableEvent != null)
            TouchesEnableEvent();
    }

    private void OnTouchesDisable()
    {
        if (TouchesDisableEvent != null)
            TouchesDisableEvent();
    }



    #region IVideoTracking implementation
    public event AdActionString VideoCachedSuccessfulEvent;

    public event AdActionString VideoCachedFailEvent;

    public event AdActionString VideoClickEvent;

    public event AdActionString VideoDisplayEvent;

    public event AdActionDoubleString GetVideoRequestEvent;

    /// <summary>
    /// Each raiser logs the tag when debug logging is on and raises its event only if it has
    /// subscribers.
    /// </summary>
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
