/*
 * Forwards load and show requests with variant "NAP" to the provider given in Initialize; LoadAd
 * first enables mediation mode, so results go to the native binding.
 */
using UnityEngine;

public class NativeAdManager : MonoBehaviour
{
    private NativeAdProvider providerInstance;

    public void Initialize(NativeAdProvider providerInstance)
    {
        this.providerInstance = providerInstance;
    }

    public void LoadAd(string error)
    {
        providerInstance.SetMediationMode();
        providerInstance.CacheInterstitial("NAP");
    }

    public void ShowAd(string error)
    {
        providerInstance.ShowAd("NAP");
    }
}
