// Stand-in for the Audience Network Unity SDK's InterstitialAd: loads after a short delay, shows for a second,
// then reports its close through the delegates the caller assigned.
using System;
using UnityEngine;

namespace AudienceNetwork
{
    public class InterstitialAd : FullScreenAd
    {
        public Action InterstitialAdDidLoad;
        public Action<string> InterstitialAdDidFailWithError;
        public Action InterstitialAdWillLogImpression;
        public Action InterstitialAdDidClick;
        public Action InterstitialAdWillClose;
        public Action InterstitialAdDidClose;

        public InterstitialAd(string placementId) : base(placementId, "interstitial") { }

        public void Register(GameObject gameObject) { }

        protected override void Loaded() { if (InterstitialAdDidLoad != null) InterstitialAdDidLoad(); }
        protected override void Impression() { if (InterstitialAdWillLogImpression != null) InterstitialAdWillLogImpression(); }
        protected override void Closed()
        {
            if (InterstitialAdWillClose != null) InterstitialAdWillClose();
            if (InterstitialAdDidClose != null) InterstitialAdDidClose();
        }
    }
}
