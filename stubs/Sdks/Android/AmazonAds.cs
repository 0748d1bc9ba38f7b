// Stand-in for Amazon's Mobile Ads Unity plugin, Java side (com.amazon.unity.AmazonMobileAdsPlugin.AmazonAds):
// loads on a later frame, logs each show, and answers the Unity object "AmazonAdsManager" (AmazonAdListener)
// by UnitySendMessage.
using UnityEngine;
using com.unity3d.player;
using StandIns;

namespace com.amazon.unity.AmazonMobileAdsPlugin
{
    public class AmazonAds
    {
        private const string Listener = "AmazonAdsManager";
        private static string appKey;
        private static bool interstitialLoading;
        private static bool interstitialLoaded;
        private static int bannerRequest;

        public static void initialize(string key, string adsKind, object activity, bool enableLogging, bool enableTesting, bool enableGeoLocation)
        {
            appKey = key;
            Debug.Log("[android] AmazonAds initialize " + adsKind + " " + key);
        }

        /// <summary>
        /// Only logs and reports a load in this stub, ignoring adSize, position, x, y and timeOut;
        /// the plugin puts a real banner on screen.
        /// </summary>
        public static void showBannerAd(int adSize, int position, int x, int y, int timeOut)
        {
            int request = ++bannerRequest;
            StandInRunner.After(0f, () =>
            {
                if (request != bannerRequest)
                {
                    return;
                }
                Debug.Log("[ads] Amazon shows banner " + appKey);
                UnityPlayer.UnitySendMessage(Listener, "onBannerAdLoaded", "banner");
            });
        }

        public static void removeAds()
        {
            ++bannerRequest;
        }

        public static void loadInterstitialAd(int timeOut)
        {
            if (interstitialLoading || interstitialLoaded)
            {
                return;
            }
            interstitialLoading = true;
            StandInRunner.After(0f, () =>
            {
                interstitialLoading = false;
                interstitialLoaded = true;
                UnityPlayer.UnitySendMessage(Listener, "onInterstitialAdLoaded", "interstitial");
            });
        }

        public static void showInterstitialAd()
        {
            if (!interstitialLoaded)
            {
                Debug.Log("[android] AmazonAds showInterstitialAd: no interstitial loaded");
                return;
            }
            interstitialLoaded = false;
            Debug.Log("[ads] Amazon shows interstitial " + appKey);
            StandInRunner.After(1f, () => UnityPlayer.UnitySendMessage(Listener, "onInterstitialAdDismissed", "interstitial"));
        }
    }
}
