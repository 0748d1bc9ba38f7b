using UnityEngine;

/// <summary>
/// Unity side of the maker's Android native helper, kept as one object across scenes. The device
/// clipboard is not reachable here, so a copy is shown in the log.
/// </summary>
public class ValvitixAndroidNative : MonoBehaviour
{
    private static ValvitixAndroidNative instance;

    public static ValvitixAndroidNative Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<ValvitixAndroidNative>();
                if (instance == null)
                {
                    GameObject go = new GameObject("ValvitixAndroidNative");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<ValvitixAndroidNative>();
                }
            }
            return instance;
        }
    }

    public void CopyToClippboard(string text)
    {
        Debug.Log("Copied to clipboard: " + text);
    }
}
