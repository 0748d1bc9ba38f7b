/*
 * Swings the object's rotation back and forth around its starting angles. On request, it also
 * plays a short vertical hop from a curve.
 */
using UnityEngine;

public class RotateHat : MonoBehaviour {

	
	Transform trans;
	public Vector3 rotation0;
	Vector3 rotation1;
	Vector3 targetRotation;
	
	
	public float speed = 2;
	public AnimationCurve rotateCurve;
	float factor;
	
	public AnimationCurve jumpCurve;
	bool jump = false;
	float jumpFactor;
	float jumpLengthTime = 0.6f;
	
	Vector3 defaultPos;
	Vector3 currentPos;
	
	// Use this for initialization
	void Start () {
	
		trans = transform;
		targetRotation = trans.localRotation.eulerAngles;
		// Uses the inspector offset to build two bounds around the start angles. With start
		// (0,0,0) and offset (0,0,15), the swing runs from +15 to -15 on z.
		rotation1 = targetRotation - rotation0;
		rotation0 = targetRotation + rotation0;  
		factor = 0.5f;
		
		defaultPos = trans.localPosition;
		currentPos = defaultPos;
		
	}	
	
	
	
	
	// Update is called once per frame
	void Update () {
		
		factor += Time.deltaTime*speed;
		// When the factor crosses 0 or 1, the direction flips and the factor steps back twice. For
		// example, 0.98 with delta 0.02 and speed 2 reaches 1.02, then drops back to 0.94.
		if(factor >= 1 || factor <= 0) {
			
			speed = -speed;
			factor += Time.deltaTime*speed;
			factor += Time.deltaTime*speed;
		}
		targetRotation = Vector3.Lerp(rotation0, rotation1, rotateCurve.Evaluate(factor));
		trans.localRotation = Quaternion.Euler(targetRotation);
		
		if(jump){
			// The hop curve is sampled in seconds and the position resets after 0.6.
			jumpFactor += Time.deltaTime;
			
			currentPos.y = defaultPos.y + jumpCurve.Evaluate(jumpFactor);
			trans.localPosition = currentPos;
			if(jumpFactor >= jumpLengthTime){
				jump = false;
				currentPos = defaultPos;
				trans.localPosition = currentPos;
			}
			
		}
		
		
	}
	
	
	public void Jump(){
		
		jump = true;
		jumpFactor = 0;
		
	}
	
}
