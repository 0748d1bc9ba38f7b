/*
 * Bridges a native iOS onboarding presentation SDK into Unity through one shared MonoBehaviour.
 * Init, show and should-show calls go straight to the native functions only when running on
 * iPhone; on any other platform they log an error and do nothing, with should-show returning
 * false. The native side reports begin, completion and failure through the public string-taking
 * methods, which forward to whichever delegates are subscribed. Completion arrives as JSON and
 * failure as a text flag, and both are turned into plain bools.
 */
using UnityEngine;

/// <summary>
/// JsonUtility fills these fields by matching JSON keys to field names, so a key missing from the
/// payload leaves its field false.
/// </summary>
public class AppOnboardExperienceCompletedInfo 

{
    public bool reachedEnd;
    public bool visitedStore;
}

public class AppOnboard : MonoBehaviour
{

	public static string version = "0.6.0";
    
    public delegate void AppOnboardExperienceBeganDelegate();
    public delegate void AppOnboardExperienceCompletedDelegate(bool reachedEnd, bool visitedStore);
	
    private static AppOnboard instance;

    public AppOnboardExperienceBeganDelegate OnExperienceBegan;
    public AppOnboardExperienceCompletedDelegate OnExperienceCompleted;
    public PMAction<bool> OnAppOnboardFailEvent;

    [System.Runtime.InteropServices.DllImport("__Internal")]
    private static extern void __InitWithAppIdZoneIds(string appId, string[] zoneIds, int count);

    [System.Runtime.InteropServices.DllImport("__Internal")]
    private static extern void __ShowPresentationForZoneId(string zoneId);

    [System.Runtime.InteropServices.DllImport("__Internal")]
    private static extern bool __ShouldShowPresentationForZoneId(string zoneId);


    public static AppOnboard Instance 
    {
        get 
        {
            return instance;
        }
        set
        {
            instance = value;
        }
    }

    /// <summary>
    /// Reuses an AppOnboard already in the scene and only creates a new GameObject when none is
    /// found.
    /// </summary>
    private static void ensureInstance()
    {
        if (instance == null)
        {
            instance = FindObjectOfType(typeof(AppOnboard)) as AppOnboard;
            if (instance == null)
            {
                instance = new GameObject("AppOnboard").AddComponent<AppOnboard> ();
            }
        }
    }

    private void Awake()
    {
        gameObject.name = "AppOnboard";
        // Keeps the component and its subscribed delegates alive across scene loads, so native
        // callbacks still find handlers.
        DontDestroyOnLoad(gameObject);
    }

    // Callbacks from the iOS code
    public void OnAppOnboardExperienceBegan(string args)
    {
        if (OnExperienceBegan != null)
        {
            OnExperienceBegan();
        }
    }
    
    public void OnAppOnboardExperienceCompleted(string args)
    {
        Debug.LogError("================= OnAppOnboardExperienceCompleted");
        bool visitedStore = false;
        bool reachedEnd = false;
       
        // A null payload reports the completion as not reached and store not visited.
        if (args != null)
        {
			// For example, {"reachedEnd":true,"visitedStore":false} yields reachedEnd true and
			// visitedStore false.
			AppOnboardExperienceCompletedInfo input = JsonUtility.FromJson<AppOnboardExperienceCompletedInfo>(args);
			visitedStore = input.visitedStore;
			reachedEnd = input.reachedEnd;
        }
        if (OnExperienceCompleted != null)
        {
            OnExperienceCompleted(reachedEnd, visitedStore);
        }
        else
        {
            Debug.Log("App Onboard Experience completed with no handler subscribed");
        }
    }

    public void OnAppOnboardFail(string permanent)
    {
        // Only the exact text "TRUE" counts as permanent, so "true" or null both give false.
        bool isPermanentFail = permanent == "TRUE";
        if (OnAppOnboardFailEvent != null)
        {
            OnAppOnboardFailEvent(isPermanentFail);
        }
    }

    /// <summary>
    /// Delegates are multicast, so these logging handlers run alongside any other subscribers, such
    /// as the provider's.
    /// </summary>
    void Start()
    {
        // Subscribe to onboarding experience begin and completion events
        OnExperienceBegan += new AppOnboardExperienceBeganDelegate(OnBeganExample);
        OnExperienceCompleted += new AppOnboardExperienceCompletedDelegate(OnCompletedExample);
    }

    // Callbacks for Delegates
    void OnBeganExample()
    {
        Debug.Log("App Onboard Experience began");
    }

    void OnCompletedExample(bool reachedEnd, bool visitedStore)
    {
        Debug.Log("App Onboard Experience completed with reachedEnd = " + reachedEnd + ", visitedStore = " + visitedStore);
    }
	
	public void InitWithAppIdZoneIds(string appId, string[] zoneIds){
		if (Application.platform != RuntimePlatform.IPhonePlayer) {
			Debug.LogError("AppOnboard SDK supports iOS");
			return;
		}
		
        // The native function takes the array plus its length, so the count always matches the
        // array passed in.
        __InitWithAppIdZoneIds(appId, zoneIds, zoneIds.Length);
    }
	
	public void ShowPresentationForZoneId(string zoneId){
		if (Application.platform != RuntimePlatform.IPhonePlayer) {
			Debug.LogError("AppOnboard SDK supports iOS");
			return;
		}
		
        __ShowPresentationForZoneId(zoneId);
    }
	
	public bool ShouldShowPresentationForZoneId(string zoneId){
		if (Application.platform != RuntimePlatform.IPhonePlayer) {
			Debug.LogError("AppOnboard SDK supports iOS");
			return false;
		}
		
        return __ShouldShowPresentationForZoneId(zoneId);
    }
}
