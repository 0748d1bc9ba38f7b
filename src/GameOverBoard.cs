/*
 * Fills the end-of-level board from the progress, combo, level and mission managers, then runs a
 * timed reveal. `UpdateBoard` sets texts, colors, buttons and the missions row position, and calls
 * `StartAnimation`, which resets the crowns and starts `StartAnimCor`. That coroutine reveals
 * earned crowns one by one, each with its own scale pop, and grants diamond rewards. It then shows
 * the rate prompt or slides the missions row out when a chest is waiting.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GameOverBoard : MonoBehaviour
{
	public Text gameoverProgressTxt;

	public Image gameoverProgressImage;

	public Text gameoverBestProgressTxt;

	public GameObject restartButtonObject;

	public GameObject nextLevelButtonObject;

	public GameObject[] disableInIntroLevel;

	public GameObject[] enableInIntroLevel;

	public Image[] crownsDisabled;

	public Image[] crownsEnabled;

	public Text levelName;

	public Text longestCombo;

	public Text newBestCombo;

	public Image longestComboBg;

	public GuiRectAnim leftUpMissionsButton;

	private GuiRectAnim guiAnim;

	public Transform missionsButtonsParent;

	/// <summary>
	/// Target local y of `missionsButtonsParent` for a won (progress 100 or more) and a failed
	/// level; `Init` bakes these into full vectors.
	/// </summary>
	public float missionsButtonsParentPosWin;

	public float missionsButtonsParentPosFail;

	private Vector3 missionsButtonsParentPosWinVector3;

	private Vector3 missionsButtonsParentPosFailVector3;

	private bool initialized;

	private bool isPerfectCombo;

	/// <summary>
	/// Runs once; the cached vectors keep the parent's x and z as they were at the first call.
	/// </summary>
	private void Init()
	{
		if (this.initialized)
		{
			return;
		}
		this.initialized = true;
		Vector3 localPosition = this.missionsButtonsParent.localPosition;
		localPosition.y = this.missionsButtonsParentPosWin;
		this.missionsButtonsParentPosWinVector3 = localPosition;
		localPosition.y = this.missionsButtonsParentPosFail;
		this.missionsButtonsParentPosFailVector3 = localPosition;
		guiAnim = GetComponent<GuiRectAnim>();
	}
	
	public void UpdateBoard()
	{
		if (!this.initialized)
		{
			this.Init();
		}
		MissionsManager.Instance.missionBoardController.UpdateInformationOnGameOverBoard();
		// Progress is truncated toward zero, so 99.9 shows as 99 and does not count as a win.
		int num = (int)GameplayProgressController.Instance.currentProgress;
		if (num >= 100)
		{
			this.missionsButtonsParent.localPosition = this.missionsButtonsParentPosWinVector3;
			this.gameoverProgressTxt.color = GameColorManager.Instance.highlightTextGUIColor;
		}
		else
		{
			this.missionsButtonsParent.localPosition = this.missionsButtonsParentPosFailVector3;
			this.gameoverProgressTxt.color = GameColorManager.Instance.defaultTextGUIColor;
		}
		this.gameoverProgressTxt.text = num + "%";
		this.gameoverProgressImage.fillAmount = num / 100f;
		int intPerLevelPrefs = GameplayProgressController.Instance.previousBestProgress;
		// For example, 80% with a best of 90 shows the old best, 95% with a best of 90 (or any
		// progress with no best yet) shows the new-highscore label, and 0% shows nothing.
		if (num < 1)
		{
			this.gameoverProgressTxt.color = GameColorManager.Instance.defaultTextGUIColor;
			this.gameoverBestProgressTxt.text = string.Empty;
		}
		else if (intPerLevelPrefs > 0 && intPerLevelPrefs >= num)
		{
			this.gameoverBestProgressTxt.color = GameColorManager.Instance.defaultTextGUIColor;
			this.gameoverBestProgressTxt.text = Translator.GetValidatedString("Highscore") + " " + intPerLevelPrefs.ToString() + "%";
		}
		else
		{
			this.gameoverBestProgressTxt.color = GameColorManager.Instance.highlightTextGUIColor;
			this.gameoverBestProgressTxt.text = Translator.GetValidatedString("newHighscore").ToUpper();
		}
		// This decides the progress text color that is finally shown, overriding the assignments
		// above: only exactly 100 is highlighted.
		if (num == 100)
		{
			this.gameoverProgressTxt.color = GameColorManager.Instance.highlightTextGUIColor;
		}
		else
		{
			this.gameoverProgressTxt.color = GameColorManager.Instance.defaultTextGUIColor;
		}
		if (num == 100 && LevelManager.Instance.CanShowNextLevelButton())
		{
			this.restartButtonObject.SetActive(false);
			this.nextLevelButtonObject.SetActive(true);
		}
		else
		{
			this.restartButtonObject.SetActive(true);
			this.nextLevelButtonObject.SetActive(false);
		}
		// `AnimCrown` leaves crowns at 1.1 scale, so they are reset before a new reveal.
		for (int i = 0; i < this.crownsEnabled.Length; i++)
		{
			this.crownsEnabled[i].transform.localScale = Vector3.one;
		}
		this.levelName.text = LevelManager.Instance.currentLevelInfo.levelName;
		this.isPerfectCombo = PerfectTimeManager.Instance.CurrentComboIsPerfect;
		// A max combo of zero hides the whole combo row.
		if (PerfectTimeManager.Instance.currentMaxCombo == 0)
		{
			this.longestCombo.text = string.Empty;
			this.longestComboBg.enabled = false;
			this.newBestCombo.enabled = false;
		}
		else
		{
			this.newBestCombo.enabled = PerfectTimeManager.Instance.currentComboIsBest;
			if (this.isPerfectCombo)
			{
				this.longestCombo.color = GameColorManager.Instance.highlightTextGUIColor;
				this.longestCombo.text = Translator.GetValidatedString("perfectCombo") + " x " + PerfectTimeManager.Instance.currentMaxCombo;
			}
			else
			{
				this.longestCombo.color = GameColorManager.Instance.defaultTextGUIColor;
				this.longestCombo.text = Translator.GetValidatedString("Combo") + " x " + PerfectTimeManager.Instance.currentMaxCombo;
			}
			this.longestComboBg.enabled = true;
		}
		this.StartAnimation();
	}

	private void StartAnimation()
	{
		if (!this.initialized)
		{
			this.Init();
		}
		// Loops over `crownsDisabled` but also indexes `crownsEnabled`, so both arrays need the
		// same length.
		for (int i = 0; i < this.crownsDisabled.Length; i++)
		{
			this.crownsDisabled[i].enabled = true;
			this.crownsEnabled[i].enabled = false;
		}
		base.StartCoroutine(this.StartAnimCor());
	}
	
	private IEnumerator StartAnimCor()
	{
		// Timeline: 1.2 s, then one crown per 0.4 s up to `CrownsCount`; with two crowns the last
		// crown's wait ends at 2.0 s.
		yield return new WaitForSeconds(1.2f);
		for (int i = 0; i < this.crownsDisabled.Length; i++)
		{
			if (i >= PerfectTimeManager.Instance.CrownsCount)
			{
				break;
			}
			this.crownsDisabled[i].enabled = false;
			this.crownsEnabled[i].enabled = true;
			base.StartCoroutine(this.AnimCrown(i));
			// Only the first three crown indexes grant a diamond reward.
			if (i == 0)
			{
				SceneDiamondsRewardManager.Instance.AddDiamondsRewardIfNeed(SceneDiamondsRewardManager.LevelDiamondRewardType.crown_1, this.crownsEnabled[i].transform.position);
			}
			else if (i == 1)
			{
				SceneDiamondsRewardManager.Instance.AddDiamondsRewardIfNeed(SceneDiamondsRewardManager.LevelDiamondRewardType.crown_2, this.crownsEnabled[i].transform.position);
			}
			else if (i == 2)
			{
				SceneDiamondsRewardManager.Instance.AddDiamondsRewardIfNeed(SceneDiamondsRewardManager.LevelDiamondRewardType.crown_3, this.crownsEnabled[i].transform.position);
			}
			yield return new WaitForSeconds(0.4f);
			// If the board's `GuiRectAnim` is no longer showing, the coroutine ends here and every
			// later step, including the combo reward and the chest slide, is skipped.
			if (!this.guiAnim.show)
			{
				yield break;
			}
		}
		if (GameManager.Instance.levelWin)
		{
			yield return new WaitForSeconds(0.2f);
			GameManager.Instance.rateMeController.ShowIfNeeded();
		}
		if (this.isPerfectCombo)
		{
			SceneDiamondsRewardManager.Instance.AddDiamondsRewardIfNeed(SceneDiamondsRewardManager.LevelDiamondRewardType.perfectCombo, this.longestCombo.transform.position);
			this.longestCombo.color = GameColorManager.Instance.highlightTextGUIColor;
			this.longestCombo.text = Translator.GetValidatedString("perfectCombo").ToUpper() + " x " + PerfectTimeManager.Instance.currentMaxCombo;
			ParticlesManager.Instance.ShowParticles(GameColorManager.Instance.highlightTextGUIColor, this.longestComboBg.transform.position, 125);
			SoundManager.Instance.Play(SoundManager.Sound.crown, 1f, 1.45f, false);
		}
		// The chest slide takes priority; the second rate-me call is reached only when no chest is
		// waiting.
		if (MissionsManager.Instance.AllMissionsAreDone && MissionsManager.Instance.WaitingForOpenChest)
		{
			yield return new WaitForSeconds(0.2f);
			this.ShowOpenChestAnim();
		}
		else if (GameManager.Instance.levelWin)
		{
			yield return new WaitForSeconds(0.6f);
			GameManager.Instance.rateMeController.ShowIfNeeded();
		}
		yield break;
	}
	
	public void ShowOpenChestAnim()
	{
		EventManager.TrackGAEvent(EventManager.GAEventType.ScrEndGame_openChestAvailable, LevelManager.Instance.currentLevelInfo.levelName, GameManager.Instance.levelWin);
		base.StartCoroutine(this.AnimMissionButtonsParentToLeft());
	}
	
	private IEnumerator AnimCrown(int crownIndex)
	{
		Transform targetTrans = this.crownsEnabled[crownIndex].transform;
		Vector3 scale0 = Vector3.one;
		// The first phase grows from 1 to 1.66 at speed 10 (about 0.1 s) and the second shrinks to
		// 1.1 at speed 15 (about 0.067 s); `Lerp` clamps, so an overshooting factor lands exactly
		// on the target.
		Vector3 scale = scale0 * 1.66f;
		Vector3 scale2 = scale0 * 1.1f;
		float speed = 10f;
		float factor = 0f;
		bool playParticle = true;
		do
		{
			factor += Time.deltaTime * speed;
			targetTrans.localScale = Vector3.Lerp(scale0, scale, factor);
			// Effects fire once, halfway through the growth; crown index 2 gets 100 particles and
			// pitch 1.3.
			if (playParticle && factor > 0.5f)
			{
				playParticle = false;
				ParticlesManager.Instance.ShowParticles(Color.yellow, targetTrans.position, 50 + crownIndex * 25);
				SoundManager.Instance.Play(SoundManager.Sound.crown, 1f, 1f + crownIndex * 0.15f, false);
			}
			yield return null;
		}
		while (factor < 1f);
		factor = 0f;
		speed = 15f;
		do
		{
			factor += Time.deltaTime * speed;
			targetTrans.localScale = Vector3.Lerp(scale, scale2, factor);
			yield return null;
		}
		while (factor < 1f);
		yield break;
	}

	private IEnumerator AnimMissionButtonsParentToLeft()
	{
		this.leftUpMissionsButton.Hide();
		Vector3 targerPos = this.missionsButtonsParent.localPosition;
		targerPos.x = 2000f;
		Vector3 a;
		do
		{
			// Moves a fixed fraction of the remaining distance each frame (4 × deltaTime, about
			// 6.7% at 60 fps), so it slows near the target; the loop stops once x reaches 1995,
			// then snaps to 2000.
			this.missionsButtonsParent.localPosition = Vector3.Lerp(this.missionsButtonsParent.localPosition, targerPos, 4f * Time.deltaTime);
			yield return null;
			a = this.missionsButtonsParent.localPosition;
		}
		while (a.x < 1995f);
		this.missionsButtonsParent.localPosition = targerPos;
		yield break;
	}
}
