/*
 * Drives a level-select board that has one button panel, one 3D preview object and one brick
 * renderer per level, ordered by each level's list position, and slides them between left, center
 * and right slots. Show, the arrow buttons, direct level buttons and horizontal swipes all lead to
 * ShowLevel. ShowLevel updates texts, lock state, background colors and preview music, sets
 * currentLevelIndexOnList and resets updateMoveFactor. Update then eases every panel toward its
 * slot and, once the factor reaches 0.4, snaps the current one and deactivates the rest. Two
 * looping AudioSources crossfade each level's preview clip. The per-level arrays exist only after
 * Start has run InitAndSortTables, and Update ignores everything for 1.5 seconds after Start.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class LevelSelectBoardController : MonoBehaviour
{
	/// <summary>
	/// Cached by Instance on the first successful lookup; while no such component exists in the
	/// scene it stays null, so every lookup searches again.
	/// </summary>
	private static LevelSelectBoardController instance;
	public static LevelSelectBoardController Instance
	{
		get
		{
			if (instance == null) 
			{
				instance = FindObjectOfType( typeof(LevelSelectBoardController) ) as LevelSelectBoardController;
				if (instance == null) 
				{
					return null;
				}
			}
			return instance;
		}
	}

	/// <summary>
	/// Its first levelsCount children, in hierarchy order, are the per-level button panels;
	/// InitAndSortTables reorders them by list position.
	/// </summary>
	public Transform levelButtonsParent;
	/// <summary>
	/// Indexed by list position; it must hold at least as many dots as there are panels, because
	/// ShowLevel colors one dot per panel.
	/// </summary>
	public Image[] levelDots;

	private Transform[] levelButtonParent;
	public Text[] progressTxt;
	private Text[] namesTxt;

	public GameObject nextLevelButtonObj;
	public GameObject prevLevelButtonObj;
	/// <summary>
	/// List position of the level in the center slot; Show sets it to -1 briefly so ShowLevel
	/// treats the same level as a change.
	/// </summary>
	public int currentLevelIndexOnList;

	private Color dotEnabled;
	private Color dotDisabled;

	/// <summary>
	/// Local UI slots: left and right copy center but sit at x = -1536 and x = 1536.
	/// </summary>
	private Vector3 centerPos;
	private Vector3 leftPos;
	private Vector3 rightPos;

	/// <summary>
	/// World-space preview slots. Left and right take x = -delta3DPreviewParents and
	/// +delta3DPreviewParents outright, not as offsets from center, so with 9 and a center at x = 2
	/// they land at -9 and 9.
	/// </summary>
	private Vector3 centerPos3D;
	private Vector3 leftPos3D;
	private Vector3 rightPos3D;
	public float delta3DPreviewParents = 9f;

	/// <summary>
	/// Local position given to previews that are neither leaving nor entering when ShowLevel
	/// switches levels with music on.
	/// </summary>
	private Vector3 previewHidePos = new Vector3(0,-100,0);
	private Vector3 previewShowPos = Vector3.zero;

	private Vector3 scaleShow;
	private Vector3 scaleHide;

	/// <summary>
	/// Rate per second at which updateMoveFactor grows in Update.
	/// </summary>
	public float scrollSpeed = 6;

	private Image[] crown0enabled;
	private Image[] crown1enabled;
	private Image[] crown2enabled;

	private Image[] crown0disabled;
	private Image[] crown1disabled;
	private Image[] crown2disabled;

	private GameObject[] levelStats;
	private GameObject[] textTemporaryUnlocked;

    public GameObject gameName;

	public GuiRectAnim lockedAnim;
	public GuiRectAnim lockedVideoButtonAnim;

	public GuiRectAnim dotsParentAnim;
	public Text shopNotificationTxt;

	public bool automaticShowNextLevel;

	/**
	 * SOUNDS 
	 * **/
	private bool bypassUpdate = true;

	/// <summary>
	/// Awake loads one clip per name into sfxClips. PlayFadeSound indexes sfxClips by level ID, so
	/// this list must cover every ID.
	/// </summary>
	public string[] levelPreviewSoundNames = {"level0preview", "level1preview", "level2preview", "level3preview", "level4preview", "level5preview", "level6preview"};
	private AudioClip[] sfxClips;
	/// <summary>
	/// audioFadeUp holds the clip that is fading in or playing; audioFadeDown takes over the
	/// previous clip while it fades out.
	/// </summary>
	private AudioSource audioFadeUp;
	private AudioSource audioFadeDown;

	/// <summary>
	/// Digit tables for IntToRoman, each indexed by one decimal digit of the number.
	/// </summary>
	private string[] thou = { "", "M", "MM", "MMM" };
	private string[] hun = { "", "C", "CC", "CCC", "CD", "D", "DC", "DCC", "DCCC", "CM" };
	private string[] ten = { "", "X", "XX", "XXX", "XL", "L", "LX", "LXX", "LXXX", "XC" };
	private string[] ones = { "", "I", "II", "III", "IV", "V", "VI", "VII", "VIII", "IX" };

	public Transform[] previewObjects;
	public GuiAnim camera3DPreview;

	/// <summary>
	/// Parent of the preview objects, taken in Awake from the first entry before sorting.
	/// </summary>
	private GameObject praview3DParent;
	private string animatorParameterName = "Level";
	/// <summary>
	/// Level ID of the clip now playing or fading in; -1 means none, so the next PlayFadeSound is
	/// not skipped.
	/// </summary>
	private int currentPlayedMusicID = -1;
	/// <summary>
	/// Records whether the preview parent was active at Awake; Show reactivates it only in that
	/// case.
	/// </summary>
	private bool needToEnable3DParent;

	public MeshRenderer[] bricks;

	private GameObject[] maxComboObj;
	private Text[] maxComboTxt;
	private Image[] maxComboBg;
	private ExtremeModeSwitch[] extremeSwitches;

	private enum Board
	{
		unlocked,
		locked,
		toUnlock,
		energy
		
	}

	public GameObject buttonMissions;

	/// <summary>
	/// Set by the first Show and never cleared in this class, so Hide does nothing only before the
	/// first Show.
	/// </summary>
	private bool show;

	// Use this for initialization
	void Awake ()
	{
		// Read before Start sorts previewObjects, so this uses the parent of whichever object is
		// first in the Inspector.
		praview3DParent = previewObjects[0].parent.gameObject;
		needToEnable3DParent = praview3DParent.activeSelf;
		// Two sources let one clip fade out while the next fades in.
		this.audioFadeUp = this.gameObject.AddComponent<AudioSource>();
		this.audioFadeUp.loop = true;
		this.audioFadeDown = this.gameObject.AddComponent<AudioSource>();
		this.audioFadeDown.loop = true;

		this.sfxClips = new AudioClip[levelPreviewSoundNames.Length];

		// If no SoundManager exists at this point, every entry in sfxClips stays null.
		if(SoundManager.Instance)
		{
			for(int i = 0; i < this.sfxClips.Length; i++)
			{
				string path = SoundManager.Instance.sfxPath + levelPreviewSoundNames[i];
				this.sfxClips[i] = Resources.Load(path) as AudioClip;
			}
		}
	}

	IEnumerator Start ()
	{
		// Must come first, because the layout below reads levelButtonParent and the sorted
		// previewObjects.
		InitAndSortTables();

		dotEnabled = Color.white;
		dotDisabled = dotEnabled;
		dotDisabled.a = 0.5f;
		centerPos = levelButtonParent[0].localPosition;
		leftPos = centerPos;
		rightPos = centerPos;
		leftPos.x = -1536f;
		rightPos.x = 1536f;

		centerPos3D = previewObjects[1].position;
		leftPos3D = centerPos3D;
		rightPos3D = centerPos3D;
		leftPos3D.x = -this.delta3DPreviewParents;
		rightPos3D.x = this.delta3DPreviewParents;

		// A factor of 1 is above the 0.4 cutoff. Update therefore skips easing and, because
		// waitForDisableLevelButtons is set, snaps the panels and deactivates every non-current
		// one on its first active frame.
		updateMoveFactor = 1;
		scaleShow = new Vector3 (1, 1, 1);
		scaleHide = scaleShow * 0.6f;

		currentLevelIndexOnList = 0;

		waitForDisableLevelButtons = true;
		for(int i = 0; i < levelButtonParent.Length; i++)
		{
			if(i == currentLevelIndexOnList)
			{
				levelButtonParent[i].localPosition = centerPos;
				levelButtonParent[i].localScale = scaleShow;

				previewObjects[i].position = centerPos3D;
			}
			else if(i < currentLevelIndexOnList)
			{
				
				levelButtonParent[i].localPosition = leftPos;
				levelButtonParent[i].localScale = scaleHide;

				previewObjects[i].position = leftPos3D;
			}
			else if(i > currentLevelIndexOnList)
			{
			
				levelButtonParent[i].localPosition = rightPos;
				levelButtonParent[i].localScale = scaleHide;
				previewObjects[i].position = rightPos3D;
			}
		}

		for(int i = 0; i < levelDots.Length; i++)
		{
			if(i == currentLevelIndexOnList)
			{
				levelDots[i].color = dotEnabled; 
			}
			else
			{
				levelDots[i].color = dotDisabled;  
			}
		}
		
		GameDataManager.Instance.UpdateUnlockedLevels();

		// Until this wait ends, Update returns at once: no easing, no panel deactivation and no
		// swipe or tap handling.
		yield return new WaitForSeconds(1.5f);
		bypassUpdate = false;
	}

	private void InitAndSortTables()
	{
		int levelsCount;
		if(LevelManager.Instance)
		{
			levelsCount = LevelManager.Instance.GetLevelInfoLength;
		}
		else
		{
			levelsCount = 7;
		}
		Debug.Log("[GalmeLor] levelsCount = "+levelsCount);

		levelButtonParent = new Transform[levelsCount];
		progressTxt = new Text[levelsCount];
		namesTxt = new Text[levelsCount];

		crown0enabled = new Image[levelsCount];
		crown1enabled = new Image[levelsCount];
		crown2enabled = new Image[levelsCount];

		crown0disabled = new Image[levelsCount];
		crown1disabled = new Image[levelsCount];
		crown2disabled = new Image[levelsCount];

		levelStats = new GameObject[levelsCount];
		textTemporaryUnlocked = new GameObject[levelsCount];

		maxComboObj = new GameObject[levelsCount];
		maxComboTxt = new Text[levelsCount];
		maxComboBg = new Image[levelsCount];

		extremeSwitches = new ExtremeModeSwitch[levelsCount];

		for(int i = 0; i < levelsCount; i++)
		{
			// GetChild throws if levelButtonsParent has fewer children than levelsCount.
			levelButtonParent[i] = levelButtonsParent.GetChild(i);
		}

		Transform[] levelButtonParentSorted = new Transform[levelButtonParent.Length];
		Transform[] previewObjectsSorted = new Transform[previewObjects.Length];
		MeshRenderer[] bricksSorted = new MeshRenderer[bricks.Length];

		// Each level's indexOnList gives its slot, so the sorted arrays are read by list position.
		// For example, if level 0 has indexOnList 2, child 0, preview 0 and brick 0 all move to
		// slot 2. indexOnList values must be distinct and below levelsCount, or slots overwrite
		// each other and others stay null.
		for(int i = 0; i < levelsCount; i++)
		{
			int newIndex = LevelManager.Instance.levelsInfo[i].indexOnList;

			levelButtonParentSorted[newIndex] = levelButtonParent[i];
			previewObjectsSorted[newIndex] = previewObjects[i];
			bricksSorted[newIndex] = bricks[i];
		}

		levelButtonParent = levelButtonParentSorted;
		previewObjects = previewObjectsSorted;
		bricks = bricksSorted;

		// FindChild looks up each named child under the panel; every panel needs all of these
		// names.
		for(int i = 0; i < levelsCount; i++)
		{
			namesTxt[i] = levelButtonParent[i].FindChild("TextLevelName").GetComponent<Text>();

			levelStats[i] = levelButtonParent[i].FindChild("levelStats").gameObject;
			textTemporaryUnlocked[i] = levelButtonParent[i].FindChild("TemporaryUnlocked").gameObject;
			// Hidden here; UpdateTxts shows it for temporarily unlocked levels.
			textTemporaryUnlocked[i].SetActive(false);

			progressTxt[i] = levelStats[i].transform.FindChild("TextProgress").GetComponent<Text>();
			crown0enabled[i] = levelStats[i].transform.FindChild("Crown0enabled").GetComponent<Image>();
			crown1enabled[i] = levelStats[i].transform.FindChild("Crown1enabled").GetComponent<Image>();
			crown2enabled[i] = levelStats[i].transform.FindChild("Crown2enabled").GetComponent<Image>();

			crown0disabled[i] = levelStats[i].transform.FindChild("Crown0disabled").GetComponent<Image>();
			crown1disabled[i] = levelStats[i].transform.FindChild("Crown1disabled").GetComponent<Image>();
			crown2disabled[i] = levelStats[i].transform.FindChild("Crown2disabled").GetComponent<Image>();

			maxComboObj[i] = levelStats[i].transform.FindChild("MaxCombo").gameObject;
			maxComboTxt[i] = maxComboObj[i].transform.FindChild("MaxComboTxt").GetComponent<Text>();
			maxComboBg[i] = maxComboObj[i].GetComponent<Image>();

			extremeSwitches[i] = levelButtonParent[i].FindChild("DarkModeSwitch").GetComponent<ExtremeModeSwitch>();
		}

		// Each name comes from the level ID mapped from the list position, so it matches the
		// sorted panel.
		for(int i = 0; i < levelsCount; i++)
		{
			namesTxt[i].text = LevelManager.Instance.levelsInfo[LevelManager.Instance.GetLevelIDFromLevelIndex(i)].levelName;
		}

	}
	/// <summary>
	/// Builds the numeral one digit at a time from the tables. For example, 1994 gives M + CM + XC
	/// + IV = MCMXCIV, and 0 gives an empty string. The thousands table covers digits 0 to 3, so
	/// num must be from 0 to 3999.
	/// </summary>
	public string IntToRoman(int num)
	{
		string s = "";

		s += thou[num / 1000 % 10];
		s += hun[num / 100 % 10];
		s += ten[num / 10 % 10]; 
		s += ones[num % 10]; 

		return s;
	}

	/// <summary>
	/// Fades both preview sources out over time, but hides the preview parent at once.
	/// </summary>
	public void FadeAndDisableWhole3DObject()
	{
		FadeOutAllSounds();
		praview3DParent.SetActive(false);
	}

	/// <summary>
	/// Stops and clears both sources immediately instead of fading them.
	/// </summary>
	public void DisableWhole3DObject()
	{
		StopAllSounds();
		praview3DParent.SetActive(false);
	}

	public void Show ()
	{
		UpdateCrowns();
		// Setting the current index to -1 makes ShowLevel see a level change, so music for the
		// remembered level starts again.
		int prevLevelIndexOnList = currentLevelIndexOnList;
		currentLevelIndexOnList = -1;

		show = true;
		this.enabled = true;
        ignoreStartGameButton = false;

		// The first level slides in with animation; any other level is snapped into place through
		// HardShowLevel.
		if(prevLevelIndexOnList == 0)
		{
			ShowLevel(prevLevelIndexOnList, false);
		}
		else
		{
			ShowLevel(prevLevelIndexOnList, true);
		}

		// Game music stops so the level preview clip plays alone.
		if(SoundManager.Instance.music_on)
		{
			SoundManager.Instance.StopMusic();
		}

		if(automaticShowNextLevel)
		{
			StartCoroutine("AutomaticShowNextLevel");
		}

		if(this.needToEnable3DParent)
		{
			praview3DParent.SetActive(true);
		}
		if(!this.camera3DPreview.show)
		{
			this.camera3DPreview.Show();
		}


		// Restarting cancels a pending run from an earlier Show, so only one delayed state refresh
		// happens.
		StopCoroutine("AfterShowCor");
		StartCoroutine("AfterShowCor");

		// The shop badge is hidden when no balls or hats are available.
		int availableItemsCount = BoardManager.Instance.shop.GetAvailableBallsCount() + BoardManager.Instance.shop.GetAvailableHatsCount();

		if(availableItemsCount == 0)
		{
			this.shopNotificationTxt.transform.parent.gameObject.SetActive(false);
			shopNotificationTxt.text = string.Empty;
		}
		else
		{

			this.shopNotificationTxt.transform.parent.gameObject.SetActive(true);
			// N0 formats with group separators and no decimals in the current culture; for
			// example, 1234 shows as 1,234 in English.
			shopNotificationTxt.text = availableItemsCount.ToString("N0");
		}
	}

	/// <summary>
	/// Scrolls one level right after a second, then clears GameManager.blockButtons 0.66 seconds
	/// later. The scroll is ignored if updateMoveFactor is still below 0.2, which stays true while
	/// Update is bypassed.
	/// </summary>
	IEnumerator AutomaticShowNextLevel()
	{
		yield return new WaitForSeconds(1f);
		this.automaticShowNextLevel = false;
		LevelScrollerRight();
		yield return new WaitForSeconds(0.66f);
		GameManager.blockButtons = false;
	}

	/// <summary>
	/// Re-applies the lock state half a second after Show. Then, if the shop tutorial allows it,
	/// shows the tutorial after another half second.
	/// </summary>
	IEnumerator AfterShowCor()
	{
		yield return new WaitForSeconds(0.5f);

		if(IsCurrentLevelUnlocked())
		{
			SetBoardState(false);
		}
		else
		{
			SetBoardState(true);
		}

		if(GameManager.Instance.shopTutorialController.CanShow())
		{
			yield return new WaitForSeconds(0.5f);
			GameManager.Instance.shopTutorialController.Show();
		}
	}

	public void Hide ()
	{
		if(!show)
		{
			return;
		}
		StopCoroutine("AfterShowCor");

		// Cancels Update's pending snap, because the loop below already leaves only the current
		// panel and brick enabled.
		this.waitForDisableLevelButtons = false;

		for(int i = 0; i < levelButtonParent.Length; i++)
		{
			levelButtonParent[i].gameObject.SetActive(i == currentLevelIndexOnList);

			bricks[i].enabled = (i == currentLevelIndexOnList);
		}

		// Disabling the component stops Update, so no easing or swipe input runs while the board
		// is hidden.
		this.enabled = false;
        ignoreStartGameButton = false;

		camera3DPreview.Hide();
	}

	/// <summary>
	/// Refreshes each level's progress text, temporary-unlock marker, extreme switch and max-combo
	/// label. It loops by list position and reads saved values through each level's prefs suffix.
	/// </summary>
	private void UpdateTxts()
	{
		for(int i = 0; i < LevelManager.Instance.GetLevelInfoLength; i++)
		{
			int progress = GameDataManager.Instance.GetIntPerLevelPrefs(GameDataManager.PrefsType.progress, LevelManager.Instance.GetLevelInfoWithIndex(i).prefsSuffix, 0);

			progressTxt[i].text = progress + "%";

			if(GameDataManager.Instance.IsLevelUnlocked(LevelManager.Instance.GetLevelIDFromLevelIndex(i)))
			{
				// A temporarily unlocked level shows its marker; only a permanent unlock with 100%
				// progress unlocks the extreme switch.
				if(GameDataManager.Instance.IsLevelUnlockedTemporary(LevelManager.Instance.GetLevelIDFromLevelIndex(i)))
				{
					textTemporaryUnlocked[i].SetActive(true);
				}
				else if(progress == 100)
				{
					extremeSwitches[i].Unlock();
				}
			}

			int maxCombo = GameDataManager.Instance.GetIntPerLevelPrefs(GameDataManager.PrefsType.maxCombo, LevelManager.Instance.GetLevelInfoWithIndex(i).prefsSuffix, 0);
			// A max combo of 0 hides the label. A saved isPerfectCombo of 1 selects the
			// perfect-combo key and the highlight color. For example, a combo of 12 adds the
			// suffix ' x 12' to the key text.
			if (maxCombo > 0)
			{
				maxComboObj[i].SetActive(true);

				if (GameDataManager.Instance.GetIntPerLevelPrefs(GameDataManager.PrefsType.isPerfectCombo, LevelManager.Instance.GetLevelInfoWithIndex(i).prefsSuffix, 0) == 1)
				{
					maxComboTxt[i].GetComponent<TextTranslator>().SetKey("perfectCombo", " x " + maxCombo);
					maxComboTxt[i].color = GameColorManager.Instance.highlightTextGUIColor;
				}
				else
				{
					maxComboTxt[i].GetComponent<TextTranslator>().SetKey("Combo", " x " + maxCombo);
				}
			}
			else
			{
				maxComboObj[i].SetActive(false);
			}
		}
	}

	private void UpdateCrowns()
	{
		int[] crowns = new int[progressTxt.Length];
		// Set for any progress below 100, not only zero.
		bool[] hasZeroProgress = new bool[progressTxt.Length];

		// update crowns and progress progressTxt
		for(int i = 0; i < crowns.Length; i++)
		{
			crowns[i] = GameDataManager.Instance.GetIntPerLevelPrefs(GameDataManager.PrefsType.crowns, LevelManager.Instance.GetLevelInfoWithIndex(i).prefsSuffix, 0);

			if(GameDataManager.Instance.GetIntPerLevelPrefs(GameDataManager.PrefsType.progress, LevelManager.Instance.GetLevelInfoWithIndex(i).prefsSuffix, 0) < 100)
			{
				hasZeroProgress[i] = true;
			}
		}

		// Below 100% all three crowns show as disabled. At 100%, crown k is enabled when the saved
		// count exceeds k; for example, 2 crowns enables crown0 and crown1 and leaves crown2
		// disabled.
		for(int i = 0; i < crowns.Length; i++)
		{
			if(hasZeroProgress[i])
			{
				crown0enabled[i].enabled = false;
				crown1enabled[i].enabled = false;
				crown2enabled[i].enabled = false;

				crown0disabled[i].enabled = true;
				crown1disabled[i].enabled = true;
				crown2disabled[i].enabled = true;
			}
			else
			{
				if(crowns[i] > 0)
				{
					crown0enabled[i].enabled = true;
					crown0disabled[i].enabled = false;
				}	
				else
				{
					crown0enabled[i].enabled = false;
					crown0disabled[i].enabled = true;
				}

				if(crowns[i] > 1)
				{
					crown1enabled[i].enabled = true;
					crown1disabled[i].enabled = false;
				}	
				else
				{
					crown1enabled[i].enabled = false;
					crown1disabled[i].enabled = true;
				}

				if(crowns[i] > 2)
				{
					crown2enabled[i].enabled = true;
					crown2disabled[i].enabled = false;
				}	
				else
				{
					crown2enabled[i].enabled = false;
					crown2disabled[i].enabled = true;
				}
			}
		} 
	}

	/// <summary>
	/// Snaps every panel to its slot and leaves only the current one active, so it clears Update's
	/// pending deactivation. Preview objects are not moved here; Update still eases them because
	/// ShowLevel has just reset updateMoveFactor.
	/// </summary>
	private void HardShowLevel(int levelId)
	{
		currentLevelIndexOnList = levelId;

		this.waitForDisableLevelButtons = false;

		for(int i = 0; i < levelButtonParent.Length; i++)
		{
			levelButtonParent[i].gameObject.SetActive(i == currentLevelIndexOnList);

			if(i == currentLevelIndexOnList)
			{
				levelButtonParent[i].localPosition = centerPos;
				levelButtonParent[i].localScale = scaleShow;
			}
			else if(i < currentLevelIndexOnList)
			{
				
				levelButtonParent[i].localPosition = leftPos;
				levelButtonParent[i].localScale = scaleHide;
			}
			else if(i > currentLevelIndexOnList)
			{
			
				levelButtonParent[i].localPosition = rightPos;
				levelButtonParent[i].localScale = scaleHide;
			}
		}
	}

	/// <summary>
	/// Ignored while GameManager.blockButtons is set; otherwise plays the click sound and slides to
	/// the given list position.
	/// </summary>
	public void ButtonShowLevel(int levelId)
	{
		if(GameManager.blockButtons)
		{
			return;
		}
		SoundManager.Instance.Play(SoundManager.Sound.buttonDown, false);
		ShowLevel(levelId, false);
	}

	private void ShowLevel(int levelIndexOnList, bool hardWithoutAnim)
	{
		// The next and previous arrows hide at the last and first list positions.
		if(levelIndexOnList == levelButtonParent.Length - 1)
		{
			nextLevelButtonObj.SetActive(false);
		}
		else
		{
			nextLevelButtonObj.SetActive(true);
		}

		if(levelIndexOnList == 0)
		{
			prevLevelButtonObj.SetActive(false);
		}
		else
		{
			prevLevelButtonObj.SetActive(true);
		}

		// Texts are refreshed on every call, including calls that repeat the same level.
		UpdateTxts();

		// Music and preview hiding run only on a real change, with music on and no automatic
		// scroll pending. All previews other than the outgoing and incoming ones drop to
		// previewHidePos.
		if(this.currentLevelIndexOnList != levelIndexOnList)
		{
			if(SoundManager.Instance.music_on && !this.automaticShowNextLevel)
			{
				// The clip is chosen by level ID, mapped from the list position.
				PlayFadeSound(LevelManager.Instance.GetLevelIDFromLevelIndex(levelIndexOnList));

				for(int i = 0; i < previewObjects.Length; i++)
				{
					if(i != currentLevelIndexOnList && i != levelIndexOnList)
					{	
						previewObjects[i].localPosition = previewHidePos;
					}
				}
			}
		}

		currentLevelIndexOnList = levelIndexOnList;
		// Loops over the panel count and indexes levelDots with the same range.
		for(int i = 0; i < levelButtonParent.Length; i++)
		{
			if(i == currentLevelIndexOnList)
			{
				levelDots[i].color = dotEnabled; 
			}
			else
			{
				levelDots[i].color = dotDisabled;  
			}
		}

		
		// Restarts Update's easing from zero for the new layout.
		updateMoveFactor = 0;

		// Must come after currentLevelIndexOnList is set above, because SetBoardState and
		// IsCurrentLevelUnlocked read it.
		if(IsCurrentLevelUnlocked())
		{
			SetBoardState(false);
		}
		else
		{
			SetBoardState(true);
		}

		// The incoming panel and brick are enabled so they are visible while sliding; the outgoing
		// ones stay enabled until Update's snap step.
		levelButtonParent[levelIndexOnList].gameObject.SetActive(true);
		bricks[levelIndexOnList].enabled = true;

		if(hardWithoutAnim)
		{
			HardShowLevel(this.currentLevelIndexOnList);
		}
		else
		{
			// Tells Update to deactivate the other panels once easing ends.
			waitForDisableLevelButtons = true;
		}

		// Background colors are looked up by list position.
		SceneLookManager.Instance.SetBgGradientColors(GameColorManager.Instance.GetGradientTopColorForLevel(this.currentLevelIndexOnList), GameColorManager.Instance.GetGradientBottomColorForLevel(this.currentLevelIndexOnList));

		GameManager.Instance.DisableDarkMode();
	}

	public void ButtonScrollLeft()
	{
		if(GameManager.blockButtons)
		{
			return;
		}
		SoundManager.Instance.Play(SoundManager.Sound.buttonDown, false);
		LevelScrollerLeft();
	}

	public void ButtonScrollRight()
	{
		if(GameManager.blockButtons)
		{
			return;
		}
		SoundManager.Instance.Play(SoundManager.Sound.buttonDown, false);
		LevelScrollerRight();
	}

	private void LevelScrollerLeft()
	{
		// Rejects a new scroll until the current slide has progressed. At scrollSpeed 6 and 60
		// frames per second, updateMoveFactor gains 0.1 per frame, so this check passes after two
		// frames.
		if(updateMoveFactor < 0.2f)
		{
			return;
		}
		int levelID = currentLevelIndexOnList - 1;
		if(levelID < 0)
		{
			// Already at the first level: only the click sound plays, on top of the one
			// ButtonScrollLeft played.
			SoundManager.Instance.Play(SoundManager.Sound.buttonDown, false);
			return;
		}
		ShowLevel(levelID, false);
	}

	private void LevelScrollerRight()
	{
		if(updateMoveFactor < 0.2f)
		{
			return;
		}
		int levelID = currentLevelIndexOnList + 1;
		// At the last level the index is clamped, so ShowLevel re-shows the same level without
		// moving.
		if(levelID >= levelButtonParent.Length)
		{
			levelID = levelButtonParent.Length - 1;
		}
		ShowLevel(levelID, false);
	}

	/// <summary>
	/// Lerp factor for the current slide. It is 0 right after ShowLevel and grows by scrollSpeed
	/// per second; easing runs while it is below 0.4.
	/// </summary>
	private float updateMoveFactor;
	/// <summary>
	/// Set when a slide starts; cleared after Update snaps the current panel and deactivates the
	/// others.
	/// </summary>
	private bool waitForDisableLevelButtons;

	// Update is called once per frame
	void Update ()
	{
		if(bypassUpdate)
		{
			return;
		}


		// Each frame moves every panel and preview a fraction updateMoveFactor of the remaining
		// way to its slot. At scrollSpeed 6 and 60 frames per second the fractions are 0, 0.1, 0.2
		// and 0.3, which leaves 0.9 × 0.8 × 0.7 ≈ 0.5 of the distance for the snap.
		if(updateMoveFactor < 0.4f)
		{
			for(int i = 0; i < levelButtonParent.Length; i++)
			{
				if(i == currentLevelIndexOnList)
				{
					levelButtonParent[i].localPosition = Vector3.Lerp(levelButtonParent[i].localPosition, this.centerPos, updateMoveFactor);
					levelButtonParent[i].localScale = Vector3.Lerp(levelButtonParent[i].localScale, scaleShow, updateMoveFactor);

					previewObjects[i].position = Vector3.Lerp(previewObjects[i].position, this.centerPos3D, updateMoveFactor);
				}
				else if(i < currentLevelIndexOnList)
				{
					
					levelButtonParent[i].localPosition = Vector3.Lerp(levelButtonParent[i].localPosition, leftPos, updateMoveFactor);
					levelButtonParent[i].localScale = Vector3.Lerp(levelButtonParent[i].localScale, scaleHide, updateMoveFactor);

					previewObjects[i].position = Vector3.Lerp(previewObjects[i].position, this.leftPos3D, updateMoveFactor);
				}
				else if(i > currentLevelIndexOnList)
				{
				
					levelButtonParent[i].localPosition = Vector3.Lerp(levelButtonParent[i].localPosition, rightPos, updateMoveFactor);
					levelButtonParent[i].localScale = Vector3.Lerp(levelButtonParent[i].localScale, scaleHide, updateMoveFactor);

					previewObjects[i].position = Vector3.Lerp(previewObjects[i].position, this.rightPos3D, updateMoveFactor);
				}
			}

			updateMoveFactor += scrollSpeed * Time.deltaTime;
		}
		else
		{
			// Snaps the current panel and preview exactly to center and leaves only its panel and
			// brick active.
			if(waitForDisableLevelButtons)
			{
				waitForDisableLevelButtons = false;
				levelButtonParent[currentLevelIndexOnList].localPosition = centerPos;
				levelButtonParent[currentLevelIndexOnList].localScale = scaleShow;
				previewObjects[currentLevelIndexOnList].position = centerPos3D;

				for(int i = 0; i < levelButtonParent.Length; i++)
				{
					levelButtonParent[i].gameObject.SetActive(i == currentLevelIndexOnList);


					bricks[i].enabled = (i == currentLevelIndexOnList);
				}
			}	
		}

		// The press position and time are recorded only while the level-select board is current.
		if(Input.GetMouseButtonDown(0))
		{
			if(CanSwipe())
			{
				xMousePosDown = Input.mousePosition.x;
				mouseDownTime = Time.time;
			}
		}
		else if(Input.GetMouseButtonUp(0))
		{
			bool slided = false;
			if(CanSwipe())
			{
				float xDecision = Input.mousePosition.x - xMousePosDown;
				// A swipe must end within 0.66 seconds and travel more than 10% of screen width,
				// for example 108 pixels on a 1080-wide screen. Dragging right shows the previous
				// level; dragging left shows the next.
				if(Time.time - mouseDownTime < 0.66f)
				{
					if(xDecision > Screen.width * 0.1f)
					{
						slided = true;
						LevelScrollerLeft();
					}
					else if(xDecision < -(float)Screen.width * 0.1f)
					{
						slided = true;
						LevelScrollerRight();
					}
				}
				
			}

			// A release that did not swipe starts the current level if it lies between 20% and 66%
			// of screen height, measured from the bottom.
			if(!slided)
			{
				if(Input.mousePosition.y < Screen.height * 0.66f)
				{
					if(Input.mousePosition.y > Screen.height * 0.2f)
					{
						EmulateStartLevelButton();
					}
				}
			}
		}
	}

	/// <summary>
	/// Starts the level at the current list position, passing its level ID.
	/// </summary>
	private void EmulateStartLevelButton()
	{
		LevelManager.Instance.StartLevelButtonPressed(LevelManager.Instance.GetLevelIDFromLevelIndex(this.currentLevelIndexOnList));
	}
	

	private float xMousePosDown;
	private float mouseDownTime;

	private bool CanSwipe()
	{
		return (BoardManager.Instance.currentBoard == BoardManager.Board.levelSelect);
	}

	/**
	 * SOUNDS 
	 * **/
	private void StopAllSounds()
	{
		// Resetting to -1 lets the next PlayFadeSound start, even for the same level.
		currentPlayedMusicID = -1;

		this.audioFadeDown.Stop();
		this.audioFadeUp.Stop();

		this.audioFadeDown.clip = null;
		this.audioFadeUp.clip = null;
	}

	private void FadeOutAllSounds()
	{
		currentPlayedMusicID = -1;

		// Cancels a running crossfade so it cannot raise a volume while both sources fade out.
		StopCoroutine("CrossFade");
		StopCoroutine("FadeAll");
		StartCoroutine("FadeAll");
	}

	private void PlayFadeSound(int levelID, bool switchClips = true)
	{
		// The same level is already playing or fading in, so nothing changes.
		if(currentPlayedMusicID == levelID)
		{
			return;
		}

		currentPlayedMusicID = levelID;

		// The outgoing clip moves to the fade-down source at the same sample position and volume,
		// so it carries on without a gap while the new one fades in.
		if(switchClips)
		{
			this.audioFadeDown.clip = this.audioFadeUp.clip;
			this.audioFadeDown.timeSamples = this.audioFadeUp.timeSamples;
			this.audioFadeDown.volume = this.audioFadeUp.volume;
			this.audioFadeDown.Play();
		}
		else
		{
			// With no clip to fade out, CrossFade skips its first phase and starts the new clip at
			// once.
			this.audioFadeDown.clip = null;
		}

		this.audioFadeUp.timeSamples = 0;
		this.audioFadeUp.volume = 0;
		// Indexed by level ID; null if the clip was not loaded in Awake.
		this.audioFadeUp.clip = this.sfxClips[levelID];
		this.audioFadeUp.Stop();

		// Stopping both coroutines first keeps a single fade in control of the volumes.
		StopCoroutine("FadeAll");
		StopCoroutine("CrossFade");
		StartCoroutine("CrossFade");
	}

	public float crossfadeSpeed = 1f;
	private float maxVolume = 0.5f;
	/// <summary>
	/// First lowers the old clip alone until its volume is at most 0.4. Then it starts the new clip
	/// and moves both together until the old one is silent and the new one reaches maxVolume. With
	/// crossfadeSpeed 1 and the old clip at 0.5, phase one lasts about 0.1 seconds and phase two
	/// about 0.5. AudioSource clamps volume to 0..1, so the old clip's volume reaches exactly 0.
	/// </summary>
	private IEnumerator CrossFade() 
	{
		if(this.audioFadeDown.clip != null)
		{
			do 
			{
				this.audioFadeDown.volume -= Time.deltaTime * crossfadeSpeed;
				yield return null;
			} 
			while (this.audioFadeDown.volume > 0.4f);
		}

		this.audioFadeUp.Play();


		do
		{
			this.audioFadeDown.volume -= Time.deltaTime * crossfadeSpeed;

			if(this.audioFadeUp.volume < maxVolume)
			{
				this.audioFadeUp.volume += Time.deltaTime * crossfadeSpeed;
			}

			yield return null;
		}
		while (this.audioFadeDown.volume > 0 || this.audioFadeUp.volume < maxVolume);

		this.audioFadeDown.clip = null;
		// The last increment can overshoot maxVolume, so the volume is set to it exactly.
		this.audioFadeUp.volume = maxVolume;
	}

	/// <summary>
	/// Lowers both sources at twice crossfadeSpeed until both are silent, then stops them; their
	/// clips are kept.
	/// </summary>
	private IEnumerator FadeAll()
	{
		do
		{
			this.audioFadeDown.volume -= Time.deltaTime * crossfadeSpeed * 2f;
			this.audioFadeUp.volume -= Time.deltaTime * crossfadeSpeed * 2f;

			yield return null;
		}
		while (this.audioFadeDown.volume > 0 || this.audioFadeUp.volume > 0);

		this.audioFadeDown.Stop();
		this.audioFadeUp.Stop();
	}

	/// <summary>
	/// Passes false because, after DisableMusic, the fade-up source holds a stopped, silent clip
	/// that should not be faded out again. DisableMusic also resets currentPlayedMusicID, so this
	/// call is not skipped.
	/// </summary>
	public void EnableMusic()
	{
		PlayFadeSound(LevelManager.Instance.GetLevelIDFromLevelIndex(currentLevelIndexOnList), false);
	}

	public void DisableMusic()
	{
		FadeOutAllSounds();
	}

	/// <summary>
	/// Both states show the game name, the level name and the missions button. Locked hides the
	/// level stats and shows the lock panel, plus the video-unlock button when allowed; unlocked
	/// does the reverse. It reads currentLevelIndexOnList, so that must be set first.
	/// </summary>
	private void SetBoardState(bool isLocked)
	{
		if(isLocked)
		{
			levelStats[currentLevelIndexOnList].SetActive(false);
            gameName.SetActive(true);
			namesTxt[currentLevelIndexOnList].gameObject.SetActive(true);
			buttonMissions.SetActive(true);
			lockedAnim.Show();
			if(CanShowUnlockForVideoButton())
			{
				lockedVideoButtonAnim.Show();
			}
		}
		else
		{
			levelStats[currentLevelIndexOnList].SetActive(true);
            gameName.SetActive(true);
			namesTxt[currentLevelIndexOnList].gameObject.SetActive(true);
			buttonMissions.SetActive(true);
			lockedAnim.Hide();
			lockedVideoButtonAnim.Hide();
		}
	}

	/// <summary>
	/// Needs both the config switch and an available video for this bonus type.
	/// </summary>
	private bool CanShowUnlockForVideoButton()
	{
		return (ParametersFromConfig.SHOW_TEMPORARY_UNLOCK_LEVEL_BY_VIDEO && PluginsBinding.Instance.IsVideoAvailable(PluginsBinding.BonusType.temporaryUnlockLevel));
	}

	private bool IsCurrentLevelUnlocked()
	{
		return GameDataManager.Instance.IsLevelUnlocked(LevelManager.Instance.GetLevelIDFromLevelIndex(this.currentLevelIndexOnList));
	}

	public void BackToDefaultBoard()
	{
		Debug.LogError("BackToDefaultBoard();");
	}

	public void ShowVideoToUnlockLevel()
	{
		PluginsBinding.Instance.ShowVideo(PluginsBinding.BonusType.temporaryUnlockLevel, 0.5f);
	}

	/// <summary>
	/// Marks and records the unlock, then runs Show to rebuild texts, lock state and music for the
	/// same list position.
	/// </summary>
	public void TemporaryUnlockCurrentLevel()
	{
		this.textTemporaryUnlocked[currentLevelIndexOnList].SetActive(true);
		GameDataManager.Instance.TemporaryUnlockLevel(LevelManager.Instance.GetLevelIDFromLevelIndex(currentLevelIndexOnList));
		Show();
	}

	/// <summary>
	/// Looked up by list position, not by level ID.
	/// </summary>
	public string GetTemporaryUnlockLevelName()
	{
		return LevelManager.Instance.GetLevelInfoWithIndex(currentLevelIndexOnList).levelName;
	}

	public void ClearTemporaryUnlockedLevel(int levelID)
	{
		// Negative IDs are ignored.
		if (levelID < 0)
		{
			return;
		}

		// The marker is found by converting the ID to a list position, and the saved state is
		// cleared for the same levelID parameter.
		textTemporaryUnlocked[LevelManager.Instance.GetLevelIndexFromLevelID(levelID)].SetActive(false);
		GameDataManager.Instance.ClearTemporaryUnlocked(levelID);
	}

    /// <summary>
    /// Reset to false by Show and Hide.
    /// </summary>
    public static bool ignoreStartGameButton = false;
}
