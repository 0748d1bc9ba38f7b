// Runs the short tweens of the interactive icons on one hidden object; each run has an id that can be asked about.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnimMaster : MonoBehaviour
{
	private static AnimMaster runner;
	private static int lastId;
	private static readonly HashSet<int> alive = new HashSet<int>();
	// The newest run per transform; an older run on the same transform stops at its next step.
	private static readonly Dictionary<Transform, int> newestRun = new Dictionary<Transform, int>();

	/// <summary>
	/// Tweens target.localScale to scale over duration seconds of real time (EaseOutExpo) and returns the run's id.
	/// </summary>
	public static int ScaleTo(Transform target, Vector3 scale, float duration)
	{
		int id = ++lastId;
		alive.Add(id);
		newestRun[target] = id;
		Runner.StartCoroutine(Scale(id, target, target.localScale, scale, duration));
		return id;
	}

	public static bool CoroutineStillAlive(int id)
	{
		return alive.Contains(id);
	}

	private static AnimMaster Runner
	{
		get
		{
			if (runner == null)
			{
				GameObject go = new GameObject("AnimMaster");
				go.hideFlags = HideFlags.HideAndDontSave;
				DontDestroyOnLoad(go);
				runner = go.AddComponent<AnimMaster>();
			}
			return runner;
		}
	}

	private static IEnumerator Scale(int id, Transform target, Vector3 from, Vector3 to, float duration)
	{
		float elapsed = 0f;
		while (target != null && newestRun[target] == id)
		{
			elapsed += Time.unscaledDeltaTime;
			target.localScale = EquationsPMGUI.ChangeVector(Mathf.Min(elapsed, duration), from, to - from, duration, EasePMGUI.EaseOutExpo);
			if (elapsed >= duration)
			{
				break;
			}
			yield return null;
		}
		if (target != null && newestRun.ContainsKey(target) && newestRun[target] == id)
		{
			newestRun.Remove(target);
		}
		alive.Remove(id);
	}
}
