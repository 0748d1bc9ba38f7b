/*
 * Turns global fog off while this camera renders, then restores the earlier setting.
 */
using UnityEngine;


[RequireComponent(typeof(Camera))]
public class DisableFogPerCamera : MonoBehaviour {

	private bool revertFogState;


	void OnPreRender() {
		revertFogState = RenderSettings.fog;
		RenderSettings.fog = false;
	}

	void OnPostRender() {
		RenderSettings.fog = revertFogState;
	}
}
