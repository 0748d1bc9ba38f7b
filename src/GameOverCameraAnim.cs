/*
 * Takes over the camera at game over. `StartAnim` disables `CameraMove` and enables this
 * component, whose `LateUpdate` moves the camera transform toward `targetPosition`, optionally
 * rotates it, and eases the camera distance toward `targetCameraDistance`, all at one shared
 * speed.
 */
using UnityEngine;

public class GameOverCameraAnim : MonoBehaviour
{
	private static GameOverCameraAnim instance;

	public Vector3 targetPosition;

	public bool animRotation;

	public Vector3 targetRotation;

	public float targetCameraDistance;

	public float moveForwardSpeed;

	public float moveForwardAcceleration;

	private float currentSpeed;

	private float currentCameraDistance;

	private float lastCameraDistance;

	public float slowDownFactor1 = 100f;

	public float slowDownFactor2 = 5f;

	public static GameOverCameraAnim Instance
	{
		get
		{
			if (instance == null)
			{
				instance = (FindObjectOfType(typeof(GameOverCameraAnim)) as GameOverCameraAnim);
				if (instance == null)
				{
					return null;
				}
			}
			return instance;
		}
	}
	
	private void OnDestroy()
	{
		instance = null;
	}
	
	private void Start()
	{
		// Kept disabled so `LateUpdate` does nothing until `StartAnim`.
		base.enabled = false;
	}
	
	public void StartAnim()
	{
		CameraMove.Instance.enabled = false;
		currentSpeed = 0f;
		currentCameraDistance = CameraMove.Instance.GetCameraDistance();
		// Set to -1 so the first frame pushes the distance to `CameraMove`, unless the distance is
		// itself -1.
		lastCameraDistance = -1f;
		base.enabled = true;
	}

	private void LateUpdate()
	{
		// Speed accelerates toward `moveForwardSpeed`, slows to a floor of 3 within
		// `slowDownFactor1` of the target, and to 0.5 within `slowDownFactor2`. At exactly 3 the
		// first branch stops applying, so between the two radii the else branch speeds up again
		// and the speed hovers around 3.
		if (this.currentSpeed > 3f && Vector3.Distance(CameraMove.Instance.trans.position, this.targetPosition) < this.slowDownFactor1)
		{
			this.currentSpeed = Mathf.MoveTowards(this.currentSpeed, 0f, this.moveForwardAcceleration * Time.deltaTime);
			if (this.currentSpeed < 3f)
			{
				this.currentSpeed = 3f;
			}
		}
		else if (this.currentSpeed > 0.5f && Vector3.Distance(CameraMove.Instance.trans.position, this.targetPosition) < this.slowDownFactor2)
		{
			this.currentSpeed = Mathf.MoveTowards(this.currentSpeed, 0f, this.moveForwardAcceleration * Time.deltaTime);
			if (this.currentSpeed < 0.5f)
			{
				this.currentSpeed = 0.5f;
			}
		}
		else
		{
			this.currentSpeed = Mathf.MoveTowards(this.currentSpeed, this.moveForwardSpeed, this.moveForwardAcceleration * Time.deltaTime);
		}
		if (this.animRotation)
		{
			// Blends speed × 0.25 × deltaTime of the remaining rotation each frame, so turning
			// also slows as the camera slows.
			CameraMove.Instance.trans.rotation = Quaternion.Lerp(CameraMove.Instance.trans.rotation, Quaternion.Euler(this.targetRotation), this.currentSpeed * 0.25f * Time.deltaTime);
		}
		CameraMove.Instance.trans.position = Vector3.MoveTowards(CameraMove.Instance.trans.position, this.targetPosition, this.currentSpeed * Time.deltaTime);
		this.currentCameraDistance = Mathf.MoveTowards(this.currentCameraDistance, this.targetCameraDistance, this.currentSpeed * Time.deltaTime);
		if (this.lastCameraDistance != this.currentCameraDistance)
		{
			CameraMove.Instance.SetCameraDistance(this.currentCameraDistance);
		}
		this.lastCameraDistance = this.currentCameraDistance;
	}
}
