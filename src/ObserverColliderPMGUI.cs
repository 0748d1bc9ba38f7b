// The part of a PMGUI object that DragObserverPMGUI reports drags to: a drag that starts on this object's collider.
using System;
using UnityEngine;

public class ObserverColliderPMGUI : MonoBehaviour
{
	// True: the drag ends as soon as the finger leaves this collider. False: it follows the finger until release.
	public bool registerInAreaOnly = true;

	public event Action<ObserverTouchPMGUI> BeginMove;
	public event Action<ObserverTouchPMGUI> Moving;
	public event Action<ObserverTouchPMGUI> EndMove;

	internal void OnBeginMove(ObserverTouchPMGUI touch)
	{
		if (BeginMove != null)
		{
			BeginMove(touch);
		}
	}

	internal void OnMoving(ObserverTouchPMGUI touch)
	{
		if (Moving != null)
		{
			Moving(touch);
		}
	}

	internal void OnEndMove(ObserverTouchPMGUI touch)
	{
		if (EndMove != null)
		{
			EndMove(touch);
		}
	}
}
