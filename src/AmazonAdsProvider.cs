/*
 * Wraps the Amazon ads plugin as a Unity component behind the project's provider interfaces. It
 * turns plugin callbacks into flag changes and outward events. Initialize must run first: it
 * creates a listener GameObject, starts the plugin with the first id and subscribes handlers to
 * the listener's static events, and until then the show and cache calls return early.
 * Interstitials pass through a cache cycle: CacheInterstitial requests a load, the loaded callback
 * marks the ad cached, ShowAd consumes it, and dismissal or error clears the flags. Banner and
 * interstitial paths share _isBannerShowed and removeAds, so an interstitial dismissal or error
 * also clears a shown banner.
 */
using UnityEngine;
using System.Collections;
using AmazonCommon;

public class AmazonAdsProvider : MonoBehaviour, IProvider, IAdsProvider, IBannerProvider, ICachedInterstitial
{
	/// <summary>
	/// Raised at the start of ShowAd and ShowBanner once initialized, before anything is shown or
	/// requested.
	/// </summary>
	public event AdAction FalseBackFromBackgroundEvent;
	void OnFalseBackFromBackground()
	{
		if (FalseBackFromBackgroundEvent != null)
		{
			FalseBackFromBackgroundEvent();
		}
	}
	//Init
	private bool isInitialized = false;
	/// <summary>
	/// True from ShowAd presenting a cached interstitial until the dismissed or collapsed callback;
	/// while true, CacheInterstitial requests nothing.
	/// </summary>
	private bool _isAdShown = false;
	/// <summary>
	/// Set only by the loaded callback while a request is pending, and cleared by ShowAd when it
	/// consumes the ad.
	/// </summary>
	private bool isAdCached = false;
	/// <summary>
	/// Marks a pending load; the loaded or interstitial error callback clears it.
	/// </summary>
	private bool adWhileCaching = false;
	private string appKey = string.Empty;
	private bool _isBannerShowed = false;
	private bool _isProviderEnable = true;
	private bool _isBannerEnable = true;


	/// <summary>
	/// ids must hold at least one element, or ids[0] throws before isInitialized is set; each call
	/// adds another listener object and another set of handlers to the static events.
	/// </summary>
	public void Initialize(Transform parent, string[] ids)
	{
		if( PM.Utils.PMLogger.DEBUG ) PM.Utils.PMLogger.Log ("START AMAZON ADS INITIALIZE");
		if( parent != null) this.transform.parent = parent;
		GameObject adsManager = new GameObject("AmazonAdsManager", typeof(AmazonAdListener));
		if( parent != null) adsManager.transform.parent = parent;
		appKey = ids[0];

		AmazonAds.init(appKey, false, false, false);
		
		AmazonAdListener.BannerAdLoaded += HandleOnAdBannerLoadedEvent;
		// A dismissed banner goes to the error handler, so it raises both AdFailEvent and
		// BannerIsNotShownEvent.
		AmazonAdListener.BannerAdDismissed += HandleOnErrorEvent;
		AmazonAdListener.BannerFailedToLoadAd += HandleOnErrorEvent;
		AmazonAdListener.BannerAdCollapsed += HandleAdCollapsed;

		AmazonAdListener.InterstitialAdLoaded += HandleOnInterstitialLoadedEvent;
		AmazonAdListener.InterstitialAdDismissed += HandleOnInterstitialDismissedEvent;
		AmazonAdListener.InterstitialFailedToLoadAd += HandleOnInterstitialErrorEvent;
		AmazonAdListener.InterstitialAdCollapsed += HandleAdCollapsed;

		isInitialized = true;
		if( PM.Utils.PMLogger.DEBUG ) PM.Utils.PMLogger.Log ("END AMAZON ADS INITIALIZE");
	}

	//// COMMON ////
	// Enable a provider of Ads
	public bool IsProviderEnable
	{
		get
		{
			return _isProviderEnable;
		}
		set
		{
			_isProviderEnable = value;
		}
	}

	//// INTERSTITIAL ////
	public void CacheInterstitial(string variant)
	{
		if (!isInitialized)
		{
			return;
		}

		// Allows one load at a time: skipped when an ad is cached, on screen or still loading.
		if (!isAdCached && !_isAdShown && !adWhileCaching)
		{
			adWhileCaching = true;

			AmazonAds.loadInterstitialAd(20000);
		}
	}
	
	#region ICachedInterstitial implementation

	public bool IsInterstitialCached()
	{
		return isInitialized && isAdCached;
	}

	#endregion

	public bool ShowAd(string variant)
	{
		if (!isInitialized)
		{
			return false;
		}
		OnFalseBackFromBackground();

		Debug.Log("Amazon Ads : ShowAd : " + isAdCached);

		if (isAdCached)
		{
			// Cleared before showing, so a second ShowAd goes to the else branch; with _isAdShown
			// still true, CacheInterstitial then requests nothing.
			isAdCached = false;
			Debug.Log("Amazon Ads : ShowAd : Ad cached. Showing Ad.");
			HandleOnInterstitialDisplayedEvent();
			AmazonAds.showInterstitialAd();
			
			return true;
		}
		else if (adWhileCaching)
		{
			Debug.Log("Amazon Ads : ShowAd : Ad is cacheing. Please wait.");
		}
		else
		{
			Debug.Log("Amazon Ads : ShowAd : Ad not cached. Cacheing Ad.");
			// Still returns false after starting a load; callers retry once IsInterstitialCached
			// reports true.
			CacheInterstitial(variant);
		}

		return false;
	}

	#region IAdsProvider

	public event AdAction AdFailEvent;

	public event AdAction EndOfAdEvent;

	public event AdAction EndOfMoreGamesEvent;

	public bool ShowMoreGames (string variant)
	{
		return false;
	}

	public bool IsAdShowed
	{
		get
		{
			return _isAdShown;
		}
	}

	protected void OnEndOfAd()
	{
		if (EndOfAdEvent != null)
		{
			EndOfAdEvent();
		}
	}

	protected void OnAdFail()
	{
		if (AdFailEvent != null)
		{
			AdFailEvent();
		}
	}

	protected void OnEndOfMoreGames()
	{
		if (EndOfMoreGamesEvent != null)
		{
			EndOfMoreGamesEvent();
		}
	}

	#endregion

	#region IBannerProvider implementation

	public event AdActionString ClickOnBannerEvent;
	public event AdAction BannerHideEvent;
	public event AdAction BannerIsNotShownEvent;

	public bool ShowBanner(BannerPosition bannerPosition)
	{
		if (!isInitialized)
		{
			return false;
		}
		OnFalseBackFromBackground();

		// While a banner is up, a second ShowBanner removes it, clears _isBannerShowed and reports
		// not shown.
		if (!_isBannerShowed)
		{
			_isBannerShowed = true;

			// All bottom positions map to bottom center and all up positions to top center; any
			// other value falls back to bottom center.
			switch(bannerPosition)
			{
			case BannerPosition.bottom_left:
			case BannerPosition.bottom_center:
			case BannerPosition.bottom_right:
				AmazonAds.showBannerAd(AmazonAds.ADSIZE.SIZE_AUTO, AmazonAds.SCREENPOS.BOTTOM_CENTER, 20000);
				break;
				
			case BannerPosition.up_left:
			case BannerPosition.up_center:
			case BannerPosition.up_right:
				AmazonAds.showBannerAd(AmazonAds.ADSIZE.SIZE_AUTO, AmazonAds.SCREENPOS.TOP_CENTER, 20000);
				break;
				
			default:
				AmazonAds.showBannerAd(AmazonAds.ADSIZE.SIZE_AUTO, AmazonAds.SCREENPOS.BOTTOM_CENTER, 20000);
				break;
			}

			return true;
		}
		else
		{
			AmazonAds.removeAds();
			_isBannerShowed = false;
			
			StartCoroutine("WaitBeforeBannerIsNotShown");

			return false;
		}
	}

	public bool HideBanner()
	{
		// With no banner flagged, nothing is removed, no event is raised and false is returned.
		if (_isBannerShowed)
		{
			AmazonAds.removeAds();
			_isBannerShowed = false;

			StartCoroutine("WaitBeforeBannerHide");

			return true;
		}

		return false;
	}

	public bool IsBannerShowed
	{
		get
		{
			return _isBannerShowed;
		}
	}

	public bool IsBannerEnable
	{
		get
		{
			return _isBannerEnable;
		}
		set
		{
			_isBannerEnable = value;
		}
	}

	protected void OnClickOnBanner(string providerTag)
	{
		if (ClickOnBannerEvent != null)
		{
			ClickOnBannerEvent(providerTag);
		}
	}

	protected void OnBannerHide()
	{
		if (BannerHideEvent != null)
		{
			BannerHideEvent();
		}
	}

	protected void OnBannerIsNotShownEvent()
	{
		if (BannerIsNotShownEvent != null)
		{
			BannerIsNotShownEvent();
		}
	}

	#endregion


	#region AmazonListeners.

	/// <summary>
	/// Handles collapse for both banners and interstitials; it clears both flags but raises no
	/// event.
	/// </summary>
	void HandleAdCollapsed(string placement) {
		AmazonAds.removeAds();
		_isAdShown = false;
		_isBannerShowed = false;
	}

	#endregion

	#region AmazonBannerListeners

	void HandleOnAdBannerLoadedEvent(string message) {
		// Sets the flag even if HideBanner cleared it before this load arrived.
		_isBannerShowed = true;
	}

	void HandleOnAdBannerDismissedEvent(string message) {
		AmazonAds.removeAds();
	}
	
	#endregion
	
	#region AmazonInterstitialListeners
	
	void HandleOnInterstitialLoadedEvent(string message) {
		// A load with no pending request leaves isAdCached unchanged.
		if (adWhileCaching)
		{
			adWhileCaching = false;
			isAdCached = true;
		}
	}
	
	void HandleOnInterstitialDisplayedEvent() {
		_isAdShown = true;
	}
	
	/// <summary>
	/// Schedules BannerHideEvent only if a banner was flagged, then always EndOfAdEvent.
	/// </summary>
	void HandleOnInterstitialDismissedEvent(string message) {
		AmazonAds.removeAds();
		_isAdShown = false;
		if (_isBannerShowed)
		{
			_isBannerShowed = false;
			StartCoroutine("WaitBeforeBannerHide");
		}
		StartCoroutine("WaitBeforeEndOfAd");
	}

	#endregion

	/// <summary>
	/// Resets the banner flag, then schedules both AdFailEvent and BannerIsNotShownEvent.
	/// </summary>
	void HandleOnErrorEvent(string message) {
		// resume game...
		PM.Utils.PMLogger.Log("[AndroidAmazonAdsProvider] : onErrorEvent : " + message);
		AmazonAds.removeAds();
		_isBannerShowed = false;
		StartCoroutine("WaitBeforeAdFail");
		StartCoroutine("WaitBeforeBannerIsNotShown");
	}

	void HandleOnInterstitialErrorEvent(string message) {
		PM.Utils.PMLogger.Log("[AndroidAmazonAdsProvider] : onInterstitialErrorEvent : " + message);
		AmazonAds.removeAds();
		// Clearing the pending flag lets the next CacheInterstitial retry; isAdCached is left as
		// it was.
		adWhileCaching = false;
		if (_isBannerShowed)
		{
			_isBannerShowed = false;
			StartCoroutine("WaitBeforeBannerHide");
		}
		StartCoroutine("WaitBeforeAdFail");
	}

	/// <summary>
	/// Waits for the end of the frame, so subscribers run after the current frame rather than
	/// inside the plugin callback; the other three Wait coroutines do the same.
	/// </summary>
	IEnumerator WaitBeforeAdFail()
	{
		yield return new WaitForEndOfFrame();
		
		OnAdFail();
	}
	
	IEnumerator WaitBeforeEndOfAd()
	{
		yield return new WaitForEndOfFrame();
		
		OnEndOfAd();
	}

	IEnumerator WaitBeforeBannerHide()
	{
		yield return new WaitForEndOfFrame();
		
		OnBannerHide();
	}
	
	IEnumerator WaitBeforeBannerIsNotShown()
	{
		yield return new WaitForEndOfFrame();
		
		OnBannerIsNotShownEvent();
	}
}
