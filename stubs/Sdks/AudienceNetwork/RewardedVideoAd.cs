// Stand-in for the Audience Network Unity SDK's RewardedVideoAd: loads after a short delay, shows for a second,
// then reports completion and its close through the delegates the caller assigned.
using System;
using StandIns;
using UnityEngine;

namespace AudienceNetwork
{
    public class RewardedVideoAd : IDisposable
    {
        public Action RewardedVideoAdDidLoad;
        public Action<string> RewardedVideoAdDidFailWithError;
        public Action RewardedVideoAdWillLogImpression;
        public Action RewardedVideoAdDidClick;
        public Action RewardedVideoAdComplete;
        public Action RewardedVideoAdWillClose;
        public Action RewardedVideoAdDidClose;

        private readonly string placementId;
        private bool loading, loaded, disposed;

        public RewardedVideoAd(string placementId)
        {
            this.placementId = placementId;
        }

        public void Register(GameObject gameObject) { }

        public void LoadAd()
        {
            if (disposed || loading || loaded)
                return;
            loading = true;
            StandInRunner.After(StandInRunner.LoadSeconds, () =>
            {
                loading = false;
                if (disposed)
                    return;
                loaded = true;
                if (RewardedVideoAdDidLoad != null) RewardedVideoAdDidLoad();
            });
        }

        public bool Show()
        {
            if (disposed || !loaded)
                return false;
            loaded = false;
            StandInRunner.ShowAd("audiencenetwork", "rewarded video", placementId,
                () => { if (!disposed && RewardedVideoAdWillLogImpression != null) RewardedVideoAdWillLogImpression(); },
                () =>
                {
                    if (!disposed && RewardedVideoAdComplete != null) RewardedVideoAdComplete();
                    if (!disposed && RewardedVideoAdWillClose != null) RewardedVideoAdWillClose();
                    if (!disposed && RewardedVideoAdDidClose != null) RewardedVideoAdDidClose();
                });
            return true;
        }

        public void Dispose()
        {
            disposed = true;
        }
    }
}
