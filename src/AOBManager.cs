using UnityEngine;

/// <summary>
/// Receives the App Onboard native completion message on the object "AOBManager" and raises
/// AOBSuccessEvent with the two flags of its JSON payload.
/// </summary>
public class AOBManager : MonoBehaviour
{
    public event PMAction<bool, bool> AOBSuccessEvent;

    void Awake()
    {
        gameObject.name = "AOBManager";
    }

    /// <summary>
    /// A null or empty payload reports the experience as neither finished nor a store visit.
    /// </summary>
    public void OnAppOnboardExperienceCompleted(string args)
    {
        bool reachedEnd = false;
        bool visitedStore = false;
        if (!string.IsNullOrEmpty(args))
        {
            AppOnboardExperienceCompletedInfo info = JsonUtility.FromJson<AppOnboardExperienceCompletedInfo>(args);
            reachedEnd = info.reachedEnd;
            visitedStore = info.visitedStore;
        }
        if (AOBSuccessEvent != null)
        {
            AOBSuccessEvent(reachedEnd, visitedStore);
        }
    }
}
