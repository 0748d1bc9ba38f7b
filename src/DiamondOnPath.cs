/*
 * Places a collectible diamond on a brick at a percentage of the level's path and reveals it once
 * that brick finishes its show animation. Touching it fades and enlarges it, then hides it. Init
 * must run first: it caches components, shares one material and stores the start and end colour
 * and scale. ShowOnPath then either shows at once or subscribes HandleShowBrick to the brick's
 * completion event, which Hide unsubscribes.
 */
using UnityEngine;
using System.Collections;

public class DiamondOnPath : MonoBehaviour
{
	private int myPercentOfPath = 0;
	private int myID;

	private Transform trans;
	private Animation anim;
	private Collider coll;

	private Color c0, c1;
	private Vector3 s1, s2;

	private Material mat;
	private Brick currentBrick;

	public void Init(int showOnPercent, int id){
		trans = transform;
		myPercentOfPath = showOnPercent;
		myID = id;
		anim = GetComponentInChildren<Animation>();
		coll = GetComponent<BoxCollider>();
		coll.enabled = false;
		// The first renderer's material is handed to every other renderer, so one colour change
		// fades the whole diamond.
		foreach(MeshRenderer m in GetComponentsInChildren<MeshRenderer>()){
			if(mat == null){
				mat = m.material;
			}else{
				m.material = mat;
			}
		}
		c1 = mat.color;
		c0 = c1;
		c0.a = 0f;
		s1 = trans.localScale;
		s2 = s1 * 4f;
	}

	public void ShowOnPath(){
		// For example, 50 percent of a path length of 80 gives depth 40; the cast truncates any
		// fraction.
		int depth = (int)(LevelManager.Instance.currentLevelInfo.pathLength * (myPercentOfPath * 0.01f));
		currentBrick = SceneLookManager.Instance.GetBrickWithDepth(depth);
		// A non-solid brick is swapped for the brick returned by GetTargetNextBrick.
		if(currentBrick.myBehaviourType != Enums.TileBehaviour.solid){
			currentBrick = currentBrick.GetTargetNextBrick();
		}
		trans.position = currentBrick.posCenter + (currentBrick.trans.up * 0.75f);
		trans.rotation = currentBrick.trans.rotation;

		if(currentBrick.animShowType == Brick.BrickAnimType.nothing){
			HandleShowBrick ();
		} else {
			currentBrick.OnShowBrickAnimCompleted += HandleShowBrick;
		}
	}
	
	public void Hide(){
		if (currentBrick != null) {
			currentBrick.OnShowBrickAnimCompleted -= HandleShowBrick;
			currentBrick = null;
		}
		anim.Stop ();
		gameObject.SetActive (false);
	}

	private void OnTriggerEnter(Collider c){
		// Disabling the collider first means the reward below is given only once while the fade
		// runs.
		coll.enabled = false;
		if (currentBrick == null) {
			//not shown on path
			return;
		}
		SceneDiamondsRewardManager.Instance.AddDiamondOnPath (myID, ParticlesManager.Instance.MainWorldToCameraWorldPosition(currentBrick.trans.position));
		SoundManager.Instance.Play (SoundManager.Sound.diamondCollect, false);
 		StartCoroutine ("AnimHide");
	}
	private IEnumerator AnimHide(){
		float factor = 0f;
		float speed = 3.2f;
		do {
			// Unscaled time keeps the fade running when timeScale is zero. At speed 3.2 it lasts
			// about 0.31 seconds.
			factor += Time.unscaledDeltaTime * speed;
			mat.color = Color.Lerp (c1, c0, factor);
			trans.localScale = Vector3.Lerp (s1, s2, factor);
			yield return null;
		} while (factor < 1f);
		Hide ();
	}

	private void HandleShowBrick(){
		trans.localScale = s1;
		coll.enabled = true;
		mat.color = c1;
		gameObject.SetActive (true);
		anim.Play ("Idle");
	}
}
