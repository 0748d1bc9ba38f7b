// The platform side of the plugin manager (PluginManager derives from it): the config-changed and
// touches events, the remote config url with its test override, and the tester GUI's touches switch.
using UnityEngine;
using PM.Utils;

public class PlatformPluginManager : MonoBehaviour
{
    public static event AdAction ConfigurationWasChangedEvent;
    public static event AdAction EnableAllTouchesEvent;
    public static event AdAction DisableAllTouchesEvent;

    private static string xmlUrl;

    /// <summary>
    /// The url the remote config is loaded from: a url saved for the next start only (used once,
    /// then forgotten), else one saved for every start, else the local parameter "xmlUrl".
    /// </summary>
    public static string XmlUrl
    {
        get
        {
            if (xmlUrl == null)
            {
                xmlUrl = PlayerPrefs.GetString(PMPrefsKeys.PM_NEW_SINGLE_START_CNF_FOR_TEST, string.Empty);
                if (xmlUrl != string.Empty)
                {
                    PlayerPrefs.DeleteKey(PMPrefsKeys.PM_NEW_SINGLE_START_CNF_FOR_TEST);
                    PlayerPrefs.Save();
                }
                else
                {
                    xmlUrl = PlayerPrefs.GetString(PMPrefsKeys.PM_NEW_START_CNF_FOR_TEST, PluginManager.GetLocalParameter("xmlUrl"));
                }
            }
            return xmlUrl;
        }
    }

    public static void SetNewStartConfigForTest(bool once, string url)
    {
        PlayerPrefs.SetString(once ? PMPrefsKeys.PM_NEW_SINGLE_START_CNF_FOR_TEST : PMPrefsKeys.PM_NEW_START_CNF_FOR_TEST, url);
        PlayerPrefs.Save();
    }

    public static void CancelNewStartConfigForTest()
    {
        PlayerPrefs.DeleteKey(PMPrefsKeys.PM_NEW_SINGLE_START_CNF_FOR_TEST);
        PlayerPrefs.DeleteKey(PMPrefsKeys.PM_NEW_START_CNF_FOR_TEST);
        PlayerPrefs.Save();
    }

    public static void EnableTouchesforPMTesterGUI()
    {
        OnTouches(true);
    }

    public static void DisableTouchesforPMTesterGUI()
    {
        OnTouches(false);
    }

    protected static void OnTouches(bool enable)
    {
        AdAction handler = enable ? EnableAllTouchesEvent : DisableAllTouchesEvent;
        if (handler != null) handler();
    }

    protected static void OnConfigurationWasChanged()
    {
        if (ConfigurationWasChangedEvent != null) ConfigurationWasChangedEvent();
    }

    // A new start (a new PluginManager after the old one is gone) reads the url again.
    protected static void ForgetXmlUrl()
    {
        xmlUrl = null;
    }
}
