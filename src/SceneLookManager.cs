/*
 * Holds the current level's bricks and the scene's background visuals. InitLevel runs when
 * LevelManager reports a finished load. It collects every Brick, assigns graph depths from the
 * first brick, reports bricks the walk did not reach, and records the game-over brick's depth as
 * the level length. The brick queries scan that collected array, so they need InitLevel to have
 * run first. On GameColorManager color changes it animates the gradient material through a
 * coroutine, recolors background materials and tints the per-scene copies of the brick materials.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SceneLookManager : MonoBehaviour
{
	private static SceneLookManager instance;

	public static SceneLookManager Instance
	{
		get
		{
			// Looks the manager up lazily and returns null when none is in the scene, so callers
			// must check.
			if (instance == null)
			{
				instance = FindObjectOfType(typeof(SceneLookManager)) as SceneLookManager;
				if (instance == null)
					return null;
			}
			return instance;
		}
	}


	Brick[] allSceneBricks;
	public Transform editorDebugTargetBall;
	public int levelBricksCount;
	public int levelCoinsCount
	{
		get
		{
			return 0;
		}
	}
	public SpriteRenderer gradientBgSprite;
	Material gradientBgMaterial;
	public GameObject bgCameraGameobject;

	public int StrokeIndex
	{
		get
		{
			return LevelManager.Instance.currentLevelInfo.strokeIndex;
		}
	}

	public float PerfectMarkerYOffset
	{
		get { return LevelManager.Instance.currentLevelInfo.perfectMarkerYOffset; }
	}

	public Material defaultBrickSharedMaterial;
	public Material disabledBrickSharedMaterial;
	public Material defaultBrickMaterialInstance;
	public Material disabledBrickMaterialInstance;

	Brick _firstBrick;
	Brick FirstBrick
	{
		get
		{
			// Returns the first brick in array order whose firstBrick flag is set, or null when
			// none is flagged or the array is empty.
			if (_firstBrick == null && allSceneBricks.Length > 0)
			{
				for (int i = 0; i < allSceneBricks.Length; i++)
				{
					if (allSceneBricks[i].firstBrick)
					{
						return allSceneBricks[i];
					}
				}
			}
			return null;
		}
	}


	public int GetBricksOfTypeCount(Brick.BehaviourType type)
	{
		int result = 0;
		for (int i = 0; i < allSceneBricks.Length; i++)
		{
			if (allSceneBricks[i].myBehaviourType == type)
			{
				result++;
			}
		}

		return result;
	}

	public int GetTurnsCount()
	{
		int result = 0;
		for (int i = 0; i < allSceneBricks.Length; i++)
		{
			// Only zigzag bricks with a turnBrick assigned count as turns.
			if (allSceneBricks[i].myBehaviourType == Brick.BehaviourType.Zigzag)
			{
				if (allSceneBricks[i].turnBrick != null)
					result++;
			}
		}
		return result;
	}

	void Awake()
	{
		// The gradient starts at the default colors of the level at index 0 before any level is
		// loaded; the brick materials are copied so later color changes tint these copies and
		// leave the shared assets untouched.
		gradientBgMaterial = gradientBgSprite.material;
		ForceSetBgGradientColors(GameColorManager.Instance.levelsDefaultColors[LevelManager.Instance.GetLevelIDFromLevelIndex(0)].gradientBg0, GameColorManager.Instance.levelsDefaultColors[LevelManager.Instance.GetLevelIDFromLevelIndex(0)].gradientBg1);

		if (editorDebugTargetBall)
			editorDebugTargetBall.gameObject.SetActive(false);

		defaultBrickMaterialInstance = new Material(defaultBrickSharedMaterial);
		disabledBrickMaterialInstance = new Material(disabledBrickSharedMaterial);

		LevelManager.Instance.OnLevelLoadIsDone += InitLevel;
		// The step handler only drives the debug target ball, so it is subscribed only when that
		// ball exists.
		if (editorDebugTargetBall)
			GameTimer.Instance.OnStep += HandlerOnStep;

		GameColorManager.Instance.OnColorChanged += ApplyColorChanges;
	}




	public void InitLevel(int levelNo)
	{
		allSceneBricks = FindObjectsOfType<Brick>();
		// SetArrayDepth from the first brick gives reachable bricks their depth; bricks still at
		// -1 afterwards were not reached.
		FirstBrick.SetArrayDepth(0);


		// Bricks are bucketed by depth, so every depth must be below 1000.
		List< Brick>[] tmpStepBricksArray = new List<Brick>[1000];

		for (int i = 0; i < allSceneBricks.Length; i++)
		{
			if (allSceneBricks[i].arrayDepth == -1)
			{
				if (allSceneBricks[i].name == "BrickPrefab")
					allSceneBricks[i].name += ("_outOfGraph" + i);
				
				Debug.LogError("Some Bricks are out of graph! name = " + allSceneBricks[i].name);
				// Unreached bricks get a distinguishable name when still default-named, are logged
				// and raise cancelSaveScene; they are left out of the buckets.
				cancelSaveScene = true;
				continue;
			}

			if (tmpStepBricksArray[allSceneBricks[i].arrayDepth] == null)
			{
				tmpStepBricksArray[allSceneBricks[i].arrayDepth] = new List<Brick>();
			}
			tmpStepBricksArray[allSceneBricks[i].arrayDepth].Add(allSceneBricks[i]);
	
		}


		for (int i = 0; i < allSceneBricks.Length; i++)
		{
			// The level length is the depth of the first game-over brick found; if there is none,
			// levelBricksCount keeps its previous value.
			if (allSceneBricks[i].gameOverBrick)
			{
				levelBricksCount = allSceneBricks[i].arrayDepth;
				break;
			}
		}
		Debug.Log("[GalmeLor] levelBricksCount = " + levelBricksCount);


		if (levelCoinsCount > 0)
			InitCoins();


		if (GameplayProgressController.Instance)
			GameplayProgressController.Instance.HandleLevelInit();
	}

	public static bool cancelSaveScene;

	/// <summary>
	/// Prepares the brick graph without a running level: inactive bricks are only renamed and
	/// logged, active ones get InitBrickBeforeSetArray, and the last brick flagged firstBrick
	/// becomes the root, so at least one must be flagged.
	/// </summary>
	public static void InitLevelInEditor()
	{
		Brick[] tmpAllSceneBricks = FindObjectsOfType<Brick>();

		Brick tmpfirstBrick = null;
		for (int i = 0; i < tmpAllSceneBricks.Length; i++)
		{
			if (!tmpAllSceneBricks[i].gameObject.activeSelf)
			{
				tmpAllSceneBricks[i].name += ("nonActive" + i);
				Debug.LogError("tmpAllSceneBricks[ " + i + " ] activeSelf = false; name = " + tmpAllSceneBricks[i].name);
			}
			else
				tmpAllSceneBricks[i].InitBrickBeforeSetArray();

			if (tmpAllSceneBricks[i].firstBrick)
				tmpfirstBrick = tmpAllSceneBricks[i];
		}
		tmpfirstBrick.SetArrayDepth(0);


		// Here depths must stay below 700.
		List<Brick>[] tmpStepBricksArray = new List<Brick>[700];

		for (int i = 0; i < tmpAllSceneBricks.Length; i++)
		{
			if (tmpAllSceneBricks[i].arrayDepth == -1)
			{
				if (tmpAllSceneBricks[i].name == "BrickPrefab")
					tmpAllSceneBricks[i].name += ("_outOfGraph" + i);
				
				Debug.LogError("Some Bricks are out of graph! name = " + tmpAllSceneBricks[i].name);
				cancelSaveScene = true;
				continue;
			}
			
			if (tmpStepBricksArray[tmpAllSceneBricks[i].arrayDepth] == null)
			{
				tmpStepBricksArray[tmpAllSceneBricks[i].arrayDepth] = new List<Brick>();
			}
			tmpStepBricksArray[tmpAllSceneBricks[i].arrayDepth].Add(tmpAllSceneBricks[i]);
		}




		// The first brick is initialized before the rest, then the others in ascending depth
		// order, which is why they were bucketed by depth.
		tmpfirstBrick.InitFirstBrickArrayAfterSetDepth();
		
		for (int i = 0; i < tmpStepBricksArray.Length; i++)	{	
			if (tmpStepBricksArray[i] == null)
				continue;
			foreach (Brick item in tmpStepBricksArray[i]) {
				if (! item.firstBrick)
					item.InitBrickArrayAfterSetDepth();
			}
		}


	}




	void HandlerOnStep(int stepCount)
	{
		if (! PlayerMovingTowards.showTargetMarker)
			return;

		if (editorDebugTargetBall == null)
			return;

		for (int j = 0; j < allSceneBricks.Length; j++)
		{
			// Only the first brick at the current step's depth is used: if its chosen next brick
			// shares that depth the ball marks the next brick, otherwise the brick itself; the
			// loop stops even when there is no next brick.
			if (allSceneBricks[j].arrayDepth == stepCount)
			{
				Brick targetNextBrick = allSceneBricks[j].GetTargetNextBrick();
				if (targetNextBrick != null)
				{
					if (targetNextBrick.arrayDepth == allSceneBricks[j].arrayDepth)
					{
						editorDebugTargetBall.position = targetNextBrick.posCenter;
						
					}
					else
					{
						editorDebugTargetBall.position = allSceneBricks[j].posCenter;
					
					}
				}

				break;
			}
		}

	}



	void InitCoins()
	{
		int num = -1;
		// Each coin gets up to 1001 random picks, since attempts runs 0 through 1000. A pick must
		// be a brick deeper than 16 whose coin is inactive and with no visible coin within 5
		// units. When none fits, the message is logged and the outer loop tries again for the same
		// coin, because the counter only advances on a placement.
		for (int i_levelCoins = 0; i_levelCoins < levelCoinsCount; )
		{
			int attempts = 0;
			bool placed = false;
			while (attempts++ <= 1000)
			{
				num = UnityEngine.Random.Range(0, allSceneBricks.Length);
				if (!IsCoinClosesThan(allSceneBricks[num].myCoin.transform.position, 5) 
					&& allSceneBricks[num].arrayDepth > 16 
					&& !allSceneBricks[num].myCoin.activeSelf)
				{
					allSceneBricks[num].SetCoinEnabled(true);
					i_levelCoins++;
					placed = true;
					break;
				}
			}
			if (!placed)
				Debug.LogError("wdexp");
		}
	}


	bool IsCoinClosesThan(Vector3 pos, float dist)
	{
		for (int i = 0; i < allSceneBricks.Length; i++)
		{
			// Only coins on active bricks count as neighbours.
			if (allSceneBricks [i].gameObject.activeSelf 
				&& allSceneBricks[i].myCoin.gameObject.activeSelf 
				&& Vector3.Distance(allSceneBricks[i].myCoin.transform.position, pos) < dist)
			{
				return true;
			}
		}
		return false;
	}






	public void SetBgColors(Color[] bgColors)
	{
		if (bgColors.Length <= 0)
		{
			return;
		}

		if (BgControler.CurrentInstance == null)
			return;

		// A single color only sets the camera background; with more, material i takes bgColors[i],
		// so the array needs at least as many entries as bgMaterials, and the camera takes the
		// first color halved toward white, e.g. pure black becomes mid grey (0.5, 0.5, 0.5).
		if (bgColors.Length == 1)
		{
			CameraMove.Instance.gameCamera.backgroundColor = bgColors[0];
		}
		else
		{
			for (int i = 0; i < BgControler.CurrentInstance.bgMaterials.Length; i++)
			{
				BgControler.CurrentInstance.bgMaterials[i].color = bgColors[i];
			}

			CameraMove.Instance.gameCamera.backgroundColor = Color.Lerp(bgColors[0], Color.white, 0.5f);
		}

	}



	/// <summary>
	/// Cross-fades the current background sprite in and the previous one out at speed 2, about half
	/// a second, then hides the old sprite and remembers the current one as the previous for the
	/// next fade.
	/// </summary>
	IEnumerator UpdateBg()
	{
		float factor = 0;
		Color c0 = new Color(1, 1, 1, 0), c = new Color(1, 1, 1, 1);
		
		do
		{
			factor += Time.deltaTime * 2.0f;
			
			currentBgSprite.color = Color.Lerp(c0, c, factor);
			if (lastBgSprite != null)
			{
				lastBgSprite.color = Color.Lerp(c, c0, factor);
			}
			yield return 0;
		} while (factor < 1);
		
		if (lastBgSprite != null)
		{
			lastBgSprite.gameObject.SetActive(false);
		}
		lastBgSprite = currentBgSprite;
	}

	int currentBgID;

	
	SpriteRenderer currentBgSprite;
	SpriteRenderer lastBgSprite;



	public Brick GetBrickWithDepth(int depth)
	{
		for (int i = 0; i < allSceneBricks.Length; i++)
		{
			if (allSceneBricks[i].arrayDepth == depth)
			{
				return allSceneBricks[i];
			}
		}
		return null;
	}



	/// <summary>
	/// Runs on every GameColorManager color change.
	/// </summary>
	void ApplyColorChanges()
	{
		SetBgGradientColors(GameColorManager.Instance.GetGradientTopColor(), GameColorManager.Instance.GetGradientBottomColor());
		SetBgColors(GameColorManager.Instance.currentLevelColorsDescription.bgColors);
		
		defaultBrickMaterialInstance.color = GameColorManager.Instance.currentLevelColorsDescription.defaultColor;
		disabledBrickMaterialInstance.color = GameColorManager.Instance.currentLevelColorsDescription.disabledColor;
	}

	public void ForceSetBgGradientColors(Color cTop, Color cBottom)
	{
		gradientBgMaterial.SetColor("_ColorTop", cTop);
		gradientBgMaterial.SetColor("_ColorBot", cBottom);
	}



	Color targetGradientColorTop;
	Color targetGradientColorBottom;
	public void SetBgGradientColors(Color cTop, Color cBottom)
	{
		targetGradientColorTop = cTop;
		targetGradientColorBottom = cBottom;
		
		// Restarting by name means a new call mid-fade stops the old fade, and the new one starts
		// from the colors the material shows at that moment.
		StopCoroutine("BgGradientCoroutine");
		StartCoroutine("BgGradientCoroutine");
	}
	
	IEnumerator BgGradientCoroutine()
	{
		Color currentTargetGradientColorTop = gradientBgMaterial.GetColor("_ColorTop");
		Color currentTargetGradientColorBottom = gradientBgMaterial.GetColor("_ColorBot");
		
		
		// Already at the target, so there is nothing to animate.
		if ((currentTargetGradientColorTop == targetGradientColorTop) && (currentTargetGradientColorBottom == targetGradientColorBottom))
			yield break;
		
		Color startTargetGradientColorTop = currentTargetGradientColorTop;
		Color startTargetGradientColorBottom = currentTargetGradientColorBottom;
		
		float factor = 0;
		float speed = 2.0f;
		
		do 
		{
			factor += Time.deltaTime * speed;
			currentTargetGradientColorTop = Color.Lerp(startTargetGradientColorTop, targetGradientColorTop, factor);
			currentTargetGradientColorBottom = Color.Lerp(startTargetGradientColorBottom, targetGradientColorBottom, factor);
			
			gradientBgMaterial.SetColor("_ColorTop", currentTargetGradientColorTop);
			gradientBgMaterial.SetColor("_ColorBot", currentTargetGradientColorBottom);
			
			yield return null;
		} while (factor < 1);
		
		// Setting the targets again after the loop leaves the exact final colors in the material.
		gradientBgMaterial.SetColor("_ColorTop", targetGradientColorTop);
		gradientBgMaterial.SetColor("_ColorBot", targetGradientColorBottom);
		
		yield break;
	}




	public void SetBgCameraActive(bool enableCamera)
	{
		bgCameraGameobject.SetActive(enableCamera);
	}

	public SpriteRenderer bgWhitePlaneRend;
	float whitePlaneAlpha;
	float whitePlaneSpeed;
	int whitePlaneCount = 1;

	public void ShowWhitePlane(float _whitePlaneAlpha = 0.33f, float _whitePlaneSpeed = 8)
	{
		whitePlaneAlpha = _whitePlaneAlpha;
		whitePlaneSpeed = _whitePlaneSpeed;
		StopCoroutine("ShowWhitePlaneCor");
		StartCoroutine("ShowWhitePlaneCor");
	}

	IEnumerator ShowWhitePlaneCor()
	{
		Color cAlpha = new Color(1, 1, 1, whitePlaneAlpha), cZero = new Color(1, 1, 1, 0.0f);

		// Each run shows the plane at whitePlaneAlpha and fades it to transparent, easing toward
		// 1.05 so factor passes 1; whitePlaneCount starts at 1 and is only decremented, so the
		// loop body runs once per call.
		do
		{
			bgWhitePlaneRend.color = cAlpha;
			bgWhitePlaneRend.enabled = true;


			float factor = 0;
			while (factor < 1)
			{
				factor = Mathf.Lerp(factor, 1.05f, Time.deltaTime * whitePlaneSpeed);
				
				bgWhitePlaneRend.color = Color.Lerp (cAlpha, cZero, factor);
				yield return 0;
			}
		} while (--whitePlaneCount > 0);
		bgWhitePlaneRend.enabled = false;

		yield break;
	}




}
