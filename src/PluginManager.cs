// The plugin manager: reads the local settings, loads the remote config, starts the providers the
// config names and answers the game's static calls through them, relaying the providers' events.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;
using PM.Utils;

/// <summary>
/// All state is static, so the instance mainly hosts the child objects, added components and
/// coroutines; a second copy destroys itself in Awake, and OnDestroy resets the start flags so a
/// new instance can start over.
/// </summary>
public class PluginManager : PlatformPluginManager
{
    /// <summary>
    /// Raised once for each start, after the providers are started, whether the remote config
    /// loaded or failed; code that subscribes later should check IsPluginManagerReady first.
    /// </summary>
    public static event AdAction PluginManagerIsReadyEvent;
    /// <summary>
    /// These three fire only for the provider whose video the manager itself started, because
    /// EndVideo filters the reports.
    /// </summary>
    public static event AdActionInt VideoWatchedWithSuccessEvent;
    public static event AdAction FailWhileWathchingVideoEvent;
    public static event AdAction VideoWatchingCancelledEvent;
    /// <summary>
    /// The bool is true when BuyInapp did not ask for the purchase, so the store delivered it as a
    /// restored one.
    /// </summary>
    public static event AdAction<string, bool> PurchaseInappSucesfullEvent;
    public static event AdActionString PurchaseInappFailEvent;
    public static event AdAction RestoreInappsSuccessfullEvent;
    public static event AdAction RestoreInappsFailEvent;
    public static event AdAction InitInappsSuccessfullEvent;
    public static event AdAction InitInappsFailEvent;
    public static event AdAction LoginInGCSuccessfullEvent;
    public static event AdAction LoginInGCFailEvent;
    public static event AdActionString PopupButtonClickEvent;
    public static event AdActionString PromptWithOneFieldFinishedEvent;
    public static event AdAction PromptCancelledEvent;

    /// <summary>
    /// Kind names that build the remote keys PM_VIDEO_SEQ, PM_INTER_SEQ and PM_BANNER_SEQ, and that
    /// name the two semaphores.
    /// </summary>
    private const string VIDEO = "VIDEO";
    private const string INTER = "INTER";
    private const string BANNER = "BANNER";

    private static PluginManager instance;
    /// <summary>
    /// Set before Begin runs, so Begin runs only once for each instance even when Awake and a game
    /// script both call StartPluginManager.
    /// </summary>
    private static bool started;
    private static Dictionary<string, string> localParams = new Dictionary<string, string>();
    private static Dictionary<string, string> remoteParams = new Dictionary<string, string>();
    /// <summary>
    /// Keyed by the full remote key, such as PM_VIDEO_SEQ_shop; Sequence falls back to the key
    /// without a suffix.
    /// </summary>
    private static Dictionary<string, AdSequenceReader> sequences = new Dictionary<string, AdSequenceReader>();
    /// <summary>
    /// Keyed by each provider's tag and by each of its alternative tags, so several keys can point
    /// at the same component.
    /// </summary>
    private static Dictionary<string, Component> providers = new Dictionary<string, Component>();
    /// <summary>
    /// Record, for each ad kind, which tags failed to cache or show; they are created once and kept
    /// when a new instance starts.
    /// </summary>
    private static PMAdSemafor videoSemafor, interSemafor;
    private static PMGameState gameState = PMGameState.main_menu;
    private static bool allAdsBlocked;
    /// <summary>
    /// videoTag, adTag and bannerTag hold the tag of the video, the interstitial or more-games
    /// page, and the banner now on screen; a non-null tag blocks another show of that kind.
    /// videoVariant is the variant used to cache the next video.
    /// </summary>
    private static string videoTag, adTag, videoVariant, bannerTag;
    /// <summary>
    /// Activity id from PMActivityTracker for the ad in progress; the video and interstitial paths
    /// share this one id.
    /// </summary>
    private static int activityId;
    /// <summary>
    /// True from BuyInapp until the store answers; a success that arrives while it is false counts
    /// as restored.
    /// </summary>
    private static bool buying;
    /// <summary>
    /// These three are set by StartProvider when the provider list has these classes; while one is
    /// null, the matching static calls fall back to a fail event, a default value or nothing.
    /// </summary>
    private static AmazonIAPProvider store;
    private static AndroidGameCenterProvider gameCenter;
    private static AndroidEtceteraProvider etcetera;

    public static bool IsPluginManagerReady { get; private set; }

    /// <summary>
    /// Looks for an existing PluginManager before creating one; AddComponent runs the new object's
    /// Awake at once, and that Awake calls StartPluginManager.
    /// </summary>
    public static PluginManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(PluginManager)) as PluginManager;
                if (instance == null)
                    instance = new GameObject("PluginManager").AddComponent<PluginManager>();
            }
            return instance;
        }
    }

    void Awake()
    {
        // Only the first instance keeps the static state, so a second copy removes its whole
        // GameObject.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
        StartPluginManager();
    }

    void OnDestroy()
    {
        // A destroyed duplicate must not wipe the live instance's state.
        if (instance != this) return;
        instance = null;
        // Resetting these lets a new instance start from the beginning, while parameters,
        // sequences and semaphores stay until the next RefreshConfig.
        started = false;
        IsPluginManagerReady = false;
        providers.Clear();
        store = null;
        gameCenter = null;
        etcetera = null;
        ForgetXmlUrl();
    }

    #region Start-up

    public static void StartPluginManager()
    {
        if (started) return;
        started = true;
        // Instance may create the object here; its Awake then calls StartPluginManager, which
        // returns because started is already true, so Begin runs once.
        Instance.Begin();
    }

    /// <summary>
    /// The local settings are read at once; the remote config arrives later (or fails, and then
    /// XmlLoader's cached copy is tried), and only then are the providers started and ready raised.
    /// </summary>
    private void Begin()
    {
        // A missing file gives an empty dictionary, and then every GetLocalParameter returns "".
        localParams = ReadSettings(Resources.Load<TextAsset>("PluginManager/LocalSettings"));
        PMNativeUtils.appId = GetLocalParameter("appId");
        PMLogLevel logLevel;
        // An unknown or empty level name leaves PMLogger's level as it is.
        if (Enum.TryParse(GetLocalParameter(PMPlistKeys.PM_LOG_LEVEL), out logLevel))
            PMLogger.LogLevel = logLevel;
        // Written only when the key is absent, so the stored date stays that of the first launch.
        if (!PlayerPrefs.HasKey("PM_FirstStartDate"))
            PMUtils.PlayerPrefsSetDate("PM_FirstStartDate", DateTime.Now);
        // The semaphores outlive a restart, so bans carry over to a new instance.
        if (videoSemafor == null)
        {
            videoSemafor = new PMAdSemafor(VIDEO);
            interSemafor = new PMAdSemafor(INTER);
        }
        new GameObject("PMSessionCounter").AddComponent<PMSessionCounter>().Initialize(transform);
        PMRewardForCode.InitIfDoesntExist(transform);

        // The handlers are attached before LoadXml, so an answer given during that call is not
        // lost.
        XmlLoader loader = gameObject.AddComponent<XmlLoader>();
        loader.Init();
        loader.XmlLoadEvent += ConfigLoaded;
        loader.XmlLoadFailEvent += ConfigFailed;
        // Reading XmlUrl may use up the one-start test url, so a later start falls back to the
        // other sources.
        loader.LoadXml(XmlUrl);
    }

    private static Dictionary<string, string> ReadSettings(TextAsset file)
    {
        var settings = new Dictionary<string, string>();
        if (file == null)
        {
            Debug.LogError("[PM] local settings PluginManager/LocalSettings not found");
            return settings;
        }
        XmlDocument doc = new XmlDocument();
        // With no resolver, external DTDs and entities named in the file are not fetched.
        doc.XmlResolver = null;
        doc.LoadXml(file.text);
        foreach (XmlNode node in doc.DocumentElement.ChildNodes)
        {
            // Each element child becomes one setting, named by its tag and holding its trimmed
            // text; a repeated tag keeps the last value.
            if (node.NodeType == XmlNodeType.Element)
                settings[node.Name] = node.InnerText.Trim();
        }
        return settings;
    }

    /// <summary>
    /// Any config that arrives later only replaces parameters and sequences; the providers are
    /// started by the first answer alone.
    /// </summary>
    private void ConfigLoaded(Dictionary<string, string> config)
    {
        RefreshConfig(config);
        if (!IsPluginManagerReady) Ready();
    }

    /// <summary>
    /// The game still gets ready even without a remote config, so nothing waits on the network.
    /// </summary>
    private void ConfigFailed(string url)
    {
        Debug.LogWarning("[PM] remote config not loaded from " + url + "; going on with the local settings only");
        if (!IsPluginManagerReady) Ready();
    }

    private void Ready()
    {
        // Providers start before the flag and the event, so ready listeners can use them at once.
        StartProviders();
        IsPluginManagerReady = true;
        Debug.Log("[PM] ready: " + remoteParams.Count + " remote parameters, providers " + string.Join(",", providers.Keys));
        if (PluginManagerIsReadyEvent != null) PluginManagerIsReadyEvent();
    }

    /// <summary>
    /// Providers come from PluginManager/Providers (PMSerializer's format). An ads provider starts
    /// only when a sequence of the config names its tag (or an alternative tag); the others always
    /// start. Each gets a child object and its ids, the local parameters its keys name.
    /// </summary>
    private void StartProviders()
    {
        TextAsset list = Resources.Load<TextAsset>("PluginManager/Providers");
        // With no provider list no provider starts, but ready is still raised.
        if (list == null) return;
        foreach (PMProvider def in PMSerializer.Deserialize<List<PMProvider>>(list.text))
        {
            // usedTags holds the tags that the loaded sequences name, including the '&'
            // alternatives that RefreshConfig adds; an ads provider that no sequence names is
            // never created.
            bool used = AdSequenceReader.usedTags.Contains(def.tag) || Array.Exists(def.alternativeTag, t => AdSequenceReader.usedTags.Contains(t));
            if (def.type == PMProviderType.ads && !used) continue;
            // Type.GetType resolves a plain name only in the calling assembly and mscorlib, so
            // other classes need an assembly-qualified name.
            Type type = Type.GetType(def.className);
            if (type == null)
            {
                Debug.LogError("[PM] provider class " + def.className + " not found");
                continue;
            }
            // A provider that throws is logged and skipped, so the ones after it still start.
            try
            {
                Component provider = new GameObject(def.providerName).AddComponent(type);
                // Each key names a local parameter, and the values in the same order become the
                // provider's ids; a missing key gives "".
                StartProvider(provider, Array.ConvertAll(def.keys, GetLocalParameter));
                // When two definitions share a tag, the later one wins.
                providers[def.tag] = provider;
                foreach (string alternative in def.alternativeTag)
                    providers[alternative] = provider;
            }
            catch (Exception e)
            {
                Debug.LogError("[PM] provider " + def.providerName + " failed to start: " + e.Message);
            }
        }
    }

    private void StartProvider(Component provider, string[] ids)
    {
        // IProvider implementers take the ids. The three special classes take only the parent and
        // are kept in statics for the purchase, sign-in and dialog calls. Every provider then goes
        // through SubscribeAds.
        if (provider is IProvider)
            ((IProvider)provider).Initialize(transform, ids);
        else if (provider is AmazonIAPProvider)
        {
            store = (AmazonIAPProvider)provider;
            store.Initialize(transform);
            store.PurchaseSucesfullEvent += key =>
            {
                // A purchase that arrives while none was asked for is one the store restored.
                bool restored = !buying;
                buying = false;
                // Restored purchases are not sent to purchase tracking again.
                if (!restored) TrackPurchase(key);
                if (PurchaseInappSucesfullEvent != null) PurchaseInappSucesfullEvent(key, restored);
            };
            // A failure also clears buying, so the next success that was not asked for counts as
            // restored.
            store.PurchaseFailEvent += key => { buying = false; if (PurchaseInappFailEvent != null) PurchaseInappFailEvent(key); };
            store.RestoreInappsSuccessfullEvent += () => { if (RestoreInappsSuccessfullEvent != null) RestoreInappsSuccessfullEvent(); };
            store.RestoreInappsFailEvent += () => { if (RestoreInappsFailEvent != null) RestoreInappsFailEvent(); };
            store.InitInappsSuccessfullEvent += () => { if (InitInappsSuccessfullEvent != null) InitInappsSuccessfullEvent(); };
            store.InitInappsFailEvent += () => { if (InitInappsFailEvent != null) InitInappsFailEvent(); };
            store.DisableAllTouchesEvent += () => OnTouches(false);
            store.EnableAllTouchesEvent += () => OnTouches(true);
        }
        else if (provider is AndroidGameCenterProvider)
        {
            gameCenter = (AndroidGameCenterProvider)provider;
            gameCenter.Initialize(transform);
            gameCenter.LoginInGCSuccessfullEvent += () => { if (LoginInGCSuccessfullEvent != null) LoginInGCSuccessfullEvent(); };
            gameCenter.LoginInGCFailEvent += () => { if (LoginInGCFailEvent != null) LoginInGCFailEvent(); };
        }
        else if (provider is AndroidEtceteraProvider)
        {
            etcetera = (AndroidEtceteraProvider)provider;
            etcetera.Initialize(transform);
            etcetera.PopupButtonClickEvent += button => { if (PopupButtonClickEvent != null) PopupButtonClickEvent(button); };
            etcetera.PromptWithOneFieldFinishedEvent += text => { if (PromptWithOneFieldFinishedEvent != null) PromptWithOneFieldFinishedEvent(text); };
            etcetera.PromptCancelledEvent += () => { if (PromptCancelledEvent != null) PromptCancelledEvent(); };
        }
        SubscribeAds(provider);
    }

    /// <summary>
    /// Video and ad results are passed on only for the ad the manager is showing; load results
    /// ban and unban a tag for its kind (PMAdSemafor, limits PM_VIDEO_BAN_* and PM_INTER_BAN_*).
    /// </summary>
    private static void SubscribeAds(Component provider)
    {
        // Subscription is by interface, so one provider can serve several ad kinds and get all the
        // matching handlers.
        IVideoAds video = provider as IVideoAds;
        if (video != null)
        {
            // EndVideo returns false for a report from a provider that is not showing, and the
            // report is dropped; only a failure bans the tag, while a cancel or a success does
            // not.
            video.VideoWatchedWithSuccessEvent += amount => { if (EndVideo(provider, false) && VideoWatchedWithSuccessEvent != null) VideoWatchedWithSuccessEvent(amount); };
            video.FailWhileWathchingVideoEvent += () => { if (EndVideo(provider, true) && FailWhileWathchingVideoEvent != null) FailWhileWathchingVideoEvent(); };
            video.VideoWatchingCaneceledEvent += () => { if (EndVideo(provider, false) && VideoWatchingCancelledEvent != null) VideoWatchingCancelledEvent(); };
        }
        IAdsProvider ads = provider as IAdsProvider;
        if (ads != null)
        {
            // A closed more-games page ends the same way as a finished ad, which clears adTag.
            ads.EndOfAdEvent += () => EndAd(provider, false);
            ads.AdFailEvent += () => EndAd(provider, true);
            ads.EndOfMoreGamesEvent += () => EndAd(provider, false);
        }
        IBannerProvider banner = provider as IBannerProvider;
        if (banner != null)
            banner.BannerIsNotShownEvent += () => { if (bannerTag != null && providers[bannerTag] == provider) bannerTag = null; };
        IVideoTracking videoTracking = provider as IVideoTracking;
        if (videoTracking != null)
        {
            // The tag comes from the provider; a successful cache lifts a ban that an earlier
            // failure set.
            videoTracking.VideoCachedSuccessfulEvent += tag => videoSemafor.UnBanAd(tag);
            videoTracking.VideoCachedFailEvent += tag => videoSemafor.BanAd(tag);
        }
        IInterstitialTracking interTracking = provider as IInterstitialTracking;
        if (interTracking != null)
        {
            interTracking.InterstitialCachedSuccessfulEvent += tag => interSemafor.UnBanAd(tag);
            interTracking.InterstitialCachedFailEvent += tag => interSemafor.BanAd(tag);
        }
        ITouchesDisablingPossible touches = provider as ITouchesDisablingPossible;
        if (touches != null)
        {
            touches.TouchesDisableEvent += () => OnTouches(false);
            touches.TouchesEnableEvent += () => OnTouches(true);
        }
    }

    #endregion

    #region Parameters

    /// <summary>
    /// "" for a key the local settings lack: FastHash asks for any text and tells a setting by
    /// "!= string.Empty".
    /// </summary>
    public static string GetLocalParameter(string key)
    {
        string value;
        return localParams.TryGetValue(key, out value) ? value : string.Empty;
    }

    /// <summary>
    /// Remote config only: "" before it loads or for a missing key, which ParametersFromConfig
    /// reads as keep the default.
    /// </summary>
    public static string GetRemoteParameter(string key)
    {
        string value;
        return remoteParams.TryGetValue(key, out value) ? value : string.Empty;
    }

    /// <summary>
    /// Remote wins over local for the same key: with a local appId of a and a remote appId of b,
    /// GetParameter("appId") returns b.
    /// </summary>
    public static string GetParameter(string key)
    {
        string value;
        if (remoteParams.TryGetValue(key, out value) || localParams.TryGetValue(key, out value))
            return value;
        return string.Empty;
    }

    /// <summary>
    /// The first local key holding this value (a store or leaderboard id back to its key), or null.
    /// </summary>
    public static string GetLocalParameterKey(string value)
    {
        // When several keys hold the same value, the key returned follows the dictionary's
        // enumeration order.
        foreach (KeyValuePair<string, string> pair in localParams)
        {
            if (pair.Value == value) return pair.Key;
        }
        return null;
    }

    public static Dictionary<string, string> GetLocalParameters()
    {
        // A copy, so callers cannot change the live settings.
        return new Dictionary<string, string>(localParams);
    }

    /// <summary>
    /// Takes a whole new remote config: its ad sequences are read again (keys PM_VIDEO_SEQ and
    /// PM_INTER_SEQ, each optionally followed by "_" and a variant).
    /// </summary>
    public static void RefreshConfig(Dictionary<string, string> config)
    {
        // Copied, so later changes to the caller's dictionary do not reach the parameters.
        remoteParams = new Dictionary<string, string>(config);
        // All sequences are rebuilt, so a kind whose key has gone from the new config loses its
        // sequence.
        sequences.Clear();
        foreach (KeyValuePair<string, string> pair in remoteParams)
        {
            // Prefix test: PM_VIDEO_SEQ and PM_VIDEO_SEQ_menu both become video sequences; banner
            // is checked next, and interstitial is the fallback only for the PM_INTER_SEQ prefix.
            bool video = pair.Key.StartsWith("PM_" + VIDEO + "_SEQ");
            bool banner = pair.Key.StartsWith("PM_" + BANNER + "_SEQ");
            if (video || banner || pair.Key.StartsWith("PM_" + INTER + "_SEQ"))
            {
                AdSequenceReader reader = new AdSequenceReader();
                reader.LoadAdSequence(pair.Value, pair.Key, video ? PMSequenceType.video : banner ? PMSequenceType.banner : PMSequenceType.interstitial);
                sequences[pair.Key] = reader;
                // Alternatives go into usedTags, so StartProviders also starts an ads provider
                // that is named only as an '&' alternative.
                for (int i = 0; i < reader.Count; i++)
                    if (reader[i].Alternative != null) AdSequenceReader.usedTags.UnionWith(reader[i].Alternative);
            }
        }
        // A missing or malformed key gives an empty list.
        PM.MoreGames.PMMGAppList.mgAppList = ReadMoreGames(GetRemoteParameter("PM_MG_APPS"));
        PM.MoreGames.PMMGAppList.mgBannerList = ReadMoreGames(GetRemoteParameter("PM_MG_BANNERS"));
        LoadCrossPromoCampaign();
        // Listeners of the change event run only after the parameters, sequences and More Games
        // lists are all in place.
        OnConfigurationWasChanged();
    }

    /// <summary>
    /// The More Games window's games (PM_MG_APPS icons, PM_MG_BANNERS banners): a JSON list of objects
    /// with PMMGAppInfo's fields.
    /// </summary>
    private static List<PM.MoreGames.PMMGAppInfo> ReadMoreGames(string json)
    {
        var apps = new List<PM.MoreGames.PMMGAppInfo>();
        // Anything other than a JSON array gives an empty list, and entries that are not objects
        // are skipped.
        List<object> list = MiniJSON.Json.Deserialize(json) as List<object>;
        if (list == null) return apps;
        foreach (object entry in list)
        {
            Dictionary<string, object> app = entry as Dictionary<string, object>;
            if (app == null) continue;
            int priority;
            // A missing or non-numeric priority stays 0.
            int.TryParse(Field(app, "priority"), out priority);
            apps.Add(new PM.MoreGames.PMMGAppInfo { appId = Field(app, "appId"), priority = priority, name = Field(app, "name"),
                iconUrl = Field(app, "iconUrl"), bannerUrl = Field(app, "bannerUrl"), link = Field(app, "link") });
        }
        return apps;
    }

    /// <summary>
    /// Numbers and other values come back through ToString; a missing key or a JSON null gives
    /// null.
    /// </summary>
    private static string Field(Dictionary<string, object> values, string key)
    {
        object value;
        return values.TryGetValue(key, out value) && value != null ? value.ToString() : null;
    }

    /// <summary>
    /// A remote key holding ADS_CAMPAIGN gives the URL of a cross-promo campaign XML (as PMConfigEditorGUI
    /// shows it): "applications" (a JSON list in PMCrossPromoCampaign's entry layout), "domain" (put before the
    /// creatives' paths) and "tracker" (put before the links). The campaign feeds the interactive icons.
    /// </summary>
    private static void LoadCrossPromoCampaign()
    {
        // Only the first non-empty ADS_CAMPAIGN key in enumeration order is used, and the return
        // ends the loop once its download has started.
        foreach (KeyValuePair<string, string> pair in remoteParams)
        {
            if (!pair.Key.Contains("ADS_CAMPAIGN") || pair.Value == string.Empty) continue;
            string name = pair.Key;
            // One downloader component is reused, and assigning the callbacks instead of adding
            // them replaces those of an earlier download.
            PMXmlDownloader downloader = Instance.GetComponent<PMXmlDownloader>();
            if (downloader == null) downloader = Instance.gameObject.AddComponent<PMXmlDownloader>();
            downloader.XmlDownloadedEvent = (url, campaign) =>
            {
                string apps, domain, tracker;
                // A field the campaign lacks stays null.
                campaign.TryGetValue("applications", out apps);
                campaign.TryGetValue("domain", out domain);
                campaign.TryGetValue("tracker", out tracker);
                // The campaign becomes current only when its download succeeds, so a failed
                // download leaves the previous one in place.
                PMInteractiveIconsManager.Campaign = new PMCrossPromoCampaign(name, MiniJSON.Json.Deserialize(apps) as List<object>, domain, tracker);
                // A CrossPromoAdsManager is created under the manager only when none is found in
                // the scene.
                if (FindObjectOfType<CrossPromoAdsManager>() == null)
                    new GameObject("CrossPromoAdsManager").AddComponent<CrossPromoAdsManager>().transform.SetParent(Instance.transform);
                Debug.Log("[PM] cross-promo campaign " + name + " loaded from " + url);
            };
            downloader.XmlDownloadFailedEvent = (url, error) => Debug.LogWarning("[PM] cross-promo campaign not loaded from " + url + ": " + error);
            downloader.DownloadXml(pair.Value);
            return;
        }
    }

    #endregion

    #region Game state and device

    public static void SetGameState(PMGameState state)
    {
        gameState = state;
    }

    public static PMGameState GetGameState()
    {
        return gameState;
    }

    public static bool IsInReview()
    {
        // The app counts as in review until the manager is ready; after that, only a PM_IN_REVIEW
        // value that, upper-cased, equals PMPlistValues.TRUE turns review on.
        return !IsPluginManagerReady || GetRemoteParameter("PM_IN_REVIEW").ToUpper() == PMPlistValues.TRUE;
    }

    public static bool IsGoodDevice(bool logAnswer)
    {
        // SystemInfo.systemMemorySize is in megabytes, so a good device has at least 1 GB of
        // memory and two processor cores.
        bool good = SystemInfo.systemMemorySize >= 1024 && SystemInfo.processorCount >= 2;
        if (logAnswer) Debug.Log("[PM] good device: " + good);
        return good;
    }

    public static PMDeviceType GetDeviceType()
    {
        return PMNativeUtils.GetDeviceType();
    }

    public static Rect MakeRect(float xRatio, float yRatio, float widthRatio, float heightRatio)
    {
        // Ratios of the screen: on a 1920x1080 screen, MakeRect(.5f, 0, .5f, .1f) gives x 960, y
        // 0, width 960 and height 108.
        return new Rect(xRatio * Screen.width, yRatio * Screen.height, widthRatio * Screen.width, heightRatio * Screen.height);
    }

    public static void DisplayAppInStore(string appId)
    {
        // Without a store provider, the app's store page is opened as a plain URL instead.
        if (store != null) store.DisplayAppInStore(appId);
        else Application.OpenURL("market://details?id=" + appId);
    }

    public static bool AppIsInstalled(string appId)
    {
        return PMNativeUtils.HasAppInstalledById(appId);
    }

    /// <summary>
    /// Screen places (pixels, y from the bottom) where interactive icons stand.
    /// </summary>
    public static void RegisterInteractiveIconPlace(int x, int y, int size)
    {
        PMInteractiveIconsManager.RegisterIconPlace(x, y, size);
    }

    public static void UnregisterInteractiveIconPlace(int x, int y, int size)
    {
        PMInteractiveIconsManager.UnregisterIconPlace(x, y);
    }

    #endregion

    #region Ads

    /// <summary>
    /// No ad while all ads are blocked and no video while the game is in gameplay; interstitials
    /// also stay off for good once an in-app purchase removed them.
    /// </summary>
    private static bool AdsAllowed(bool video)
    {
        // A video needs any game state other than gameplay. Interstitials and banners both need
        // the after-purchase flag to be 0. For example, in main_menu with ads unblocked a video
        // passes, and after BlockAdsAfterBuyingInapp no interstitial or banner passes.
        return !allAdsBlocked && (video ? gameState != PMGameState.gameplay : PlayerPrefs.GetInt("PM_ADS_BLOCKED_AFTER_INAPP", 0) == 0);
    }

    private static AdSequenceReader Sequence(string kind, string variant)
    {
        AdSequenceReader reader;
        // The variant key is tried first, then the default: for "shop" that is PM_VIDEO_SEQ_shop,
        // else PM_VIDEO_SEQ. A null variant builds PM_VIDEO_SEQ_ and so falls to the default.
        if (sequences.TryGetValue("PM_" + kind + "_SEQ_" + variant, out reader) || sequences.TryGetValue("PM_" + kind + "_SEQ", out reader))
            return reader;
        return null;
    }

    private static T Provider<T>(string tag) where T : class
    {
        Component provider;
        // Unity's null test also catches a provider component that has been destroyed.
        if (!providers.TryGetValue(tag, out provider) || provider == null) return null;
        IProvider p = provider as IProvider;
        // A switched-off IProvider counts as absent, while a provider that does not implement
        // IProvider is always on.
        return p != null && !p.IsProviderEnable ? null : provider as T;
    }

    public static void BlockAllAds()
    {
        allAdsBlocked = true;
    }

    public static void UnlockAllAds()
    {
        allAdsBlocked = false;
    }

    public static void BlockAdsAfterBuyingInapp()
    {
        PlayerPrefs.SetInt("PM_ADS_BLOCKED_AFTER_INAPP", 1);
    }

    /// <summary>
    /// True when a provider of the variant's video sequence has a video now; those that must cache
    /// first and have none are asked to cache one.
    /// </summary>
    public static bool IsAnyVideoAdAvaileable(string variant)
    {
        AdSequenceReader reader = Sequence(VIDEO, variant);
        if (reader == null || !AdsAllowed(true)) return false;
        bool available = false;
        for (int i = 0; i < reader.Count; i++)
        {
            // Tags are taken without the '%' draw, and banned tags are not skipped here, unlike in
            // ShowVideoForCoin.
            foreach (string tag in Tags(reader[i], false))
            {
                IVideoAds video = Provider<IVideoAds>(tag);
                if (video == null || !video.IsVideoEnable) continue;
                // The loop goes on after a hit, so every after_cache provider that has no video is
                // still asked to cache one.
                if (video.IsVideoAvailable()) available = true;
                else if (video.Availability == PMVideoAvailability.after_cache) video.CacheVideo(variant);
            }
        }
        return available;
    }

    /// <summary>
    /// Shows the first available video in the variant's sequence order; with none, and when asked
    /// to, the failure is reported at once so the game does not wait.
    /// </summary>
    public static void ShowVideoForCoin(string variant, bool failWhenNone)
    {
        AdSequenceReader reader = Sequence(VIDEO, variant);
        // A non-null videoTag means a video is still running, so a second request falls through to
        // the no-video path.
        if (reader != null && AdsAllowed(true) && videoTag == null)
        {
            // The reader is sorted first, and Count entries are then drawn from it with GetNextAd,
            // each offering its own tags.
            reader.SortByPriorities();
            for (int i = 0; i < reader.Count; i++)
            {
                Ad ad = reader.GetNextAd();
                foreach (string tag in Tags(ad, true))
                {
                    IVideoAds video = Provider<IVideoAds>(tag);
                    if (video == null || !video.IsVideoEnable || !video.IsVideoAvailable() || videoSemafor.IsAdBanned(tag)) continue;
                    // The tag is set before the provider is asked to show, so a report made during
                    // ShowVideoForCoin is still matched by EndVideo.
                    videoTag = tag;
                    videoVariant = variant;
                    Shown(ad, tag, PMActivityType.video);
                    video.ShowVideoForCoin(variant);
                    return;
                }
            }
        }
        if (PMLogger.DEBUG) PMLogger.Log("[PM] no video for " + variant);
        if (failWhenNone && FailWhileWathchingVideoEvent != null) FailWhileWathchingVideoEvent();
    }

    public static void CacheAdWithVariant(string variant)
    {
        AdSequenceReader reader = Sequence(INTER, variant);
        if (reader == null || !AdsAllowed(false)) return;
        for (int i = 0; i < reader.Count; i++)
        {
            foreach (string tag in Tags(reader[i], false))
            {
                ICachedInterstitial cached = Provider<ICachedInterstitial>(tag);
                // Only providers that implement ICachedInterstitial are asked, and a provider that
                // already holds one is left alone.
                if (cached != null && !cached.IsInterstitialCached()) cached.CacheInterstitial(variant);
            }
        }
    }

    public static void ShowCachedAdWithVariant(string variant)
    {
        AdSequenceReader reader = Sequence(INTER, variant);
        if (reader == null || !AdsAllowed(false) || adTag != null) return;
        reader.SortByPriorities();
        for (int i = 0; i < reader.Count; i++)
        {
            Ad ad = reader.GetNextAd();
            foreach (string tag in Tags(ad, true))
            {
                IAdsProvider ads = Provider<IAdsProvider>(tag);
                ICachedInterstitial cached = ads as ICachedInterstitial;
                // An AlwaysMoreGames entry ('$') needs no cached interstitial, and a provider
                // without ICachedInterstitial counts as ready.
                if (ads == null || (!ad.AlwaysMoreGames && cached != null && !cached.IsInterstitialCached()) || interSemafor.IsAdBanned(tag)) continue;
                // Set before Show, so an end or fail event raised during Show is matched by EndAd.
                adTag = tag;
                Shown(ad, tag, ad.AlwaysMoreGames ? PMActivityType.more_games : PMActivityType.interstitial);
                if (Show(ads, ad, variant, false)) return;
                // A show that returns false bans the tag and ends the activity at once, and the
                // loop then tries the next tag.
                EndAd((Component)ads, true);
            }
        }
    }

    /// <summary>
    /// Shows a banner at the position from the next provider of the variant's banner sequence
    /// (PM_BANNER_SEQ[_variant]) that shows one; one banner at a time.
    /// </summary>
    public static bool ShowBanner(string variant, BannerPosition position)
    {
        AdSequenceReader reader = Sequence(BANNER, variant);
        if (reader == null || !AdsAllowed(false) || bannerTag != null) return false;
        for (int i = 0; i < reader.Count; i++)
        {
            Ad ad = reader.GetNextAd();
            foreach (string tag in Tags(ad, true))
            {
                IBannerProvider banner = Provider<IBannerProvider>(tag);
                // The provider's own ShowBanner result decides; when it refuses, the next tag is
                // tried.
                if (banner == null || !banner.IsBannerEnable || !banner.ShowBanner(position)) continue;
                bannerTag = tag;
                // Banners are counted as shown on their sequence entry, but no activity is tracked
                // for them.
                ad.AdShowed();
                if (PMLogger.DEBUG) PMLogger.Log("[PM] shows banner of " + tag + " at " + position, PMLogLevel.NORMAL);
                return true;
            }
        }
        return false;
    }

    public static bool HideBanner()
    {
        // bannerTag is cleared even when its provider is gone or switched off, so a new banner can
        // be shown; the call then returns false.
        IBannerProvider banner = bannerTag == null ? null : Provider<IBannerProvider>(bannerTag);
        bannerTag = null;
        return banner != null && banner.HideBanner();
    }

    /// <summary>
    /// Opens the more-games page of the first provider of the variant's interstitial sequence
    /// that has one (Chartboost's more apps, Everbadge...); with none, the house More Games window.
    /// </summary>
    public static bool ShowMoreGames(string variant)
    {
        AdSequenceReader reader = Sequence(INTER, variant);
        // A null sequence skips the loop and opens the house window, but an interstitial in
        // progress stops the call with false.
        if (adTag != null) return false;
        for (int i = 0; reader != null && i < reader.Count; i++)
        {
            Ad ad = reader.GetNextAd();
            foreach (string tag in Tags(ad, true))
            {
                IAdsProvider ads = Provider<IAdsProvider>(tag);
                // Unlike ShowCachedAdWithVariant, this sets no adTag, tracks no activity and bans
                // no tag that refuses.
                if (ads == null || !Show(ads, ad, variant, true)) continue;
                if (PMLogger.DEBUG) PMLogger.Log("[PM] shows more games of " + tag, PMLogLevel.NORMAL);
                return true;
            }
        }
        // While the window is open the game takes no touches (nor its back key): its open and close switch them.
        PM.MoreGames.ValvitixMoreGamesWindowManager window = PM.MoreGames.ValvitixMoreGamesWindowManager.Instance;
        // Removing before adding keeps exactly one subscription of each handler, however often
        // this runs.
        window.MoreGamesOpened -= DisableTouchesforPMTesterGUI;
        window.MoreGamesOpened += DisableTouchesforPMTesterGUI;
        window.MoreGamesClosed -= EnableTouchesforPMTesterGUI;
        window.MoreGamesClosed += EnableTouchesforPMTesterGUI;
        window.ShowMoreGames();
        return true;
    }

    /// <summary>
    /// The tags a sequence entry offers, in order: its own, then its '&amp;' alternatives, each tried when the one
    /// before has nothing to show. When drawn for a show, an entry with a '%' percentage offers them at that chance.
    /// </summary>
    private static List<string> Tags(Ad ad, bool draw)
    {
        var tags = new List<string>();
        // With Percentage 0.3 the entry offers its tags only when Random.value is below 0.3, about
        // three times in ten; otherwise it offers none this time. A percentage of 0 always offers
        // them.
        if (draw && ad.Percentage > 0f && UnityEngine.Random.value >= ad.Percentage) return tags;
        tags.Add(ad.Name);
        if (ad.Alternative != null) tags.AddRange(ad.Alternative);
        return tags;
    }

    /// <summary>
    /// An entry's '@' location goes to a provider that takes locations; '$' shows more games instead of the ad.
    /// </summary>
    private static bool Show(IAdsProvider ads, Ad ad, string variant, bool moreGames)
    {
        // A location is used only when the entry has one and the provider implements
        // ILocationAdsProvider; otherwise the variant call is made.
        ILocationAdsProvider located = string.IsNullOrEmpty(ad.Location) ? null : ads as ILocationAdsProvider;
        if (moreGames || ad.AlwaysMoreGames)
            return located != null ? located.ShowMoreGamesWithLocation(ad.Location) : ads.ShowMoreGames(variant);
        return located != null ? located.ShowAdWithLocation(ad.Location) : ads.ShowAd(variant);
    }

    private static void Shown(Ad ad, string tag, PMActivityType type)
    {
        ad.AdShowed();
        PMActivityTracker.LastAdDisplayed = tag;
        activityId = PMActivityTracker.StartTrackPluginActivityAndGetId(type, tag);
        if (PMLogger.DEBUG) PMLogger.Log("[PM] shows " + type + " of " + tag + " for " + ad.Variant, PMLogLevel.NORMAL);
    }

    private static bool EndVideo(Component provider, bool failed)
    {
        // Reports from other providers, or reports when no video is running, are ignored and
        // return false.
        if (videoTag == null || !providers.ContainsKey(videoTag) || providers[videoTag] != provider) return false;
        if (failed) videoSemafor.BanAd(videoTag);
        videoTag = null;
        // The shown video is used up: one that must be cached first is asked for the next, a frame later, once the
        // provider has finished its report.
        IVideoAds video = (IVideoAds)provider;
        if (video.Availability == PMVideoAvailability.after_cache) Instance.StartCoroutine(CacheNextVideo(video, videoVariant));
        PMActivityTracker.StopTrackPluginActivity(activityId);
        return true;
    }

    private static System.Collections.IEnumerator CacheNextVideo(IVideoAds video, string variant)
    {
        yield return null;
        video.CacheVideo(variant);
    }

    private static void EndAd(Component provider, bool failed)
    {
        // Only the provider under adTag can end the ad in progress.
        if (adTag == null || !providers.ContainsKey(adTag) || providers[adTag] != provider) return;
        if (failed) interSemafor.BanAd(adTag);
        else interSemafor.UnBanAd(adTag);
        adTag = null;
        PMActivityTracker.StopTrackPluginActivity(activityId);
    }

    #endregion

    #region Purchases

    public static void InitInapps(string[] keys)
    {
        if (store != null) store.InitInapps(keys);
        else if (InitInappsFailEvent != null) InitInappsFailEvent();
    }

    public static string GetInappFormattedPrice(string key)
    {
        string symbol;
        // Gives "" when there is no store provider.
        return store != null ? store.GetInappPrice(key, true, out symbol) : string.Empty;
    }

    public static void BuyInapp(string key, string source, string itemName)
    {
        Debug.Log("[PM] buy " + key + " (" + itemName + ") from " + source);
        if (store == null)
        {
            if (PurchaseInappFailEvent != null) PurchaseInappFailEvent(key);
            return;
        }
        // Set before the call, so a success reported during BuyInapp still counts as new and not
        // restored.
        buying = true;
        store.BuyInapp(key);
    }

    /// <summary>
    /// A new purchase goes to AppsFlyer (and Facebook) with the store's price, "number currency".
    /// </summary>
    private static void TrackPurchase(string key)
    {
        // The added space makes sure a second part exists: "1.99 USD " splits into "1.99", "USD"
        // and "", and "0.99" alone gives an empty currency. A comma decimal such as "4,99" becomes
        // 4.99, and text that does not parse leaves the amount at 0.
        string[] price = (store.GetInappPriceWithoutSpecialCharacters(key) + " ").Split(' ');
        float amount;
        float.TryParse(price[0].Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out amount);
        // The store key is passed through the local settings before tracking; a key that is not
        // there sends "".
        AppsFlyerProvider.TrackPurchaseEvent(GetLocalParameter(key), amount, 1, price[1]);
    }

    public static void RestoreInapps()
    {
        if (store != null) store.RestoreInapps();
        else if (RestoreInappsFailEvent != null) RestoreInappsFailEvent();
    }

    #endregion

    #region Social

    public static void GameCenterLogIn()
    {
        // Without a sign-in provider, the login fails at once so the caller is not left waiting.
        if (gameCenter != null) gameCenter.LogIn();
        else if (LoginInGCFailEvent != null) LoginInGCFailEvent();
    }

    public static void GameCenterLogOut()
    {
        if (gameCenter != null) gameCenter.LogOut();
    }

    public static bool GameCenterIsSignedIn()
    {
        return gameCenter != null && gameCenter.IsSignedIn();
    }

    public static void ShowLeaderboard(string leaderboardKey, LeaderboardTimeScope timeScope)
    {
        if (gameCenter != null) gameCenter.ShowLeaderboard(leaderboardKey, timeScope);
    }

    public static void ReportScore(int score, string leaderboardKey)
    {
        if (gameCenter != null) gameCenter.ReportScore(score, leaderboardKey);
    }

    public static void ShowAchievements()
    {
        if (gameCenter != null) gameCenter.ShowAchievements();
    }

    public static bool IsAchievementReached(string achievementKey)
    {
        return gameCenter != null && gameCenter.IsAchievementReached(achievementKey);
    }

    public static void ReportAchievement(string achievementKey, float percent)
    {
        if (gameCenter != null) gameCenter.ReportAchievement(achievementKey, percent);
    }

    #endregion

    #region Popups, prompts and mail

    public static void ShowPopup(string title, string message, params string[] buttons)
    {
        if (etcetera != null) etcetera.ShowPopup(title, message, buttons);
        else Debug.LogWarning("[PM] no dialog provider for popup " + title);
    }

    public static void ShowPrompt(string title, string message, string placeholder, bool autocomplete)
    {
        // The placeholder becomes the single field; without a dialog provider the prompt counts as
        // cancelled at once.
        if (etcetera != null) etcetera.ShowPrompt(title, message, new string[] { placeholder }, autocomplete);
        else if (PromptCancelledEvent != null) PromptCancelledEvent();
    }

    public static void ShowMailComposer(string toAddress, string subject, string body, bool isHTML)
    {
        if (etcetera != null) etcetera.ShowMailComposer(toAddress, subject, body, isHTML);
    }

    public static void ShowMailComposerWithAttachment(string filePath, string mimeType, string fileName, string toAddress, string subject, string body, bool isHTML)
    {
        if (etcetera != null) etcetera.ShowMailComposerWithAttachment(filePath, mimeType, toAddress, subject, body, isHTML);
    }

    #endregion

    #region Notifications

    // No push service on this device: registration is only logged.
    public static void RegisterPush()
    {
        Debug.Log("[notification] push registration asked; no push service here");
    }

    /// <summary>
    /// Kept in PlayerPrefs as the device would keep them (LocalNotificationTemplate's serialized
    /// form, ';'-separated), titled with the app name.
    /// </summary>
    public static void ScheduleGameNotification(string message, DateTime date)
    {
        string stored = PlayerPrefs.GetString("PM_LOCAL_NOTIFICATIONS", string.Empty);
        // Ids count the stored entries: with two stored, the next one is #3, and after
        // ClearGameNotifications the count starts again at 1.
        int id = stored == string.Empty ? 1 : stored.Split(';').Length + 1;
        LocalNotificationTemplate notification = new LocalNotificationTemplate(id, GetLocalParameter("app_name"), message, date);
        PlayerPrefs.SetString("PM_LOCAL_NOTIFICATIONS", (stored == string.Empty ? string.Empty : stored + ";") + notification.SerializedString);
        Debug.Log("[notification] scheduled #" + id + " \"" + notification.title + ": " + message + "\" at " + date.ToString("yyyy-MM-dd HH:mm:ss"));
    }

    public static void ClearGameNotifications()
    {
        string stored = PlayerPrefs.GetString("PM_LOCAL_NOTIFICATIONS", string.Empty);
        // Only the stored list is removed; the logged number is how many entries it held.
        PlayerPrefs.DeleteKey("PM_LOCAL_NOTIFICATIONS");
        Debug.Log("[notification] cleared " + (stored == string.Empty ? 0 : stored.Split(';').Length));
    }

    #endregion
}
