/*
 * Bridges a Unity game to native Android helpers through JNI objects and exposes their results as
 * plain C# calls and events. One component is reached through the lazily created Instance
 * property, and its Awake calls Initialize, which on Android fetches the native helper object that
 * most query methods call into. A separate pair of methods first preloads and then sends a native
 * data call, and they are linked by a shared enabled flag. Prompt and pop-up dialogs are shown on
 * the Android UI thread, and private handlers turn their outcomes into the public events declared
 * here.
 */
using System;
using System.Globalization;
using UnityEngine;
using PM.Utils;

/// <summary>
/// Handler shapes for the events below: no arguments, one string, or two strings.
/// </summary>
public delegate void AdAction();
public delegate void AdActionString(string eventString);
public delegate void AdActionDoubleString(string eventString, string eventString2);

public class AndroidUtilitiesManager : MonoBehaviour
{
    /// <summary>
    /// Native helper fetched by Initialize. It is assigned only when running on Android, so each
    /// method that calls through it assumes that platform and a prior Initialize.
    /// </summary>
    private AndroidJavaObject _plugin;
    public static AndroidUtilitiesManager _instance;
    /// <summary>
    /// Returns the cached component. Failing that, it finds one in the scene, and failing that, it
    /// creates a new game object holding it. Adding the component runs Awake and so Initialize, and
    /// the found or created object is kept across scene loads.
    /// </summary>
    public static AndroidUtilitiesManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<AndroidUtilitiesManager>();

                if (_instance == null)
                {
                    _instance = new GameObject("AndroidUtilitiesManager").AddComponent<AndroidUtilitiesManager>();
                }
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }
    /// <summary>
    /// Becomes true only after preLoadDataSeat returns without throwing. DataSeat does nothing
    /// while it is false.
    /// </summary>
    bool isSeatEnabled;
    /// <summary>
    /// Off Android this returns before any JNI access. On Android it also resets the data flag to
    /// false, so calling it again means InitDataSeat must run again before DataSeat sends anything.
    /// </summary>
    public void Initialize()
    {
        
        
        if (PMLogger.DEBUG)
        {

            Debug.Log("AndroidUtilitiesManager Initialize");
        }



        if (Application.platform != RuntimePlatform.Android)
        {
            return;
        }
        
        isSeatEnabled = false;

        AndroidJavaClass jc = new AndroidJavaClass("com.tes.aidemandroidnative.Utils");
        // Obtains the helper from a static factory method called with no arguments.
        this._plugin = jc.CallStatic<AndroidJavaObject>("instance", new object[0]);

        if (PMLogger.DEBUG)
        {
            _plugin.Call("DebugMode");
        }

    }
    
    /// <summary>
    /// Renames the object to its type name and keeps it across scene loads before initializing.
    /// </summary>
    void Awake()
    {
        
        
        gameObject.name = GetType().ToString();

        DontDestroyOnLoad(this);

        Initialize();
    }

    public String GetBundleIdentifier()
    {
        return _plugin.Call<String>("GetBundleIdentifier");

    }

    public String GetAppVersion()
    {
        return _plugin.Call<String>("GetAppVersion");
    }

    public String GetDeviceLanguage()
    {
        return _plugin.Call<String>("GetDeviceLanguage");
    }


    /// <summary>
    /// Queries the current activity's package manager. A missing package or a thrown JNI exception
    /// both leave launchIntent null, so the result is false instead of an error. This method does
    /// not use _plugin.
    /// </summary>
    public bool HasApp(string productName)
    {
        AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject ca = up.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject packageManager = ca.Call<AndroidJavaObject>("getPackageManager");
        AndroidJavaObject launchIntent = null;
        try
        {
            launchIntent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", productName);
        }
        catch (Exception e)
        {
            if (PMLogger.DEBUG)
            {
                PMLogger.Log("HasApp: " + productName + " not found.", this);
            }
        }

        return launchIntent != null;
    }

    /// <summary>
    /// Returns at once if the flag is already set, so repeated calls do not preload twice. Any
    /// exception is logged in debug mode and leaves the flag false.
    /// </summary>
    public void InitDataSeat()
    {
        if (isSeatEnabled)
        {
            return;
        }
        try
        {
            if (PMLogger.DEBUG)
            {
                PMLogger.Log("{PM} AndroidPluginManager Initialize DataSeat");
            }

            AndroidJavaClass classPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = classPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaClass clsCustomAPI = new AndroidJavaClass("com.valvitix.DataSeat");

            clsCustomAPI.CallStatic("preLoadDataSeat", activity);
            isSeatEnabled = true;
        }
        catch (Exception e)
        {
            if (PMLogger.DEBUG)
            {
                PMLogger.Log("Error with DataSeat Init " + e.ToString());
            }
            isSeatEnabled = false;
        }
    }

    /// <summary>
    /// Does anything only after a successful InitDataSeat. Failures are logged in debug mode and
    /// otherwise ignored, and the flag stays set.
    /// </summary>
    public void DataSeat()
    {
        if (!isSeatEnabled)
        {
            return;
        }
        try
        {
            if (PMLogger.DEBUG)
            {
                PMLogger.Log("{PM} AndroidPluginManager Send DataSeat");
            }

            AndroidJavaClass classPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = classPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaClass clsCustomAPI = new AndroidJavaClass("com.valvitix.DataSeat");

            clsCustomAPI.CallStatic("dataSeat", activity);
        }
        catch (Exception e)
        {
            if (PMLogger.DEBUG)
            {
                PMLogger.Log("Error with DataSeat Send" + e.ToString());
            }
        }
    }


    /// <summary>
    /// These queries reach static methods of the helper's Java class through the object obtained in
    /// Initialize.
    /// </summary>
    public bool IsKindleFire()
    {
        return _plugin.CallStatic<bool>("IsKindleFire");
    }

    public bool IsAndroidTV()
    {
        return _plugin.CallStatic<bool>("IsAndroidTV");
    }

    public bool IsFromAmazonStore()
    {
        return _plugin.CallStatic<bool>("IsFromAmazonStore");
    }

    public int GetSDKVersion()
    {
        return _plugin.CallStatic<int>("GetSDKVersion");
    }

    /// <summary>
    /// Keeps only the major and minor parts, then parses them with the invariant culture, so '.' is
    /// read as the decimal point whatever the device locale. For example, "4.4.2" becomes "4.4" and
    /// gives 4.4f, while "10" has no dot, stays "10" and gives 10f.
    /// </summary>
    public float GetOSVersion()
    {
        string osVersion = _plugin.CallStatic<string>("GetOSVersion");
        string[] splitted = osVersion.Split('.');
        string majorMinor = splitted.Length > 1 ? splitted[0] + "." + splitted[1] : splitted[0];
        Debug.Log(float.Parse(majorMinor, CultureInfo.InvariantCulture));
        return float.Parse(majorMinor, CultureInfo.InvariantCulture);

    }


    public string getISOCountry()
    {
        return null;

    }

    public string getISOLanguage()
    {
        return _plugin.CallStatic<string>("getISOLanguage");
    }

    public void OpenApp(string appID)
    {
        _plugin.CallStatic("OpenApp", appID);
    }
	
	public event AdAction FalseBackFromBackgroundEvent;
    /// <summary>
    /// Invokes the event only when it has subscribers, since invoking a null delegate would throw.
    /// ShowPrompt and ShowPopUp call this just before posting a dialog.
    /// </summary>
    private void OnFalseBackFromBackground()
    {
        if (FalseBackFromBackgroundEvent != null)
        {
            FalseBackFromBackgroundEvent();
        }
    }
    public event AdActionString PromptWithOneFieldFinishedEvent;
    public event AdActionDoubleString PromptWithTwoFieldFinishedEvent;
    public event AdAction PromptCancelledEvent;

    public event AdActionString PopUpFinishedEvent;
    public event AdAction PopUpCancelledEvent;

    /// <summary>
    /// Only one or two placeholders produce a dialog; any other length, including an empty array,
    /// does nothing and raises no event. With one placeholder the second field is passed as null,
    /// and the button labels are fixed to "OK" and "NO". The native call is wrapped in
    /// runOnUiThread so the dialog is created on the Android UI thread.
    /// </summary>
    public void ShowPrompt(string title, string msg, string[] placeholders)
    {
        AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject ca = up.GetStatic<AndroidJavaObject>("currentActivity");
        if (placeholders.Length == 1)
        {
            OnFalseBackFromBackground();
            ca.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                _plugin.CallStatic("ShowPrompt", title, msg, placeholders[0], null, "OK", "NO");
            }));
            
        }
        else if (placeholders.Length == 2)
        {
            OnFalseBackFromBackground();
            ca.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                _plugin.CallStatic("ShowPrompt", title, msg, placeholders[0], placeholders[1], "OK", "NO");
            }));
            
        }
    }
    /// <summary>
    /// Follows the same pattern as ShowPrompt. One or two button labels show a pop-up, with null
    /// passed for a missing second button, and other lengths do nothing.
    /// </summary>
    public void ShowPopUp(string title, string msg, string[] buttons)
    {
        AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject ca = up.GetStatic<AndroidJavaObject>("currentActivity");
        if (buttons.Length == 1)
        {
            OnFalseBackFromBackground();
            ca.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                _plugin.CallStatic("ShowPopup", title, msg, buttons[0], null);
            }));
        }
        else if (buttons.Length == 2)
        {
            OnFalseBackFromBackground();
            ca.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                _plugin.CallStatic("ShowPopup", title, msg, buttons[0], buttons[1]);
            }));
        }
    }

    /// <summary>
    /// Raises the one-field event for an unsplit payload and the two-field event otherwise. If the
    /// separator appears more than once, only the first two pieces reach subscribers.
    /// </summary>
    private void onPromptPositiveButtonPressed(string payload)
    {
        if (PMLogger.DEBUG)
        {
            Debug.Log("Prompt text: " + payload);
        }


        string[] separator = { "ValvitixAndroidNative" };

        // The native payload joins the two fields with this separator, e.g.
        // "aValvitixAndroidNativeb" splits into "a" and "b". With no separator present there is
        // one piece, and only the one-field event fires.
        string[] split = payload.Split(separator, StringSplitOptions.None);

        if (split.Length == 1)
        {
            if (PromptWithOneFieldFinishedEvent != null)
            {
                PromptWithOneFieldFinishedEvent(split[0]);
            }
        }
        else
        {
            if (PromptWithTwoFieldFinishedEvent != null)
            {
                PromptWithTwoFieldFinishedEvent(split[0], split[1]);
            }
        }
    }
    /// <summary>
    /// The negative, back and canceled handlers all raise the same PromptCancelledEvent, so
    /// subscribers cannot tell which path closed the prompt.
    /// </summary>
    private void onPromptNegativeButtonPressed()
    {
        if (PMLogger.DEBUG)
        {
            PMLogger.Log("Prompt nagative button pressed");
        }
        if (PromptCancelledEvent != null)
        {
            PromptCancelledEvent();
        }
    }
    private void onPromptBackButtonPressed()
    {
        if (PMLogger.DEBUG)
        {
            PMLogger.Log("Prompt Back button pressed");
        }
        if (PromptCancelledEvent != null)
        {
            PromptCancelledEvent();
        }
    }
    private void onPromptCanceled()
    {
        if (PMLogger.DEBUG)
        {
            PMLogger.Log("Prompt canceled");
        }
        if (PromptCancelledEvent != null)
        {
            PromptCancelledEvent();
        }
    }

    /// <summary>
    /// Passes the pop-up result string unchanged to PopUpFinishedEvent subscribers.
    /// </summary>
    private void onPopupButtonPressed(string buttonPressed)
    {
        if (PopUpFinishedEvent != null)
        {
            PopUpFinishedEvent(buttonPressed);
        }
    }

    /// <summary>
    /// Raises PopUpCancelledEvent only if it has subscribers; otherwise nothing happens.
    /// </summary>
    private void onPopupCanceled()
    {
        if (PopUpCancelledEvent != null)
        {
            PopUpCancelledEvent();
        }
    }

}
