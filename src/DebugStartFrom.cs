/*
 * Replays the GameTimer's current input pattern on its own. For each true slot in currentInputTab,
 * it waits until the middle of that step, measured from when the coroutine started. It then sets
 * the static AUTO_INPUT flag and plays the button sound.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DebugStartFrom : MonoBehaviour
{
	public int startFrom;

	public static bool AUTO_INPUT;

	public bool enableAutoplay = true;

	private void StartAutoplayCoroutine()
	{
		StartCoroutine(AutoplayCoroutine());
	}

	IEnumerator AutoplayCoroutine()
	{
		float[] times = new float[GameTimer.Instance.currentInputTab.Length];
		for (int i = 0; i < times.Length; i++)
		{
			if (GameTimer.Instance.currentInputTab[i])
			{
				// For example, with an interval of 0.5, slot 2 fires at 2*0.5+0.25 = 1.25 s.
				times[i] = i * GameTimer.Instance.currentStepInterval + GameTimer.Instance.currentStepInterval * 0.5f;
			}
		}
		int index = -1;
		bool run = true;
		float startTime = Time.time;
		do
		{
			index++;
			if (index >= times.Length)
			{
				run = false;
				break;
			}
			else if (times[index] == 0)
			{
				continue;
			}
			do
			{
				yield return null;
			}
			while (Time.time - startTime <= times[index]);
			// This class only ever sets the flag to true and never clears it.
			AUTO_INPUT = true;
			SoundManager.Instance.Play(SoundManager.Sound.buttonDown, false);
			Debug.LogError("AUTO_INPUT times[index]: " + times[index] + ", real time: " + (Time.time - startTime));
		}
		while (run);
		yield return null;
	}
}
