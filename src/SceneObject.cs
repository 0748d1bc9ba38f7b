/*
 * Registers with SceneElementsEventsController at Start, or one second later via Invoke when no
 * GameTimer exists yet, then stays disabled; HandleOnStep deactivates the whole GameObject when
 * the step equals disableWholeGameObjectOnStepNo, unless Unhandle has already run.
 */
using UnityEngine;

public class SceneObject : SceneElementBase {

	private Transform trans;
	private bool dontDisableGameObject;

	public int disableWholeGameObjectOnStepNo = -1;


	void Start ()
	{
		trans = transform;
		
		if (GameTimer.Instance == null)
		{
			Invoke("Handle", 1f);
		}
		else
		{
			Handle();		
		}
		enabled = false;

	}

	public override void DisableOnInvisible()
	{
	}

	
	public override void Handle()
	{
		unhandled = false;
		SceneElementsEventsController.Instance.AddElement(this);
	}
	
	public override void Unhandle()
	{
		unhandled = true;
		disableAfterBecameInvisible = true;
	}
	
	public override void HandleOnStep(int stepNo)
	{
		if (unhandled)
			return;
		
		if (disableWholeGameObjectOnStepNo == stepNo)
		{
			gameObject.SetActive(false);
		}
	}

}
