/*
 * Fetches a singleton from an Android Java plugin and calls its init; on other platforms the
 * static field stays null and nothing is called.
 */
using UnityEngine;

public class DiscoverApps : MonoBehaviour
{
	public static AndroidJavaObject discoverAppsPlugin;
	// Use this for initialization
	void Start()
	{
		init();
	}

	// Update is called once per frame
	void Update()
	{

	}

	public static void init()
	{

		if (Application.platform == RuntimePlatform.Android) {
			Debug.Log ("DiscoverApps before getting instance");
			// The using block releases only the class handle; the returned instance object stays
			// held in the static field.
			using (AndroidJavaClass plugin = new AndroidJavaClass("com.ar.discoveringapponphone.DiscoverApps")) {
				discoverAppsPlugin = plugin.CallStatic<AndroidJavaObject> ("instance");
			}
		}
		if (discoverAppsPlugin != null) {
			discoverAppsPlugin.Call ("init");
		}
	}

	public void installedApps (string parameter)
	{
		// Only logs the string it is given.
		Debug.Log ("Received appData: " + parameter);
	}
}
