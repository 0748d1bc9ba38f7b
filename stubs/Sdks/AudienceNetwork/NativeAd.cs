// Stand-in for the Audience Network Unity SDK's NativeAd (with the image loaders and LoadingComplete event the
// game's copy adds): loads after a short delay; its images are blank placeholders; the impression is logged when a
// registered button first shows, and a click on one reports the click.
using System;
using System.Collections;
using System.Collections.Generic;
using StandIns;
using UnityEngine;
using UnityEngine.UI;

namespace AudienceNetwork
{
    public class NativeAd
    {
        private static readonly Dictionary<GameObject, NativeAd> registered = new Dictionary<GameObject, NativeAd>();

        public Action NativeAdDidLoad;
        public Action<string> NativeAdDidFailWithError;
        public Action NativeAdWillLogImpression;
        public Action NativeAdDidClick;
        public event Action LoadingComplete;

        public string Title { get; set; }
        public string SocialContext { get; set; }
        public string CallToAction { get; set; }
        public string IconImageURL { get; private set; }
        public string CoverImageURL { get; private set; }
        public Sprite IconImage { get; set; }
        public Sprite CoverImage { get; set; }

        private readonly string placementId;
        private GameObject view;
        private Button[] buttons;
        private bool loaded, impressionLogged;

        public NativeAd(string placementId)
        {
            this.placementId = placementId;
        }

        public void RegisterGameObjectForImpression(GameObject gameObject, Button[] clickableButtons)
        {
            view = gameObject;
            buttons = clickableButtons;
            registered[gameObject] = this;
            foreach (Button button in clickableButtons)
            {
                if (button != null)
                    button.onClick.AddListener(Click);
            }
        }

        public void LoadAd()
        {
            // Every load succeeds in this stub, so NativeAdDidFailWithError is never raised, while
            // the SDK raises it when a load fails.
            StandInRunner.After(StandInRunner.LoadSeconds, () =>
            {
                loaded = true;
                // Fixed text and URLs in this stub, while the SDK fills these from the ad it
                // serves.
                Title = "Native ad " + placementId;
                SocialContext = "Audience Network";
                CallToAction = "Learn more";
                IconImageURL = placementId + "/icon";
                CoverImageURL = placementId + "/cover";
                if (NativeAdDidLoad != null) NativeAdDidLoad();
                WatchForImpression();
            });
        }

        public IEnumerator LoadIconImage(string url)
        {
            yield return null;
            IconImage = BlankSprite(64, 64);
            ImageLoaded();
        }

        public IEnumerator LoadCoverImage(string url)
        {
            yield return null;
            CoverImage = BlankSprite(1200, 628);
            ImageLoaded();
        }

        private static Sprite BlankSprite(int width, int height)
        {
            Texture2D texture = new Texture2D(width, height);
            return Sprite.Create(texture, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
        }

        private void ImageLoaded()
        {
            if (IconImage != null && CoverImage != null && LoadingComplete != null)
                LoadingComplete();
        }

        private bool IsCurrent()
        {
            NativeAd current;
            return view != null && registered.TryGetValue(view, out current) && current == this;
        }

        private void WatchForImpression()
        {
            if (impressionLogged || !IsCurrent())
                return;
            if (Array.Exists(buttons, b => b != null && b.gameObject.activeInHierarchy))
            {
                impressionLogged = true;
                Debug.Log("[ads] audiencenetwork shows native " + placementId);
                if (NativeAdWillLogImpression != null) NativeAdWillLogImpression();
                return;
            }
            StandInRunner.After(0f, WatchForImpression);
        }

        private void Click()
        {
            if (loaded && IsCurrent() && NativeAdDidClick != null)
                NativeAdDidClick();
        }
    }
}
