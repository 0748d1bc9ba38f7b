/*
 * Exposes a static status-bar call that takes a flag and does nothing.
 */
using UnityEngine;

public class StatusBarController
{
	public static void SetStatusBar (bool status)
	{
	}
}
