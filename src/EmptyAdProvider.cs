/*
 * Implements the ad, banner and cached-interstitial interfaces without any ad network, so callers
 * get immediate answers. ShowAd returns true and raises EndOfAdEvent at the end of the frame;
 * HideBanner clears the shown flag and raises BannerHideEvent the same way. ShowBanner only
 * records that a banner is shown, ShowMoreGames always declines, and interstitials always report
 * as cached with nothing to cache.
 */
using UnityEngine;
using System.Collections;

public class EmptyAdProvider : MonoBehaviour, IProvider, IAdsProvider, IBannerProvider, ICachedInterstitial
{
    #region IAdsProvider implementation

    #region events

    public event AdAction FalseBackFromBackgroundEvent;
    void OnFalseBackFromBackground()
    {
        if (FalseBackFromBackgroundEvent != null)
        {
            FalseBackFromBackgroundEvent();
        }
    }

    public event AdAction AdFailEvent;
    void OnAdFail()
    {
        if (AdFailEvent != null)
        {
            AdFailEvent();
        }
    }

    public event AdAction EndOfAdEvent;
    void OnEndOfAd()
    {
        if (EndOfAdEvent != null)
        {
            EndOfAdEvent();
        }
    }

    public event AdAction EndOfMoreGamesEvent;
    void OnEndOfMoreGames()
    {
        if (EndOfMoreGamesEvent != null)
        {
            EndOfMoreGamesEvent();
        }
    }

    public event AdAction BannerHideEvent;
    void OnBannerHide()
    {
        if (BannerHideEvent != null)
        {
            BannerHideEvent();
        }
    }

    public event AdAction BannerIsNotShownEvent;
    void OnBannerNotShown()
    {
        if (BannerIsNotShownEvent != null)
        {
            BannerIsNotShownEvent();
        }
    }

    public event AdActionString ClickOnBannerEvent;
    void OnClickOnBanner()
    {
        if (ClickOnBannerEvent != null)
        {
            // Listeners receive the fixed label Empty.
            ClickOnBannerEvent("Empty");
        }
    }

    #endregion

    public void Initialize(Transform parent, string[] ids)
    {
        if (parent != null)
        {
            transform.parent = parent;
        }
    }

    /// <summary>
    /// Passing a null parent leaves the object where it is in the hierarchy.
    /// </summary>
    public void Initialize(string[] ids)
    {
        Initialize(null, ids);
    }

    public bool ShowAd(string variant)
    {
        // Started by method name, so renaming WaitBeforeEndOfAd without updating this string would
        // stop the end-of-ad event.
        StartCoroutine("WaitBeforeEndOfAd");

        if (PM.Utils.PMLogger.DEBUG)
        {
            PM.Utils.PMLogger.Log("SHOW EMPTY AD HELL YEAH");
        }
        return true;
    }

    /// <summary>
    /// Waiting for the end of the frame means EndOfAdEvent reaches subscribers only after ShowAd
    /// has already returned true.
    /// </summary>
    IEnumerator WaitBeforeEndOfAd()
    {
        yield return new WaitForEndOfFrame();
        OnEndOfAd();
    }

    public bool ShowMoreGames(string variant)
    {
        return false;
    }
    #endregion

    #region IBannerProvider implementation

    private bool isBannerShowed = false;

    private bool isProviderEnable = true;
    private bool isBannerEnable = true;

    /// <summary>
    /// Both overloads ignore position and size and raise no event; they only set the flag read by
    /// IsBannerShowed.
    /// </summary>
    public bool ShowBanner(BannerPosition bannerPosition, Vector2 suggestedSize, bool showOnlyInSuggestedSize)
    {
        isBannerShowed = true;
        return true;
    }

    public bool ShowBanner(BannerPosition bannerPosition)
    {
        isBannerShowed = true;
        return true;
    }

    IEnumerator WaitBeforeEndOfBanner()
    {
        yield return new WaitForEndOfFrame();
        OnBannerHide();
    }


    public bool HideBanner()
    {
        // The flag changes now while BannerHideEvent arrives at the end of the frame, so
        // IsBannerShowed is already false when subscribers run.
        StartCoroutine(WaitBeforeEndOfBanner());
        isBannerShowed = false;
        return true;
    }

    public bool IsBannerShowed
    {
        get
        {
            return isBannerShowed;
        }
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

    public bool IsBannerEnable
    {
        get
        {
            return isBannerEnable;
        }
        set
        {
            isBannerEnable = value;
        }
    }
    #endregion

    public void CacheInterstitial(string variant)
    {
        // no cache
    }

    /// <summary>
    /// Reports a cached interstitial on every call, even though CacheInterstitial does nothing.
    /// </summary>
    public bool IsInterstitialCached()
    {
        return true;
    }
}
