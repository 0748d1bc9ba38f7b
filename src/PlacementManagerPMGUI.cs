/*
 * Computes world positions that pin an object to an edge or corner of an orthographic camera's
 * view, and can write them back to a Transform. SetScreenEdgePosition reads the position,
 * GetScreenEdgePosition turns the edge into a direction, runs SetupAxisPlacement once for x and
 * once for y, then adds a bounds-centre correction. Axes whose direction is zero keep their
 * original coordinate, and z is always kept. The camera comes from DragObserverPMGUI when it has
 * an instance, otherwise Camera.main.
 */
using UnityEngine;

public class PlacementManagerPMGUI {

	public enum ScreenEdgePosition {
		TopLeft,
		TopRight,
		BottomLeft,
		BottomRight,
		Top,
		Bottom,
		Left,
		Right,
		None = 999
	}
	/// <summary>
	/// Full visible width and height in world units, filled on the first read of ScreenWorldSize
	/// and reused while non-zero.
	/// </summary>
	Vector2 screenWorldSize;
	
	static PlacementManagerPMGUI instance;
	public static PlacementManagerPMGUI Instance {
		get {
			if(instance==null) {
				instance = new PlacementManagerPMGUI();
			}
			return instance;
		}
	}
	
	//------------------------------------
	public Camera Cam {
		get {
			if(DragObserverPMGUI.Instance!=null) {
				return DragObserverPMGUI.Instance.Cam;
			}
			return Camera.main;
		}
	}
	
	
	//------------------------------------
	public Vector2 ScreenWorldSize
	{
		get
		{
			// Height is twice the orthographic half-height and width follows the screen aspect;
			// orthographicSize 5 at 1920x1080 gives 10 by about 17.78.
			if(screenWorldSize==Vector2.zero) {
				screenWorldSize.y = Cam.orthographicSize * 2;
				screenWorldSize.x = screenWorldSize.y * Screen.width / Screen.height;
			}
			return screenWorldSize;
		}
	}
	
	
	public Vector3 GetScreenEdgePosition( ScreenEdgePosition screenEdgePosition, Transform transform, Vector3 originPosition, Bounds bounds, Vector2 margin, bool localPosition, bool insideScreen)
	{
		Vector2 direction = GetRelativeDirection (screenEdgePosition);
		// Multiplying by direction squared keeps the pivot-to-bounds-centre offset only on axes
		// that move, so the bounds rather than the pivot sit against the edge; Vector2.Scale drops
		// z, so no z offset is added.
		Vector3 boundsBounds = Vector2.Scale ((transform.position - bounds.center), Vector2.Scale (direction, direction));
		
		// temporal var.
		Vector3 targetPosition = originPosition;
		
		// orthographicSize is half the view height, so these are half extents measured from the
		// camera centre.
		float maxOrthographicSize = Cam.orthographicSize;
		float maxOrthographicSize_W = maxOrthographicSize * ((float)Screen.width / Screen.height);

		targetPosition [0] = SetupAxisPlacement (originPosition, margin, bounds.size, maxOrthographicSize_W, 0, direction, localPosition,
			insideScreen);

		targetPosition [1] = SetupAxisPlacement (originPosition, margin, bounds.size, maxOrthographicSize, 1, direction, localPosition,
			insideScreen);

		return targetPosition + boundsBounds;
	}
	
	//------------------------------------
	public Vector3 SetScreenEdgePosition(ScreenEdgePosition screenEdgePosition, Transform transform, Bounds bounds, Vector2 margin, bool localPosition)
	{
		Vector3 originPosition = transform.position;
		
		// In local mode coordinates are relative to the parent, and CalculateBasePosition supplies
		// zero instead of the camera position.
		if(localPosition) {
			originPosition = transform.localPosition;
		}
		originPosition = GetScreenEdgePosition (screenEdgePosition, transform, originPosition, bounds, margin, localPosition, true);
		if(localPosition) {
			transform.localPosition = originPosition;
		} else {
			transform.position = originPosition;
		}
		return originPosition;
	}


	/// <summary>
	/// Example: half width 8.89, direction x -1 (Left), size.x 2, margin.x 0.5, inside the screen
	/// gives 8.89 - (1 + 0.5) = 7.39, so x becomes base x - 7.39; outside the screen the half size
	/// and margin are added, placing the object just past the edge.
	/// </summary>
	private float SetupAxisPlacement(Vector3 originPosition, Vector2 margin, Vector2 size, float screenWorldSize, int axis, Vector2 direction, bool localPosition,
		bool insideScreen){

		// temporal var.
		float targetPosition = originPosition [axis];
		float margin_Axis = margin [axis];

		if(direction[axis] != 0 ) {
			float temporal;
			if(insideScreen){
				temporal = screenWorldSize - (size [axis] / 2 + margin_Axis);
			}else{
				temporal = screenWorldSize + (size [axis] / 2 + margin_Axis);
			}
			targetPosition = CalculateBasePosition (localPosition)[axis] + direction[axis] * (temporal);
		}

		return targetPosition;

	}
	
	//------------------------------------
	Vector3 CalculateBasePosition(bool localPosition){
		Vector3 result = Cam.transform.position;
		if(localPosition) {
			result = Vector3.zero;
		}
		return result;
	}
	
	//------------------------------------
	public Vector3 TransformPoint( Vector3 localPosition)
	{
		return Cam.transform.TransformPoint (localPosition);
	}
	
	//------------------------------------
	public Vector2 GetRelativeDirection(ScreenEdgePosition screenEdgePosition){
		// None leaves both components zero, so no axis is moved.
		Vector2 result = Vector2.zero;
		switch(screenEdgePosition) {
		case ScreenEdgePosition.TopLeft:
			result.x = -1;
			result.y = 1;
			break;
		case ScreenEdgePosition.TopRight:
			result.x = 1;
			result.y = 1;
			break;
		case ScreenEdgePosition.BottomLeft:
			result.x = -1;
			result.y = -1;
			break;
		case ScreenEdgePosition.BottomRight:
			result.x = 1;
			result.y = -1;
			break;
		case ScreenEdgePosition.Top:
			result.x = 0;
			result.y = 1;
			break;
		case ScreenEdgePosition.Bottom:
			result.x = 0;
			result.y = -1;
			break;  
		case ScreenEdgePosition.Left:
			result.x = -1;
			result.y = 0;
			break;
		case ScreenEdgePosition.Right:
			result.x = 1;
			result.y = 0;
			break;
		}
		return result;
	}
	
	//------------------------------------
	public ScreenEdgePosition GetOppositeEdge(ScreenEdgePosition edge)
	{
		// Mirrors the edge through the screen centre, flipping both components of a corner.
		switch(edge)
		{
		case ScreenEdgePosition.TopLeft:
			return ScreenEdgePosition.BottomRight;
		case ScreenEdgePosition.TopRight:
			return ScreenEdgePosition.BottomLeft;
		case ScreenEdgePosition.BottomLeft:
			return ScreenEdgePosition.TopRight;
		case ScreenEdgePosition.BottomRight:
			return ScreenEdgePosition.TopLeft;
		case ScreenEdgePosition.Top:
			return ScreenEdgePosition.Bottom;
		case ScreenEdgePosition.Bottom:
			return ScreenEdgePosition.Top;
		case ScreenEdgePosition.Left:
			return ScreenEdgePosition.Right;
		case ScreenEdgePosition.Right:
			return ScreenEdgePosition.Left;
		}
		//If it gets to here there's a problem!
		return (ScreenEdgePosition)(-1);
	}
}
