/*
 * Adapts a ChartBoostProvider, found in the scene or passed in later, to the IProvider and
 * IVideoAds contracts, and aims every request at the fixed "CrossPromo" location. Initialize must
 * run first: it sets the location and, when a provider exists, relays that provider's three video
 * result events into this object's own events. Until a provider is attached, caching and showing
 * do nothing, but the availability check still queries Chartboost directly.
 */
using UnityEngine;
using ChartboostSDK;

public class CPChartBoostProvider : MonoBehaviour, IProvider, IVideoAds
{
	private ChartBoostProvider cbProvider;
	private CBLocation cbLocation;
	private bool isProviderEnable = true;
	private bool isVideoEnable = true;

	#region Events

	public event AdAction FalseBackFromBackgroundEvent;
	void OnFalseBackFromBackground()
	{
		if(FalseBackFromBackgroundEvent!=null)
			FalseBackFromBackgroundEvent();
	}
	#endregion

	#region IProvider Implementation
	public void Initialize (Transform parent, string[] ids)
	{
		if(parent!=null)
			this.transform.parent = parent;

		cbLocation = CBLocation.locationFromName("CrossPromo");
		// FindObjectOfType returns null when no ChartBoostProvider is loaded, and SetCBProvider
		// can attach one afterwards.
		cbProvider = (ChartBoostProvider)FindObjectOfType(typeof(ChartBoostProvider));
		if(cbProvider!=null)
			Relay();

	}

	public bool IsProviderEnable {
		get {
			return isProviderEnable;
		}
		set {
			isProviderEnable = value;
		}
	}
	#endregion

	public void SetCBProvider(ChartBoostProvider cb){
		cbProvider = cb;
		Relay();
	}

	// Chartboost shows what this provider asks for, so its video results are this provider's results.
	void Relay(){
		cbProvider.VideoWatchedWithSuccessEvent += amount => { if(VideoWatchedWithSuccessEvent!=null) VideoWatchedWithSuccessEvent(amount); };
		cbProvider.FailWhileWathchingVideoEvent += () => { if(FailWhileWathchingVideoEvent!=null) FailWhileWathchingVideoEvent(); };
		cbProvider.VideoWatchingCaneceledEvent += () => { if(VideoWatchingCaneceledEvent!=null) VideoWatchingCaneceledEvent(); };
	}

	#region IVideoAds Implementation
	public event AdActionInt VideoWatchedWithSuccessEvent;
	public event AdAction FailWhileWathchingVideoEvent;
	public event AdAction VideoWatchingCaneceledEvent;
	#endregion

	#region IVideoAds implementation
	
	/// <summary>
	/// Reads Chartboost's static state rather than cbProvider, so it answers even with no provider
	/// attached, but it relies on the location set in Initialize.
	/// </summary>
	public bool IsVideoAvailable ()
	{
		return Chartboost.hasRewardedVideo(cbLocation); 
	}

	public void CacheVideo (string variant)
	{
		if(cbProvider!=null)
			cbProvider.CacheVideo(cbLocation, variant);
	}

	public void ShowVideoForCoin (string variant)
	{
		if(cbProvider!=null)
			cbProvider.ShowVideoForCoin(cbLocation, variant);

	}

	/// <summary>
	/// A fixed value that does not depend on either enable flag.
	/// </summary>
	public PMVideoAvailability Availability {
		get {
			return PMVideoAvailability.after_cache;
		}
	}

	public bool IsVideoEnable {
		get {
			return isVideoEnable;
		}
		set {
			isVideoEnable = value;
		}
	}
	#endregion
}
