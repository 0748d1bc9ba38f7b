// Stand-in for the Vungle Unity SDK's Vungle class: init caches an ad on a later frame, a play shows it for a
// second, reports a completed view and caches the next ad.
using System;
using System.Collections.Generic;
using StandIns;

public class Vungle
{
    public static event Action onAdStartedEvent;
    public static event Action<AdFinishedEventArgs> onAdFinishedEvent;
    public static event Action<bool> adPlayableEvent;

    private static string appId;
    private static bool available;
    private static bool loading;

    public static void init(string androidAppId, string iosAppId, string winAppId)
    {
        appId = androidAppId;
        Cache();
    }

    public static bool isAdvertAvailable()
    {
        return available;
    }

    /// <summary>
    /// The options dictionary is ignored here, while the Vungle SDK reads play settings such as
    /// incentivized from it; here every play ends as a completed view.
    /// </summary>
    public static void playAdWithOptions(Dictionary<string, object> options)
    {
        if (!available)
            return;
        available = false;
        if (adPlayableEvent != null) adPlayableEvent(false);
        StandInRunner.ShowAd("vungle", "video", appId,
            () => { if (onAdStartedEvent != null) onAdStartedEvent(); },
            () =>
            {
                AdFinishedEventArgs args = new AdFinishedEventArgs
                {
                    IsCompletedView = true,
                    TimeWatched = StandInRunner.ShowSeconds,
                    TotalDuration = StandInRunner.ShowSeconds
                };
                if (onAdFinishedEvent != null) onAdFinishedEvent(args);
                Cache();
            });
    }

    private static void Cache()
    {
        if (loading || available)
            return;
        loading = true;
        StandInRunner.After(StandInRunner.LoadSeconds, () =>
        {
            loading = false;
            available = true;
            if (adPlayableEvent != null) adPlayableEvent(true);
        });
    }
}
