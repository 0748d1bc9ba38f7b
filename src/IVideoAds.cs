// A provider of rewarded videos (ShowVideoForCoin); Availability says whether a video must be cached first.
public interface IVideoAds
{
    PMVideoAvailability Availability { get; }
    bool IsVideoEnable { get; set; }
    event AdActionInt VideoWatchedWithSuccessEvent;
    event AdAction FailWhileWathchingVideoEvent;
    event AdAction VideoWatchingCaneceledEvent;
    bool IsVideoAvailable();
    void CacheVideo(string variant);
    void ShowVideoForCoin(string variant);
}
