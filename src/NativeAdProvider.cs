/*
 * Loads a native ad for one placement and displays it in a prefab layout chosen by screen shape.
 * CacheInterstitial creates a new NativeAd, and once its data arrives it downloads the cover and
 * icon images; when both finish, the ad counts as cached. ShowAd copies the ad into the layout and
 * disables touches, and closing destroys the images and re-enables touches. Each result goes
 * either to this provider's events or, after SetMediationMode, to NativeAdMediationBinding, and
 * the mode is cleared after a failure or the end of an ad.
 */
using UnityEngine;
using PM.Utils;
using AudienceNetwork;
using UnityEngine.UI;

public class NativeAdProvider : MonoBehaviour, IProvider, IAdsProvider, ICachedInterstitial, IInterstitialTracking, ITouchesDisablingPossible
{
    #region Stuf from prev. manager
    /// <summary>
    /// Layout controller taken from the instantiated prefab in Initialize; every load and show goes
    /// through it.
    /// </summary>
    private NativeAdVariantManager variantManager;

    /// <summary>
    /// True from a successful ShowAd until CloseAd.
    /// </summary>
    private bool isAdShow;

    #endregion

    #region Test from AudienceNetwork

    /// <summary>
    /// Replaced with a new instance on every CacheInterstitial call that starts a load.
    /// </summary>
    private NativeAd nativeAd;
    /// <summary>
    /// Set when both images have loaded; cleared on show and on close, so each loaded ad can be
    /// shown once.
    /// </summary>
    private bool addLoaded;

    private string placementId;

    /// <summary>
    /// Set only once ad data arrives and image downloads begin; cleared when they complete or the
    /// ad fails, and while set, CacheInterstitial does nothing.
    /// </summary>
    private bool loadingInProgress = false;

    #endregion

    #region Mediation

    /// <summary>
    /// Routes results to the native binding instead of the events; one-shot, cleared after a
    /// failure or the end of an ad.
    /// </summary>
    private bool mediationMode = false;

    #endregion

    private bool isProviderEnable = true;

    #region Provider's events

    public event AdAction FalseBackFromBackgroundEvent;

    public event AdAction AdFailEvent;

    public event AdAction EndOfAdEvent;

    public event AdAction EndOfMoreGamesEvent;

    public event AdActionDoubleString GetInterstitialRequestEvent;

    public event AdActionString InterstitialCachedSuccessfulEvent;

    public event AdActionString InterstitialCachedFailEvent;

    public event AdActionString InterstitialClickedEvent;

    public event AdActionString InterstitialDisplayEvent;

    #endregion

    #region Touches lock events

    public event AdAction TouchesEnableEvent;

    public event AdAction TouchesDisableEvent;

    #endregion

    public void Initialize(Transform parent, string[] ids)
    {
        if (PMLogger.DEBUG)
            PMLogger.Log("NAP INITIALIZATION START");

        // Only the first id is used, so ids needs at least one element.
        placementId = ids[0];

        #region Stuf from prev. manager

        // The prefab must carry a NativeAdVariantManager, which is fetched from it below.
        GameObject nativeAd = Instantiate(Resources.Load("PluginManager/NativeAd")) as GameObject;
        nativeAd.transform.parent = parent;
        transform.parent = parent;

        GameObject nativeAdManager = new GameObject("NativeAdManager");
        NativeAdManager managerInstance = nativeAdManager.AddComponent<NativeAdManager>();
        managerInstance.Initialize(this);
        nativeAdManager.transform.parent = parent;

        variantManager = nativeAd.GetComponent<NativeAdVariantManager>();
        // Both the close button and Escape end in CloseAd.
        variantManager.closeButtonPressedEvent += CloseAd;

        #endregion

        if (PMLogger.DEBUG)
            PMLogger.Log("NAP INITIALIZATION DONE");
    }

    public bool IsProviderEnable
    {
        get
        {
            return isProviderEnable;
        }
        set
        {
            isProviderEnable = value;
        }
    }

    public bool IsAdShowed
    {
        get
        {
            return isAdShow;
        }
    }

    public void CloseAd()
    {
        addLoaded = false;

        variantManager.Hide();

        // Sprites are destroyed and references cleared before UnloadUnusedAssets, so this provider
        // holds nothing that keeps them loaded.
        DestroyImmediate(nativeAd.CoverImage);
        DestroyImmediate(nativeAd.IconImage);

        if (variantManager.image != null && variantManager.icon != null)
        {
            DestroyImmediate(variantManager.image.sprite);
            DestroyImmediate(variantManager.icon.sprite);
        }

        // Cleared here and reassigned by variantManager.Initialize on the next CacheInterstitial.
        variantManager.image = null;
        variantManager.icon = null;

        nativeAd.Title = null;
        nativeAd.SocialContext = null;
        nativeAd.CallToAction = null;

        nativeAd.CoverImage = null;
        nativeAd.IconImage = null;

        isAdShow = false;

        Resources.UnloadUnusedAssets();

        // Reports the end of the ad and re-enables touches.
        OnEndOfAd();
    }

    public void CacheInterstitial(string variant)
    {
        if (!loadingInProgress)
        {
            if (PMLogger.DEBUG)
                PMLogger.Log("NAP LOADING START");

            #region Cache from fb network

            variantManager.Initialize();

            // Detaches the previous ad, so its late image completion cannot reach
            // ImagesLoadingComplete.
            if (nativeAd != null)
            {
                nativeAd.LoadingComplete -= ImagesLoadingComplete;
            }

            nativeAd = new NativeAd(placementId);
            nativeAd.LoadingComplete += ImagesLoadingComplete;
            // Load-time failure handler; ShowAd replaces it with one that reports through
            // OnAdFail.
            nativeAd.NativeAdDidFailWithError = delegate (string error)
            {
                loadingInProgress = false;
                if (!mediationMode)
                {
                    if (InterstitialCachedFailEvent != null)
                        InterstitialCachedFailEvent("NA");
                }
                else
                {
                    NativeAdMediationBinding.AdLoadFail();
                }
                mediationMode = false;
            };
            // The button comes from the variant chosen by Initialize above, so registration
            // follows it.
            nativeAd.RegisterGameObjectForImpression(gameObject, new Button[] { variantManager.button });

            // Both image downloads run as coroutines on this behaviour; ImagesLoadingComplete then
            // finishes the load.
            nativeAd.NativeAdDidLoad = delegate {
                StartCoroutine(nativeAd.LoadIconImage(nativeAd.IconImageURL));
                StartCoroutine(nativeAd.LoadCoverImage(nativeAd.CoverImageURL));
                loadingInProgress = true;
            };

            #endregion

            nativeAd.LoadAd();
        }
        else
        {
            if (PMLogger.DEBUG)
                PMLogger.Log("NAP LOADING ALREADY IN PROGRESS");
        }
    }

    private void ImagesLoadingComplete()
    {
        // Ignores completions that arrive when no load is under way.
        if (loadingInProgress)
        {
            addLoaded = true;
            loadingInProgress = false;

            if (PMLogger.DEBUG)
                PMLogger.Log("NAP LOADING SUCCES");

            if (!mediationMode)
            {
                if (InterstitialCachedSuccessfulEvent != null)
                    InterstitialCachedSuccessfulEvent("NA");
            }
            else
            {
                NativeAdMediationBinding.AdLoaded();
            }
        }
    }

    public bool IsInterstitialCached()
    {
        // Example: with addLoaded set and the cover present but no icon yet, this returns false.
        return addLoaded && nativeAd != null && nativeAd.CoverImage != null && nativeAd.IconImage != null;
    }

    public bool ShowAd(string variant)
    {
        if (PMLogger.DEBUG)
            PMLogger.Log("NAP SHOW START");

        // Returns false without touching the layout unless both images are present.
        if (!addLoaded || nativeAd.CoverImage == null || nativeAd.IconImage == null)
        {
            if (PMLogger.DEBUG)
                PMLogger.Log("NAP NOT LOADED");

            return false;
        }

        //Show custom ad manager
        {
            // Fills the controls of the variant chosen during CacheInterstitial.
            variantManager.title.text = nativeAd.Title;
            variantManager.socialContext.text = nativeAd.SocialContext;
            variantManager.callToAction.text = nativeAd.CallToAction;

            variantManager.image.sprite = nativeAd.CoverImage;
            variantManager.icon.sprite = nativeAd.IconImage;

            variantManager.Show();

            #region Show calls from fb network

            // Impression and click handlers are attached only at show time; the failure handler is
            // rebound here.
            nativeAd.NativeAdDidFailWithError = delegate (string error)
            {
                loadingInProgress = false;
                OnAdFail();
            };

            // Impressions are reported only outside mediation mode; the binding has no impression
            // call.
            nativeAd.NativeAdWillLogImpression = delegate ()
            {
                if (!mediationMode)
                {
                    if (InterstitialDisplayEvent != null)
                        InterstitialDisplayEvent("NativeAdInterstitial");
                }
            };

            nativeAd.NativeAdDidClick = delegate ()
            {
                if (!mediationMode)
                {
                    if (InterstitialClickedEvent != null)
                        InterstitialClickedEvent("NativeAdInterstitial");
                }
                else
                {
                    NativeAdMediationBinding.AdClicked();
                }
            };

            #endregion
        }

        {
            isAdShow = true;
            // Clearing addLoaded means a new CacheInterstitial is needed before the next show.
            addLoaded = false;

            // Touches stay disabled until OnEndOfAd raises TouchesEnableEvent.
            if (TouchesDisableEvent != null)
                TouchesDisableEvent();

            return true;
        }
    }

    public bool ShowMoreGames(string variant)
    {
        // More-games requests always fail on this provider.
        return false;
    }

    private void OnAdFail()
    {
        if (PMLogger.DEBUG)
            PMLogger.Log("NAP LOAD FAIL");

        // Outside mediation this raises AdFailEvent; in mediation it reports through the binding.
        // In both cases the mode is cleared afterwards.
        if (!mediationMode)
        {
            if (AdFailEvent != null)
                AdFailEvent();
        }
        else
        {
            NativeAdMediationBinding.AdLoadFail();
        }

        mediationMode = false;
    }

    private void OnEndOfAd()
    {
        // In mediation the dismissal goes to the binding instead of EndOfAdEvent.
        if (!mediationMode)
        {
            if (EndOfAdEvent != null)
                EndOfAdEvent();
        }
        else
        {
            NativeAdMediationBinding.AdDismiss();
            mediationMode = false;
        }

        mediationMode = false;

        if (TouchesEnableEvent != null)
            TouchesEnableEvent();
    }

    #region Mediation

    /// <summary>
    /// Applies only to the next load-and-show cycle, since failures and the end of an ad clear it.
    /// </summary>
    public void SetMediationMode()
    {
        mediationMode = true;
    }
    #endregion
}
