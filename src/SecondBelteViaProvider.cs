using OfferSimpleFramework;
using PM.Utils;
using UnityEngine;

/// <summary>
/// Second video slot that forwards to the BelteViaProvider in the scene, using its second-video
/// calls.
/// </summary>
public class SecondBelteViaProvider : MonoBehaviour, IProvider, IVideoAds {
	
	public event AdAction FalseBackFromBackgroundEvent;

	BelteViaProvider belteVia;

	public void Initialize(Transform parent, string[] ids) {
		if (PMLogger.DEBUG) PMLogger.Log("START Second BELTEVIA INITIALIZE");
		
		if (parent != null) {
			transform.parent = parent;
		}

		// Looked up once here; with no BelteViaProvider present every call below does nothing and
		// no video is reported available.
		belteVia = FindObjectOfType(typeof(BelteViaProvider)) as BelteViaProvider;
		// BelteVia raises this slot's results on its own events: they are this provider's results.
		if (belteVia != null) {
			belteVia.VideoWatchedWithSuccessEvent += amount => { if (VideoWatchedWithSuccessEvent != null) VideoWatchedWithSuccessEvent(amount); };
			belteVia.FailWhileWathchingVideoEvent += () => { if (FailWhileWathchingVideoEvent != null) FailWhileWathchingVideoEvent(); };
			belteVia.VideoWatchingCaneceledEvent += () => { if (VideoWatchingCaneceledEvent != null) VideoWatchingCaneceledEvent(); };
		}
		if (PMLogger.DEBUG) PMLogger.Log("END Second BELTEVIA INITIALIZE");
	}
	
	private bool isProviderEnable = true;
	
	public bool IsProviderEnable {
		get {
			return isProviderEnable;
		}
		set {
			isProviderEnable = value;
		}
	}
	
	public event AdActionInt VideoWatchedWithSuccessEvent;
	public event AdAction FailWhileWathchingVideoEvent;
	public event AdAction VideoWatchingCaneceledEvent;

	private bool isVideoEnable = true;

	public bool IsVideoEnable {
		get {
			return isVideoEnable;
		}
		set {
			isVideoEnable = value;
		}
	}

	public bool IsVideoAvailable() {
		return belteVia != null && belteVia.IsSecondVideoAvailable();
	}
	
	public void CacheVideo(string variant) {
		if (belteVia != null) {
			// Caching uses the same call as the main provider; only availability and showing use
			// the second-video methods.
			belteVia.CacheVideo(variant);
		}
	}

	public void ShowVideoForCoin(string variant) {
		if (belteVia != null) {
			belteVia.ShowSecondVideoForCoin(variant);
		}
	}

	public PMVideoAvailability Availability {
		get {
			// Always reports that a video must be cached before it can be shown.
			return PMVideoAvailability.after_cache;
		}
	}
}
