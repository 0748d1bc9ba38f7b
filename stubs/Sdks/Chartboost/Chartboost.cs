// Stand-in for the Chartboost Unity SDK (namespace ChartboostSDK): Chartboost's static calls and did* events,
// CBLocation, CBSettings and CBImpressionError. Caching takes a short delay; a shown ad closes after a second,
// a rewarded video completing first with its reward.
using System;
using System.Collections.Generic;
using StandIns;
using UnityEngine;

namespace ChartboostSDK
{
    public enum CBImpressionError
    {
        NoAdFound
    }

    public class CBLocation
    {
        private static readonly Dictionary<string, CBLocation> byName = new Dictionary<string, CBLocation>();
        public static readonly CBLocation Default = locationFromName("Default");

        private readonly string name;

        private CBLocation(string name)
        {
            this.name = name;
        }

        public static CBLocation locationFromName(string name)
        {
            CBLocation location;
            if (!byName.TryGetValue(name, out location))
            {
                location = new CBLocation(name);
                byName[name] = location;
            }
            return location;
        }

        public override string ToString()
        {
            return name;
        }
    }

    public class CBSettings
    {
        public static readonly CBSettings Instance = new CBSettings();

        public int selectedAndroidPlatformIndex;
        internal string appId;
        internal bool logging;

        /// <summary>
        /// The signature is ignored in this stub, unlike the SDK's CBSettings, which keeps it with
        /// the app id for starting the session.
        /// </summary>
        public static void setAppId(string appId, string appSignature)
        {
            Instance.appId = appId;
        }

        public static void enableLogging(bool enabled)
        {
            Instance.logging = enabled;
        }
    }

    public class Chartboost : MonoBehaviour
    {
        public static event Action<CBLocation> didCacheInterstitial;
        public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;
        public static event Action<CBLocation> didDismissInterstitial;
        public static event Action<CBLocation> didCloseInterstitial;
        public static event Action<CBLocation> didClickInterstitial;
        public static event Action<CBLocation, CBImpressionError> didFailToLoadMoreApps;
        public static event Action<CBLocation> didCacheMoreApps;
        public static event Action<CBLocation> didClickMoreApps;
        public static event Action<CBLocation> didCloseMoreApps;
        public static event Action<CBLocation> didDisplayRewardedVideo;
        public static event Action<CBLocation> didClickRewardedVideo;
        public static event Action<CBLocation> didCloseRewardedVideo;
        public static event Action<CBLocation, int> didCompleteRewardedVideo;
        public static event Action<CBLocation> didCacheRewardedVideo;
        public static event Action<CBLocation, CBImpressionError> didFailToLoadRewardedVideo;

        private static readonly HashSet<CBLocation> interstitials = new HashSet<CBLocation>();
        private static readonly HashSet<CBLocation> videos = new HashSet<CBLocation>();
        private static readonly HashSet<string> loading = new HashSet<string>();
        private static bool prefetchVideo;

        public static Chartboost Create()
        {
            Chartboost existing = FindObjectOfType<Chartboost>();
            if (existing != null)
                return existing;
            return new GameObject("Chartboost").AddComponent<Chartboost>();
        }

        /// <summary>
        /// The flag is only stored here and changes no caching, unlike the SDK, which uses it to
        /// decide whether video content is prefetched.
        /// </summary>
        public static void setShouldPrefetchVideoContent(bool prefetch)
        {
            prefetchVideo = prefetch;
        }

        public static void cacheInterstitial(CBLocation location)
        {
            Cache(interstitials, "interstitial", location, () => { if (didCacheInterstitial != null) didCacheInterstitial(location); });
        }

        public static void showInterstitial(CBLocation location)
        {
            Action show = () => Show("interstitial", location, null, () =>
            {
                if (didCloseInterstitial != null) didCloseInterstitial(location);
                if (didDismissInterstitial != null) didDismissInterstitial(location);
            });
            if (interstitials.Remove(location))
                show();
            else
                StandInRunner.After(StandInRunner.LoadSeconds, show);
        }

        public static void showMoreApps(CBLocation location)
        {
            StandInRunner.After(StandInRunner.LoadSeconds, () =>
            {
                if (didCacheMoreApps != null) didCacheMoreApps(location);
                Show("moreapps", location, null, () => { if (didCloseMoreApps != null) didCloseMoreApps(location); });
            });
        }

        public static bool hasRewardedVideo(CBLocation location)
        {
            return videos.Contains(location);
        }

        public static void cacheRewardedVideo(CBLocation location)
        {
            Cache(videos, "video", location, () => { if (didCacheRewardedVideo != null) didCacheRewardedVideo(location); });
        }

        public static void showRewardedVideo(CBLocation location)
        {
            if (!videos.Remove(location))
            {
                StandInRunner.After(0f, () => { if (didFailToLoadRewardedVideo != null) didFailToLoadRewardedVideo(location, CBImpressionError.NoAdFound); });
                return;
            }
            Show("video", location,
                () => { if (didDisplayRewardedVideo != null) didDisplayRewardedVideo(location); },
                () =>
                {
                    // The reward is always 1 in this stub, whereas the SDK passes the amount
                    // configured for the rewarded video.
                    if (didCompleteRewardedVideo != null) didCompleteRewardedVideo(location, 1);
                    if (didCloseRewardedVideo != null) didCloseRewardedVideo(location);
                });
        }

        private static void Cache(HashSet<CBLocation> cached, string kind, CBLocation location, Action done)
        {
            string key = kind + " " + location;
            if (cached.Contains(location))
            {
                StandInRunner.After(0f, () => { if (cached.Contains(location)) done(); });
                return;
            }
            if (!loading.Add(key))
                return;
            StandInRunner.After(StandInRunner.LoadSeconds, () =>
            {
                loading.Remove(key);
                cached.Add(location);
                done();
            });
        }

        private static void Show(string kind, CBLocation location, Action opened, Action closed)
        {
            StandInRunner.ShowAd("chartboost", kind, location.ToString(), opened, closed);
        }
    }
}
