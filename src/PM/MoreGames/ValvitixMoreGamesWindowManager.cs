/*
 * Runs a full-screen "more games" window: it filters remote app and banner lists, builds one icon
 * per app, reveals the icons strictly in list order as they finish loading, and closes or fails
 * back to the caller through three events. ShowMoreGames is the entry point. It starts the banner
 * sequence and either rebuilds the icons through LoadApps or reopens those already built. LoadApps
 * starts ShowMoreGamesWindow, which waits for the first loaded icon or a ready banner, and
 * CreateAppObjects, which spawns icons whose loads report back through AppIconLoaded and
 * AppIconFailed. Closing or failing stops the coroutines and destroys every icon, so the next open
 * rebuilds from scratch.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using PM.Utils;

namespace PM.MoreGames
{
    public class ValvitixMoreGamesWindowManager : MonoBehaviour
    {
        #region EVENTS
        /// <summary>
        /// Raised with no arguments once the window is shown, either after the first icon or banner
        /// is ready or at once when icons from an earlier open still exist.
        /// </summary>
        public event AdAction MoreGamesOpened;
        public event AdAction MoreGamesFailed;
        public event AdAction MoreGamesClosed;
        #endregion

        #region CONST
        private const float iconLoadDelay = 0.01f;
        #endregion

        #region VARIABLES
        public Canvas AMMoreGamecCanvas;
        public ScrollRect ScrollView;
        public RectTransform MoreGamesListTransform;
        public Image Dimmer;
        public UnityEngine.EventSystems.EventSystem EventSystem;
        public RectTransform MoreGamesParent;
        public LayoutElement ScrollViewLayout;
        public GameObject exitButton;
        public AppBanner banner;

        /// <summary>
        /// Read once when the component is created, so a later rotation does not change which icon
        /// prefab or height limits are used.
        /// </summary>
        protected readonly bool isLandscape = Screen.width > Screen.height;

        /// <summary>
        /// Count of icon load successes since the last RemoveAppIcons; ShowMoreGamesWindow opens
        /// the window as soon as it is above zero.
        /// </summary>
        private int loadedIcons;
        /// <summary>
        /// Number of icons expected in the grid; it drives the row count in UpdateAppWindowHeight
        /// and shrinks when installed apps are dropped.
        /// </summary>
        private int appsToLoad;
        private int iconsFailedToLoad;

        /// <summary>
        /// Selects which set of height limits UpdateAppWindowHeight applies.
        /// </summary>
        public bool isValtaro = true;

        /// <summary>
        /// Icons in display order; null means no icons are built, which makes ShowMoreGames call
        /// LoadApps.
        /// </summary>
        private List<AppIcon> appIconsCreated;
        /// <summary>
        /// Ids of icons that finished loading but stay hidden because an earlier icon in the list
        /// is not shown yet.
        /// </summary>
        private HashSet<string> appIconsReadyToActivate;
        /// <summary>
        /// Icons already removed as installed, so a repeated install check does not drop or count
        /// them twice.
        /// </summary>
        private readonly HashSet<AppIcon> appIconsDroppedAsInstalled = new HashSet<AppIcon>();
        private bool hasBannersToShow;

        /// <summary>
        /// Coroutine handles are kept so a new run or a close can stop the one in progress.
        /// </summary>
        private IEnumerator processMGList;
        private IEnumerator showMoreGames;
        private IEnumerator createAppObjects;
        private IEnumerator waitForInstalledAppsUpdate;
        #endregion

        #region PROPERTIES
        /// <summary>
        /// Each of these properties reads its remote parameter again on every access; a missing or
        /// empty value keeps the default. When a value is present but does not parse, TryParse
        /// still writes to result, giving false for a bool and 0 for an int.
        /// </summary>
        private bool showBannersForInstalledApps
        {
            get
            {
                var result = false;

                var rawValue = PluginManager.GetRemoteParameter("PM_SHOW_BANNERS_INSTALLED_APPS");
                if (!string.IsNullOrEmpty(rawValue))
                {
                    bool.TryParse(rawValue, out result);
                }
                return result;
            }
        }
        /// <summary>
        /// Missing or negative means every banner in the list. A value that does not parse becomes
        /// 0, so no banner passes the Take in SetupBanner.
        /// </summary>
        private int maximumBannersToShow
        {
            get
            {
                var result = -1;

                var rawValue = PluginManager.GetRemoteParameter("PM_MG_MAX_BANNERS");
                if (!string.IsNullOrEmpty(rawValue))
                {
                    int.TryParse(rawValue, out result);
                }

                if (result < 0)
                {
                    result = PMMGAppList.mgBannerList.Count;
                }
                return result;
            }
        }
        private bool showInstalledApps
        {
            get
            {
                var result = true;

                var rawValue = PluginManager.GetRemoteParameter("PM_MG_SHOW_INSTALLED_APPS");
                if (!string.IsNullOrEmpty(rawValue))
                {
                    bool.TryParse(rawValue, out result);
                }
                return result;
            }
        }
        private bool showNotInstalledAppsFirst
        {
            get
            {
                var result = true;

                var rawValue = PluginManager.GetRemoteParameter("PM_MG_SHOW_NOT_INSTALLED_APPS_FIRST");
                if (!string.IsNullOrEmpty(rawValue))
                {
                    bool.TryParse(rawValue, out result);
                }
                return result;
            }
        }
        /// <summary>
        /// Zero or less, including a value that does not parse, means LoadApps and CountAppsToShow
        /// apply no cap.
        /// </summary>
        private int maximumAppsToShow
        {
            get
            {
                var result = -1;

                var rawValue = PluginManager.GetRemoteParameter("PM_MG_MAX_APPS");
                if (!string.IsNullOrEmpty(rawValue))
                {
                    int.TryParse(rawValue, out result);
                }
                return result;
            }
        }

        /// <summary>
        /// Finds the scene copy, or creates one from the canvas prefab on first use.
        /// </summary>
        public static ValvitixMoreGamesWindowManager Instance
        {
            get
            {
                return GetInstance();
            }
        }
        #endregion

        #region FUNCTIONS
        public void ShowMoreGames()
        {
            if (PMLogger.DEBUG)
                PMLogger.Log("ShowMoreGames", this);

            AMMoreGamecCanvas.gameObject.SetActive(true);

            // Fails only when both lists are null or empty; either one alone is enough to show the
            // window.
            if (PMMGAppList.mgAppList == null || PMMGAppList.mgAppList.Count == 0)
            {
                if (PMMGAppList.mgBannerList == null || PMMGAppList.mgBannerList.Count == 0)
                {
                    OnMoreGamesFailed();
                    return;
                }
            }

            // The banner sequence restarts on every open, including a reopen that keeps the
            // existing icons.
            SetupBanner();

            if (appIconsCreated == null)
            {
                LoadApps();
            }
            else
            {
                OnMoreGamesOpened();
            }
        }

        /// <summary>
        /// Caches the count in appsToLoad while it is positive; zero or less triggers a fresh
        /// count. LoadApps overwrites the cache, and OnInstalledAppsUpdated lowers it.
        /// </summary>
        public int CountMoreGamesAppsToShow()
        {
            if (appsToLoad <= 0)
            {
                appsToLoad = CountAppsToShow();
            }
            return appsToLoad;
        }

        public void Exit()
        {
            // Disabling the canvas first makes Update and the install checks ignore input and
            // events during the close.
            AMMoreGamecCanvas.enabled = false;
            OnMoreGamesClosed();
        }

        public void Initialize (Transform parent)
        {
            if (parent != null)
            {
                transform.SetParent(parent, false);
            }
        }

        internal void UpdateContentPanel(AppIcon appIcon)
        {
            // Converts the icon's position into the list's local space to get a scroll target. The
            // y value is offset by 193, negated, then capped at list height minus visible height
            // so the list never scrolls past its end. Example: local y of -500 becomes -307, then
            // 307; with a 1200-high list and a 470 view the cap is 730, so the target stays 307.
            var point = MoreGamesListTransform.transform.InverseTransformPoint(appIcon.transform.position);
            point.x = 0;
            point.y += 193f;
            point.y = Mathf.Min(-point.y, MoreGamesListTransform.rect.height - ScrollViewLayout.preferredHeight);
            
            if (processMGList != null)
            {
                StopCoroutine (processMGList);
            }
            processMGList = ProcessMGListFocus(point);
            StartCoroutine(processMGList);
        }

        /// <summary>
        /// Icons are revealed strictly in list order. The scan walks from the top: reaching this
        /// icon activates it and then releases any queued icons after it, while hitting an earlier
        /// inactive icon first stops the scan and leaves this one hidden. Failed icons are taken
        /// out of the list, so they never block the icons behind them.
        /// </summary>
        internal void AppIconLoaded(AppIcon appIcon)
        {
            loadedIcons++;

            for (var i = 0; i < appIconsCreated.Count; i++)
            {
                if (appIcon.AppId == appIconsCreated[i].AppId)
                {
                    appIcon.SetActive(true);

                    if (PMLogger.DEBUG)
                    {
                        PMLogger.Log("AppIconLoaded - SetActive: " + appIcon.AppId + " - " + appIcon.appName.text, PMLogLevel.LOW, this);
                    }

                    if (appIconsReadyToActivate.Count > 0)
                    {
                        TryActivateWaitingIcons(i);
                    }
                    break;
                }
                else if (!appIconsCreated[i].IsActive())
                {
                    if (PMLogger.DEBUG)
                        PMLogger.Log("AppIconLoaded - Not activated: " + appIcon.AppId + " - " + appIcon.appName.text, PMLogLevel.LOW, this);

                    break;
                }
            }

            // An icon that did not end up active and enabled is queued by id until the icons
            // before it are shown.
            if (!appIcon.isActiveAndEnabled)
            {
                appIconsReadyToActivate.Add(appIcon.AppId);

                if (PMLogger.DEBUG)
                    PMLogger.Log("Icons waiting to activate: " + appIconsReadyToActivate.Count, PMLogLevel.LOW, this);
            }
        }

        internal void AppIconFailed(AppIcon appIcon)
        {
            iconsFailedToLoad++;

            if (PMLogger.DEBUG)
                PMLogger.Log("App icon FAILED to load: " + appIcon.appName + ". DESTROY object. Total failed: " + iconsFailedToLoad, this);

            // The index is taken before removal, so afterwards index - 1 is the failed icon's
            // predecessor and index is the icon that followed it. Example: A active, B failed, C
            // queued gives index 1 and a list of [A, C]; A is active, so
            // TryActivateWaitingIcons(0) starts at C and shows it. For index 0 the scan starts at
            // -1 + 1, the new first icon.
            var index = appIconsCreated.IndexOf(appIcon);
            appIconsCreated.Remove(appIcon);
            Destroy(appIcon.gameObject);

            if (index >= 0 && appIconsReadyToActivate.Count > 0 && (index == 0 || appIconsCreated[index - 1].IsActive()))
            {
                TryActivateWaitingIcons(index - 1);
            }
        }

        void OnMoreGamesOpened()
        {
            EventSystem.gameObject.SetActive(true);
            // The height is set before the canvas is enabled, and the list is scrolled back to the
            // top on every open.
            UpdateAppWindowHeight();
            AMMoreGamecCanvas.enabled = true;
            MoreGamesListTransform.anchoredPosition = Vector2.zero;

            if (MoreGamesOpened != null)
            {
                MoreGamesOpened();
            }
            PMLogger.Log("[More Games] More games showed");
        }

        /// <summary>
        /// Three icons per row: 7 apps make 3 rows, or 810 units, which is capped to 470 in
        /// landscape and left at 810 in portrait, where the cap is 933. When isValtaro is false and
        /// the screen is portrait, the height is left unchanged.
        /// </summary>
        private void UpdateAppWindowHeight()
        {
            int count = Mathf.CeilToInt(appsToLoad / 3f);

            if (isValtaro)
            {
                ScrollViewLayout.preferredHeight = isLandscape
                    ? Mathf.Min(470f, count * 270f)
                    : Mathf.Min(933f, count * 270f);
            }
            else
            {
                if (isLandscape)
                {
                    ScrollViewLayout.preferredHeight = Mathf.Min(490f, count * 290f);
                }
            }
        }

        void OnMoreGamesFailed()
        {
            EventSystem.gameObject.SetActive(false);
            AMMoreGamecCanvas.gameObject.SetActive(false);

            if (processMGList != null)
            {
                StopCoroutine(processMGList);
            }
            if (showMoreGames != null)
            {
                StopCoroutine(showMoreGames);
            }
            // Clearing the icons here means the next ShowMoreGames starts again from LoadApps.
            RemoveAppIcons();

            if (MoreGamesFailed != null)
            {
                MoreGamesFailed();
            }
            PMLogger.LogWarning("More Games failed!", this);
        }

        void OnMoreGamesClosed()
        {
            EventSystem.gameObject.SetActive(false);
            if (createAppObjects != null)
            {
                StopCoroutine(createAppObjects);
            }
            if (processMGList != null)
            {
                StopCoroutine(processMGList);
            }
            banner.StopBannerSequence();

            // Removing a handler that was never added is a no-op for C# events, so this is fine on
            // any close.
            PMIOSApplicationInfo.RegisteredAppsUpdatedEvent -= OnInstalledAppsUpdated;

            if (processMGList != null)
            {
                StopCoroutine(processMGList);
            }
            if (showMoreGames != null)
            {
                StopCoroutine(showMoreGames);
            }
            AMMoreGamecCanvas.gameObject.SetActive(false);
            RemoveAppIcons();

            if (MoreGamesClosed != null)
            {
                MoreGamesClosed();
            }
            PMLogger.Log("More Games closed", this);

        }

        /// <summary>
        /// Scans forward from the given index and shows each inactive icon whose id is queued. It
        /// stops at the first inactive icon that is not queued yet, because it is still loading and
        /// blocks the rest, and it also stops once the queue is empty. Icons that are already
        /// active are skipped.
        /// </summary>
        void TryActivateWaitingIcons(int lastActivatedIconIndex)
        {
            for (var i = lastActivatedIconIndex + 1; i < appIconsCreated.Count; i++)
            {
                if (!appIconsCreated[i].isActiveAndEnabled)
                {
                    var appId = appIconsCreated[i].AppId;
                    if (!appIconsReadyToActivate.Contains(appId))
                    {
                        break;
                    }

                    appIconsCreated[i].SetActive(true);

                    if (PMLogger.DEBUG)
                    {
                        PMLogger.Log("Activating waiting icon: " + appId, PMLogLevel.LOW, this);
                    }

                    appIconsReadyToActivate.Remove(appId);

                    if (appIconsReadyToActivate.Count == 0)
                    {
                        break;
                    }
                }
            }
        }

        void RemoveAppIcons()
        {
            if (appIconsCreated == null)
            {
                return;
            }

            foreach (AppIcon appIcon in appIconsCreated)
            {
                Destroy(appIcon.gameObject);
            }
            // Resetting loadedIcons keeps ShowMoreGamesWindow from treating loads from an earlier
            // open as a success; iconsFailedToLoad is reset separately in LoadApps.
            appIconsCreated.Clear();
            appIconsDroppedAsInstalled.Clear();
            loadedIcons = 0;
            appIconsCreated = null;
        }

        bool SetupBanner()
        {
            if (PMLogger.DEBUG)
            {
                PMLogger.Log("SetupBanner - filter apps.", this);
            }

            var filteredBanner = new List<PMMGAppInfo>();

            if (PMMGAppList.mgBannerList != null && PMMGAppList.mgBannerList.Count > 0)
            {
                // Drops this app's own id and, unless the remote flag allows them, installed apps.
                // Take runs before OrderBy, so the cap picks the first banners in list order and
                // only those are then sorted by priority.
                filteredBanner = PMMGAppList.mgBannerList
                    .Where(x => x.appId != PluginManager.GetLocalParameter("appId") && ((showBannersForInstalledApps) || !PluginManager.AppIsInstalled(x.appId)))
                    .Take(maximumBannersToShow)
                    .OrderBy(x => x.priority)
                    .ToList();
            }

            // Read by ShowMoreGamesWindow; with no banners and no icons able to load, the window
            // fails instead of waiting.
            hasBannersToShow = filteredBanner.Count > 0;
            banner.StartBannerSequence(filteredBanner, AMMoreGamecCanvas.transform.GetComponent<RectTransform>());
            // Always returns true; callers here ignore the result.
            return true;
        }

        void SetDimness()
        {
            float dimnessValue = 0.8f;
            var rawDimnessValue = PluginManager.GetRemoteParameter("PM_MG_DIMNESS");
            if (!string.IsNullOrEmpty(rawDimnessValue))
            {
                // Parsed with the invariant culture so "0.5" reads the same in every locale. A
                // value that does not parse becomes 0, and the result is clamped to 0..1.
                float.TryParse(rawDimnessValue, NumberStyles.Float, CultureInfo.InvariantCulture, out dimnessValue);
            }
            dimnessValue = Mathf.Clamp01(dimnessValue);
            // Fades over iconLoadDelay seconds and ignores Time.timeScale.
            Dimmer.CrossFadeAlpha(dimnessValue, iconLoadDelay, true);
            PMLogger.Log("[More Games] Set dimness: " + dimnessValue);
        }

        private IEnumerator ProcessMGListFocus(Vector3 targetPos)
        {
            // t rises by deltaTime / 0.5, so the move lasts about half a second. Each step lerps
            // from the current position rather than the start, so it eases out, and t reaching 1
            // lands exactly on the target because Vector3.Lerp clamps t.
            var t = 0f;
            while (t < 1f)
            {
                t += Time.deltaTime / 0.5f;
                MoreGamesListTransform.anchoredPosition = (Vector2)Vector3.Lerp(MoreGamesListTransform.anchoredPosition, targetPos, t);
                yield return null;
            }
        }

        /// <summary>
        /// Waits every frame until at least one icon has loaded or the banner is set up, then
        /// opens. It reports failure if both lists are null, or if no banner is to be shown and no
        /// icon can still load.
        /// </summary>
        private IEnumerator ShowMoreGamesWindow()
        {
            while (PMMGAppList.mgAppList != null || PMMGAppList.mgBannerList != null)
            {
                if (loadedIcons > 0 || banner.isSetUp)
                {
                    OnMoreGamesOpened();
                    yield break;
                }
                if (!hasBannersToShow && (appIconsCreated == null || iconsFailedToLoad >= appsToLoad))
                {
                    break;
                }
                yield return null;
            }
            OnMoreGamesFailed();
        }

        private void LoadApps()
        {
            // With no app list, the scroll view is hidden and the window opens only if the banner
            // gets set up.
            if (PMMGAppList.mgAppList == null || PMMGAppList.mgAppList.Count < 1)
            {
                if (PMLogger.DEBUG)
                {
                    PMLogger.Log("Can't LoadApps, mgAppList is empty.", this);
                }
                ScrollViewLayout.gameObject.SetActive (false);
                showMoreGames = ShowMoreGamesWindow();
                StartCoroutine(showMoreGames);
                return;
            }

            if (PMLogger.DEBUG)
            {
                PMLogger.Log("LoadApps/filter: " + PMMGAppList.mgAppList.Count, this);
            }

            var appsToShow = new List<PMMGAppInfo>();

            // Reset here rather than in RemoveAppIcons, before any new icon can report a failure.
            iconsFailedToLoad = 0;
            
            // apps of current client
            var filteredApps = PMMGAppList.mgAppList
                .Where(x => x.appId != PluginManager.GetLocalParameter("appId"))
                .OrderBy (t => t.priority)
                .ToList();
            
            // installed apps
            var installedApps = filteredApps.Where(x => PluginManager.AppIsInstalled(x.appId)).ToList();
            
            // not installed apps
            var notInstalledAppsToShow = filteredApps.Where(x => !installedApps.Contains(x)).ToList();

            // Example with a cap of 5, 3 apps not installed, 4 installed and not-installed shown
            // first: all 3 are taken, then 5 - 3 = 2 installed apps fill the rest. The property
            // re-reads the remote value on each access.
            if (maximumAppsToShow > 0)
            {
                // check maximumAppsToShow
                if (!showInstalledApps)
                {
                    appsToShow.AddRange(notInstalledAppsToShow.Take(maximumAppsToShow).ToList());
                }
                else
                {
                    if (showNotInstalledAppsFirst)
                    {
                        appsToShow.AddRange(notInstalledAppsToShow.Take(maximumAppsToShow).ToList());

                        if (maximumAppsToShow - appsToShow.Count > 0)
                        {
                            appsToShow.AddRange(installedApps.Take(maximumAppsToShow - appsToShow.Count).ToList());
                        }
                    }
                    else
                    {
                        appsToShow.AddRange(installedApps.Take(maximumAppsToShow).ToList());

                        if (maximumAppsToShow - appsToShow.Count > 0)
                        {
                            appsToShow.AddRange(notInstalledAppsToShow.Take(maximumAppsToShow - appsToShow.Count).ToList());
                        }
                    }
                }
            }
            else
            {
                if (!showInstalledApps)
                {
                    appsToShow.AddRange(notInstalledAppsToShow);
                }
                else
                {
                    if (showNotInstalledAppsFirst)
                    {
                        appsToShow.AddRange(notInstalledAppsToShow);
                        appsToShow.AddRange(installedApps);
                    }
                    else
                    {
                        appsToShow.AddRange(installedApps);
                        appsToShow.AddRange(notInstalledAppsToShow);
                    }
                }
            }
            
            // Filtering can remove everything, for example when every app is installed and
            // installed apps are hidden.
            if (appsToShow.Count == 0)
            {
                OnMoreGamesFailed();
                return;
            }
            
            // The list and queue must exist before CreateAppObjects starts, because icon load
            // callbacks use both.
            appIconsCreated = new List<AppIcon>();
            appIconsReadyToActivate = new HashSet<string>();

            appsToLoad = appsToShow.Count;
            // The watcher starts before icon creation so it is already polling when the first load
            // completes.
            showMoreGames = ShowMoreGamesWindow();
            StartCoroutine(showMoreGames);
            
            createAppObjects = CreateAppObjects(appsToShow);
            StartCoroutine(createAppObjects);
        }

        /// <summary>
        /// Gives the same count LoadApps would produce without building the list; display order
        /// does not change the total. Example: a cap of 5, 3 apps not installed and 4 installed
        /// gives 3, then 3 + 4 = 7 reaches the cap, so the result is 5.
        /// </summary>
        private int CountAppsToShow()
        {
            if (PMLogger.DEBUG)
            {
                PMLogger.Log("CountAppsToShow", PMLogLevel.LOW, this);
            }
            
            if (PMMGAppList.mgAppList == null || PMMGAppList.mgAppList.Count < 1)
            {
                return 0;
            }

            // apps of current client
            var filteredApps = PMMGAppList.mgAppList
                .Where(x => x.appId != PluginManager.GetLocalParameter("appId"))
                .OrderBy(t => t.priority)
                .ToList();

            // installed apps
            var installedApps = filteredApps.Where(x => PluginManager.AppIsInstalled(x.appId)).ToList();
            
            // not installed apps
            int notInstalledAppsCount = filteredApps.Where(x => !installedApps.Contains(x)).ToList().Count;

            // filtered installed apps
            int installedAppsCount = installedApps.Count;

            int appsToLoadCount;
            if (maximumAppsToShow > 0)
            {
                // check maximumAppsToShow
                appsToLoadCount = notInstalledAppsCount >= maximumAppsToShow ? maximumAppsToShow : notInstalledAppsCount;

                if (showInstalledApps && appsToLoadCount < maximumAppsToShow)
                {
                    if (appsToLoadCount + installedAppsCount < maximumAppsToShow)
                    {
                        appsToLoadCount += installedAppsCount;
                    }
                    else
                    {
                        appsToLoadCount = maximumAppsToShow;
                    }

                }

            }
            else
            {
                // Without a cap the total is simply not-installed apps plus, when shown, installed
                // ones.
                appsToLoadCount = notInstalledAppsCount;

                if (showInstalledApps)
                {
                    appsToLoadCount += installedAppsCount;
                }
            }

            return appsToLoadCount;
        }

        IEnumerator CreateAppObjects(List<PMMGAppInfo> appsToShow)
        {
            // The prefab is chosen by orientation, matching the per-orientation canvas.
            GameObject iconPrefab = Resources.Load<GameObject>("PluginManager/ValvitixMoreGames/App" + (isLandscape ? "Landscape" : "Portrait"));
            for (var i = 0; i < appsToShow.Count; i++)
            {
                var appIcon = Instantiate(iconPrefab);
                // SetParent keeps the world transform by default, so the scale is reset to one
                // afterwards.
                appIcon.transform.SetParent(MoreGamesListTransform);
                appIcon.transform.localScale = Vector3.one;
                var icon = appIcon.GetComponent<AppIcon>();
                icon.SetActive(false);
                // The icon is added hidden and before SetAndLoad, so a load callback can always
                // find it in the list and the reveal order matches the list order.
                appIconsCreated.Add(icon);
                icon.SetAndLoad(appsToShow[i]);
                // Spreads creation over frames with a realtime wait, so a paused timescale does
                // not stall it.
                yield return new WaitForSecondsRealtime(iconLoadDelay);
            }
        }

        /// <summary>
        /// On resume while the window is open, installs are checked again at the end of the frame,
        /// because the user may have installed an app while away.
        /// </summary>
        void OnApplicationPause(bool pause)
        {
            if (!AMMoreGamecCanvas.enabled)
            {
                return;
            }

            // App should check for Install apps if focus again from Native UI and Iphone setting
            if (!pause)
            {
                waitForInstalledAppsUpdate = WaitForInstalledAppsUpdate();
                StartCoroutine(waitForInstalledAppsUpdate);
            }
        }

        static ValvitixMoreGamesWindowManager GetInstance()
        {
            var instance = FindObjectOfType(typeof(ValvitixMoreGamesWindowManager)) as ValvitixMoreGamesWindowManager;
            if (instance == null)
            {
                // The orientation check here uses >=, so a square screen loads the Landscape
                // canvas while isLandscape stays false.
                var go = Instantiate(Resources.Load("PluginManager/ValvitixMoreGames/ValvitixMoreGamesCanvas" + (Screen.width >= Screen.height ? "Landscape" : "Portrait"))) as GameObject;
                instance = go.GetComponent<ValvitixMoreGamesWindowManager>();
                // Dimness is applied only to a newly created instance, not to one already found in
                // the scene.
                instance.SetDimness();
            }
            return instance;
        }

        IEnumerator WaitForInstalledAppsUpdate()
        {
            yield return new WaitForEndOfFrame();
            OnInstalledAppsUpdated();
        }

        private void OnInstalledAppsUpdated()
        {
            // Does nothing while the window is closed or before icons exist.
            if (!AMMoreGamecCanvas.enabled || appIconsCreated == null)
            {
                return;
            }

            List<AppIcon> installedAppIcon = new List<AppIcon>();
            foreach (var appIcon in appIconsCreated)
            {
                if (appIconsDroppedAsInstalled.Contains(appIcon))
                {
                    continue;
                }
                // When installed apps are hidden, newly installed icons are collected for removal;
                // every other icon that has not been dropped gets SetInstalledAppGraphics.
                if (appIcon.IsAppInstalled() && !showInstalledApps)
                {
                    installedAppIcon.Add(appIcon);
                }
                else
                {
                    appIcon.SetInstalledAppGraphics();
                }
            }

            if (installedAppIcon.Count == 0)
            {
                return;
            }

            foreach (AppIcon appIcon in installedAppIcon)
            {
                appIcon.AppWasInstalled(false);
                appIconsDroppedAsInstalled.Add(appIcon);
                // Each dropped icon lowers appsToLoad by one, so the window height shrinks to fit
                // the remaining rows.
                appsToLoad--;
            }
            UpdateAppWindowHeight();
        }

        void Update()
        {
            if (!AMMoreGamecCanvas.enabled)
            {
                return;
            }

            // Escape is also the Android back button in Unity, so it closes the window on that
            // platform as well.
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                Exit();
            }
        }
        #endregion
    }
}
