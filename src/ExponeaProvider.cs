using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// Exponea analytics under the plugin manager. The Exponea SDK is not part of this build, so each
/// event, identification and customer update is logged as one line
/// "[analytics] exponea &lt;event&gt; key=value ...". Sessions are counted in PlayerPrefs, one per
/// app start.
/// </summary>
public class ExponeaProvider : MonoBehaviour, IProvider
{
    public static ExponeaProvider instance;

    private const string sessionNumberKey = "EXPONEA_SESSION_NUMBER";
    private static int sessionNumber = -1;

    private bool isProviderEnable = true;
    public bool IsProviderEnable
    {
        get { return isProviderEnable; }
        set { isProviderEnable = value; }
    }

    public event AdAction FalseBackFromBackgroundEvent;

    /// <summary>
    /// ids[0], when given, is the Exponea project token.
    /// </summary>
    public void Initialize(Transform parent, string[] ids)
    {
        if (parent != null)
        {
            transform.parent = parent;
        }
        instance = this;
        StartSession();
        Log("initialize", new Dictionary<string, object> { { "project", ids != null && ids.Length > 0 ? ids[0] : string.Empty } });
    }

    public static void TrackEvent(string eventName)
    {
        TrackEvent(eventName, null);
    }

    public static void TrackEvent(string eventName, Dictionary<string, object> properties)
    {
        StartSession();
        Log(eventName, properties);
    }

    public static void Identify(string playerIdentity)
    {
        Log("identify", new Dictionary<string, object> { { "registered", playerIdentity } });
    }

    /// <summary>
    /// The game pushes its state once it is known, which opens the session if nothing did before.
    /// </summary>
    public static void AnyParametersWasSet()
    {
        StartSession();
    }

    public static void UpdateExponeaParemeter(string paramKey, object paramValue)
    {
        Log("update_customer", new Dictionary<string, object> { { paramKey, paramValue } });
    }

    public static void UpdateExponeaParemeters(Dictionary<string, object> exponeaParameters)
    {
        Log("update_customer", exponeaParameters);
    }

    public static int GetSessionNumber()
    {
        StartSession();
        return sessionNumber;
    }

    /// <summary>
    /// The price the economy reports for an in-app, from the remote parameter
    /// "&lt;INAPP KEY&gt;_BASE_COST"; empty when the config has none.
    /// </summary>
    public string GetBaseCost(string inappKey)
    {
        return PluginManager.GetRemoteParameter(inappKey.ToUpper() + "_BASE_COST");
    }

    private static void StartSession()
    {
        if (sessionNumber >= 0)
        {
            return;
        }
        sessionNumber = PlayerPrefs.GetInt(sessionNumberKey, 0) + 1;
        PlayerPrefs.SetInt(sessionNumberKey, sessionNumber);
        PlayerPrefs.Save();
        Log("session_start", new Dictionary<string, object> { { "session_number", sessionNumber } });
    }

    private static void Log(string eventName, Dictionary<string, object> properties)
    {
        StringBuilder line = new StringBuilder("[analytics] exponea ").Append(eventName);
        if (properties != null)
        {
            foreach (KeyValuePair<string, object> pair in properties)
            {
                line.Append(' ').Append(pair.Key).Append('=').Append(Convert.ToString(pair.Value, CultureInfo.InvariantCulture));
            }
        }
        Debug.Log(line.ToString());
    }
}
