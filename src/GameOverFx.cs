/*
 * Plays a one-shot explosion. `Start` registers the instance and hides the object; `Show` tints
 * the material with the player color, places the effect at the player with a random rotation,
 * replays it and hides it after 2 s.
 */
using System;
using UnityEngine;

public class GameOverFx : MonoBehaviour
{
	private static GameOverFx instance;

	public Animation fbxAnim;

	private Transform trans;

	public Material explosionMaterial;

	public static GameOverFx Instance
	{
		get
		{
			// Null until `Start` has run.
			return instance;
		}
	}
	
	private void Start()
	{
		instance = this;
		this.trans = base.transform;
		base.gameObject.SetActive(false);
	}
	
	public void Show(Transform playerFixedTrans)
	{
		SceneLookManager.Instance.ShowWhitePlane(0.5f, 4f);
		this.explosionMaterial.color = GameColorManager.Instance.PlayerColor;
		base.gameObject.SetActive(true);
		this.trans.position = playerFixedTrans.position;
		this.trans.rotation = Quaternion.Euler(UnityEngine.Random.Range(0f, 360f), UnityEngine.Random.Range(0f, 360f), UnityEngine.Random.Range(0f, 360f));
		this.fbxAnim.Rewind();
		this.fbxAnim.Play();
		base.Invoke("DisableGameObject", 2f);
	}
	
	private void DisableGameObject()
	{
		base.gameObject.SetActive(false);
	}
}
