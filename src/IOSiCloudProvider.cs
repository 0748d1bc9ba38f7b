/*
 * Places itself under a parent transform and logs a debug message for iCloud.
 */
using UnityEngine;

public class IOSiCloudProvider : MonoBehaviour {
	public void Initialize(Transform parent)  {
		if(parent != null) {
			this.transform.SetParent(parent);
		}

		if(PM.Utils.PMLogger.DEBUG) {
			Debug.Log("----> iCloud Init");
		}
	}
}
