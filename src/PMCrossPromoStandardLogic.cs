// The standard cross-promo rules: the next app is the showable, not installed app of best (lowest) priority, least recently shown.
using System;
using System.Collections.Generic;
using PM.Utils;

public class PMCrossPromoStandardLogic : IPMCrossPromoLogic
{
    // Apps clicked since the game started (no repeat after a click); displays are counted by PMActivityTracker.
    private static readonly HashSet<string> clickedThisSession = new HashSet<string>();

    private readonly List<PMCrossPromoApplication> applications = new List<PMCrossPromoApplication>();

    public void AddApplication(PMCrossPromoApplication app)
    {
        if (app != null && !applications.Contains(app))
        {
            applications.Add(app);
        }
    }

    public void CrossPromoWasClicked(PMCrossPromoApplication app)
    {
        if (app == null)
        {
            return;
        }
        clickedThisSession.Add(app.appId);
        if (PMLogger.DEBUG)
        {
            PMLogger.Log("CrossPromo clicked: " + app.appId);
        }
    }

    /// <summary>
    /// Started, not clicked this session, and its frequency allows a display now.
    /// </summary>
    public bool CanShowApp(PMCrossPromoApplication app)
    {
        if (app == null || clickedThisSession.Contains(app.appId) || DateTime.Now < app.startTime)
        {
            return false;
        }

        TimeSpan sinceLastDisplay = DateTime.UtcNow - app.LastDisplayTime;
        switch (app.frequency)
        {
            case PMCrossPromoFrequention.once_per_session:
                // Not yet seen this session in any form (More Games included).
                return PMActivityTracker.CheckImpressionCount(app.appId, PMImpressionType.all) == 0;
            case PMCrossPromoFrequention.once_per_day:
                return sinceLastDisplay >= TimeSpan.FromDays(1);
            case PMCrossPromoFrequention.once_per_week:
                return sinceLastDisplay >= TimeSpan.FromDays(7);
            case PMCrossPromoFrequention.once_per_specified_time:
                // The specified time is in hours.
                return sinceLastDisplay >= TimeSpan.FromHours(app.specifiedFrequenctionTime);
            default:
                return true;
        }
    }

    public PMCrossPromoApplication GetNextApp()
    {
        return Pick(app => true, null, PMImpressionType.interactive_icon);
    }

    public PMCrossPromoApplication GetNextAppWithVideoAd()
    {
        return Pick(app => app.videoAds != null && app.videoAds.Count > 0, null, PMImpressionType.cross_promo_interstitial);
    }

    /// <summary>
    /// Banners rotate: lastApp is passed over while another app with a banner can be shown.
    /// </summary>
    public PMCrossPromoApplication GetNextAppWithBanner(PMCrossPromoApplication lastApp)
    {
        return Pick(app => app.banners != null && app.banners.Count > 0, lastApp, PMImpressionType.cross_promo_banner);
    }

    public PMCrossPromoApplication GetNextAppWithScreenAd()
    {
        return Pick(app => app.screenAds != null && app.screenAds.Count > 0, null, PMImpressionType.screen_ad);
    }

    /// <summary>
    /// The chosen app counts as displayed now (an impression of that kind, and its time is stored), so frequency
    /// rules apply to the next pick.
    /// Returns null when no app qualifies.
    /// </summary>
    private PMCrossPromoApplication Pick(Predicate<PMCrossPromoApplication> hasContent, PMCrossPromoApplication avoid, PMImpressionType kind)
    {
        PMCrossPromoApplication best = null;
        PMCrossPromoApplication avoided = null;
        foreach (PMCrossPromoApplication app in applications)
        {
            if (!hasContent(app) || !CanShowApp(app) || app.AppIsInstalled())
            {
                continue;
            }
            if (avoid != null && app.appId == avoid.appId)
            {
                avoided = app;
                continue;
            }
            if (best == null || app.Priority < best.Priority || (app.Priority == best.Priority && app.LastDisplayTime < best.LastDisplayTime))
            {
                best = app;
            }
        }

        if (best == null)
        {
            best = avoided;
        }
        if (best != null)
        {
            PMActivityTracker.TrackAppImpression(best.appId, kind);
            best.SaveLastDisplayTime(DateTime.UtcNow);
        }
        return best;
    }
}
