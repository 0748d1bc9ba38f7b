/*
 * Fades a UI image's alpha in and out over several frames, and separately drives a loading display
 * made of a fill image, percentage text and rotating transforms. Show and Hide set the fade
 * direction, speed and target alpha, then enable the component so Update moves factor toward 1 or
 * 0 and disables itself on arrival. The ready flag is false while a fade runs. Start caches the
 * loading object, so it must run before ShowProgress.
 */
using UnityEngine;
using UnityEngine.UI;


public class FadePlaneAndLoadingInfoControler : MonoBehaviour {

	private static FadePlaneAndLoadingInfoControler instance;
	public Image whitePlaneImage;
	public float enabledAlpha;

	public Image loadingFillImage;
	public Transform[] rotateTrans;
	public float[] rotateSpeed;
	public float[] rotationAt100Percent;

	public Text loadingProgressTxt;

	GameObject loadingObject;

	[HideInInspector]
	public bool ready;
	bool show;

	Color currentColor;
	float factor;
	float speed = 2f;

	public static FadePlaneAndLoadingInfoControler Instance {
		get {
			if (instance == null) {
				instance = FindObjectOfType(typeof(FadePlaneAndLoadingInfoControler)) as FadePlaneAndLoadingInfoControler;
				if (instance == null) {
					return null;
				}
			}
			return instance;
		}
	}

	void Start () {
		factor = 1;
		currentColor = whitePlaneImage.color;
		currentColor.a = enabledAlpha;
		whitePlaneImage.enabled = false;
		show = false;
		ready = true;

		loadingObject = loadingFillImage.transform.parent.gameObject;
		loadingObject.SetActive (false);
	}

	public void ShowImmediately () {
		currentColor = whitePlaneImage.color;
		currentColor.a = 1f;
		whitePlaneImage.color = currentColor;
		factor = 1f;
		enabledAlpha = 1f;
		show = true;
		ready = true;
		whitePlaneImage.enabled = true;
		this.enabled = false;
	}

	/// <summary>
	/// Does nothing while already shown, so a repeated call can't restart the fade from zero.
	/// </summary>
	public void Show (float _speed = 2f, float _enabledAlpha = 0.5f) {
		if (show) {
			return;
		}
		factor = 0;
		enabledAlpha = _enabledAlpha;
		speed = _speed;
		show = true;
		ready = false;
		whitePlaneImage.enabled = true;
		this.enabled = true;
	}

	public void Hide (float _speed = 2f) {
		if (show == false) {
			return;
		}
		speed = _speed;
		show = false;
		ready = false;
		whitePlaneImage.enabled = true;
		this.enabled = true;
	}


	void Update () {
		if (show) {
			factor += speed * Time.deltaTime;
			if (factor >= 1f) {
				ready = true;
			}
		} else {
			factor -= speed * Time.deltaTime;
			if (factor <= 0f) {
				ready = true;
			}
		}
		// Mathf.Lerp clamps factor, so an overshoot on the last frame still gives an alpha between
		// 0 and enabledAlpha. For example, speed 2 at a deltaTime of 0.02 adds 0.04 per frame, so
		// a full fade takes 25 frames.
		currentColor.a = Mathf.Lerp (0f, enabledAlpha, factor);
		whitePlaneImage.color = currentColor;
		if (ready) {
			if (show == false) {
				whitePlaneImage.enabled = false;
			}
			this.enabled = false;
		}
	}

	public void ShowProgress (float from0To1) {
		for (int a = 0; a < rotateTrans.Length; a++) {
			// Uses rotationAt100Percent by index, so it needs an entry for each transform. A value
			// of 360 at progress 0.25 gives 90 degrees.
			rotateTrans [a].localRotation = Quaternion.Euler (0, 0, Mathf.Lerp (0f, rotationAt100Percent [a], from0To1));
		}
		loadingObject.SetActive (true);
		loadingFillImage.fillAmount = from0To1;
		// Rounds up, so 0.001 shows "1 %".
		loadingProgressTxt.text = (Mathf.CeilToInt (from0To1 * 100f)) + " %";
	}

	public void HideProgress () {
		for (int a = 0; a < rotateTrans.Length; a++) {
			rotateTrans [a].localRotation = Quaternion.Euler (0, 0, 0);
		}
		loadingFillImage.fillAmount = 0f;
		loadingObject.SetActive (false);
		loadingProgressTxt.text = string.Empty;
	}
}
