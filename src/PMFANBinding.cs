using AudienceNetwork;
using UnityEngine;

/// <summary>
/// Audience Network rewarded video for FANProvider: one video at a time, whose callbacks go to the
/// FANProvider in the scene (VideoDidLoad, VideoDidFail, VideoWillLogImpression, VideoDidClick,
/// VideoDidComplete, VideoWillClose, VideoDidClose).
/// </summary>
public static class PMFANBinding
{
    private static RewardedVideoAd video;
    private static bool loaded;
    private static FANProvider provider;

    public static bool IsVideoReady()
    {
        return video != null && loaded;
    }

    /// <summary>
    /// Drops any earlier video and loads a new one for placementId.
    /// </summary>
    public static void CacheVideo(string placementId)
    {
        if (video != null)
        {
            video.Dispose();
        }
        loaded = false;
        provider = Object.FindObjectOfType<FANProvider>();
        RewardedVideoAd ad = new RewardedVideoAd(placementId);
        video = ad;
        if (provider != null)
        {
            ad.Register(provider.gameObject);
        }
        ad.RewardedVideoAdDidLoad = () => { if (video != ad) return; loaded = true; if (provider != null) provider.VideoDidLoad(); };
        ad.RewardedVideoAdDidFailWithError = error => { if (video != ad) return; loaded = false; if (provider != null) provider.VideoDidFail(); };
        ad.RewardedVideoAdWillLogImpression = () => { if (provider != null) provider.VideoWillLogImpression(); };
        ad.RewardedVideoAdDidClick = () => { if (provider != null) provider.VideoDidClick(); };
        ad.RewardedVideoAdComplete = () => { if (provider != null) provider.VideoDidComplete(); };
        ad.RewardedVideoAdWillClose = () => { if (provider != null) provider.VideoWillClose(); };
        ad.RewardedVideoAdDidClose = () => { if (provider != null) provider.VideoDidClose(); };
        ad.LoadAd();
    }

    /// <summary>
    /// Shows the loaded video once; a video has to be cached again before the next show.
    /// </summary>
    public static void ShowVideo()
    {
        if (!IsVideoReady())
        {
            return;
        }
        loaded = false;
        video.Show();
    }
}
