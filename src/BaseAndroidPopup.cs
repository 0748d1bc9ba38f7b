/*
 * Popup base: on dismissal it dispatches "complete" with a CLOSED result, then destroys its game
 * object.
 */
using UnionAssets.FLE;
using UnityEngine;

public class BaseAndroidPopup : EventDispatcher
{
	public string title;
	public string message;

	public void onDismissed(string data)
	{
		dispatch("complete", AndroidDialogResult.CLOSED);
		UnityEngine.Object.Destroy(gameObject);
	}
}
