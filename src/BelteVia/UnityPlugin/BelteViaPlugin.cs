/*
 * Static entry point that games call to initialize the ad SDK, fetch and show placements by name,
 * query ad state and collect rewards, and through which results come back as static events. Each
 * public call catches and logs any exception and returns a neutral value (false, null or an empty
 * string) instead of throwing. Enum placement overloads convert to strings and funnel into the
 * string versions, which look up the ad object through BelteViaInternal.GetAd and consult
 * BelteViaSession's state. Fetches requested before the session is complete and valid are queued
 * under the shared session lock rather than started. The Fire methods are the return path, raising
 * each event only when a handler is subscribed.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace BelteVia.UnityPlugin
{
	public class BelteViaPlugin {
		/// <summary>
		/// Raised through FireSDKInitialized and FireSDKFailedToInitialize; the placement events
		/// below carry the placement name as a string.
		/// </summary>
		public static event System.Action SDKInitialized;
		public static event System.Action SDKFailedToInitialize;

		public static event System.Action<string> AdFetched;
		public static event System.Action<string> NoAdAvailable;
		public static event System.Action<string> AdFetchFailed;
		public static event System.Action<string> AdExpired;

		public static event System.Action<string> AdShown;
		public static event System.Action<string> AdFailedToShow;

		public static event System.Action<string> UserRedirected;
		public static event System.Action<string> AdConverted;
		/// <summary>
		/// The bool is the converted flag that FireAdDismissed passes through.
		/// </summary>
		public static event System.Action<string, bool> AdDismissed;

		/// <summary>
		/// Handlers receive a copy of the stored rewards, which FireRewardAvailable clears from the
		/// store before raising this event.
		/// </summary>
		public static event System.Action<BelteViaRewardData> RewardAvailable;

		/// <summary>
		/// Callback type that the fetch and show calls attach to an individual ad object; this
		/// class stores it on the ad but never invokes it itself.
		/// </summary>
		public delegate void AdCallbackDelegate(string placementName, BelteViaAdInfo.AdInfoState adState);
		
		/// <summary>
		/// Only proceeds on Android: it logs and returns when the android object is null or the
		/// runtime is not Android. The ios object may be null; it is used here only to copy the
		/// logging flag and is otherwise handed on to the session.
		/// </summary>
		public static void Initialize(BelteViaAndroid android, BelteViaiOS ios) {
			try {
				if(!CheckUnityPlayer()) return;
				if(android == null){
					BelteViaLog.Error("BelteViaAndroid object is null, cannot initialize!");
					return;
				}
				if(UnityEngine.Application.platform != UnityEngine.RuntimePlatform.Android){
					BelteViaLog.Error("Runtime platform is not Android, cannot initialize!");
					return;
				}

				BelteViaLog.Info("Initialize called");

				// A second call while the native init is still pending is ignored, but a call
				// after completion falls through and restarts the session, which the session's
				// state machine accepts.
				if(BelteViaSession.IsInProgress()){
					BelteViaLog.Warning("Initialization is already in progress..");
					return;
				}

				BelteViaInternal.SetPluginV2();
				// Debug logging is pushed down only when it is on; a false value leaves the core
				// and platform flags as they were.
				if(EnableDebugLog){
					BelteViaCore.isDebugLogEnabled = EnableDebugLog;
					android.enableLogging = EnableDebugLog;
					if(ios != null) ios.enableLogging = EnableDebugLog;
				}

				// Success is not known here; the session reaches Complete only when the native
				// layer reports back through BelteViaSession.onSDKInitialized.
				BelteViaSession.InitSession(android, ios);
			} catch(Exception e){
				BelteViaLog.Exception(e);
			}
		}

		/// <summary>
		/// Returns an empty string until the session is complete and valid.
		/// </summary>
		public static string GetSessionId(){
			try {
				BelteViaLog.Info("GetSessionId called");
				return BelteViaSession.SessionId;
			} catch(Exception e){
				BelteViaLog.Exception(e);
				return string.Empty;
			}
		}

		public static string GetAdvertisingIdentifier(){
			try {
				BelteViaLog.Info("GetAdvertizingIdentifier called");
				return BelteViaCore.getAdvertisingIdentifier() ?? string.Empty;
			} catch(Exception e){
				BelteViaLog.Exception(e);
				return string.Empty;
			}
		}

		public static string GetISOCountryCode(){
			try {
				BelteViaLog.Info("GetISOCountryCode called");
				return BelteViaCore.getISOCountryCode() ?? string.Empty;
			} catch(Exception e){
				BelteViaLog.Exception(e);
				return string.Empty;
			}
		}

		public static string GetSDKVersion(){
			try {
				BelteViaLog.Info("GetSDKVersion called");
				return BelteViaCore.getSDKVersion();
			} catch(Exception e){
				BelteViaLog.Exception(e);
				return string.Empty;
			}
		}

		public static void FetchAdsAutomatically(BelteViaAdPlacement placement, bool enable = true, AdCallbackDelegate fetchCallback = null){
			try {
				if(!CheckUnityPlayer()) return;
				FetchAdsAutomatically(placement.ToString(), enable, fetchCallback);
			} catch(Exception e){
				BelteViaLog.Exception(e);
			}
		}
		/// <summary>
		/// Each placement goes to the string overload, which catches its own exceptions, so a
		/// failure on one placement does not stop the rest.
		/// </summary>
		public static void FetchAdsAutomatically(IEnumerable<BelteViaAdPlacement> placements, bool enable = true, AdCallbackDelegate fetchCallback = null){
			try {
				if(!CheckUnityPlayer()) return;
				foreach(var placement in placements){
					FetchAdsAutomatically(placement.ToString(), enable, fetchCallback);
				}
			} catch(Exception e){
				BelteViaLog.Exception(e);
			}
		}
		public static void FetchAdsAutomatically(IEnumerable<string> placements, bool enable = true, AdCallbackDelegate fetchCallback = null){
			try {
				if(!CheckUnityPlayer()) return;
				foreach(var placement in placements){
					FetchAdsAutomatically(placement, enable, fetchCallback);
				}
			} catch(Exception e){
				BelteViaLog.Exception(e);
			}
		}
		/// <summary>
		/// Sets the ad's AutoFetch flag. Enabling also starts a fetch now; disabling drops any
		/// queued pending fetch for the placement, under the session lock so it cannot interleave
		/// with FetchAd's queueing.
		/// </summary>
		public static void FetchAdsAutomatically(string placement, bool enable = true, AdCallbackDelegate fetchCallback = null){
			try {
				if(!CheckUnityPlayer()) return;
				BelteViaLog.Info((enable ? "Registering" : "Removing") + " '" + placement + "' for autofetch");

				BelteViaAd ad = BelteViaInternal.GetAd(placement, true);
				ad.AutoFetch = enable;

				if(enable){
					FetchAd(placement, fetchCallback);
				} else {
					lock(BelteViaSession.SessionLock){
						BelteViaInternal.RemovePlacementFromFetchQueue(placement);
					}
				}
			} catch(Exception e){
				BelteViaLog.Exception(e);
			}
		}

		public static void FetchAd(BelteViaAdPlacement placement, AdCallbackDelegate fetchCallback = null){
			try {
				if(!CheckUnityPlayer()) return;
				FetchAd(placement.ToString(), fetchCallback);
			} catch(Exception e){
				BelteViaLog.Exception(e);
			}
		}
		/// <summary>
		/// Skips the request when the ad is already ready, fetching or showing. Otherwise it
		/// fetches at once if the session is complete and valid, or queues the placement name to be
		/// fetched later.
		/// </summary>
		public static void FetchAd(string placement, AdCallbackDelegate fetchCallback = null){
			try {
				if(!CheckUnityPlayer()) return;
				BelteViaLog.Info("FetchAd(" + placement + ") called");

				BelteViaAd ad = BelteViaInternal.GetAd(placement, true);
				// A null callback keeps whatever callback the ad already had, so passing none does
				// not clear an earlier one.
				if(fetchCallback != null) ad.FetchCallback = fetchCallback;

				// These guards only log and return, so a callback set above still applies to the
				// fetch that is already done or in progress.
				if(ad.IsReady()){
					BelteViaLog.Warning("placement '" + placement + "' is already fetched");
					return;
				}
				if(ad.IsFetching()){
					BelteViaLog.Warning("placement '" + placement + "' is currently in progress of being fetched: ");
					return;
				}
				if(ad.IsShowing()){
					BelteViaLog.Warning("placement '" + placement + "' is currently showing; cannot fetch");
					return;
				}

				// The session check and the fetch-or-queue decision run under the same lock, so
				// they cannot interleave with queue changes made elsewhere under it.
				lock(BelteViaSession.SessionLock){
					if(BelteViaSession.IsCompleteAndValid()) {
						BelteViaLog.Info("fetching placement: " + ad.PlacementName);
						ad.Fetch();
					}
					else {
						if(BelteViaSession.IsExpired()){
						}

						// Reached both while the session is still in progress and after a failed
						// init; the placement name waits in the queue.
						BelteViaInternal.AddPlacementToFetchQueue(ad.PlacementName);
					}
				}
			} catch(Exception e){
				BelteViaLog.Exception(e);
			}
		}

		public static bool ShowAd(BelteViaAdPlacement placement, bool fetchNowIfNeeded = false, AdCallbackDelegate showCallback = null){
			try {
				if(!CheckUnityPlayer()) return false;
				return ShowAd(placement.ToString(), fetchNowIfNeeded, showCallback);
			} catch(Exception e){
				BelteViaLog.Exception(e);
				return false;
			}
		}
		/// <summary>
		/// Returns true only when the ad was ready and Show was called. With fetchNowIfNeeded, a
		/// not-ready ad is marked AutoShow and fetched, yet the call still returns false.
		/// </summary>
		public static bool ShowAd(string placement, bool fetchNowIfNeeded = false, AdCallbackDelegate showCallback = null){
			try {
				if(!CheckUnityPlayer()) return false;
				BelteViaAd ad = BelteViaInternal.GetAd(placement, true);
				if(showCallback != null) ad.ShowCallback = showCallback;

				BelteViaLog.Info("ShowAd(" + placement + ", " + fetchNowIfNeeded + ") called");
				if(ad.IsReady()) {
					ad.Show();
					return true;
				} else {
					if(fetchNowIfNeeded){
						BelteViaLog.Info("Placement '" + placement + "' not ready; fetching ad...");
						ad.AutoShow = true;
						// No callback is passed, so the fetch keeps the ad's existing
						// FetchCallback.
						FetchAd(placement);
					}
					else {
						BelteViaLog.Warning("Cannot show placement '" + placement + "'; make sure the ad is fetched and ready first");
					}
					return false;
				}
			} catch(Exception e){
				BelteViaLog.Exception(e);
				return false;
			}
		}

		public static bool IsAdFetched(BelteViaAdPlacement placement){
			try {
				if(!CheckUnityPlayer()) return false;
				return IsAdFetched(placement.ToString());
			} catch(Exception e){
				BelteViaLog.Exception(e);
				return false;
			}
		}
		public static bool IsAdFetched(string placement){
			try {
				if(!CheckUnityPlayer()) return false;
				BelteViaLog.Info("IsAdFetched(" + placement + ") called");
				return BelteViaInternal.GetAd(placement, true).IsReady();
			} catch(Exception e){
				BelteViaLog.Exception(e);
				return false;
			}
		}

		public static BelteViaAdInfo GetAdInfo(BelteViaAdPlacement placement){
			try {
				if(!CheckUnityPlayer()) return null;
				return GetAdInfo(placement.ToString());
			} catch(Exception e){
				BelteViaLog.Exception(e);
				return null;
			}
		}
		public static BelteViaAdInfo GetAdInfo(string placement){
			try {
				if(!CheckUnityPlayer()) return null;
				BelteViaLog.Info("GetAdInfo(" + placement + ") called");
				return BelteViaInternal.GetAd(placement, true).GetAdInfo();
			} catch(Exception e){
				BelteViaLog.Exception(e);
				return null;
			}
		}

		/// <summary>
		/// The result is read before redemption is triggered, so it reports only the rewards stored
		/// at call time; redeemRewards runs only on a complete and valid session.
		/// </summary>
		public static bool IsRewardAvailable(){
			try {
				if(!CheckUnityPlayer()) return false;
				BelteViaLog.Info("IsRewardAvailable() called");

				bool result = BelteViaInternal.IsStoredRewardAvailable();

				if(BelteViaSession.IsCompleteAndValid()) {
					// Generic redemption alerts are switched off before redeeming, here and in
					// GetRewards.
					BelteViaCore.useGenericRedemptionAlerts = false;
					BelteViaCore.redeemRewards();
				}
				return result;
			} catch(Exception e){
				BelteViaLog.Exception(e);
				return false;
			}
		}

		public static BelteViaRewardData GetRewards(){
			try {
				if(!CheckUnityPlayer()) return null;
				BelteViaLog.Info("GetRewards() called");

				if(!BelteViaInternal.IsStoredRewardAvailable()){
					BelteViaLog.Warning("GetRewards() called, but no rewards are available!");
				}

				// Copying clears the store, so a second call with no new rewards gets an empty
				// BelteViaRewardData. Null is returned only when an exception is caught.
				BelteViaRewardData rewardData = BelteViaInternal.CopyRewardDataAndClear();

				if(BelteViaSession.IsCompleteAndValid()) {
					BelteViaCore.useGenericRedemptionAlerts = false;
					BelteViaCore.redeemRewards();
				}
				// Falls back to an empty object if the copy came back null.
				return rewardData ?? new BelteViaRewardData();
			} catch(Exception e){
				BelteViaLog.Exception(e);
				return null;
			}
		}

		/// <summary>
		/// Backed by BelteViaLog's flag only; setting it after Initialize does not update the core
		/// and platform flags that Initialize copied.
		/// </summary>
		public static bool EnableDebugLog {
			get { return BelteViaLog.EnableDebugLog; }
			set { BelteViaLog.EnableDebugLog = value; }
		}

		/// <summary>
		/// The Fire methods are how results reach the game: each checks for subscribers first, so
		/// with none the call does nothing and logs nothing.
		/// </summary>
		public static void FireSDKInitialized(){
			if(SDKInitialized != null) {
				BelteViaLog.Info("Calling SDKInitialized() callback");
				SDKInitialized();
			}
		}
		public static void FireSDKFailedToInitialize(){
			if(SDKFailedToInitialize != null) {
				BelteViaLog.Info("Calling SDKFailedToInitialize() callback");
				SDKFailedToInitialize();
			}
		}

		public static void FireAdFetched(string placement){
			if(AdFetched != null) {
				BelteViaLog.Info("calling AdFetched('" + placement + "') callback");
				AdFetched(placement);
			}
		}
		public static void FireNoAdAvailable(string placement){
			if(NoAdAvailable != null) {
				BelteViaLog.Info("calling NoAdAvailable('" + placement + "') callback");
				NoAdAvailable(placement);
			}
		}
		public static void FireAdFetchFailed(string placement){
			if(AdFetchFailed != null) {
				BelteViaLog.Info("calling AdFetchFailed('" + placement + "') callback");
				AdFetchFailed(placement);
			}
		}
		public static void FireAdExpired(string placement){
			if(AdExpired != null){
				BelteViaLog.Info("calling AdExpired('" + placement + "') callback");
				AdExpired(placement);
			}
		}

		public static void FireAdShown(string placement){
			if(AdShown != null){
				BelteViaLog.Info("calling AdShown('" + placement + "') callback");
				AdShown(placement);
			}
		}
		public static void FireAdFailedToShow(string placement){
			if(AdFailedToShow != null){
				BelteViaLog.Info("calling AdFailedToShow('" + placement + "') callback");
				AdFailedToShow(placement);
			}
		}

		public static void FireUserRedirected(string placement){
			if(UserRedirected != null){
				BelteViaLog.Info("calling UserRedirected('" + placement + "') callback");
				UserRedirected(placement);
			}
		}
		public static void FireAdConverted(string placement){
			if(AdConverted != null){
				BelteViaLog.Info("calling AdConverted('" + placement + "') callback");
				AdConverted(placement);
			}
		}
		public static void FireAdDismissed(string placement, bool converted){
			if(AdDismissed != null){
				BelteViaLog.Info("calling AdDismissed('" + placement + "', " + converted + ") callback");
				AdDismissed(placement, converted);
			}
		}

		/// <summary>
		/// Copy and clear happen only when someone is subscribed; with no subscribers the rewards
		/// stay stored for IsRewardAvailable and GetRewards.
		/// </summary>
		public static void FireRewardAvailable(){
			if(RewardAvailable != null){
				BelteViaRewardData passedData = BelteViaInternal.CopyRewardDataAndClear();
				// An empty copy is not passed on, so handlers only see reward data with at least
				// one entry.
				if(passedData.Count > 0){
					BelteViaLog.Info("calling RewardAvailable(rewardData) callback");
					RewardAvailable(passedData);
				} else {
					BelteViaLog.Error("passedData count is 0! shouldn't call RewardAvailable!");
				}
			}
		}

		private static bool CheckUnityPlayer() {
			return true;
		}
	}
}
