/*
 * Builds a cross-promotion campaign from a nested list configuration and hands the choice of which
 * app to show to a standard logic module. The constructor walks each app entry, picks the image
 * URL that best fits the current screen for each creative, and attaches banners, screen ads, other
 * creatives and video ads to the app. Only apps of type 0 are registered with the module. The
 * query methods forward to the module, and CanShowApp also rejects apps reported as installed. All
 * parsing sits in one try block, so an error stops the remaining entries but leaves earlier apps
 * registered and construction succeeding.
 */
using System.Collections.Generic;
using MelveTia;
using PM.Utils;
using UnityEngine;

public class PMCrossPromoCampaign
{
    public event AdAction<string> InterstitialFinnishedEvent;

    public event AdAction<string> InterstitialFailEvent;

    public event AdAction<string> InterstitialCacheFinnishedEvent;

    public event AdAction<string> InterstitialCacheFailEvent;

    /// <summary>
    /// Each event has a private raiser like this one that invokes it only when it has subscribers.
    /// </summary>
    private void OnInterstitialFinnished(string location)
    {
        if (InterstitialFinnishedEvent != null)
        {
            InterstitialFinnishedEvent(location);
        }
    }

    private void OnInterstitialFail(string location)
    {
        if (InterstitialFailEvent != null)
        {
            InterstitialFailEvent(location);
        }
    }

    private void OnInterstitialCacheFinnished(string location)
    {
        if (InterstitialCacheFinnishedEvent != null)
        {
            InterstitialCacheFinnishedEvent(location);
        }
    }

    private void OnInterstitialCacheFail(string location)
    {
        if (InterstitialCacheFailEvent != null)
        {
            InterstitialCacheFailEvent(location);
        }
    }

    private string name;
    public string Name
    {
        get { return name; }
    }

    /// <summary>
    /// The picking strategy is fixed to PMCrossPromoStandardLogic in the constructor, and every
    /// query below goes through it.
    /// </summary>
    private IPMCrossPromoLogic logicModule;

    public PMCrossPromoCampaign(string name, List<object> applicationsConfig, string domainName, string trackerDomain)
    {
        this.name = name;

        logicModule = new PMCrossPromoStandardLogic();

        ParseApplicationsConfig(applicationsConfig, domainName, trackerDomain);
    }

    public void CrossPromoWasClicked(PMCrossPromoApplication app)
    {
        logicModule.CrossPromoWasClicked(app);
    }

    public bool CanShowApp(PMCrossPromoApplication app)
    {
        // The installed check runs first, so the logic module is not consulted for installed apps.
        return !app.AppIsInstalled() && logicModule.CanShowApp(app);
    }

    public PMCrossPromoApplication GetNextCrossPromo()
    {
        return logicModule.GetNextApp();
    }

    public PMCrossPromoApplication GetNextCrossPromoWithVideo()
    {
        return logicModule.GetNextAppWithVideoAd();
    }

    public PMCrossPromoApplication GetNextCrossPromoWithBanner(PMCrossPromoApplication lastApp = null)
    {
        return logicModule.GetNextAppWithBanner(lastApp);
    }

    public PMCrossPromoApplication GetNextCrossPromoWithScreenAd()
    {
        return logicModule.GetNextAppWithScreenAd();
    }

    /// <summary>
    /// Each app entry is a list: id, creatives, type, priority, start time, frequency, then
    /// optional tracking suffix, link suffix, keywords and a dictionary holding video ads.
    /// </summary>
    private void ParseApplicationsConfig(List<object> applicationsConfig, string domainName, string trackerDomain)
    {
        try
        {
            if (PMLogger.DEBUG)
            {
                PMLogger.Log("applicationsConfig.Count=" + applicationsConfig.Count);
            }
            for (int i = 0; i != applicationsConfig.Count; i++)
            {
                List<object> appConfig = applicationsConfig[i] as List<object>;

                // Entries with fewer than six elements are skipped without logging.
                if (appConfig.Count >= 6)
                {
                    PMCrossPromoApplication app = new PMCrossPromoApplication();

                    app.appId = appConfig[0].ToString();
                    app.RefreshLastDisplayTime();

                    #region Creatives

                    app.creatives = ParseApplicationCreatives(app,
                                                                appConfig[1] as List<object>,
                                                                domainName);

                    #endregion
                    #region Videos

                    // Starts empty so an app with no video section still has a list.
                    app.videoAds = new List<PMCrossPromoVideoData>();


                    #endregion

                    string appTypeString = appConfig[2].ToString();
                    // A type that cannot be parsed counts as 0 and is treated like a registered
                    // app.
                    if (!int.TryParse(appTypeString, out app.type))
                    {
                        app.type = 0;
                    }

                    if (app.type == 0)
                    {
                        int priority = 0;
                        string priorityString = appConfig[3].ToString();
                        // An unparsable priority becomes 0.
                        if (!int.TryParse(priorityString, out priority))
                        {
                            app.Priority = 0;
                        }
                        else
                        {
                            app.Priority = priority;
                        }

                        // An unparsable start time falls back to the current local time.
                        if (!System.DateTime.TryParse(appConfig[4].ToString(), out app.startTime))
                        {
                            app.startTime = System.DateTime.Now;
                        }

                        int frecuention = 1;
                        string frecuentionString = appConfig[5].ToString();
                        // An unparsable frequency counts as 1.
                        if (!int.TryParse(frecuentionString, out frecuention))
                        {
                            frecuention = 1;
                        }
                        // Values 1 to 3 map straight onto the enum. A negative value such as -24
                        // means once per specified time with a period of 24. Zero or anything
                        // above 3 means every time.
                        if (frecuention >= 1 && frecuention <= 3)
                        {
                            app.frequency = (PMCrossPromoFrequention)frecuention;
                        }
                        else if (frecuention < 0)
                        {
                            app.frequency = PMCrossPromoFrequention.once_per_specified_time;
                            app.specifiedFrequenctionTime = frecuention * -1;
                        }
                        else
                        {
                            app.frequency = PMCrossPromoFrequention.everytime;
                        }

                        // Both optional links are built by prefixing the tracker domain. A missing
                        // tracking suffix gives an empty string, while a missing or null link
                        // gives null.
                        if (appConfig.Count > 6)
                        {
                            app.trackingLink = trackerDomain + appConfig[6].ToString();
                        }
                        else
                        {
                            app.trackingLink = string.Empty;
                        }
                        if (appConfig.Count > 7 && appConfig[7] != null)
                        {
                            app.link = trackerDomain + appConfig[7].ToString();
                        }
                        else
                        {
                            app.link = null;
                        }
                        if (appConfig.Count > 8 && appConfig[8] != null)
                        {
                            // Empty pieces are dropped and the rest are trimmed, so "a, b,,a"
                            // yields the set {a, b}.
                            string[] keywords = StringExtensions.SplitWithoutEmpty(appConfig[8].ToString(), ',');
                            app.keywords = new HashSet<string>();
                            for (int j = 0; j != keywords.Length; j++)
                            {
                                if (!app.keywords.Contains(keywords[j].Trim()))
                                {
                                    app.keywords.Add(keywords[j].Trim());
                                }
                            }
                        }
                        //VideoAds
                        if (appConfig.Count > 9)
                        {
                            Dictionary<string, object> auxConfig = (Dictionary<string, object>)appConfig[9];
                            Dictionary<string, object> auxConfig2 = null;
                            List<object> auxConfigFinal = null;
                            // Only the value under the key "videoAds" is used; other keys in this
                            // dictionary are ignored.
                            foreach (KeyValuePair<string, object> kvp in auxConfig)
                            {
                                if (kvp.Key == "videoAds")
                                {
                                    auxConfig2 = ((Dictionary<string, object>)kvp.Value);
                                }
                            }

                            if (auxConfig2 != null)
                            {
                                // Each entry overwrites auxConfigFinal, so the list under the last
                                // key of the videoAds dictionary is the one parsed.
                                foreach (KeyValuePair<string, object> kvp in auxConfig2)
                                {
                                    auxConfigFinal = (List<object>)kvp.Value;
                                }
                            }

                            if (auxConfigFinal != null)
                            {
                                for (int i2 = 0; i2 < auxConfigFinal.Count; i2++)
                                {
                                    PMCrossPromoVideoData auxPMCVD = new PMCrossPromoVideoData();
                                    Dictionary<string, object> auxConfigFinalDic = (Dictionary<string, object>)auxConfigFinal[i2];

                                    foreach (KeyValuePair<string, object> kvp in auxConfigFinalDic)
                                    {
                                        if (kvp.Key == "chance")
                                        {
                                            // Chance is given in percent, so 25 becomes 0.25.
                                            auxPMCVD.chance = (float.Parse(kvp.Value.ToString())) / 100;
                                        }
                                        if (kvp.Key == "videoURL")
                                        {
                                            auxPMCVD.videoURL = kvp.Value.ToString();
                                        }
                                        if (kvp.Key == "videoDuration")
                                        {
                                            auxPMCVD.videoDuration = int.Parse(kvp.Value.ToString());
                                        }
                                        if (kvp.Key == "videoExitTime")
                                        {
                                            auxPMCVD.videoExitTime = 5;
                                        }
                                    }


                                    app.videoAds.Add(auxPMCVD);

                                }
                            }


                        }
                        //end VideoAds


                        logicModule.AddApplication(app);
                    }
                }
            }
        }
        catch (System.Exception ex)
        {
            if (PMLogger.DEBUG)
            {
                PMLogger.Log("Exception while parsing campaign: " + ex.Message);
            }
        }
    }

    /// <summary>
    /// Each creative entry is a list: chance in percent, a list of images, and a type. Screen ads
    /// add x, y and height percentages and an alignment index. Banners and screen ads are stored on
    /// the app, and every other type goes into the returned list.
    /// </summary>
    private List<PMCrossPromoCreative> ParseApplicationCreatives(PMCrossPromoApplication app, List<object> linksConfig, string domainName)
    {
        float chance = 0;
        // Screen aspect as height over width, for example 1920 / 1080 ≈ 1.78 in portrait.
        // ParseCreative matches image ratios against it.
        float ratio = (float)Screen.height / Screen.width;
        List<PMCrossPromoCreative> creatives = new List<PMCrossPromoCreative>();
        app.banners = new List<PMCrossPromoCreative>();
        app.screenAds = new List<PMCrossPromoScreenAd>();

        for (int i = 0; i != linksConfig.Count; i++)
        {
            if (!float.TryParse((linksConfig[i] as List<object>)[0].ToString(), out chance))
            {
                // A chance that cannot be parsed defaults to 100 percent, which becomes 1.0 after
                // the division.
                chance = 100;
            }
            chance = chance / 100;
            var images = (linksConfig[i] as List<object>)[1] as List<object>;
            int type = -1;
            if (!int.TryParse((linksConfig[i] as List<object>)[2].ToString(), out type))
            {
                type = -1;
            }
            if (type == (int)PMCrossPromoCreativeType.banner)
            {
                var creative = ParseBanner(app, (PMCrossPromoCreativeType)type, chance, images, domainName);
                if (creative != null)
                {
                    // Ids are the one-based position in the configuration list, so an entry that
                    // is skipped or finds no image leaves a gap in the numbering.
                    creative.Id = (i + 1).ToString();
                    creative.Id = (i + 1).ToString();
                    app.banners.Add(creative);
                }
            }
            else if (type == (int)PMCrossPromoCreativeType.screenAd)
            {
                Vector2 position;
                // The position and height come in percent, so 50 becomes 0.5 of the screen.
                position.x = (float.Parse((linksConfig[i] as List<object>)[3].ToString())) / 100;
                position.y = (float.Parse((linksConfig[i] as List<object>)[4].ToString())) / 100;
                float screenAdHeightPercentage = (float.Parse((linksConfig[i] as List<object>)[5].ToString())) / 100;
                PMCrossPromoCreativeAligment allignment = (PMCrossPromoCreativeAligment)int.Parse((linksConfig[i] as List<object>)[6].ToString());
                var creative = ParseScreenAd(app, (PMCrossPromoCreativeType)type, chance, images, domainName, position, screenAdHeightPercentage, allignment);
                creative = ParseScreenAd(app, (PMCrossPromoCreativeType)type, chance, images, domainName, position, screenAdHeightPercentage, allignment);

                creative = ParseScreenAd(app, (PMCrossPromoCreativeType)type, chance, images, domainName, position, screenAdHeightPercentage, allignment);
                if (creative != null)
                {
                    creative.Id = (i + 1).ToString();
                    app.screenAds.Add(creative);
                }
            }
            else
            {
                var creative = ParseCreative(app, (PMCrossPromoCreativeType)type, chance, images, domainName, ratio);
                if (creative != null)
                {
                    creative.Id = (i + 1).ToString();
                    creatives.Add(creative);
                }
            }
        }
        return creatives;

    }
    /// <summary>
    /// Each image entry holds ratio, width, height and a path appended to domainName. An image
    /// whose height equals the target height within 0.01 and fits the screen width is taken at
    /// once. Otherwise, the first image that still fits the width when scaled to that height is
    /// kept. The method returns null when nothing fits.
    /// </summary>
    private PMCrossPromoScreenAd ParseScreenAd(PMCrossPromoApplication app, PMCrossPromoCreativeType type, float chance, List<object> images, string domainName, Vector2 position, float screenAdHeightPercentage, PMCrossPromoCreativeAligment aligment)
    {
        string link = null;
        // Target height in pixels, for example 0.1 × 1920 = 192.
        float height = screenAdHeightPercentage * Screen.height;
        for (int i = 0; i != images.Count; i++)
        {
            float imageWidth = float.Parse((images[i] as List<object>)[1].ToString());
            float imageHeight = float.Parse((images[i] as List<object>)[2].ToString());

            if (Mathf.Abs(height - imageHeight) <= 0.01f)
            {
                if (Screen.width >= imageWidth)
                {
                    link = domainName + (images[i] as List<object>)[3];
                    break;
                }
            }
            else if (link == null)
            {
                // Scales the image to the target height while keeping its aspect, so 600x300 at
                // 192 high becomes 384 wide and fits a 1080-wide screen.
                float width = imageWidth * height / imageHeight;
                if (Screen.width >= width)
                {
                    link = domainName + (images[i] as List<object>)[3];
                }
            }
        }

        if (link != null)
        {
            return new PMCrossPromoScreenAd(app, chance, link, type, position, screenAdHeightPercentage, aligment);
        }
        else
        {
            return null;
        }


    }

    /// <summary>
    /// Looks for an image whose ratio matches a strip one tenth of the screen high, for example 192
    /// / 1080 ≈ 0.178. Until such a match appears, it keeps the image with the closest ratio. After
    /// a match, only another matching image that is closer to the screen width replaces it. The
    /// method returns null only when the image list is empty.
    /// </summary>
    private PMCrossPromoCreative ParseBanner(PMCrossPromoApplication app, PMCrossPromoCreativeType type, float chance, List<object> images, string domainName)
    {
        string link = null;
        float nearestRatio = -1;
        int maxWidth = -1;
        float ratio = (Screen.height * 0.1f) / Screen.width;
        for (int i = 0; i != images.Count; i++)
        {
            int imageWidth = int.Parse((images[i] as List<object>)[1].ToString());

            // nearestRatio equals the target only after an exact-ratio match, so this branch
            // handles the images that follow such a match.
            if (Mathf.Abs(ratio - nearestRatio) <= 0.01f)
            {
                if (Mathf.Abs(ratio - float.Parse((images[i] as List<object>)[0].ToString())) <= 0.01f && Mathf.Abs(Screen.width - imageWidth) < Mathf.Abs(Screen.width - maxWidth))
                {
                    nearestRatio = ratio;
                    maxWidth = imageWidth;
                    link = domainName + (images[i] as List<object>)[3];
                }
            }
            else
            {
                float imageRatio = float.Parse((images[i] as List<object>)[0].ToString());
                if (Mathf.Abs(ratio - imageRatio) <= 0.01f)
                {
                    link = domainName + (images[i] as List<object>)[3];
                    nearestRatio = ratio;
                    maxWidth = imageWidth;
                    continue;
                }
                else
                {
                    // nearestRatio starts at -1, so for positive ratios the first image always
                    // beats it and becomes the fallback.
                    if (Mathf.Abs(ratio - imageRatio) < Mathf.Abs(ratio - nearestRatio))
                    {
                        nearestRatio = imageRatio;
                        maxWidth = imageWidth;
                        link = domainName + (images[i] as List<object>)[3];
                    }
                }
            }
        }

        if (link != null)
        {
            return new PMCrossPromoCreative(app, chance, link, type);
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Fullscreen and rect creatives each have their own matcher, and any other type yields null.
    /// </summary>
    private PMCrossPromoCreative ParseCreative(PMCrossPromoApplication app, PMCrossPromoCreativeType type, float chance, List<object> images, string domainName, float ratio)
    {
        if (type == PMCrossPromoCreativeType.fullscreen)
        {
            return ParseCreativeType1(app, type, chance, images, domainName, ratio);
        }
        else if (type == PMCrossPromoCreativeType.rect)
        {
            return ParseCreativeType2(app, type, chance, images, domainName, ratio);
        }
        return null;
    }
    
    private PMCrossPromoCreative ParseCreativeType(PMCrossPromoApplication app, PMCrossPromoCreativeType type, float chance, List<object> images, string domainName, float ratio)
    {
        if (type == PMCrossPromoCreativeType.fullscreen)
        {
            return ParseCreativeType1(app, type, chance, images, domainName, ratio);
        }
        else if (type == PMCrossPromoCreativeType.rect)
        {
            return ParseCreativeType2(app, type, chance, images, domainName, ratio);
        }
        return null;
    }


    /// <summary>
    /// An image whose pixel size equals the screen is returned immediately. Otherwise the last
    /// image whose ratio is within 0.01 of the screen ratio is used, or null if none is.
    /// </summary>
    private PMCrossPromoCreative ParseCreativeType1(PMCrossPromoApplication app, PMCrossPromoCreativeType type, float chance, List<object> images, string domainName, float ratio)
    {
        string link = null;

        for (int i = 0; i != images.Count; i++)
        {
            if (Screen.width == int.Parse((images[i] as List<object>)[1].ToString()) && Screen.height == int.Parse((images[i] as List<object>)[2].ToString()))
            {
                return new PMCrossPromoCreative(app, chance, domainName + (images[i] as List<object>)[3], type);
            }
            else if (Mathf.Abs(ratio - float.Parse((images[i] as List<object>)[0].ToString())) <= 0.01f)
            {
                link = domainName + (images[i] as List<object>)[3];
            }
        }

        if (link != null)
        {
            return new PMCrossPromoCreative(app, chance, link, type);
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Works like ParseBanner but against the full screen ratio. Fallback candidates must also have
    /// the same orientation as the screen.
    /// </summary>
    private PMCrossPromoCreative ParseCreativeType2(PMCrossPromoApplication app, PMCrossPromoCreativeType type, float chance, List<object> images, string domainName, float ratio)
    {
        string link = null;

        float nearestRatio = -1;
        int maxWidth = -1;
        for (int i = 0; i != images.Count; i++)
        {
            int imageWidth = int.Parse((images[i] as List<object>)[1].ToString());

            if (Mathf.Abs(ratio - nearestRatio) <= 0.01f)
            {
                if (Mathf.Abs(ratio - float.Parse((images[i] as List<object>)[0].ToString())) <= 0.01f && Mathf.Abs(Screen.width - imageWidth) < Mathf.Abs(Screen.width - maxWidth))
                {
                    nearestRatio = ratio;
                    maxWidth = imageWidth;
                    link = domainName + (images[i] as List<object>)[3];
                }
            }
            else
            {
                float imageRatio = float.Parse((images[i] as List<object>)[0].ToString());
                if (Mathf.Abs(ratio - imageRatio) <= 0.01f)
                {
                    link = domainName + (images[i] as List<object>)[3];
                    nearestRatio = ratio;
                    maxWidth = imageWidth;
                    continue;
                }
                else
                {
                    // Both ratios must be on the same side of 1, so on a 1.78 portrait screen an
                    // image with ratio 0.56 is never chosen as a fallback.
                    if ((ratio >= 1 && imageRatio >= 1) || (ratio <= 1 && imageRatio <= 1))
                    {
                        if (Mathf.Abs(ratio - imageRatio) < Mathf.Abs(ratio - nearestRatio))
                        {
                            nearestRatio = imageRatio;
                            maxWidth = imageWidth;
                            link = domainName + (images[i] as List<object>)[3];
                        }
                    }
                }
            }
        }

        if (link != null)
        {
            return new PMCrossPromoCreative(app, chance, link, type);
        }
        else
        {
            return null;
        }
    }
}
