/*
 * Turns the BelteViaPlugin's static, placement-keyed callbacks into the provider events the plugin
 * manager listens for. Initialize must run first: it stores the placements and attaches the
 * handlers, and until then placement is null, so IsVideoAvailable is false and CacheVideo and both
 * show methods do nothing. Fetch results are reported for either placement. Show, click, failure
 * and dismissal results are reported only for the placement held in showingPlacement, which Show
 * sets and a failure or dismissal clears. While it is set, further show calls are ignored.
 * OnDestroy detaches the same handlers that Initialize attached.
 */
using BelteVia.UnityPlugin;
using PM.Utils;
using UnityEngine;

namespace OfferSimpleFramework
{
    /// <summary>
    /// BelteVia rewarded video. ids[0] is the main placement and ids[1], when given, the placement
    /// of the second video slot that SecondBelteViaProvider shows; without it both slots share the
    /// main placement. The results of either slot are raised on this provider's events with the
    /// tag "BV"; a dismissed ad that converted earns one point.
    /// </summary>
    public class BelteViaProvider : MonoBehaviour, IProvider, IVideoAds, IVideoTracking
    {
        private const string providerTag = "BV";

        public event AdAction FalseBackFromBackgroundEvent;
        public event AdActionInt VideoWatchedWithSuccessEvent;
        public event AdAction FailWhileWathchingVideoEvent;
        public event AdAction VideoWatchingCaneceledEvent;
        public event AdActionString VideoCachedSuccessfulEvent;
        public event AdActionString VideoCachedFailEvent;
        public event AdActionString VideoClickEvent;
        public event AdActionString VideoDisplayEvent;
        public event AdActionDoubleString GetVideoRequestEvent;

        private string placement;
        private string secondPlacement;
        // The placement being shown, null when none.
        private string showingPlacement;

        private bool isProviderEnable = true;
        public bool IsProviderEnable {
            get { return isProviderEnable; }
            set { isProviderEnable = value; }
        }

        private bool isVideoEnable = true;
        public bool IsVideoEnable {
            get { return isVideoEnable; }
            set { isVideoEnable = value; }
        }

        public PMVideoAvailability Availability {
            // A video has to be fetched through CacheVideo before IsVideoAvailable can report it.
            get { return PMVideoAvailability.after_cache; }
        }

        public void Initialize(Transform parent, string[] ids) {
            if (PMLogger.DEBUG) PMLogger.Log("START BELTEVIA INITIALIZE");
            if (parent != null) {
                transform.parent = parent;
            }
            placement = ids[0];
            // ids must hold at least one element or ids[0] throws. Example: {"a"} or {"a", ""}
            // gives secondPlacement "a", while {"a", "b"} gives "b".
            secondPlacement = ids.Length > 1 && !string.IsNullOrEmpty(ids[1]) ? ids[1] : ids[0];

            BelteViaPlugin.AdFetched += OnAdFetched;
            // An empty fill and a fetch error both go to OnAdFetchFailed, so listeners see the
            // same cache-fail event for either.
            BelteViaPlugin.NoAdAvailable += OnAdFetchFailed;
            BelteViaPlugin.AdFetchFailed += OnAdFetchFailed;
            BelteViaPlugin.AdShown += OnAdShown;
            BelteViaPlugin.AdFailedToShow += OnAdFailedToShow;
            BelteViaPlugin.UserRedirected += OnUserRedirected;
            BelteViaPlugin.AdDismissed += OnAdDismissed;

            BelteViaPlugin.Initialize(new BelteViaAndroid(), new BelteViaiOS());
            if (PMLogger.DEBUG) PMLogger.Log("END BELTEVIA INITIALIZE");
        }

        void OnDestroy() {
            BelteViaPlugin.AdFetched -= OnAdFetched;
            BelteViaPlugin.NoAdAvailable -= OnAdFetchFailed;
            BelteViaPlugin.AdFetchFailed -= OnAdFetchFailed;
            BelteViaPlugin.AdShown -= OnAdShown;
            BelteViaPlugin.AdFailedToShow -= OnAdFailedToShow;
            BelteViaPlugin.UserRedirected -= OnUserRedirected;
            BelteViaPlugin.AdDismissed -= OnAdDismissed;
        }

        public bool IsVideoAvailable() {
            return placement != null && BelteViaPlugin.IsAdFetched(placement);
        }

        public bool IsSecondVideoAvailable() {
            return secondPlacement != null && BelteViaPlugin.IsAdFetched(secondPlacement);
        }

        /// <summary>
        /// Fetches both slots; a fetch before the SDK session is ready is queued by the plugin.
        /// </summary>
        public void CacheVideo(string variant) {
            // Before Initialize, nothing is fetched and no request event is raised. The variant
            // only travels with the request event; the fetch does not use it.
            if (placement == null) {
                return;
            }
            if (GetVideoRequestEvent != null) {
                GetVideoRequestEvent(providerTag, variant);
            }
            BelteViaPlugin.FetchAd(placement);
            // A shared placement is fetched once. Distinct placements are fetched separately, and
            // each result raises its own cached event under the same tag, so one CacheVideo call
            // can yield two results.
            if (secondPlacement != placement) {
                BelteViaPlugin.FetchAd(secondPlacement);
            }
        }

        /// <summary>
        /// Both show methods ignore variant.
        /// </summary>
        public void ShowVideoForCoin(string variant) {
            Show(placement);
        }

        public void ShowSecondVideoForCoin(string variant) {
            Show(secondPlacement);
        }

        private void Show(string toShow) {
            // With no placement, or with an ad already on screen, the call returns without raising
            // any event.
            if (toShow == null || showingPlacement != null) {
                return;
            }
            // Raised on every attempt that passes the guard, including one that then fails.
            if (FalseBackFromBackgroundEvent != null) {
                FalseBackFromBackgroundEvent();
            }
            // Set before ShowAd so that callbacks arriving for this placement match. If ShowAd
            // returns false, the field is cleared and the failure is reported at once, leaving
            // nothing pending.
            showingPlacement = toShow;
            if (!BelteViaPlugin.ShowAd(toShow)) {
                showingPlacement = null;
                OnFailWhileWatchingVideo();
            }
        }

        private bool IsOurs(string adPlacement) {
            return adPlacement == placement || adPlacement == secondPlacement;
        }

        private void OnAdFetched(string adPlacement) {
            if (IsOurs(adPlacement) && VideoCachedSuccessfulEvent != null) {
                VideoCachedSuccessfulEvent(providerTag);
            }
        }

        private void OnAdFetchFailed(string adPlacement) {
            if (IsOurs(adPlacement) && VideoCachedFailEvent != null) {
                VideoCachedFailEvent(providerTag);
            }
        }

        private void OnAdShown(string adPlacement) {
            // When both slots share one placement, the two slots cannot be told apart here, but
            // both raise the same tag.
            if (adPlacement == showingPlacement && VideoDisplayEvent != null) {
                VideoDisplayEvent(providerTag);
            }
        }

        private void OnUserRedirected(string adPlacement) {
            if (adPlacement == showingPlacement && VideoClickEvent != null) {
                VideoClickEvent(providerTag);
            }
        }

        private void OnAdFailedToShow(string adPlacement) {
            // Failures for a placement other than the one being shown are ignored.
            if (adPlacement != showingPlacement) {
                return;
            }
            showingPlacement = null;
            OnFailWhileWatchingVideo();
        }

        private void OnAdDismissed(string adPlacement, bool converted) {
            if (adPlacement != showingPlacement) {
                return;
            }
            // Cleared before the events are raised, so a handler of those events can start the
            // next show without being blocked by the guard in Show.
            showingPlacement = null;
            if (converted) {
                if (VideoWatchedWithSuccessEvent != null) {
                    VideoWatchedWithSuccessEvent(1);
                }
            } else if (VideoWatchingCaneceledEvent != null) {
                VideoWatchingCaneceledEvent();
            }
        }

        private void OnFailWhileWatchingVideo() {
            if (FailWhileWathchingVideoEvent != null) {
                FailWhileWathchingVideoEvent();
            }
        }
    }
}
