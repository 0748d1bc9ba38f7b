// One game's icon in the More Games window: loads its picture, marks an installed game and opens its store page.
using System.Collections;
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
        /// Fills the texts and starts loading the picture. The icon is still hidden, so the window manager runs the
        /// load and is told AppIconLoaded or AppIconFailed.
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
            ValvitixMoreGamesWindowManager.Instance.StartCoroutine(LoadIcon(ValvitixMoreGamesWindowManager.Instance));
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

        private IEnumerator LoadIcon(ValvitixMoreGamesWindowManager manager)
        {
            if (string.IsNullOrEmpty(appInfo.iconUrl))
            {
                manager.AppIconFailed(this);
                yield break;
            }
            WWW www = new WWW(appInfo.iconUrl);
            yield return www;
            if (this == null)
            {
                yield break;
            }
            if (!string.IsNullOrEmpty(www.error) || www.texture == null)
            {
                PMLogger.LogWarning("[More Games] Icon of " + AppId + " not loaded: " + www.error, this);
                manager.AppIconFailed(this);
                yield break;
            }
            if (icon != null)
            {
                icon.texture = www.texture;
            }
            manager.AppIconLoaded(this);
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
