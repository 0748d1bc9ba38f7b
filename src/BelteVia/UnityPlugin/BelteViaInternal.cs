// The BelteVia SDK's plugin internals (not the maker's), written from their callers; it lies in src/ and not in stubs/Sdks/BelteVia only because it returns src's BelteViaAd and BelteViaRewardData.
using System.Collections.Generic;

namespace BelteVia.UnityPlugin
{
	public static class BelteViaInternal {
		private static readonly Dictionary<string, BelteViaAd> _ads = new Dictionary<string, BelteViaAd>();
		private static readonly List<string> _fetchQueue = new List<string>();
		private static BelteViaRewardData _storedRewards = new BelteViaRewardData();
		private static readonly object _rewardLock = new object();

		// Hooks the native core's callbacks to the plugin; subscribing again replaces the earlier hooks.
		public static void SetPluginV2(){
			BelteViaCore.SessionInitialized -= OnSessionInitialized;
			BelteViaCore.AdFetched -= OnAdFetched;
			BelteViaCore.AdWillDisplay -= OnAdWillDisplay;
			BelteViaCore.AdConverted -= OnAdConverted;
			BelteViaCore.AdDismissed -= OnAdDismissed;
			BelteViaCore.RewardsRedeemed -= OnRewardsRedeemed;
			BelteViaCore.SessionInitialized += OnSessionInitialized;
			BelteViaCore.AdFetched += OnAdFetched;
			BelteViaCore.AdWillDisplay += OnAdWillDisplay;
			BelteViaCore.AdConverted += OnAdConverted;
			BelteViaCore.AdDismissed += OnAdDismissed;
			BelteViaCore.RewardsRedeemed += OnRewardsRedeemed;
		}

		public static BelteViaAd GetAd(string placement, bool create){
			BelteViaAd ad;
			if(!_ads.TryGetValue(placement, out ad) && create){
				ad = new BelteViaAd(placement);
				_ads[placement] = ad;
			}
			return ad;
		}

		public static void AddPlacementToFetchQueue(string placement){
			if(!_fetchQueue.Contains(placement)) _fetchQueue.Add(placement);
		}

		public static void RemovePlacementFromFetchQueue(string placement){
			_fetchQueue.Remove(placement);
		}

		public static bool IsStoredRewardAvailable(){
			lock(_rewardLock){
				return _storedRewards.Count > 0;
			}
		}

		public static BelteViaRewardData CopyRewardDataAndClear(){
			lock(_rewardLock){
				BelteViaRewardData copy = new BelteViaRewardData(_storedRewards);
				_storedRewards.Clear();
				return copy;
			}
		}

		private static void OnSessionInitialized(bool success){
			BelteViaLog.Info("SDK initialized: " + success);
			if(!BelteViaSession.onSDKInitialized(success)) return;
			if(!success){
				BelteViaPlugin.FireSDKFailedToInitialize();
				return;
			}
			BelteViaPlugin.FireSDKInitialized();

			// Placements asked for before the session was ready are fetched now.
			lock(BelteViaSession.SessionLock){
				List<string> queued = new List<string>(_fetchQueue);
				_fetchQueue.Clear();
				foreach(string placement in queued){
					BelteViaLog.Info("fetching queued placement: " + placement);
					GetAd(placement, true).Fetch();
				}
			}
		}

		private static void OnAdFetched(string placement){
			BelteViaAd ad = GetAd(placement, true);
			if(!ad.OnAdFetched()) return;
			BelteViaPlugin.FireAdFetched(placement);
			// A ShowAd that had to fetch first shows the ad as soon as it arrives.
			if(ad.AutoShow){
				ad.AutoShow = false;
				ad.Show();
			}
		}

		private static void OnAdWillDisplay(string placement){
			if(GetAd(placement, true).OnAdWillDisplay()) BelteViaPlugin.FireAdShown(placement);
		}

		private static void OnAdConverted(string placement){
			if(GetAd(placement, true).OnAdConverted()) BelteViaPlugin.FireAdConverted(placement);
		}

		private static void OnAdDismissed(string placement){
			BelteViaAd ad = GetAd(placement, true);
			if(!ad.OnAdDismissed()) return;
			BelteViaPlugin.FireAdDismissed(placement, ad.Converted);

			// An ad fetched while this one was showing is taken up now; otherwise an autofetch
			// placement fetches its next ad.
			if(ad.shouldFastForwardToFetchState()){
				ad.FastForwardForSecondaryAd();
				OnAdFetched(placement);
			} else if(ad.IsValidStateAndAutofetchEnabled()){
				BelteViaPlugin.FetchAd(placement);
			}
		}

		private static void OnRewardsRedeemed(string json){
			lock(_rewardLock){
				_storedRewards = _storedRewards + BelteViaRewardData.Deserialize(json);
			}
			BelteViaPlugin.FireRewardAvailable();
		}
	}
}
