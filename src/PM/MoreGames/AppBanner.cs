// The banner strip of the More Games window: loads the banners' pictures and shows them in turn; a click opens the game.
using System.Collections;
using System.Collections.Generic;
using PM.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace PM.MoreGames
{
    public class AppBanner : MonoBehaviour
    {
        public RawImage bannerImage;
        public Button button;
        // Seconds of real time each banner stays.
        public float bannerDuration = 5f;

        // True once a banner picture is loaded and shown.
        public bool isSetUp;

        /// <summary>
        /// A banner stays in loadingBanners from its request until its load result. On success it
        /// moves to loadedBanners; on failure it is dropped. Rotate and Show index only
        /// loadedBanners.
        /// </summary>
        private readonly List<PMMGAppInfo> loadingBanners = new List<PMMGAppInfo>();
        private readonly List<PMMGAppInfo> loadedBanners = new List<PMMGAppInfo>();
        private PMMGAppInfo shownBanner;
        private RectTransform canvas;
        /// <summary>
        /// StopBannerSequence never removes the click listener, so this flag keeps a restarted
        /// sequence from adding it a second time.
        /// </summary>
        private bool listening;

        /// <summary>
        /// An empty list hides the strip. PMResourcesManager loads the pictures (by their URLs, kept for the next
        /// opening); a banner joins the turns once loaded, each shown as wide as the canvas.
        /// </summary>
        public void StartBannerSequence(List<PMMGAppInfo> banners, RectTransform canvas)
        {
            // Clears the lists, coroutine and resource subscriptions of any earlier sequence, so a
            // restart neither subscribes twice nor mixes in old banners.
            StopBannerSequence();
            if (banners == null || banners.Count == 0)
            {
                gameObject.SetActive(false);
                return;
            }
            gameObject.SetActive(true);
            if (button != null && !listening)
            {
                button.onClick.AddListener(OnClick);
                listening = true;
            }
            this.canvas = canvas;
            PMResourcesManager.PMResorcesLoadedEvent += BannerLoaded;
            PMResourcesManager.FailToLoadUrlPMResourceEvent += BannerFailed;
            foreach (PMMGAppInfo banner in banners)
            {
                // Banners without a bannerUrl are skipped. If every banner is skipped, the strip
                // stays active but shows nothing, and isSetUp stays false.
                if (!string.IsNullOrEmpty(banner.bannerUrl))
                {
                    loadingBanners.Add(banner);
                    PMActivityTracker.TrackAppRequest(banner.appId, PMImpressionType.more_games_banner);
                    PMResourcesManager.TryLoadResourceFromUrl(banner.bannerUrl, banner.bannerUrl);
                }
            }
            StartCoroutine(Rotate());
        }

        public void StopBannerSequence()
        {
            StopAllCoroutines();
            PMResourcesManager.PMResorcesLoadedEvent -= BannerLoaded;
            PMResourcesManager.FailToLoadUrlPMResourceEvent -= BannerFailed;
            isSetUp = false;
            shownBanner = null;
            loadingBanners.Clear();
            loadedBanners.Clear();
        }

        void OnDestroy()
        {
            StopBannerSequence();
        }

        private void BannerLoaded(PMResourceType type, string url)
        {
            // The load events fire for every resource PMResourcesManager loads, so URLs not
            // waiting in loadingBanners, such as icons or banners of a stopped sequence, are
            // ignored.
            PMMGAppInfo banner = loadingBanners.Find(b => b.bannerUrl == url);
            if (banner == null)
            {
                return;
            }
            loadingBanners.Remove(banner);
            loadedBanners.Add(banner);
            // The first banner to load is shown at once; later banners only join the rotation.
            if (!isSetUp)
            {
                Show(0);
                isSetUp = true;
            }
        }

        private void BannerFailed(PMResourceType type, string url)
        {
            PMMGAppInfo banner = loadingBanners.Find(b => b.bannerUrl == url);
            if (banner != null)
            {
                loadingBanners.Remove(banner);
                PMLogger.LogWarning("[More Games] Banner of " + banner.appId + " not loaded from " + url, this);
            }
        }

        private IEnumerator Rotate()
        {
            int index = 0;
            while (true)
            {
                // Real time keeps the rotation going while timeScale is zero. Example: with three
                // loaded banners, the shown index goes 1, 2, 0, 1…; with one, nothing changes. The
                // modulo uses the current count, so banners that load later are picked up.
                yield return new WaitForSecondsRealtime(bannerDuration);
                if (loadedBanners.Count > 1)
                {
                    index = (index + 1) % loadedBanners.Count;
                    Show(index);
                }
            }
        }

        private void Show(int index)
        {
            shownBanner = loadedBanners[index];
            Texture2D texture = PMResourcesManager.GetResource(shownBanner.bannerUrl);
            PMActivityTracker.TrackAppImpression(shownBanner.appId, PMImpressionType.more_games_banner);
            if (bannerImage == null)
            {
                return;
            }
            bannerImage.texture = texture;
            // The height follows the texture's aspect ratio: a 1024×512 texture on an 800-wide
            // canvas becomes 800×400. The width check avoids dividing by zero.
            if (canvas != null && texture.width > 0)
            {
                float width = canvas.rect.width;
                bannerImage.rectTransform.sizeDelta = new Vector2(width, width * texture.height / texture.width);
            }
        }

        private void OnClick()
        {
            // A click before any banner is shown, or on a banner with an empty link, does nothing.
            if (shownBanner != null && !string.IsNullOrEmpty(shownBanner.link))
            {
                Application.OpenURL(shownBanner.link);
            }
        }
    }
}
