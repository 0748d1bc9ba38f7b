/*
 * Handles coin pickup: when a collider enters a coin's trigger, the coin plays its sound unless
 * the level is already won, passes its transform to the one shared pickup effect, and hides
 * itself. The effect moves to the coin, turns toward a target, restarts its animation and shows a
 * glow that fades and grows. It hides again once both the glow and the animation have finished.
 */
using UnityEngine;

public class Coin : MonoBehaviour
{
	
	[HideInInspector]
	public Transform trans;
	
    void Start ()
	{
		trans = transform;	
	}
	
	void OnTriggerEnter(Collider c)
	{
		if (!GameManager.Instance.levelWin)
		{
			SoundManager.Instance.Play (SoundManager.Sound.coin, false);
		}
		
		CoinPickUp.Instance.Show (trans);
		
		gameObject.SetActive(false);
	}
}

public class CoinPickUp : MonoBehaviour 
{
	static CoinPickUp instance;
	public static CoinPickUp Instance 
	{
		get
		{
			return instance;
		}
	}
	
	public Animation fbxAnim;
	public SpriteRenderer glowRend;
	public Transform lookAtTrans;
	Transform glowTrans;
	float speed = 2f;
	float factor;
	Color targetColor;
	
	Transform trans;
	
	Vector3 s0, s1;
	
	void Start ()
	{
		// Start sets the shared instance before hiding the object, so it must run before any coin
		// is touched, or Instance is still null in Coin.
		instance = this;
		
		glowRend.enabled = false;
		targetColor = new Color (1f, 1f, 1f, 1f);
		
		trans = transform;
	
		glowRend.sortingOrder = 1;
		glowTrans = glowRend.transform;
		
		s0 = new Vector3 (1f, 1f, 1f);
		s1 = new Vector3 (1.5f, 1.5f, 1.5f);
		
		gameObject.SetActive (false);
	}
	void Update ()
	{
		targetColor.a = factor;
		glowRend.color = targetColor;
		
		glowTrans.localScale = Vector3.Lerp (s1, s0, factor);
		
		// factor drops by 2 per second from 1, so the glow takes about 0.5 s to go from opaque at
		// scale 1 to clear at scale 1.5.
		factor -= Time.deltaTime * speed;
		
		if (factor <= 0 )
		{
			if (!fbxAnim.isPlaying)
			{
				glowRend.enabled = false;
				gameObject.SetActive (false);
			}
		}
	}
	
	public void Show (Transform coinTrans)
	{
		gameObject.SetActive (true);
		
		trans.position = coinTrans.position;
		trans.LookAt (lookAtTrans);
	
		fbxAnim.Rewind ();
		fbxAnim.Play ();
		glowTrans.localScale = s0;
		
		glowRend.enabled = true;
		factor = 1f;
		targetColor.a = factor;
	}
}
