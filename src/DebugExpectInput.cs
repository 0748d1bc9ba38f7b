/*
 * Flashes indicatorObj for 0.1 seconds each time GameTimer raises OnExpectInput. Overlapping
 * signals each start their own coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DebugExpectInput : MonoBehaviour
{
	public GameObject indicatorObj;

	void Start()
	{
		indicatorObj.SetActive(false);

		GameTimer gameTimer = GameTimer.Instance;
		gameTimer.OnExpectInput += HandleInput;
	}

	void HandleInput()
	{
		StartCoroutine(InputCor());
	}

	IEnumerator InputCor()
	{
		indicatorObj.SetActive(true);
		yield return new WaitForSeconds(0.1f);
		indicatorObj.SetActive(false);
	}
}
