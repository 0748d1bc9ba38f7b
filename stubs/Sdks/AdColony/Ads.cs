// Stand-in for the AdColony Unity SDK (the parts src/AdColony doesn't hold): Ads with its static events, Options,
// AppOptions, Constants and InterstitialAd. A request loads after a short delay; a shown ad closes after a second
// and grants its zone's reward.
using System;
using System.Collections;
using System.Collections.Generic;
using StandIns;
using UnityEngine;

namespace AdColony
{
    public static class Constants
    {
        public const string AdOptionsPrePopupKey = "pre_popup";
        public const string AdOptionsPostPopupKey = "post_popup";
    }

    public class Options
    {
        protected Hashtable _data = new Hashtable();

        public Options()
        {
        }

        public Options(Hashtable values)
        {
            if (values != null)
                _data = new Hashtable(values);
        }
    }

    public enum AdOrientationType
    {
        AdColonyOrientationPortrait,
        AdColonyOrientationLandscape,
        AdColonyOrientationAll
    }

    public class AppOptions : Options
    {
        public AdOrientationType AdOrientation { get; set; }
    }

    public class InterstitialAd
    {
        internal string zoneId;
        internal bool shown;

        internal InterstitialAd(string zoneId)
        {
            this.zoneId = zoneId;
        }
    }

    public static class Ads
    {
        public static event Action<InterstitialAd> OnRequestInterstitial;
        /// <summary>
        /// Never raised in this stub, so a loaded ad here stays valid indefinitely; the SDK raises
        /// it when a loaded ad expires before it is shown.
        /// </summary>
        public static event Action<InterstitialAd> OnExpiring;
        public static event Action OnRequestInterstitialFailed;
        public static event Action<string> OnRequestInterstitialFailedWithZone;
        public static event Action<InterstitialAd> OnOpened;
        public static event Action<InterstitialAd> OnClosed;
        public static event Action<string, bool, string, int> OnRewardGranted;

        private static readonly List<string> zones = new List<string>();

        /// <summary>
        /// appId and appOptions are ignored in this stub, and only the zone list is kept, which
        /// decides whether a later request loads; the SDK starts itself with the app id and
        /// options.
        /// </summary>
        public static void Configure(string appId, AppOptions appOptions, params string[] zoneIds)
        {
            zones.Clear();
            zones.AddRange(zoneIds);
        }

        public static void RequestInterstitialAd(string zoneId, Options adOptions)
        {
            StandInRunner.After(StandInRunner.LoadSeconds, () =>
            {
                if (zones.Contains(zoneId))
                {
                    if (OnRequestInterstitial != null) OnRequestInterstitial(new InterstitialAd(zoneId));
                }
                else
                {
                    if (OnRequestInterstitialFailedWithZone != null) OnRequestInterstitialFailedWithZone(zoneId);
                    if (OnRequestInterstitialFailed != null) OnRequestInterstitialFailed();
                }
            });
        }

        public static void ShowAd(InterstitialAd ad)
        {
            if (ad == null || ad.shown)
                return;
            ad.shown = true;
            StandInRunner.ShowAd("adcolony", "video", ad.zoneId,
                () => { if (OnOpened != null) OnOpened(ad); },
                () =>
                {
                    if (OnRewardGranted != null) OnRewardGranted(ad.zoneId, true, "reward", 1);
                    if (OnClosed != null) OnClosed(ad);
                });
        }
    }
}
