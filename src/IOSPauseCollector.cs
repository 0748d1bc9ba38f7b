/*
 * Raises PMMakePauseEvent from CollectPause when it has subscribers.
 */
using UnityEngine;

public class IOSPauseCollector : MonoBehaviour {
	public event AdAction PMMakePauseEvent;

	public void CollectPause()  {
		if(PMMakePauseEvent != null)  {
			PMMakePauseEvent();
		}
	}
}
