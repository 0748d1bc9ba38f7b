// The scene's PMGUI drag source: turns the first touch (or the mouse) into drags of the ObserverColliderPMGUI it starts on.
using UnityEngine;

public class DragObserverPMGUI : MonoBehaviour
{
	public static DragObserverPMGUI Instance { get; private set; }

	// The camera the PMGUI objects are seen through; Camera.main when not set.
	public Camera Cam;

	private ObserverColliderPMGUI current;
	private ObserverTouchPMGUI touch = new ObserverTouchPMGUI();
	private Vector3 lastWorldPosition;
	private bool wasPressed;

	void Awake()
	{
		Instance = this;
		if (Cam == null)
		{
			Cam = Camera.main;
		}
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	void Update()
	{
		Vector3 screenPosition;
		bool pressed = GetPointer(out screenPosition);
		bool began = pressed && !wasPressed;
		wasPressed = pressed;

		if (current == null)
		{
			// A drag starts on the press that hits an observed collider.
			if (began)
			{
				current = HitObserver(screenPosition);
				if (current != null)
				{
					lastWorldPosition = ToWorld(screenPosition);
					touch.deltaWorldPosition = Vector3.zero;
					current.OnBeginMove(touch);
				}
			}
			return;
		}

		if (!pressed || (current.registerInAreaOnly && HitObserver(screenPosition) != current))
		{
			ObserverColliderPMGUI ended = current;
			current = null;
			touch.deltaWorldPosition = Vector3.zero;
			ended.OnEndMove(touch);
			return;
		}

		Vector3 worldPosition = ToWorld(screenPosition);
		touch.deltaWorldPosition = worldPosition - lastWorldPosition;
		lastWorldPosition = worldPosition;
		if (touch.deltaWorldPosition != Vector3.zero)
		{
			current.OnMoving(touch);
		}
	}

	private bool GetPointer(out Vector3 screenPosition)
	{
		if (Input.touchCount > 0)
		{
			Touch first = Input.GetTouch(0);
			screenPosition = first.position;
			return first.phase != TouchPhase.Ended && first.phase != TouchPhase.Canceled;
		}
		screenPosition = Input.mousePosition;
		return Input.GetMouseButton(0);
	}

	private ObserverColliderPMGUI HitObserver(Vector3 screenPosition)
	{
		if (Cam == null)
		{
			return null;
		}
		RaycastHit hit;
		if (Physics.Raycast(Cam.ScreenPointToRay(screenPosition), out hit, Cam.farClipPlane))
		{
			return hit.collider.GetComponent<ObserverColliderPMGUI>();
		}
		return null;
	}

	private Vector3 ToWorld(Vector3 screenPosition)
	{
		// At the depth of the dragged object, so a drag moves it with the finger (orthographic or perspective).
		screenPosition.z = Vector3.Dot(current.transform.position - Cam.transform.position, Cam.transform.forward);
		return Cam.ScreenToWorldPoint(screenPosition);
	}
}
