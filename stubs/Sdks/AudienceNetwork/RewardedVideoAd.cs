// Stand-in for the Audience Network Unity SDK's RewardedVideoAd: loads after a short delay, shows for a second,
// then reports completion and its close through the delegates the caller assigned.
using System;
using UnityEngine;

namespace AudienceNetwork
{
    public class RewardedVideoAd : FullScreenAd
    {
        public Action RewardedVideoAdDidLoad;
        public Action<string> RewardedVideoAdDidFailWithError;
        public Action RewardedVideoAdWillLogImpression;
        public Action RewardedVideoAdDidClick;
        public Action RewardedVideoAdComplete;
        public Action RewardedVideoAdWillClose;
        public Action RewardedVideoAdDidClose;

        public RewardedVideoAd(string placementId) : base(placementId, "rewarded video") { }

        public void Register(GameObject gameObject) { }

        protected override void Loaded() { if (RewardedVideoAdDidLoad != null) RewardedVideoAdDidLoad(); }
        protected override void Impression() { if (RewardedVideoAdWillLogImpression != null) RewardedVideoAdWillLogImpression(); }
        protected override void Closed()
        {
            if (RewardedVideoAdComplete != null) RewardedVideoAdComplete();
            if (RewardedVideoAdWillClose != null) RewardedVideoAdWillClose();
            if (RewardedVideoAdDidClose != null) RewardedVideoAdDidClose();
        }
    }
}
