/*
 * A MonoBehaviour whose Start and Update methods are empty.
 */
using UnityEngine;

public class InfinarioCoroutines : MonoBehaviour {
	void Start () {
	}

	void Update () {
	}
}
