// One app promoted by a cross-promo campaign: links, keywords, creatives, display rules and when it was last shown.
using System;
using System.Collections.Generic;
using System.Globalization;
using PM.Utils;
using UnityEngine;

public class PMCrossPromoApplication
{
    private const string LastDisplayTimeKeyPrefix = "PM_CP_LAST_DISPLAY_TIME_";

    public string appId;
    // Fields, not properties: the campaign parser passes them as out arguments.
    public int type;
    public DateTime startTime;

    public int Priority { get; set; }
    public PMCrossPromoFrequention frequency;
    public int specifiedFrequenctionTime;

    public string trackingLink;
    public string link;
    public HashSet<string> keywords;

    public List<PMCrossPromoCreative> creatives;
    public List<PMCrossPromoCreative> banners;
    public List<PMCrossPromoScreenAd> screenAds;
    public List<PMCrossPromoVideoData> videoAds;

    // DateTime.MinValue (UTC) when the app was never shown on this device.
    public DateTime LastDisplayTime { get; private set; }

    /// <summary>
    /// Reloads the last display time kept in PlayerPrefs for appId (as UTC ticks).
    /// </summary>
    public void RefreshLastDisplayTime()
    {
        LastDisplayTime = DateTime.MinValue;
        long ticks;
        string stored = PlayerPrefs.GetString(LastDisplayTimeKeyPrefix + appId, string.Empty);
        if (long.TryParse(stored, NumberStyles.Integer, CultureInfo.InvariantCulture, out ticks) && ticks > 0 && ticks <= DateTime.MaxValue.Ticks)
        {
            LastDisplayTime = new DateTime(ticks, DateTimeKind.Utc);
        }
    }

    public void SaveLastDisplayTime(DateTime utcTime)
    {
        LastDisplayTime = utcTime;
        PlayerPrefs.SetString(LastDisplayTimeKeyPrefix + appId, utcTime.Ticks.ToString(CultureInfo.InvariantCulture));
        PlayerPrefs.Save();
    }

    public bool AppIsInstalled()
    {
        return PluginManager.AppIsInstalled(appId);
    }
}
