/*
 * Spins this object in world space at rotationSpeed. A drag that starts near the object's
 * on-screen centre adds extra yaw, which decays back to the base spin.
 */
using UnityEngine;

public class MenuCameraOrbit : MonoBehaviour
{
	//Rotation speed wich camera settiled to when no drag
	public Vector3 rotationSpeed;
	public float rotationLerpSpeed = 3;
	public float sensitivity = 1;

	Vector3 zero = Vector3.zero;
	Vector3 targetEulerRot;

	Transform trans;


	Vector2 deltamousePosition;
	Vector3 oldmousePosition;
	Vector3 centerScreenPos;

	public Camera myCamera;


	float trigger;

	bool updateRotation = false;
	
	void Start() 
	{
		trans = transform;					
		// The grab radius is 5% of screen height; e.g. 1080 pixels gives 54.
		trigger = Screen.height*0.05f;
	}
	
	void Update()
	{
		if(Input.GetMouseButtonDown(0) && IsOnCenter())
		{
			deltamousePosition = Vector2.zero;			
			oldmousePosition = Input.mousePosition;
			updateRotation = true;
		}
		else if(Input.GetMouseButton(0) && updateRotation)
		{					
			deltamousePosition = Input.mousePosition - oldmousePosition;
			oldmousePosition = Input.mousePosition;				

			// Dragging right turns the object negatively about Y, scaled by sensitivity.
			targetEulerRot.y += -deltamousePosition.x * sensitivity;
		}
		else 
		{
			updateRotation = false;
		}	
		
		
		trans.Rotate((rotationSpeed + targetEulerRot) * Time.deltaTime, Space.World);
		// Each frame the extra rotation lerps toward zero, so after release the spin eases back to
		// rotationSpeed alone.
		targetEulerRot = Vector3.Lerp(targetEulerRot, zero, rotationLerpSpeed * Time.deltaTime);
	}

	bool IsOnCenter()
	{
		centerScreenPos = myCamera.WorldToScreenPoint(trans.position);
		// Depth is zeroed so that only screen x and y count in the distance to the mouse.
		centerScreenPos.z = 0;
		return Vector3.Distance(Input.mousePosition,centerScreenPos) < trigger;
	}
	
}
