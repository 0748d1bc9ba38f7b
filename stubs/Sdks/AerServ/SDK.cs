// Stand-in for the AerServ Unity SDK: SDK and the OnAerServEvent callback. Event codes as the SDK sends them:
// 0 failed, 1 loaded, 2 completed, 3 clicked, 4 dismissed, 5 preload ready, 6 impression.
using System;
using StandIns;
using UnityEngine;

namespace AerServ
{
    public delegate void OnAerServEvent(int eventType, string args);

    public static class SDK
    {
        /// <summary>
        /// Code 3 (clicked) is never sent by this stub, whereas the SDK sends it when the user taps
        /// an ad.
        /// </summary>
        private const int AdFailed = 0, AdLoaded = 1, AdCompleted = 2, AdDismissed = 4, PreloadReady = 5, AdImpression = 6;

        private static string siteId;
        private static string bannerId;
        private static string preloadedId;
        private static OnAerServEvent preloadedCallback;
        private static bool preloadReady;

        /// <summary>
        /// Only records the id in this stub, and any non-null id counts as started; the SDK
        /// initializes itself with the site id.
        /// </summary>
        public static void InitSdk(string id)
        {
            siteId = id;
        }

        public static void ShowBanner(string placement, int width, int height, int position, OnAerServEvent callback, string[] keywords)
        {
            if (siteId == null)
            {
                Raise(callback, AdFailed, placement);
                return;
            }
            bannerId = placement;
            StandInRunner.ShowBanner("aerserv", placement + " " + width + "x" + height);
            Raise(callback, AdLoaded, placement);
        }

        public static void KillBanner()
        {
            if (bannerId == null)
                return;
            StandInRunner.HideBanner("aerserv", bannerId);
            bannerId = null;
        }

        public static void PreloadInterstitial(string placement, OnAerServEvent callback, string[] keywords)
        {
            preloadedId = placement;
            preloadedCallback = callback;
            preloadReady = false;
            StandInRunner.After(StandInRunner.LoadSeconds, () =>
            {
                if (preloadedCallback != callback || preloadedId != placement)
                    return;
                preloadReady = siteId != null;
                if (callback != null) callback(preloadReady ? PreloadReady : AdFailed, placement);
            });
        }

        public static void LoadInterstitial(string placement, OnAerServEvent callback, string[] keywords)
        {
            StandInRunner.After(StandInRunner.LoadSeconds, () =>
            {
                if (siteId == null)
                {
                    if (callback != null) callback(AdFailed, placement);
                    return;
                }
                if (callback != null) callback(AdLoaded, placement);
                Show(placement, callback);
            });
        }

        public static void ShowInterstitial()
        {
            if (!preloadReady)
                return;
            preloadReady = false;
            Show(preloadedId, preloadedCallback);
        }

        private static void Show(string placement, OnAerServEvent callback)
        {
            StandInRunner.ShowAd("aerserv", "interstitial", placement,
                () => { if (callback != null) callback(AdImpression, placement); },
                () =>
                {
                    if (callback == null) return;
                    callback(AdCompleted, placement);
                    callback(AdDismissed, placement);
                });
        }

        private static void Raise(OnAerServEvent callback, int eventType, string args)
        {
            StandInRunner.After(0f, () => { if (callback != null) callback(eventType, args); });
        }
    }
}
