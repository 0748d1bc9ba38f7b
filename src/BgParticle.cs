/*
 * Background sprite that, while visible and enabled, grows, drifts and spins in step with one
 * audio sample read from GameTimer each frame. Show and Hide switch the effect on and off, and
 * ResetOnGameStart clears the running peak and restarts the fade-in.
 */
using UnityEngine;

public class BgParticle : MonoBehaviour
{
	private float maxSampleVal = float.MinValue;
	private Vector3 minScale = new Vector3(0.5f, 0.5f, 0.5f);
	private Vector3 maxScale = new Vector3(8f, 8f, 8f);
	public int sampleIndex;
	private Transform trans;
	private Vector3 transVector;
	private Vector3 rotateVector;
	private float startFactor;
	private SpriteRenderer spriteRenderer;
	public bool enableEffect;
	private float currentVal;
	private float newVal;
	private float lastVal;
	private bool isVisible;

	void Awake()
	{
		trans = transform;
		// Drift is 5 to 10 units per second along local Y and spin is 70 to 120 degrees per
		// second, each with a random sign.
		transVector = new Vector3(0f, Random.Range(5f, 10f), 0f);
		if (Random.Range(0f, 1f) > 0.5f)
		{
			transVector = -transVector;
		}

		rotateVector = new Vector3(0f, 0f, Random.Range(70, 120f));
		if (Random.Range(0f, 1f) > 0.5f)
		{
			rotateVector = -rotateVector;
		}

		spriteRenderer = GetComponent<SpriteRenderer>();

		startFactor = 0f;
		trans.localScale = minScale;

		isVisible = false;
		spriteRenderer.enabled = false;
	}

	public void ResetOnGameStart()
	{
		maxSampleVal = float.MinValue;
		startFactor = 0f;
		trans.localScale = minScale;
	}

	void Update()
	{
		if (!isVisible)
		{
			return;
		}
		if (!GameTimer.Instance.enabled)
		{
			return;
		}
		if (!enableEffect)
		{
			return;
		}

		// Once a peak between 0 and 1 is known, the sample is boosted toward it: sample 0.2 with
		// peak 0.4 gives 0.1 + 0.25 = 0.35.
		if(maxSampleVal > 0f && maxSampleVal < 1f )
		{
			newVal = GameTimer.Instance.Samples[sampleIndex] * 0.5f + GameTimer.Instance.Samples[sampleIndex] * 0.5f / maxSampleVal;
		}
		else
		{
			newVal = GameTimer.Instance.Samples[sampleIndex];
		}

		// Rises are taken at once, and falls ease down at 1.5 times deltaTime per frame.
		if (newVal > lastVal)
		{
			currentVal = newVal;
		}
		else
		{
			currentVal = Mathf.Lerp(currentVal, newVal, Time.deltaTime * 1.5f);
		}



		maxSampleVal = Mathf.Max(maxSampleVal, GameTimer.Instance.Samples[sampleIndex]);



		// Stored before the fade-in scaling, so the ramp does not affect the rise test.
		lastVal = currentVal;

		// startFactor climbs 0.125 per second, so the effect fades in over 8 seconds.
		if (startFactor < 1f)
		{
			startFactor += Time.deltaTime * 0.125f;
			currentVal *= startFactor;
		}

		if (currentVal > 0.1f)
		{
			trans.localScale = Vector3.Lerp(minScale, maxScale, currentVal);
			trans.Translate(transVector * (Time.deltaTime * currentVal), Space.Self);
			trans.Rotate(rotateVector * (Time.deltaTime * currentVal));
		}
		else
		{
			trans.localScale = minScale;
		}
	}

	void OnBecameVisible()
	{
		isVisible = true;
	}

	void OnBecameInvisible()
	{
		isVisible = false;
	}

	public void SetSprite(Sprite sprite)
	{
		spriteRenderer.sprite = sprite;
	}

	public void SetMinMaxScale(float min, float max)
	{
		minScale = Vector3.one * min;
		maxScale = Vector3.one * max;
	}

	public void Hide()
	{
		enableEffect = false;
		spriteRenderer.enabled = false;
		trans.localScale = Vector3.zero;
	}

	public void Show()
	{
		enableEffect = true;
		// A disabled renderer raises no OnBecameVisible, so visibility is set here directly.
		isVisible = true;
		spriteRenderer.enabled = true;
	}
}
