// The standard cross-promo rules: the next app is the showable, not installed app of best (lowest) priority, least recently shown.
using System;
using System.Collections.Generic;
using PM.Utils;

public class PMCrossPromoStandardLogic : IPMCrossPromoLogic
{
    // Apps shown or clicked since the game started (once_per_session, and no repeat after a click).
    private static readonly HashSet<string> shownThisSession = new HashSet<string>();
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
                return !shownThisSession.Contains(app.appId);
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
        return Pick(app => true, null);
    }

    public PMCrossPromoApplication GetNextAppWithVideoAd()
    {
        return Pick(app => app.videoAds != null && app.videoAds.Count > 0, null);
    }

    /// <summary>
    /// Banners rotate: lastApp is passed over while another app with a banner can be shown.
    /// </summary>
    public PMCrossPromoApplication GetNextAppWithBanner(PMCrossPromoApplication lastApp)
    {
        return Pick(app => app.banners != null && app.banners.Count > 0, lastApp);
    }

    public PMCrossPromoApplication GetNextAppWithScreenAd()
    {
        return Pick(app => app.screenAds != null && app.screenAds.Count > 0, null);
    }

    /// <summary>
    /// The chosen app counts as displayed now: its time is stored, so frequency rules apply to the next pick.
    /// Returns null when no app qualifies.
    /// </summary>
    private PMCrossPromoApplication Pick(Predicate<PMCrossPromoApplication> hasContent, PMCrossPromoApplication avoid)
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
            shownThisSession.Add(best.appId);
            best.SaveLastDisplayTime(DateTime.UtcNow);
        }
        return best;
    }
}
