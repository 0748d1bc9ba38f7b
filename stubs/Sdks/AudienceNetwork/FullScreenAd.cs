// Stand-in for what the Audience Network SDK's full-screen ads (InterstitialAd, RewardedVideoAd) share: a load that
// finishes after a short delay, a show that lasts a second, then the close; the ad types report through their own
// delegates.
using System;
using StandIns;

namespace AudienceNetwork
{
    public abstract class FullScreenAd : IDisposable
    {
        private readonly string placementId;
        private readonly string kind;
        private bool loading, loaded, disposed;

        protected FullScreenAd(string placementId, string kind)
        {
            this.placementId = placementId;
            this.kind = kind;
        }

        protected abstract void Loaded();
        protected abstract void Impression();
        protected abstract void Closed();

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
                Loaded();
            });
        }

        public bool Show()
        {
            if (disposed || !loaded)
                return false;
            loaded = false;
            StandInRunner.ShowAd("audiencenetwork", kind, placementId,
                () => { if (!disposed) Impression(); },
                () => { if (!disposed) Closed(); });
            return true;
        }

        public virtual void Dispose()
        {
            disposed = true;
        }
    }
}
