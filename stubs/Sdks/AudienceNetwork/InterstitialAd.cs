// Stand-in for the Audience Network Unity SDK's InterstitialAd: loads after a short delay, shows for a second,
// then reports its close through the delegates the caller assigned.
using System;
using StandIns;
using UnityEngine;

namespace AudienceNetwork
{
    public class InterstitialAd : IDisposable
    {
        public Action InterstitialAdDidLoad;
        public Action<string> InterstitialAdDidFailWithError;
        public Action InterstitialAdWillLogImpression;
        public Action InterstitialAdDidClick;
        public Action InterstitialAdWillClose;
        public Action InterstitialAdDidClose;

        private readonly string placementId;
        private GameObject owner;
        private bool loading, loaded, disposed;

        public InterstitialAd(string placementId)
        {
            this.placementId = placementId;
        }

        public void Register(GameObject gameObject)
        {
            owner = gameObject;
        }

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
                if (InterstitialAdDidLoad != null) InterstitialAdDidLoad();
            });
        }

        public bool Show()
        {
            if (disposed || !loaded)
                return false;
            loaded = false;
            StandInRunner.ShowAd("audiencenetwork", "interstitial", placementId,
                () => { if (!disposed && InterstitialAdWillLogImpression != null) InterstitialAdWillLogImpression(); },
                () =>
                {
                    if (!disposed && InterstitialAdWillClose != null) InterstitialAdWillClose();
                    if (!disposed && InterstitialAdDidClose != null) InterstitialAdDidClose();
                });
            return true;
        }

        public void Dispose()
        {
            disposed = true;
            owner = null;
        }
    }
}
