/*
 * Drives scene fog and a snow particle system from game steps. Start hides the snow by setting its
 * start colour's alpha to zero and deactivating it, then subscribes to GameTimer's step event,
 * which OnDestroy later removes. When a step matches an entry in changes, any running transition
 * stops and a coroutine blends fog distances, snow alpha and the snow parent's Z rotation from
 * their current values to that entry's targets.
 */
using System.Collections;
using UnityEngine;

public class FogController : MonoBehaviour
{
	[System.Serializable]
	public class FogChange
	{
		public int onStep;
		public float fogStartDistance;
		public float fogEndDistance;
		public float alpha;
		public float speed;
		public float rotationZ;
	}

	public ParticleSystem snowRenderer;
	public FogChange[] changes;

	private Color snowSpriteDefaultColor;
	private float targetFogStartDistance;
	private float targetFogEndDistance;
	private Color targetSpriteColor;
	private float currentSpeed;
	private Vector2 targetSnowSpeed;
	private Quaternion targetRotation;

	private Transform snowTrans;
	/// <summary>
	/// Assigning startColor through this cached module writes straight to the particle system.
	/// </summary>
	ParticleSystem.MainModule snowSettings;

	private void Start ()
	{
		// Rotation is applied to the particle system's parent, not to the system itself.
		snowTrans = snowRenderer.transform.parent;
		snowSettings = snowRenderer.main;
		this.snowSpriteDefaultColor = snowSettings.startColor.color;
		this.targetSpriteColor = this.snowSpriteDefaultColor;
		this.targetSpriteColor.a = 0;
		snowSettings.startColor = targetSpriteColor;
		snowRenderer.gameObject.SetActive (false);
		GameTimer.Instance.OnStep += this.HandleOnStep;
	}

	private void OnDestroy()
	{
		if(GameTimer.Instance != null)
			GameTimer.Instance.OnStep -= this.HandleOnStep;
	}

	private void HandleOnStep(int stepNo)
	{
		for (var i = 0; i < this.changes.Length; i++)
		{
			if (this.changes[i].onStep == stepNo)
			{
				// A new change takes over from the current mid-transition values; if several
				// entries share a step, only the last one keeps running.
				StopAllCoroutines ();
				// The duration is 2 / speed seconds; for example, a speed of 4 gives a 0.5 s
				// transition.
				StartCoroutine (FogTransition(
					this.changes[i].fogStartDistance,
					this.changes[i].fogEndDistance, 
					this.changes[i].alpha, Quaternion.Euler(0,0, this.changes[i].rotationZ),
					2f / this.changes [i].speed));
			}
		}
	}

	IEnumerator FogTransition(float tFogStart, float tFogEnd, float tAlpha, Quaternion tRotation, float time)
	{
		var sFogStart = RenderSettings.fogStartDistance;
		var sFogEnd = RenderSettings.fogEndDistance;
		Color sColor = snowSettings.startColor.color;
		// Only the alpha moves; RGB stays at the current start colour.
		Color tColor = sColor; tColor.a = tAlpha;
		Quaternion sRotation = snowTrans.rotation;
		snowRenderer.gameObject.SetActive (true);
		var ct = 0f;
		while (ct < time)
		{
			ct += Time.deltaTime;
			// Clamping keeps p at 1 when the last deltaTime overshoots the duration.
			var p = Mathf.Clamp01 (ct / time);
			RenderSettings.fogStartDistance = Mathf.Lerp (sFogStart, tFogStart, p);
			RenderSettings.fogEndDistance = Mathf.Lerp (sFogEnd, tFogEnd, p);
			snowSettings.startColor = Color.Lerp (sColor, tColor, p);
			snowTrans.rotation = Quaternion.Lerp (sRotation, tRotation, p);
			yield return null;
		}
		// Snow that ends up fully faded is deactivated; the threshold allows for float
		// imprecision.
		if (tAlpha < 0.01f)
		{
			snowRenderer.gameObject.SetActive (false);
		}
	}
}
