/*
 * Keeps the camera's orthographic size at half the screen height, so one world unit spans one
 * pixel. The static methods reach the instance that awoke last. On Awake, the size is checked 50
 * times at 0.1 s intervals, for about 5 seconds. When it changes, the icons are repositioned after
 * the frame ends, and the cross-promo object, if present, is resized.
 */
using UnityEngine;
using PM.Utils;
using System.Collections;

public class ValvitixCameraScript : MonoBehaviour {

	static ValvitixCameraScript Instance;
	
	Camera valvitixCamera;
	
	GUIStyle labelStyle;
	
	void Awake() {
		Initialize();
	}
	
	void Initialize() {
		Instance = this;
		valvitixCamera = GetComponent<Camera>();
		StartCoroutine(RecalculateSizeRepeatCor());
	}
	
	public static void RecalculateCameraSizeNow() {
		if(Instance != null) Instance.RecalculateSizeNow();
	}
	
	public static void RecalculateCameraSize() {
		if(Instance != null) Instance.StartCoroutine(Instance.RecalculateSizeCoroutine());
	}

	IEnumerator RecalculateSizeCoroutine() {
		// Waiting through two frame ends lets a screen change settle before the size is read.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		RecalculateSizeNow();
	}
	
	IEnumerator RecalculateSizeRepeatCor() {
		for(int i=0; i<50; i++) {
			RecalculateSizeNow();
			yield return new WaitForSeconds(0.1f);	
		}
	}

	void RecalculateSizeNow() {
        // This is integer division, so a height of 1081 gives 540.
        float newCameraOrthographicSize = Screen.height/2;
        if ((valvitixCamera != null) && (newCameraOrthographicSize != valvitixCamera.orthographicSize)) {
            if (PMLogger.DEBUG) PMLogger.Log("Screen size changed. New camera size: " + newCameraOrthographicSize + " (was: " + valvitixCamera.orthographicSize + "). Time: " + Time.time, this);
            valvitixCamera.orthographicSize = newCameraOrthographicSize;

            StartCoroutine(RepositionIconsCoroutine());

            if (PMCrossPromoObject.Instance != null)
                    PMCrossPromoObject.Instance.UpdateSize();
        }
	}

	IEnumerator RepositionIconsCoroutine() {
		yield return new WaitForEndOfFrame();
		PMInteractiveIconsManager.RepositionIcons();
	}
}
