/*
 * Keeps an EventDispatcher's GameObject alive across scene loads.
 */
using UnityEngine;
using UnionAssets.FLE;

public class AsyncTask : EventDispatcher {

	public AsyncTask() 
	{
	}

	void Awake() 
	{ 
		DontDestroyOnLoad (gameObject);
	}
}
