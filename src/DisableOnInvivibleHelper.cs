/*
 * When this renderer leaves every camera's view, asks the parent SceneElementBase to disable
 * itself if allowed.
 */
using UnityEngine;

public class DisableOnInvivibleHelper : MonoBehaviour {

	private SceneElementBase seb;

	void Awake() {
		seb = GetComponentInParent<SceneElementBase>();
	}

	void OnBecameInvisible() {
		if (seb == null) {
			Debug.LogError("name = " + name + ", (seb==null) = ");
			return;
		}
		if (seb.disableAfterBecameInvisible) {
			seb.DisableOnInvisible();
		}
	}
}
