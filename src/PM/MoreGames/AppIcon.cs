// One game's icon in the More Games window: loads its picture, marks an installed game and opens its store page.
using PM.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace PM.MoreGames
{
    public class AppIcon : MonoBehaviour
    {
        public Text appName;
        public RawImage icon;
        public Button button;
        // Shown for a game that is already on the device.
        public GameObject installedMark;

        private PMMGAppInfo appInfo;

        public string AppId { get; private set; }

        public void SetActive(bool active)
        {
            gameObject.SetActive(active);
        }

        public bool IsActive()
        {
            return gameObject.activeSelf;
        }

        /// <summary>
        /// Fills the texts and starts loading the picture; the window manager is told AppIconLoaded or AppIconFailed.
        /// </summary>
        public void SetAndLoad(PMMGAppInfo info)
        {
            appInfo = info;
            AppId = info.appId;
            if (appName != null)
            {
                appName.text = info.name;
            }
            if (button != null)
            {
                button.onClick.AddListener(OnClick);
            }
            SetInstalledAppGraphics();
            LoadIcon();
        }

        public bool IsAppInstalled()
        {
            return PluginManager.AppIsInstalled(AppId);
        }

        public void SetInstalledAppGraphics()
        {
            if (installedMark != null)
            {
                installedMark.SetActive(IsAppInstalled());
            }
        }

        /// <summary>
        /// The game was installed while the window was open: false takes its icon out of the list.
        /// </summary>
        public void AppWasInstalled(bool keepShown)
        {
            SetInstalledAppGraphics();
            if (!keepShown)
            {
                SetActive(false);
            }
        }

        /// <summary>
        /// PMResourcesManager loads the picture (by its URL, kept for the next opening); the load counts as a
        /// request and the shown icon as an impression of the app (PMActivityTracker).
        /// </summary>
        private void LoadIcon()
        {
            if (string.IsNullOrEmpty(appInfo.iconUrl))
            {
                ValvitixMoreGamesWindowManager.Instance.AppIconFailed(this);
                return;
            }
            PMResourcesManager.PMResorcesLoadedEvent += IconLoaded;
            PMResourcesManager.FailToLoadUrlPMResourceEvent += IconFailed;
            PMActivityTracker.TrackAppRequest(AppId, PMImpressionType.more_games_icon);
            PMResourcesManager.TryLoadResourceFromUrl(appInfo.iconUrl, appInfo.iconUrl);
        }

        private void IconLoaded(PMResourceType type, string url)
        {
            if (url != appInfo.iconUrl)
            {
                return;
            }
            StopListening();
            if (icon != null)
            {
                icon.texture = PMResourcesManager.GetResource(url);
            }
            PMActivityTracker.TrackAppImpression(AppId, PMImpressionType.more_games_icon);
            ValvitixMoreGamesWindowManager.Instance.AppIconLoaded(this);
        }

        private void IconFailed(PMResourceType type, string url)
        {
            if (url != appInfo.iconUrl)
            {
                return;
            }
            StopListening();
            PMLogger.LogWarning("[More Games] Icon of " + AppId + " not loaded from " + url, this);
            ValvitixMoreGamesWindowManager.Instance.AppIconFailed(this);
        }

        void OnDestroy()
        {
            StopListening();
        }

        private void StopListening()
        {
            PMResourcesManager.PMResorcesLoadedEvent -= IconLoaded;
            PMResourcesManager.FailToLoadUrlPMResourceEvent -= IconFailed;
        }

        private void OnClick()
        {
            // Brings the clicked icon into view, then opens the store page.
            ValvitixMoreGamesWindowManager.Instance.UpdateContentPanel(this);
            if (!string.IsNullOrEmpty(appInfo.link))
            {
                Application.OpenURL(appInfo.link);
            }
        }
    }
}
