/*
 * Keeps per-app counts of impressions and of requests plus a list of open plugin activities, all
 * reached through static methods that route to a lazily created singleton component. Impressions
 * and requests sit in separate dictionaries keyed by app id but share PMAppImpression and
 * IncreaseAppImpression, so both are counted the same way. Starting an activity returns an id; a
 * later stop, by that id or by type and tag, removes the entry again.
 */
using UnityEngine;
using System.Collections.Generic;
using MelveTia;

public class PMActivityTracker : MonoBehaviour 
{
	/// <summary>
	/// Set by the Instance getter and again by Initialize; every static entry point reaches the
	/// tracker through Instance.
	/// </summary>
	private static PMActivityTracker instance;
	/// <summary>
	/// Initialize creates this list and both dictionaries, so it has to run before any tracking
	/// call.
	/// </summary>
	private List<PMActivity> activitiesQueue;
	private Dictionary<string, PMAppImpression> appsImpression;
    private Dictionary<string, PMAppImpression> appsRequest;
	public static string LastAdDisplayed = "NONE";
	// These values are for debug purposes
	private int iiImpressionCount;
	/// <summary>
	/// Together with iiImpressionCount, this counts how often interactive-icon and more-games-icon
	/// counts are read through the check methods, not how many were tracked.
	/// </summary>
	private int mgImpressionCount;

	private static PMActivityTracker Instance
	{
		get
		{
			// Unity's == treats a destroyed component as null, so a destroyed tracker is replaced
			// by a new one whose counts and activity list start empty.
			if (instance == null)
			{
				// The new GameObject is parented under PluginManager.Instance, so that instance
				// has to be reachable the first time the tracker is used.
				instance = new GameObject("PMActivityTracker", typeof(PMActivityTracker)) {
					transform = { parent = PluginManager.Instance.transform }
				}.GetComponent(typeof(PMActivityTracker)) as PMActivityTracker;
				instance.Initialize();
			}
			return instance;
		}
	}

	public static void TrackAppImpression(string appId, PMImpressionType impressionType)
	{
		if (PMActivityTracker.Instance != null)
		{
			PMActivityTracker.Instance.trackAppImpression(appId, impressionType);
		}
	}

    public static int CheckImpressionCount(string appId, PMImpressionType impressionType)
    {
        if (PMActivityTracker.Instance != null)
        {
            return PMActivityTracker.Instance.checkImpressionCount(appId, impressionType);
        }
        return 0;
    }

    public static void TrackAppRequest(string appId, PMImpressionType impressionType)
    {
        if (PMActivityTracker.Instance != null)
        {
            PMActivityTracker.Instance.trackAppRequest(appId, impressionType);
        }
    }

    public static int CheckRequestCount(string appId, PMImpressionType impressionType)
    {
        if (PMActivityTracker.Instance != null)
        {
            return PMActivityTracker.Instance.checkRequestCount(appId, impressionType);
        }
        return 0;
    }

	/// <summary>
	/// Returns the new activity's id, or 0 if no tracker exists; 0 is also the id of the first
	/// PMActivity ever created.
	/// </summary>
	public static int StartTrackPluginActivityAndGetId(PMActivityType activityType, string pluginTag)
	{
		if (PMActivityTracker.Instance != null)
		{
			return PMActivityTracker.Instance.startTrackPluginActivityAndGetId(activityType, pluginTag);
		}
		return 0;
	}

	public static void StopTrackPluginActivity(PMActivityType activityType, string pluginTag)
	{
		if (PMActivityTracker.Instance != null)
		{
			PMActivityTracker.Instance.stopTrackPluginActivity(activityType, pluginTag);
		}
	}

	public static void StopTrackPluginActivity(int activityId)
	{
		if (PMActivityTracker.Instance != null)
		{
			PMActivityTracker.Instance.stopTrackPluginActivity(activityId);
		}
	}

	#region tracker implementation
	private void Initialize()
	{
		PMActivityTracker.instance = this;
		this.activitiesQueue = new List<PMActivity>();
		this.appsImpression = new Dictionary<string, PMAppImpression>();
        this.appsRequest = new Dictionary<string, PMAppImpression>();
	}

	private void trackAppImpression(string appId, PMImpressionType impressionType)
	{
		// The first impression for an app id creates its counter entry; a null appId makes
		// ContainsKey throw ArgumentNullException.
		if (!this.appsImpression.ContainsKey(appId))
		{
			var newAppImpression = new PMAppImpression(appId);
			this.appsImpression.Add(appId, newAppImpression); 
		}

		IncreaseAppImpression(this.appsImpression[appId], impressionType);
	}

	private int checkImpressionCount(string appId, PMImpressionType impressionType)
	{
		// An unknown app id reports 0 for every type without adding an entry.
		if (!this.appsImpression.ContainsKey(appId)) 
		{
			return 0;
		}

		var app = this.appsImpression[appId];

		switch(impressionType)
		{
		case PMImpressionType.all:
			return app.all;
		case PMImpressionType.interactive_icon:
			iiImpressionCount++;
			return app.ii;
		case PMImpressionType.cross_promo_interstitial:
			return app.cpInter;
		case PMImpressionType.cross_promo_banner:
			return app.cpBanner;
		case PMImpressionType.more_games_icon:
			mgImpressionCount++;
			return app.mgIcon;
		case PMImpressionType.more_games_banner:
			return app.mgBanner;
		case PMImpressionType.screen_ad:
			return app.screenAd;
		}
		return 0;
	}	
	
	/// <summary>
	/// Every call raises all plus at most one specific counter, and PMImpressionType.all raises
	/// only all. Example: interactive_icon twice, then screen_ad once, gives all 3, ii 2 and
	/// screenAd 1.
	/// </summary>
	private void IncreaseAppImpression(PMAppImpression app, PMImpressionType impressionType) {
		app.all++;
		switch(impressionType)
		{
		case PMImpressionType.interactive_icon:
			app.ii++;
			break;
		case PMImpressionType.cross_promo_interstitial:
			app.cpInter++;
			break;
		case PMImpressionType.cross_promo_banner:
			app.cpBanner++;
			break;
		case PMImpressionType.more_games_icon:
			app.mgIcon++;
			break;
		case PMImpressionType.more_games_banner:
			app.mgBanner++;
			break;
		case PMImpressionType.screen_ad:
			app.screenAd++;
			break;
		}
	}

    /// <summary>
    /// Requests are counted exactly like impressions but in the separate appsRequest dictionary, so
    /// the two tallies never mix.
    /// </summary>
    private void trackAppRequest(string appId, PMImpressionType requestType)
    {
        if (!appsRequest.ContainsKey(appId))
        {
            var newAppImpression = new PMAppImpression(appId);
            appsRequest.Add(appId, newAppImpression);
        }

        IncreaseAppImpression(appsRequest[appId], requestType);
    }

    private int checkRequestCount(string appId, PMImpressionType requestType)
    {
        if (!appsRequest.ContainsKey(appId))
        {
            return 0;
        }

        var app = appsRequest[appId];

        switch (requestType)
        {
            case PMImpressionType.all:
                return app.all;
            case PMImpressionType.interactive_icon:
                iiImpressionCount++;
                return app.ii;
            case PMImpressionType.cross_promo_interstitial:
                return app.cpInter;
            case PMImpressionType.cross_promo_banner:
                return app.cpBanner;
            case PMImpressionType.more_games_icon:
                mgImpressionCount++;
                return app.mgIcon;
            case PMImpressionType.more_games_banner:
                return app.mgBanner;
            case PMImpressionType.screen_ad:
                return app.screenAd;
        }
        return 0;
    }

	private int startTrackPluginActivityAndGetId(PMActivityType activityType, string pluginTag)
	{
		// PMPluginActivity takes its id from the shared PMActivity counter when it is constructed,
		// before it joins the queue.
		PMActivity pluginActivity = new PMPluginActivity(activityType, pluginTag);
		this.activitiesQueue.Enqueue(pluginActivity);
		return pluginActivity.ActivityId;
	}
	
	private void stopTrackPluginActivity(PMActivityType activityType, string pluginTag)
	{
		// Scans from the front and removes only the first entry that is a PMPluginActivity with
		// both a matching type and a matching tag; later duplicates stay, and no match leaves the
		// list unchanged.
		for(int i = 0; i != this.activitiesQueue.Count; i++)
		{
			if (this.activitiesQueue[i] is PMPluginActivity && this.activitiesQueue[i].ActivityType == activityType) 
			{
				if ((this.activitiesQueue[i] as PMPluginActivity).PluginTag  == pluginTag)
				{
					this.activitiesQueue.RemoveAt(i);
					// Stopping right after RemoveAt keeps the loop from indexing past the
					// shortened list.
					break;
				}
			}
		}
	}
	
	private void stopTrackPluginActivity(int activityId)
	{
		for(int i = 0; i != this.activitiesQueue.Count; i++)
		{
			// An id not found in the list is ignored, and only the first matching entry is
			// removed.
			if (this.activitiesQueue[i].ActivityId == activityId)
			{
				this.activitiesQueue.RemoveAt(i);
				break;
			}
		}
	}
	#endregion
}
