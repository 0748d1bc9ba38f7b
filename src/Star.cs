/*
 * Scales this object's height to ten times one GameTimer sample, read at sampleIndex each frame
 * while the timer is enabled. Rises jump straight to the new value, and falls ease down at rate 5.
 */
using UnityEngine;

public class Star : MonoBehaviour
{
	public int sampleIndex;
	Transform trans;
	float currentVal;
	float newVal;
	float lastVal;
	float maxSampleVal = float.MinValue;
	float minSampleVal = float.MaxValue;

	void Start ()
	{
		trans = transform;
		trans.localScale = new Vector3 (1, 0, 1);
	}
	
	void Update ()
	{
		if (!GameTimer.Instance.enabled) {
			return;
		}
		
		newVal = GameTimer.Instance.Samples [sampleIndex];
		
		if (maxSampleVal < newVal) {
			maxSampleVal = newVal;
		}
		if (minSampleVal > newVal) {
			minSampleVal = newVal;
		}

		// Example: the bar is at 0.4 and the new sample is 0.2. At 60 fps it moves to about 0.383.
		if (newVal > lastVal) {
			currentVal = newVal;
		} else {
			currentVal = Mathf.Lerp (currentVal, newVal, Time.deltaTime * 5);
		}

		lastVal = currentVal;
		trans.localScale = new Vector3 (1, currentVal * 10, 1);
	}
}
