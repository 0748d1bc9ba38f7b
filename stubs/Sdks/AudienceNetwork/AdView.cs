// Stand-in for the Audience Network Unity SDK's AdView (a banner): loads after a short delay, shows at a height
// with one log line and logs its impression on the next frame; Dispose hides it.
using System;
using StandIns;
using UnityEngine;

namespace AudienceNetwork
{
    public class AdView : IDisposable
    {
        public Action AdViewDidLoad;
        public Action<string> AdViewDidFailWithError;
        public Action AdViewWillLogImpression;
        public Action AdViewDidClick;

        private readonly string placementId;
        private readonly AdSize size;
        private GameObject owner;
        private bool loaded, shown, disposed;

        public AdView(string placementId, AdSize size)
        {
            this.placementId = placementId;
            this.size = size;
        }

        public void Register(GameObject gameObject)
        {
            owner = gameObject;
        }

        public void LoadAd()
        {
            // Every load succeeds here, so AdViewDidFailWithError is never raised, while the SDK
            // raises it when a load fails.
            StandInRunner.After(StandInRunner.LoadSeconds, () =>
            {
                if (disposed)
                    return;
                loaded = true;
                if (AdViewDidLoad != null) AdViewDidLoad();
            });
        }

        public bool Show(double y)
        {
            if (disposed || !loaded || shown)
                return false;
            shown = true;
            StandInRunner.ShowBanner("audiencenetwork", placementId + " " + size + " at y " + y);
            StandInRunner.After(0f, () => { if (!disposed && AdViewWillLogImpression != null) AdViewWillLogImpression(); });
            return true;
        }

        public double heightFromType(AdSize type)
        {
            switch (type)
            {
                case AdSize.BANNER_HEIGHT_90: return 90;
                case AdSize.RECTANGLE_HEIGHT_250: return 250;
                default: return 50;
            }
        }

        public void Dispose()
        {
            if (shown && !disposed)
                StandInRunner.HideBanner("audiencenetwork", placementId);
            disposed = true;
            owner = null;
        }
    }
}
