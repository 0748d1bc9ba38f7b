/*
 * Spawns a pool of BgParticle clones from one template and drives them from game events: hidden at
 * game start, shown on the first beat, and given the level's sprite and scale range when a level
 * loads. It also flashes a white overlay plane that fades out. Nothing is spawned or subscribed
 * when firstParticle is missing or enableBgParticles is off.
 */
using UnityEngine;
using System.Collections;

public class BgParticlesManager : MonoBehaviour
{
	private static BgParticlesManager instance;
	public static BgParticlesManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = (BgParticlesManager)FindObjectOfType(typeof(BgParticlesManager));

				if (instance == null)
				{
					return null;
				}
			}
			return instance;
		}
	}

	public bool enableBgParticles;
	public int particlesCount = 20;
	public GameObject firstParticle;
	public Vector2 fromPos;
	public Vector2 toPos;
	public Camera gameplayCamera;
	public SpriteRenderer bgWhitePlaneRend;

	private BgParticle[] allParticles;
	private int whitePlaneCount = 1;

	public Sprite[] sprites;
	public float[] minScales;
	public float[] maxScales;

	private float whitePlaneAlpha;
	private float whitePlaneSpeed;

	void Start()
	{
		bgWhitePlaneRend.enabled = false;
		if (firstParticle == null) return;
		if (!enableBgParticles)
		{
			return;
		}

		// particlesCount must be at least 1; slot 0 is the template itself, and the rest are
		// clones under the same parent at random spots inside the fromPos to toPos rectangle.
		allParticles = new BgParticle[particlesCount];
		allParticles[0] = firstParticle.GetComponent<BgParticle>();
		Transform particleParent = firstParticle.transform.parent;
		for (int i = 1; i < particlesCount; i++)
		{
			Transform particle = Instantiate(firstParticle).transform;
			particle.parent = particleParent;
			particle.localPosition = GetRandomPos();
			allParticles[i] = particle.GetComponent<BgParticle>();
			allParticles[i].sampleIndex = GetRandomSampleIndex();
			particle.localRotation = Quaternion.identity;

			allParticles[i].Hide();
		}

		allParticles[0].Hide();
		firstParticle.transform.localPosition = GetRandomPos();
		// The template gets an index from 0 to 63 and the clones from 0 to 15, since the integer
		// Random.Range excludes its upper bound.
		firstParticle.GetComponent<BgParticle>().sampleIndex = Random.Range(0, 64);
		// Detaching the shared parent keeps the particles in place when the manager's hierarchy
		// moves.
		particleParent.parent = null;

		GameManager.Instance.OnGameStart += HandleGameStart;
		LevelManager.Instance.OnLevelLoadIsDone += HandleOnLevelLoaded;
		GameTimer.Instance.OnFirstBeat += HandleFirstBeat;
	}

	#region RandomGeneration
	public Vector3 GetRandomPos()
	{
		return new Vector3(Random.Range(fromPos.x, toPos.x), Random.Range(fromPos.y, toPos.y), 0f);
	}

	public int GetRandomSampleIndex()
	{
		return Random.Range(0, 16);
	}
	#endregion

	void HandleOnLevelLoaded(int levelID)
	{
		if (!enableBgParticles)
		{
			return;
		}

		SetParticles(levelID);
		for (int i = 0; i < allParticles.Length; i++)
		{
			// sprites, minScales and maxScales are indexed by levelID, so each needs an entry per
			// level.
			allParticles[i].SetMinMaxScale(minScales[levelID], maxScales[levelID]);
		}
	}

	public void SetParticles(int levelID)
	{
		if (allParticles != null)
		{
			for (int i = 0; i < allParticles.Length; i++)
			{
				allParticles[i].SetSprite(sprites[levelID]);
			}
		}
	}

	void HandleGameStart()
	{
		HideAllParticles();
		if (!enableBgParticles)
		{
			return;
		}

		for (int i = 0; i < allParticles.Length; i++)
		{
			allParticles[i].ResetOnGameStart();
			allParticles[i].Hide();
		}
	}

	void HandleFirstBeat()
	{
		if (!enableBgParticles)
		{
			return;
		}
		for (int i = 0; i < allParticles.Length; i++)
		{
			allParticles[i].Show();
		}
	}

	#region WhitePlane
	public void ShowWhitePlane(float _whitePlaneAlpha = 0.33f, float _whitePlaneSpeed = 8f)
	{
		whitePlaneAlpha = _whitePlaneAlpha;
		whitePlaneSpeed = _whitePlaneSpeed;
		// Stopping by name first restarts the fade from full alpha instead of running two fades at
		// once.
		StopCoroutine("ShowWhitePlaneCor");
		StartCoroutine("ShowWhitePlaneCor");
	}

	IEnumerator ShowWhitePlaneCor()
	{
		Color color = new Color(1f, 1f, 1f, whitePlaneAlpha);
		Color color0 = new Color(1f, 1f, 1f, 0f);


		// whitePlaneCount starts at 1 and only decreases, so the do-while makes one pass per run.
		do
		{
			bgWhitePlaneRend.color = color;
			bgWhitePlaneRend.enabled = true;

			float factor = 0f;
			// Lerping toward 1.05 instead of 1 lets factor pass 1 in finite time; at speed 8 and
			// 60 fps that takes about 22 frames.
			do
			{
				factor = Mathf.Lerp(factor, 1.05f, Time.deltaTime * whitePlaneSpeed);
				bgWhitePlaneRend.color = Color.Lerp(color, color0, factor);
				yield return 0;

			} while (factor < 1f);
		} while (--whitePlaneCount > 0);
		bgWhitePlaneRend.enabled = false;
		yield break;
	}
	#endregion

	public void HideAllParticles()
	{
		if (allParticles != null)
		{
			for (int i = 0; i < allParticles.Length; i++)
			{
				allParticles[i].Hide();
			}
		}
	}
}
