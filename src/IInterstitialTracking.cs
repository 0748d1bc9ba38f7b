// Tracking events of an interstitial provider, each with its tag (and the variant for a request).
public interface IInterstitialTracking
{
    event AdActionString InterstitialCachedSuccessfulEvent;
    event AdActionString InterstitialCachedFailEvent;
    event AdActionString InterstitialClickedEvent;
    event AdActionString InterstitialDisplayEvent;
    event AdActionDoubleString GetInterstitialRequestEvent;
}
