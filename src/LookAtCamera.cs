/*
 * Turns this object every frame to face the camera transform exposed by CameraMove.Instance, which
 * is cached at Start.
 */
using UnityEngine;

public class LookAtCamera : MonoBehaviour
{
	private Transform targetTrans;
	private Transform trans;
	
	void Start()
	{
		trans = transform;
		targetTrans = CameraMove.Instance.cameraTrans;
	}
	
	void Update()
	{
		trans.LookAt(targetTrans);
	}
}
