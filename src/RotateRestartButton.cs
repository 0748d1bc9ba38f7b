using UnityEngine;

public class RotateRestartButton : MonoBehaviour {

    public AnimationCurve angleZ;
    Transform trans;
    public float curveDuration = 1.5f;

	// Use this for initialization
	void Start () {
        trans = transform;
	}
	
	// Update is called once per frame
	void Update () {
        // The modulo replays the curve from 0 every curveDuration seconds. For example, at 3.2s it
        // evaluates at 0.2.
        trans.localRotation = Quaternion.Euler(0, 0, angleZ.Evaluate(Time.time % curveDuration));
	}
}
