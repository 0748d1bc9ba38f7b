/*
 * Implements the banner, interstitial and rewarded-video interfaces by forwarding each call to the
 * shared AndroidAdMobProvider instance, together with the matching unit id from Initialize.
 * Initialize either binds that instance at once or waits for its ready event. Until then admob is
 * null, so queries return false and actions do nothing. Once it is bound, RelayAdMob subscribes
 * handlers that re-raise AdMob's events as this provider's own events. The three enable flags are
 * only stored and returned by their properties; no method in this class reads them.
 */
using PM.Utils;
using UnityEngine;
public delegate void AdActionInt(int something);

public class DFPProvider : MonoBehaviour, IProvider, IAdsProvider, IBannerProvider, ICachedInterstitial, IVideoAds
{
	private string bannerId;
	private string interstitialId;
	private string rewardedId;
	private AndroidAdMobProvider admob;
	private bool isProviderEnable = true;
	private bool isBannerEnable = true;
	private bool isVideoEnable = true;

	#region IProvider Variables
	public void Initialize(Transform parent, string[] ids)
	{
		if (PMLogger.DEBUG) PMLogger.Log("START DFP(AdX) INITIALIZE");
		if (parent != null)
			transform.parent = parent;

		// ids must hold at least three entries, in the order banner, interstitial, rewarded. A
		// shorter array throws IndexOutOfRangeException before any AdMob binding happens.
		this.bannerId = ids[0];
		this.interstitialId = ids[1];
		this.rewardedId = ids[2];
		if (AndroidAdMobProvider.Instance != null)
		{
			admob = AndroidAdMobProvider.Instance;
			RelayAdMob();
		}
		else
			AndroidAdMobProvider.AndroidAdMobReadyEvent += () =>
			{
				this.admob = AndroidAdMobProvider.Instance;
				RelayAdMob();
			};
		if (PMLogger.DEBUG) PMLogger.Log("STOP DFP(AdX) INITIALIZE");
	}

	// AdMob shows what this provider asks for, so AdMob's results are this provider's results.
	private void RelayAdMob()
	{
		// Each relay checks for subscribers when it fires, so listeners added to this provider
		// after binding still receive AdMob's events.
		admob.VideoWatchedWithSuccessEvent += amount => { if (VideoWatchedWithSuccessEvent != null) VideoWatchedWithSuccessEvent(amount); };
		admob.FailWhileWathchingVideoEvent += () => { if (FailWhileWathchingVideoEvent != null) FailWhileWathchingVideoEvent(); };
		admob.VideoWatchingCaneceledEvent += () => { if (VideoWatchingCaneceledEvent != null) VideoWatchingCaneceledEvent(); };
		admob.EndOfAdEvent += OnEndOfAd;
		admob.AdFailEvent += OnAdFail;
		admob.BannerHideEvent += OnBannerHide;
		admob.BannerIsNotShownEvent += OnBannerNotShown;
		// The tag that AdMob passes is dropped, and OnClickOnBanner raises the event with its own
		// fixed tag instead.
		admob.ClickOnBannerEvent += tag => OnClickOnBanner();
	}

	public bool IsProviderEnable
	{
		get { return isProviderEnable; }
		set { isProviderEnable = value; }
	}
	#endregion

	#region IAdsProvider Variables

	public event AdAction FalseBackFromBackgroundEvent;
	private void OnFalseBackFromBackground()
	{
		if (FalseBackFromBackgroundEvent != null)
			FalseBackFromBackgroundEvent();
	}
	#endregion

	#region IBannerProvider Variables
	public event AdActionString ClickOnBannerEvent;
	public event AdAction BannerHideEvent;
	public event AdAction BannerIsNotShownEvent;

	private void OnBannerHide()
	{
		if (BannerHideEvent != null)
			BannerHideEvent();
	}

	private void OnBannerNotShown()
	{
		if (BannerIsNotShownEvent != null)
			BannerIsNotShownEvent();
	}

	private void OnClickOnBanner()
	{
		if (ClickOnBannerEvent != null)
			ClickOnBannerEvent("AR");
	}

	/// <summary>
	/// Returns false while AdMob is unbound; otherwise it returns AdMob's result for the stored
	/// banner id.
	/// </summary>
	public bool ShowBanner(BannerPosition bannerPosition)
	{
		if (admob == null)
			return false;
		else
			return admob.ShowBanner(bannerPosition, bannerId);

	}

	public bool HideBanner()
	{
		if (admob == null)
			return false;
		else
			return admob.HideBanner();
	}

	public bool IsBannerShowed
	{
		get
		{
			if (admob == null)
				return false;
			else
				return admob.IsBannerShowed;
		}
	}

	public bool IsBannerEnable { get { return isBannerEnable; } set { isBannerEnable = value; } }

	#endregion

	#region Interstitial Variables
	public event AdAction AdFailEvent;
	public event AdAction EndOfAdEvent;
	public event AdAction EndOfMoreGamesEvent;

	private void OnEndOfAd()
	{
		if (EndOfAdEvent != null)
			EndOfAdEvent();
	}

	private void OnAdFail()
	{
		if (AdFailEvent != null)
			AdFailEvent();
	}

	private void OnEndOfMoreGames()
	{
		if (EndOfMoreGamesEvent != null)
			EndOfMoreGamesEvent();
	}

	/// <summary>
	/// Uses AdMob's DFP-specific show call with interstitialId, passing the variant through
	/// unchanged.
	/// </summary>
	public bool ShowAd(string variant)
	{
		if (admob == null)
			return false;
		else
			return admob.ShowDFPAd(variant, interstitialId);
	}

	/// <summary>
	/// This provider has no more-games ad, so the call always reports failure.
	/// </summary>
	public bool ShowMoreGames(string variant)
	{
		return false;
	}

	public bool IsAdShowed
	{
		get
		{
			if (admob == null)
				return false;
			else
				return admob.IsAdShowed;
		}
	}
	#endregion

	#region CachedInterstitial Variables
	/// <summary>
	/// Caching uses the DFP variant of AdMob's call; IsInterstitialCached queries the matching DFP
	/// state.
	/// </summary>
	public void CacheInterstitial(string variant)
	{
		if (admob != null)
			admob.CacheInterstitialDFP(variant, interstitialId);
	}

	public bool IsInterstitialCached()
	{
		if (admob == null)
			return false;
		else
			return admob.IsInterstitialDFPCached();
	}
	#endregion

	#region IVideoAds Variables
	public event AdActionInt VideoWatchedWithSuccessEvent;
	public event AdAction FailWhileWathchingVideoEvent;
	public event AdAction VideoWatchingCaneceledEvent;

	public bool IsVideoEnable
	{
		get { return isVideoEnable; }
		set { isVideoEnable = value; }
	}


	public bool IsVideoAvailable()
	{
		if (admob == null)
			return false;
		else
			return admob.IsVideoAvailable();
	}

	public void CacheVideo(string variant)
	{
		if (admob != null)
			admob.CacheVideoDFP(variant, rewardedId);
	}

	/// <summary>
	/// Unlike CacheVideo, this passes only the variant and not rewardedId.
	/// </summary>
	public void ShowVideoForCoin(string variant)
	{
		if (admob != null)
			admob.ShowVideoForCoin(variant);
	}

	/// <summary>
	/// Always returns after_cache, whatever the cache state is.
	/// </summary>
	public PMVideoAvailability Availability
	{
		get { return PMVideoAvailability.after_cache; }
	}
	#endregion
}
