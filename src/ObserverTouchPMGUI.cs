// One drag as DragObserverPMGUI reports it to an ObserverColliderPMGUI: how far it moved in world space this frame.
using UnityEngine;

public class ObserverTouchPMGUI
{
    public Vector3 deltaWorldPosition;
}
