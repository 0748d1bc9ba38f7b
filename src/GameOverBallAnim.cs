/*
 * Lazily found scene singleton whose `StartAnim` parents a ball under `ballParent` at its local
 * origin and replays this object's `Animation`, which `Start` fetches.
 */
using UnityEngine;

public class GameOverBallAnim : MonoBehaviour
{
	private static GameOverBallAnim instance;

	public Transform ballParent;

	private Animation anim;

	public static GameOverBallAnim Instance
	{
		get
		{
			if (instance == null)
			{
				instance = (FindObjectOfType(typeof(GameOverBallAnim)) as GameOverBallAnim);
				if (instance == null)
				{
					return null;
				}
			}
			return instance;
		}
	}
	
	private void Start()
	{
		this.anim = base.GetComponent<Animation>();
	}
	
	private void OnDestroy()
	{
		instance = null;
	}
	
	public void StartAnim(Transform ballTransform)
	{
		ballTransform.parent = this.ballParent;
		ballTransform.localPosition = Vector3.zero;
		// Rewinding first makes every replay start from the beginning.
		anim.Rewind();
		anim.Play();
	}
}
