// A provider whose interstitials are loaded ahead (CacheInterstitial) before ShowAd.
public interface ICachedInterstitial
{
    void CacheInterstitial(string variant);
    bool IsInterstitialCached();
}
