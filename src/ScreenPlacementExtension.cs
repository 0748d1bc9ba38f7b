/*
 * Moves a GameObject or Transform to one of nine screen anchors, offset inward by a number of
 * pixels, by turning that screen point into a world position through a camera. Every public
 * overload fills in its defaults (a zero offset, or Camera.main) and forwards to the private
 * DoScreenPlacement, which does all the work. Only the position is changed; rotation and scale are
 * left alone.
 */
using UnityEngine;

public static class ScreenPlacementExtension  {

	public static void ScreenPlacement(this GameObject target, ScreenPosition position){

		target.transform.DoScreenPlacement( position, Vector2.zero, Camera.main);
		
	}
	
	
	public static void ScreenPlacement(this GameObject target, ScreenPosition position , Camera renderingCamera){

		target.transform.DoScreenPlacement( position, Vector2.zero, renderingCamera);

		
	}
	
	
	
	public static void ScreenPlacement(this GameObject target, ScreenPosition position ,  Vector2 pixelsFromEdge){

		target.transform.DoScreenPlacement( position, pixelsFromEdge, Camera.main);
		
		
	}

	
	public static void ScreenPlacement(this GameObject target, ScreenPosition position , Vector2 pixelsFromEdge , Camera renderingCamera){

		target.transform.DoScreenPlacement( position, pixelsFromEdge, renderingCamera);

		
	}
	
	
	public static void ScreenPlacement(this Transform target, ScreenPosition position){

		// On a Transform, .transform returns the same Transform, so these overloads and the
		// GameObject ones end in the same call.
		target.transform.DoScreenPlacement( position, Vector2.zero, Camera.main);
		
	}
	
	
	public static void ScreenPlacement(this Transform target, ScreenPosition position , Camera renderingCamera){

		target.transform.DoScreenPlacement( position, Vector2.zero, renderingCamera);
		
		
	}

	
	
	
	public static void ScreenPlacement(this Transform target, ScreenPosition position ,  Vector2 pixelsFromEdge){

		target.transform.DoScreenPlacement( position, pixelsFromEdge, Camera.main);
		
		
	}

	
	public static void ScreenPlacement(this Transform target, ScreenPosition position , Vector2 pixelsFromEdge , Camera renderingCamera){

		target.transform.DoScreenPlacement( position, pixelsFromEdge, renderingCamera);
		
		
	}



	private static void DoScreenPlacement( this Transform target, ScreenPosition position , Vector2 pixelsFromEdge , Camera renderingCamera){

		//we set z position to bypass orthographic issues for now . for perspective view we need to remove this. because z Position will change the vew scale
		Vector3 newPosition = Vector3.zero;

		// ScreenToWorldPoint reads z as a distance in front of the camera, so this keeps the
		// target at its current world z when the camera looks along +z. For example, a camera at z
		// = -10 and a target at z = 0 give 10, and the result lands at z = 0.
		float zDistance = (-renderingCamera.transform.position.z + target.position.z);

		// The x offset moves inward from the left or right edge and moves the middle column to the
		// right. The y offset moves down from the top edge or from the middle row, and up from the
		// bottom. For example, on a 1920x1080 screen, UpperRight with (20, 30) gives the screen
		// point (1900, 1050). Screen.width/2 is integer division, so a width of 1921 gives 960.
		switch(position) {
			case ScreenPosition.UpperLeft:
				newPosition = renderingCamera.ScreenToWorldPoint(new Vector3(pixelsFromEdge.x, Screen.height-pixelsFromEdge.y, zDistance ));
				break;
			case ScreenPosition.UpperMiddle:
				newPosition = renderingCamera.ScreenToWorldPoint(new Vector3(Screen.width/2+pixelsFromEdge.x, Screen.height-pixelsFromEdge.y, zDistance));
				break;
			case ScreenPosition.UpperRight:
				newPosition = renderingCamera.ScreenToWorldPoint(new Vector3(Screen.width-pixelsFromEdge.x, Screen.height-pixelsFromEdge.y, zDistance));
				break;
			case ScreenPosition.Left:
				newPosition = renderingCamera.ScreenToWorldPoint(new Vector3(pixelsFromEdge.x, Screen.height/2-pixelsFromEdge.y, zDistance));
				break;
			case ScreenPosition.Middle:
				newPosition = renderingCamera.ScreenToWorldPoint(new Vector3(Screen.width/2+pixelsFromEdge.x, Screen.height/2-pixelsFromEdge.y, zDistance));
				break;
			case ScreenPosition.Right:
				newPosition = renderingCamera.ScreenToWorldPoint(new Vector3(Screen.width-pixelsFromEdge.x, Screen.height/2-pixelsFromEdge.y, zDistance));
				break;
			case ScreenPosition.LowerLeft:
				newPosition = renderingCamera.ScreenToWorldPoint(new Vector3(pixelsFromEdge.x, pixelsFromEdge.y, zDistance ));
				break;
			case ScreenPosition.LowerMiddle:
				newPosition = renderingCamera.ScreenToWorldPoint(new Vector3(Screen.width/2+pixelsFromEdge.x, pixelsFromEdge.y, zDistance));
				break;
			case ScreenPosition.LowerRight:
				newPosition = renderingCamera.ScreenToWorldPoint(new Vector3(Screen.width-pixelsFromEdge.x, pixelsFromEdge.y, zDistance));
				break;
		}
		// A value that matches none of the nine cases leaves newPosition at Vector3.zero, so the
		// target moves to the world origin.
		target.transform.position = newPosition;
	}
}
