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

        private readonly List<PMMGAppInfo> loadedBanners = new List<PMMGAppInfo>();
        private readonly List<Texture2D> loadedTextures = new List<Texture2D>();
        private PMMGAppInfo shownBanner;
        private RectTransform canvas;
        private bool listening;

        /// <summary>
        /// An empty list hides the strip. The banners are shown in list order, each as wide as the canvas.
        /// </summary>
        public void StartBannerSequence(List<PMMGAppInfo> banners, RectTransform canvas)
        {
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
            StartCoroutine(LoadBanners(banners));
            StartCoroutine(Rotate());
        }

        public void StopBannerSequence()
        {
            StopAllCoroutines();
            isSetUp = false;
            shownBanner = null;
            loadedBanners.Clear();
            loadedTextures.Clear();
        }

        private IEnumerator LoadBanners(List<PMMGAppInfo> banners)
        {
            foreach (PMMGAppInfo banner in banners)
            {
                if (string.IsNullOrEmpty(banner.bannerUrl))
                {
                    continue;
                }
                WWW www = new WWW(banner.bannerUrl);
                yield return www;
                if (!string.IsNullOrEmpty(www.error) || www.texture == null)
                {
                    PMLogger.LogWarning("[More Games] Banner of " + banner.appId + " not loaded: " + www.error, this);
                    continue;
                }
                loadedBanners.Add(banner);
                loadedTextures.Add(www.texture);
                if (!isSetUp)
                {
                    Show(0);
                    isSetUp = true;
                }
            }
        }

        private IEnumerator Rotate()
        {
            int index = 0;
            while (true)
            {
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
            Texture2D texture = loadedTextures[index];
            if (bannerImage == null)
            {
                return;
            }
            bannerImage.texture = texture;
            if (canvas != null && texture.width > 0)
            {
                float width = canvas.rect.width;
                bannerImage.rectTransform.sizeDelta = new Vector2(width, width * texture.height / texture.width);
            }
        }

        private void OnClick()
        {
            if (shownBanner != null && !string.IsNullOrEmpty(shownBanner.link))
            {
                Application.OpenURL(shownBanner.link);
            }
        }
    }
}
