/*
 * Shows a message marker above a brick. Show places it, picks one of four text and animation
 * variants from its screen position, plays "Show" and starts ShowCor. ShowCor fades the text in.
 * HideWithAnim starts HideCor, which plays "Hide", fades the text out and then deactivates the
 * object. Update keeps turning it toward the camera while it is enabled.
 */
using UnityEngine;
using System.Collections;

public class PathMarker : MonoBehaviour
{
	public Transform trans;
	TextMesh currentTextMesh;
	Animation currentAnim;
	public float offsetY;
	public float rotateLerpSpeed = 6;
	Material myMaterial, myHiscoreMaterial;
	Vector3 scale0, scale1, scale2, vector3Zero;

	public Camera mainCamera;
	public Animation[] anims;

	// LU, LD, RD, RU
	public TextMesh[] texts;
	public MeshRenderer[] rends, hiscoreRends;

	enum MyPos
	{
		LU, LD, RD, RU
	}

	MyPos myCurrentPos;

	/// <summary>
	/// The marker's screen point is compared with the screen centre on each axis. The chosen enum
	/// value is used as an index into texts and anims, so both arrays must follow the enum order.
	/// </summary>
	void DetermineCurrentPos()
	{
		Vector3 scrPos = mainCamera.WorldToScreenPoint(trans.position);

		if (scrPos.x > Screen.width * 0.5f)
		{
			if (scrPos.y > Screen.height * 0.5f)
			{
				myCurrentPos = MyPos.LD;
			}
			else
			{
				myCurrentPos = MyPos.LU;
			}
		}
		else
		{
			if (scrPos.y > Screen.height * 0.5f)
			{
				myCurrentPos = MyPos.RD;
			}
			else
			{
				myCurrentPos = MyPos.RU;
			}
		}
	}

	void Start()
	{
		// The Show clip runs at one and a half times its normal speed.
		for (int i = 0; i < anims.Length; i++) anims[i]["Show"].speed = 1.5f;

		// material
		for (int i = 0; i < rends.Length; i++) {
			// Every renderer after the first gets the first renderer's material instance, so one
			// colour change in ChangeColor reaches them all.
			if (i == 0) {
				myMaterial = rends [i].material;
			} else {
				rends [i].material = myMaterial;
			}
		}

		for (int i = 0; i < hiscoreRends.Length; i++) {
			if (i == 0) {
				myHiscoreMaterial = hiscoreRends [i].material;
			} else {
				hiscoreRends [i].material = myHiscoreMaterial;
			}
		}

		currentTextMesh = texts [0];
		// c0 and c1 hold the same colour: c0 is fully transparent and c1 is opaque.
		c0 = c1 = currentTextMesh.color;
		c0.a = 0;
		c1.a = 1;

		Hide();
		enabled = false;
	}
	bool needToEnableRenderers;

	public void HideRenderers()
	{
		// HideRenderers records whether the object was active, so ShowRenderers re-enables only
		// what it disabled. Both need currentAnim, which is set in Show.
		needToEnableRenderers = gameObject.activeSelf;
		if (needToEnableRenderers)
		{
			currentTextMesh.GetComponent<MeshRenderer>().enabled = false;
			foreach (var _ in currentAnim.GetComponentsInChildren<MeshRenderer>()) _.enabled = false;
		}
	}

	public void ShowRenderers()
	{
		if (needToEnableRenderers)
		{
			currentTextMesh.GetComponent<MeshRenderer>().enabled = true;
			foreach (var _ in currentAnim.GetComponentsInChildren<MeshRenderer>()) _.enabled = true;
		}
	}

	void Update()
	{
		
		// The rotation eases toward facing the camera; at speed 6 and 60 fps each frame covers
		// about a tenth of the remaining turn.
		trans.rotation = Quaternion.Lerp(trans.rotation, Quaternion.LookRotation(CameraMove.Instance.cameraTrans.position - trans.position, CameraMove.Instance.cameraTrans.up), Time.deltaTime * rotateLerpSpeed);
	}

	string myMsg;
	Color c0, c1;

	public void ChangeColor(Color textColor, Color bgColor, Color hiscoreBgColor)
	{
		c1 = textColor;
		c0 = textColor;
		c0.a = 0;
		c1.a = 1;

		foreach (TextMesh t in texts)
		{
			t.color = textColor;
		}

		myMaterial.color = bgColor;
		
		// The material is null when hiscoreRends is empty.
		if(myHiscoreMaterial) myHiscoreMaterial.color = hiscoreBgColor;
	}

	/// <param name="targetBrick">Target brick.</param>
	/// <param name="msg">Message.</param>
	public void Show(Brick targetBrick, string msg)
	{
		/// 명시적으로 끄게 되어있으면 보여주지 않는다.
		if (!Settings.Instance.debugEnabledEffects)
			return;

		/// 명시적으로 다크모드로 갔을경우에..
		if (GameManager.Instance.darkModeEnabled == true)
			return;

		// The marker turns to the camera at once, so the eased rotation in Update starts from an
		// aligned pose.
		trans.LookAt(CameraMove.Instance.cameraTrans);

		gameObject.SetActive(true);
		enabled = true;
		trans.position = targetBrick.trans.position + new Vector3(0, offsetY, 0);

		DetermineCurrentPos();

		currentTextMesh = texts[(int)myCurrentPos];
		for (int i = 0; i < texts.Length; i++)
		{
			texts[i].gameObject.SetActive(i == (int)myCurrentPos);
		}

		currentAnim = anims[(int)myCurrentPos];
		for (int i = 0; i < anims.Length; i++)
		{
			anims[i].gameObject.SetActive(i == (int)myCurrentPos);
		}


		currentAnim.Play("Show");
		// The text stays blank until ShowCor's first loop ends.
		currentTextMesh.text = string.Empty;
		myMsg = msg;
		// Any running fade is stopped so the two coroutines never write the colour together.
		StopCoroutine("ShowCor");
		StopCoroutine("HideCor");
		StartCoroutine("ShowCor");
	}

	IEnumerator ShowCor()
	{
		yield return new WaitForSeconds(0.5f);

		float factor = 0;
		float speed = 3;
		// At speed 3 each loop lasts about a third of a second. The first loop only waits, and the
		// second fades the text from c0 to c1.
		do
		{
			factor += Time.deltaTime * speed;
			yield return null;
		} while (factor < 1);

		currentTextMesh.color = c0;
		currentTextMesh.text = myMsg;

		factor = 0;
		do
		{
			factor += Time.deltaTime * speed;
			currentTextMesh.color = Color.Lerp(c0, c1, factor);
			yield return null;
		}
		while (factor < 1);
	}


	public void Hide()
	{
		gameObject.SetActive(false);
		enabled = false;
	}

	public void HideWithAnim()
	{
		// An inactive object cannot start coroutines.
		if (gameObject.activeInHierarchy)
		{
			StopCoroutine("ShowCor");
			StopCoroutine("HideCor");
			StartCoroutine("HideCor");
		}
	}

	IEnumerator HideCor()
	{
		yield return new WaitForSeconds(0.5f);
		
		currentAnim.Play("Hide");
		
		float speed = 5;
		
		float factor = 0;

		// Deactivation waits until the 0.2 second fade has finished and the Hide clip has stopped
		// playing.
		do
		{
			factor += Time.deltaTime * speed;
			currentTextMesh.color = Color.Lerp(c1, c0, factor);
			yield return null;
		}
		while (factor < 1 || currentAnim.isPlaying);

		Hide();
	}
}
