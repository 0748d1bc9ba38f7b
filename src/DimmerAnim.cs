/*
 * Fades a black overlay in or out, up to three-quarters alpha, on demand. Start hides the renderer
 * and disables the component, so Update runs only after Anim is called, and it disables itself
 * again when the fade ends. Frame time comes from realtimeSinceStartup, which Time.timeScale does
 * not affect.
 */
using UnityEngine;

public class DimmerAnim : MonoBehaviour
{
	#region SINGLETON PATTERN
	static DimmerAnim instance;
	public static DimmerAnim Instance {
		get {
			if (instance == null) {
				instance = FindObjectOfType (typeof(DimmerAnim)) as DimmerAnim;
				
				if (instance == null) {
					Debug.LogError ("BlackPlane instance not found.");
				}
			}

			return instance;
		}
	}
	#endregion SINGLETON PATTERN

	private Renderer rend;
	private Material mat;

	private Color col0;
	private Color col1;
	private Color currentColor;

	private bool show;

	private float realDeltaTime;
	private float tmpRealTime;

	private void Start () {
		rend = GetComponent<Renderer> ();
		mat = rend.material;

		col0 = new Color (0, 0, 0, 0);
		col1 = new Color (0, 0, 0, 3 / 4f);

		mat.color = col0;
		rend.enabled = false;

		enabled = false;
	}
	
	public void Anim (bool _show) {
		show = _show;

		if (show) {
			rend.enabled = true;
		}

		// Resetting the timestamp here keeps the first Update delta from covering all the time
		// since the last fade.
		tmpRealTime = Time.realtimeSinceStartup;
		enabled = true;
	}

	private void Update () {
		realDeltaTime = Time.realtimeSinceStartup - tmpRealTime;
		tmpRealTime = Time.realtimeSinceStartup;

		if (show) {
			// Each frame closes a fraction of the remaining gap, e.g. at 60 fps t is about 0.067,
			// so roughly 6.7% per frame, and it snaps once within 0.01 alpha.
			currentColor = Color.Lerp(currentColor, col1, realDeltaTime*4);
			if (currentColor.a > 3 / 4f - 0.01f) {
				currentColor = col1;
				enabled = false;
			}
		} else {
			currentColor = Color.Lerp(currentColor, col0, realDeltaTime*4);
			if (currentColor.a < 0.01f) {
				currentColor = col0;
				rend.enabled = false;
				enabled = false;
			}
		}

		mat.color = currentColor;
	}
}
