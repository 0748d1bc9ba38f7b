/*
 * Debug buttons that log the native app version and each key and value of the plist named
 * testplist.
 */
using UnityEngine;
using BRANODEX.Utils;
using System.Collections.Generic;

public class TestPMNativeUtils : MonoBehaviour 
{

	void OnGUI () 
	{
		if (GUI.Button (new Rect (500, 10, 100, 50), "Get App Version")) 
		{
			Debug.Log ("App Verssion: " + PMNativeUtils.GetAppVersion());
		}
		if (GUI.Button (new Rect (500, 70, 100, 50), "Get Plist")) 
		{
			Debug.Log ("Plist content: ");
			Dictionary<string,string> dict = PMNativeUtils.GetPlistDict("testplist");
            // Each pair goes to its own log line.
            foreach(var pair in dict)
            {
                Debug.Log(pair.Key + "   :   " + pair.Value);
            }
		}
	}
}
