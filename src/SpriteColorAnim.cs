/*
 * Fades a sprite's alpha between its starting color and a fully transparent copy of it. Show and
 * Hide set the target and re-enable Update, which eases toward that target each frame and turns
 * itself off once it arrives.
 */
using UnityEngine;

public class SpriteColorAnim : MonoBehaviour
{
	public bool hideAtAwake;
	public float speed = 4;
	SpriteRenderer sr;
	Color c0;
	Color c1;
	Color currentColor;
	public bool show;
	void Awake ()
	{
		sr = GetComponent<SpriteRenderer> ();
		c1 = sr.color;
		c0 = c1;
		c0.a = 0;

		show = !hideAtAwake;
		
		if (hideAtAwake) {
			sr.color = c0;
			sr.enabled = false;
		}

		currentColor = sr.color;

		// Update runs only while a fade is in progress; Show and Hide switch it back on.
		enabled = false;
	}
	
	public void Show ()
	{
		if (show) {
			return;
		}
		show = true;
		sr.enabled = true;
		enabled = true;
	}

	public  void Hide ()
	{
		if (!show) {
			return;
		}
		show = false;
		enabled = true;
	}
	
	void Update ()
	{
		if (show) {
			// Unscaled time keeps fades running while Time.timeScale is zero.
			currentColor = Color.Lerp (currentColor, c1, Time.unscaledDeltaTime * speed);
		} else {
			currentColor = Color.Lerp (currentColor, c0, Time.unscaledDeltaTime * speed);
		}

		sr.color = currentColor;

		// The eased lerp never quite reaches its target, so alpha snaps to it past these
		// thresholds.
		if (show) {
			if (currentColor.a > 0.95f) {
				sr.color = c1;
				enabled = false;
			}
		} else {
			if (currentColor.a < 0.05f) {
				sr.color = c0;
				sr.enabled = false;
				enabled = false;
			}
		}
	}
}
