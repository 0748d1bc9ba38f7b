/*
 * List and GameObject helpers: an in-place shuffle, a switch between the "Obstacles" and
 * "Disabled" layers, and a Contains call for IList.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

internal static class GalmeLorExtensions
{
	public static void Randomize<T>(this IList<T> list) 
	{  
		// Fisher–Yates shuffle: each slot n, from the end, swaps with a random index from 0 to n.
		System.Random rng = new System.Random();

		int n = list.Count;  
		while (n > 1) 
		{  
			n--;  
			int k = rng.Next(n + 1);  
			T value = list[k];  
			list[k] = list[n];  
			list[n] = value;  
		}
	}

	public static void SetActiveOnLayer(this GameObject obj, bool active)
	{
		if(active)
		{
			GalmeLorLibrary.MoveToLayer(obj.transform, LayerMask.NameToLayer("Obstacles"));
		}
		else
		{
			GalmeLorLibrary.MoveToLayer(obj.transform, LayerMask.NameToLayer("Disabled"));
		}
	}

	public static bool Contains<T>(this IList<T> list, T obj)
	{
		// Resolves to the interface's own Contains, since instance methods take precedence over
		// extension methods.
		return list.Contains(obj);
	}
}
