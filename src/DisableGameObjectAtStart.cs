using UnityEngine;

public class DisableGameObjectAtStart : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Awake and OnEnable have already run by this point.
		gameObject.SetActive ( false);
	}
}
