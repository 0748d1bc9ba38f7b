/*
 * Slides a floor piece vertically into its resting spot and later out of it, driven by game step
 * numbers. Start records the resting local position and derives an offset start point for showing
 * and an offset end point for hiding. It then registers with SceneElementsEventsController and
 * switches the component off so Update stays idle. HandleOnStep re-enables it at sctivateOnStepNo
 * for the show and deactivateAfterSteps later for the hide, and Update moves the shared factor
 * from 0 past 1, interpolating the position with it.
 */
using UnityEngine;

public class SceneFloorElement : SceneElementBase {

	public enum AnimMoveType
	{
		lerp,
		linear
	}
	public bool animShow = true;
	public float speedShow = 4;
	public bool animHide = true;
	public float speedHide = 1;

	public int sctivateOnStepNo;
	public int deactivateAfterSteps;
	public AnimMoveType animMoveType;
	private bool dontDisableGameObject;

	public int deltaShowHeight;
	public int deltaHideHeight;

	private Vector3 pos0, pos1;
	private Vector3 pos0hide, pos1hide;
	private Transform trans;
	private float startAnimTime;
	private float factor;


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

		factor = 0;
		pos1 = trans.localPosition;
		if (animShow)
		{
			// Example: a resting y of 2 with deltaShowHeight 5 gives a start y of 7, and
			// UpdatePosition with factor 0 puts the piece there until the show begins.
			pos0 = pos1 + new Vector3(0, deltaShowHeight, 0);

			UpdatePosition();
		}
		else
		{
			pos0 = pos1;
			dontDisableGameObject = true;
		}

		if (animHide)
		{
			pos0hide = pos1 + new Vector3(0, deltaHideHeight, 0);
			UpdatePosition();
		}

		enabled = false;
	}

	public override void DisableOnInvisible()
	{
		gameObject.SetActive(false);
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

		if (sctivateOnStepNo == stepNo)
		{
			if (animShow)
			{
				StartAnim();

			}

			if (!animHide)
				Unhandle();
		}

		if (sctivateOnStepNo + deactivateAfterSteps == stepNo)
		{
			// The hide reuses speedShow; a zero speedHide instead slows the show speed to a third,
			// so 4 becomes 1.32.
			if (speedHide == 0)
				speedShow *= 0.33f;
			else
				speedShow = speedHide;
			
			animShow = false;
			dontDisableGameObject = false;
			pos1hide = trans.localPosition;

			StartAnim();

			Unhandle();
		}
	}

	void StartAnim()
	{
		Debug.LogError("StartAnim");
		factor = 0;
		startAnimTime = Time.time;
		enabled = true;
	}

	void Update()
	{
		if (factor < 1)
		{
			switch(animMoveType)
			{
				case AnimMoveType.lerp:
					// Easing toward 1.05 instead of 1 lets factor actually reach 1, so the else
					// branch can end the animation.
					factor = Mathf.Lerp(factor, 1.05f, speedShow * Time.deltaTime);
					break;
					case AnimMoveType.linear:
					factor += speedShow * Time.deltaTime;
					break;
			}

			if (animShow)
				UpdatePosition();
			else
			if (animHide)
				UpdatePositionDeactivate();
		}
		else
		{
			if (!animShow && animHide)
			{
				if (!dontDisableGameObject)
					gameObject.SetActive(false);
			}
			else
			enabled = false;

		}
	}



	private void UpdatePosition()
	{
		trans.localPosition = Vector3.Lerp(pos0, pos1, factor);
		
	}

	private void UpdatePositionDeactivate()
	{
		trans.localPosition = Vector3.Lerp(pos1hide, pos0hide, factor);		
	}
	
	void OnBecameInvisible()
	{
		if (disableAfterBecameInvisible)
			gameObject.SetActive(false);
	}

}
