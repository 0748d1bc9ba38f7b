/*
 * Plays a one-shot jump effect. Show places it at the player's position with the brick's rotation
 * and restarts the animation, and Update hides it again once playback stops.
 */
using UnityEngine;

public class JumpFx : MonoBehaviour
{
	private static JumpFx instance;
	public static JumpFx Instance
	{
		get{return instance;}
	}

	public Animation fbxAnim;

	private Transform trans;

	void Start ()
	{
		instance = this;
		trans = transform;
		gameObject.SetActive(false);
	}

	void Update ()
	{
		if(!fbxAnim.isPlaying)
		{
			gameObject.SetActive(false);
		}
	}

	public void Show(Transform playerTrans, Transform brickTrans)
	{
		gameObject.SetActive(true);

		trans.position = playerTrans.position;
		trans.rotation = brickTrans.rotation;
		
		// Rewind restarts from the first frame, even if Show is called again while the effect is
		// still playing.
		fbxAnim.Rewind();
		fbxAnim.Play();
	}
}
