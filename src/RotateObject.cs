using UnityEngine;

public class RotateObject : MonoBehaviour {

	
	Transform trans;
	public Vector3 rotationSpeed;
	
	// Use this for initialization
	void Start () {
		trans = transform;
	
	}
	
	// Update is called once per frame
	void Update () {
		
		// The rate is degrees per second per local axis, scaled by frame time.
		trans.Rotate(rotationSpeed*Time.deltaTime,Space.Self);
	}
	
}
