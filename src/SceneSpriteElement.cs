/*
 * Plays a one-shot sprite burst when a given game step arrives. Start pairs each entry of
 * spriteTriggers with the child SpriteRenderer at the same index, registers with
 * SceneElementsEventsController and disables the component. HandleOnStep re-enables it at
 * sctivateOnStepNo and unregisters it. Update eases factor toward 1, scaling the object along
 * scaleCurve and showing only the child whose trigger factor has reached, and optionally keeps
 * translating it by moveVector.
 */
using UnityEngine;
[SelectionBase]
public class SceneSpriteElement : SceneElementBase {

	public SpriteRenderer [] sprites;
	private int tmpIndex = -1;
	private Transform trans;

	public int sctivateOnStepNo;

	private Vector3 scale1;
	public bool useRandomSecondTrigger;
	public float[] spriteTriggers;
	public float speed;
	public AnimationCurve scaleCurve;
	public AnimationCurve alphaCurve;

	public bool move;
	public Vector3 moveVector;
	static int debugCounter;

	private float startAnimTime;
	private float factor;

	int currentSpriteIndex = -1;

	void Start ()
	{
		trans = transform;
		scale1 = trans.localScale;

		// The sprite list is rebuilt from children, so there must be at least as many children as
		// triggers, in trigger order.
		sprites = new SpriteRenderer[spriteTriggers.Length];

		for (int i = 0; i < sprites.Length; i++)
		{
			sprites[i] = trans.GetChild(i).GetComponent<SpriteRenderer>();
		}

		if (useRandomSecondTrigger)
		{
			// Requires at least two triggers.
			spriteTriggers[1] = UnityEngine.Random.Range(0.20f, 0.66f);
		}

		// -2 differs from any index UpdateCurrentSprite can compute, including -1, so the first
		// call always refreshes which sprites are enabled.
		currentSpriteIndex = -2;

		if (GameTimer.Instance == null)
		{
			Invoke("Handle", 1f);
		}
		else
		{
			Handle();		
		}
		
		factor = 0;
		UpdateParticle();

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
			StartAnim();
			Unhandle();
		}
	}

	void StartAnim()
	{
		factor = 0;
		startAnimTime = Time.time;
		enabled = true;
	}

	void Update()
	{
		if (factor < 1)
		{
			factor = Mathf.Lerp(factor, 1.01f, speed * Time.deltaTime);

			UpdateParticle();
		}
		else
		if (!move)
			enabled = false;

		// With move set, translation continues every frame after the animation has finished.
		if (move)
			UpdateMove();
	}

	void UpdateParticle()
	{
		UpdateScale();
		UpdateCurrentSprite();
	}

	void UpdateMove()
	{
		trans.Translate(moveVector * Time.deltaTime, Space.World);
	}

	void UpdateScale()
	{
		trans.localScale = scale1 * scaleCurve.Evaluate(factor);

		// Once the animation is done, a scale under 0.01 on x unregisters and deactivates the
		// object.
		if (factor >= 1)
		{
			if (trans.localScale.x < 0.01f)
			{
				Unhandle();
				gameObject.SetActive(false);
			}
		}
	}

	Color tmpColor;
	SpriteRenderer currentSprite;

	void UpdateCurrentSpriteAlpha()
	{
		tmpColor = currentSprite.color;
		tmpColor.a = alphaCurve.Evaluate(factor);
		currentSprite.color = tmpColor;

		if (factor >= 1)
		{
			if (tmpColor.a < 0.01f)
			{
				Unhandle();
				gameObject.SetActive(false);
			}
		}
	}
		
	void UpdateCurrentSprite()
	{
		tmpIndex = -1;

		// Scans from the last trigger so the highest reached one wins; e.g. triggers {0, 0.4, 0.8}
		// with factor 0.5 give index 1, and with no trigger reached all sprites are hidden.
		for (int i = spriteTriggers.Length - 1; i >= 0; i--)
		{
			if (factor >= spriteTriggers[i])
			{
				tmpIndex = i;
				break;
			}
		}

		if (tmpIndex != currentSpriteIndex)
		{
			currentSpriteIndex = tmpIndex;

			for (int i = 0; i < sprites.Length; i++)
			{
				if (i == currentSpriteIndex)
				{
					sprites[i].enabled = true;
					currentSprite = sprites[i];
				}
				else
				{
					sprites[i].enabled = false;
				}
			}
		}
	}






	void OnBecameInvisible()
	{
		if (disableAfterBecameInvisible)
			gameObject.SetActive(false);
	}

}
