/*
 * Presents a rate-this-app popup through the same interface as the ad providers. ShowAd finds or
 * creates the PMRTA popup, subscribes to its static fail and success events, shows it and raises
 * RTAWasOpenEvent. Whichever result arrives first removes both subscriptions and ends by raising
 * EndOfAdEvent. A success with more than three stars also opens the store page. The banner and
 * more-games calls do nothing and return false.
 */
using UnityEngine;

using System;
using System.Collections;
using PM.RateThisApp;

public class RTAProvider : MonoBehaviour, IProvider, IAdsProvider {
    #region Public Events
    public event AdAction FalseBackFromBackgroundEvent;
    public event AdAction AdFailEvent;
    public event AdAction EndOfAdEvent;
    public event AdAction EndOfMoreGamesEvent;
    public event AdAction RTAWasOpenEvent;
    #endregion Public Events

    #region Private Fields
    private PMRTA rta;

    private bool isProviderEnable = true;

    #endregion Private Fields

    #region Private Methods
    /// <summary>
    /// Each raiser checks for null first, because an event with no subscribers is null and invoking
    /// it would throw.
    /// </summary>
    private void OnFalseBackFromBackground() {
        if(FalseBackFromBackgroundEvent != null) { FalseBackFromBackgroundEvent(); }
    }

    private void OnAdFail() {
        if(AdFailEvent != null) { AdFailEvent(); }
    }

    private void OnEndOfAd() {
        if(EndOfAdEvent != null) { EndOfAdEvent(); }
    }
    private void OnEndOfMoreGames() {
        if (EndOfMoreGamesEvent != null) { EndOfMoreGamesEvent(); }
    }

    /// <summary>
    /// Both handlers are removed because the PMRTA events are static and ShowAd adds them again on
    /// every show. Left attached, a second show would run each handler twice.
    /// </summary>
    private void OnRateThisAppFail() {
        PMRTA.RateThisAppFailEvent -= OnRateThisAppFail;
        PMRTA.RateThisAppSuccessEvent -= OnRateThisAppSuccess;

        OnEndOfAd();
    }

    /// <summary>
    /// Any star count sets the pref to 1. Only 4 or 5 stars open the store. The remote value is
    /// upper-cased, so "true" or "True" selects the in-app store view; any other value opens the
    /// market URL built from the local appId.
    /// </summary>
    private void OnRateThisAppSuccess(int stars) {
        PMRTA.RateThisAppFailEvent -= OnRateThisAppFail;
        PMRTA.RateThisAppSuccessEvent -= OnRateThisAppSuccess;

        PlayerPrefs.SetInt("PM_CAN_SHOW_RATE_ME", 1);

        // Здесь нужно открывать стор
        if(stars > 3) {
            if(PluginManager.GetRemoteParameter("AFTER_RTA_DISPLAY_STORE_IN_VIEW").ToUpper() == "TRUE") {
                PluginManager.DisplayAppInStore(PluginManager.GetLocalParameter("appId"));
            }
            else {
                Application.OpenURL("market://details?id=" + PluginManager.GetLocalParameter("appId"));
            }
        }
        OnEndOfAd();
    }
    private IEnumerator WaitBeforeEndOfAd() {
        yield return new WaitForEndOfFrame();
        OnEndOfAd();
    }

    /// <summary>
    /// Resolves the popup lazily, trying the cached field first, then a scene search, then a prefab
    /// loaded from Resources and parented under this provider. Once the field is set, later calls
    /// do no lookups.
    /// </summary>
    private void GetRateThisApp() {
        if(rta == null) {
            rta = (PMRTA) FindObjectOfType(typeof(PMRTA));

            if(rta == null) {
                GameObject g = Instantiate(Resources.Load("PluginManager/RTA")) as GameObject;
                rta = g.GetComponent<PMRTA>();
                rta.transform.parent = transform;
            }
        }
    }
    #endregion Private Methods

    #region Public Methods

    
    /// <summary>
    /// The ids are ignored. A null parent leaves the current parent unchanged.
    /// </summary>
    public void Initialize(Transform parent, string[] ids) {
        if(parent != null) {
            transform.parent = parent;
        }
    }

    public void Initialize(string[] ids) {
        Initialize(null, ids);
    }

    /// <summary>
    /// Subscribing before ShowRTA means a result raised during that call still reaches the
    /// handlers. Returns true whatever happens.
    /// </summary>
    public bool ShowAd(string variant) {
        GetRateThisApp();

        rta.gameObject.SetActive(true);
        PMRTA.RateThisAppFailEvent += OnRateThisAppFail;
        PMRTA.RateThisAppSuccessEvent += OnRateThisAppSuccess;
        rta.ShowRTA();
        if(RTAWasOpenEvent != null) { RTAWasOpenEvent(); }

        return true;
    }

    public bool ShowMoreGames(string variant) {
        return false;
    }

    public bool ShowBanner(BannerPosition bannerPosition, Vector2 suggestedSize, bool showOnlyInSuggestedSize) {
        return false;
    }

    public bool ShowBanner(BannerPosition bannerPosition) {
        return false;
    }

    public bool HideBanner() {
        return false;
    }

    public bool IsAdShowed {
        get { return false; }
    }

    public bool IsProviderEnable {
        get {
            return isProviderEnable;
        }
        set {
            isProviderEnable = value;
        }
    }
    #endregion Public Methods
}
