// Easing equations of the PMGUI tweens (Penner style): the value at time t of a change from begin over duration.
using UnityEngine;

public static class EquationsPMGUI
{
	public static Vector3 ChangeVector(float t, Vector3 begin, Vector3 change, float duration, EasePMGUI ease)
	{
		return new Vector3(
			ChangeFloat(t, begin.x, change.x, duration, ease),
			ChangeFloat(t, begin.y, change.y, duration, ease),
			ChangeFloat(t, begin.z, change.z, duration, ease));
	}

	public static float ChangeFloat(float t, float begin, float change, float duration, EasePMGUI ease)
	{
		switch (ease)
		{
		case EasePMGUI.EaseOutExpo:
		default:
			return EaseOutExpo(t, begin, change, duration);
		}
	}

	// Fast start, slow end; exactly begin + change at t = duration (and for a zero duration).
	private static float EaseOutExpo(float t, float b, float c, float d)
	{
		if (d <= 0f || t >= d)
		{
			return b + c;
		}
		return c * (1f - Mathf.Pow(2f, -10f * t / d)) + b;
	}
}
