/*
 * Attachable component whose Start and Update hooks run no code.
 */
using UnityEngine;

public class AndroidFiksuProvider
	: MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
