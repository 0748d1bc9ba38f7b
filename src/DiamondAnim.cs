/*
 * Animates one diamond in three phases driven by Update. First it scales from zero up to 1.5 times
 * its initial scale while moving toward a random point near the start. Next it eases toward a
 * random point near the end position. Finally it shrinks back to zero and deactivates itself. Init
 * must run first to cache the transform and the scales; StartAnim then randomizes the speed and
 * path and enables the component. All timing uses unscaled time, so the animation keeps running
 * when Time.timeScale is zero.
 */
using UnityEngine;
public class DiamondAnim : MonoBehaviour
{
	enum Phaze { scaleUp, move, scaleDown, };

	private Transform trans;

	private Vector3 pos0, pos1, pos2;
	private Vector3 s0, s1, s2, currentPos;
	private Quaternion myRandomRot;
	private Quaternion identityRot = Quaternion.identity;

	private float currentSpeed = 2f;
	private float speed = 2f;
	private float factor;
	private float randomRangeSpeedFactor = 0.66f;

	private int randomRangePositionFactor = 70;

	private Phaze animPhaze;

	private Vector3 targetPos;

	public void Init()
	{
		trans = transform;

		s2 = trans.localScale;
		s0 = Vector3.zero;
		s1 = s2 * 1.5f;
		enabled = false;
	}

	public void Hide()
	{
		gameObject.SetActive(false);
		enabled = false;
	}

	public void StartAnim(Vector3 startPos, Vector3 endPos)
	{
		// The speed falls between 1.34 and 2.66, so the scale-up phase lasts 1/currentSpeed
		// seconds, about 0.38 to 0.75 s.
		currentSpeed = speed + UnityEngine.Random.Range(-randomRangeSpeedFactor, randomRangeSpeedFactor);
		gameObject.SetActive(true);
		currentPos = startPos;


		pos0 = startPos;
		// The int overload of Random.Range excludes its maximum, so each offset is between -70 and
		// 69 units.
		pos1 = startPos + new Vector3(UnityEngine.Random.Range(-randomRangePositionFactor, randomRangePositionFactor), UnityEngine.Random.Range(-randomRangePositionFactor, randomRangePositionFactor), 0);
		pos2 = endPos + new Vector3(UnityEngine.Random.Range(-randomRangePositionFactor * 0.5f, randomRangePositionFactor * 0.5f), UnityEngine.Random.Range(-randomRangePositionFactor * 0.25f, randomRangePositionFactor * 0.25f), 0);

		targetPos = startPos;
		trans.localScale = s0;
		trans.position = targetPos;
		trans.rotation = Quaternion.identity;
		factor = 0;
		myRandomRot = Quaternion.identity * Quaternion.Euler(0, 0, UnityEngine.Random.Range(-20f, 20f));
		animPhaze = Phaze.scaleUp;
		enabled = true;
	}

	void Update()
	{

		switch (animPhaze)
		{
			case Phaze.scaleUp:
				factor += Time.unscaledDeltaTime * currentSpeed;
				targetPos = Vector3.Lerp(pos0, pos1, factor);
				trans.localScale = Vector3.Lerp(s0, s1, factor);
				trans.rotation = Quaternion.Lerp(trans.rotation, myRandomRot, factor);
				if (factor >= 1)
				{
					factor = 0;
					trans.localScale = s1;
					animPhaze = Phaze.move;
				}
				break;
			case Phaze.move:
				// factor eases toward 1.5 rather than 1, so it reaches the >= 1 check in finite
				// time; easing toward 1 would only ever approach it.
				factor = Mathf.Lerp(factor, 1.5f, Time.unscaledDeltaTime * currentSpeed);
				targetPos = Vector3.Lerp(pos1, pos2, factor);
				if (factor >= 1)
				{
					// The scale-down phase runs at twice the speed of the move phase.
					currentSpeed *= 2;
					factor = 0;
					animPhaze = Phaze.scaleDown;
				}
				break;
			case Phaze.scaleDown:
				factor += Time.unscaledDeltaTime * currentSpeed;
				trans.localScale = Vector3.Lerp(s1, s0, factor);
				trans.rotation = Quaternion.Lerp(myRandomRot, identityRot, factor);
				if (factor >= 1)
				{
					Hide();
				}
				break;
		}

		// The position trails targetPos with a smoothing factor of 10*dt. During scaleDown,
		// targetPos stays at pos2, because Vector3.Lerp clamped the final move factor to 1.
		trans.position = Vector3.Lerp(trans.position, targetPos, Time.unscaledDeltaTime * 10);
	}


}
