using UnityEngine;
using System.Collections;

public class GalmeLorLibrary : MonoBehaviour {

	#region TIME
	/**
	 * 
	 * Waits for seconds in Realtime. Notice that the current timeScale will influence
	 * physics, movement and such. Works on Unity5 on Unity4
	 * 
	 */
	public static Coroutine WaitForRealSeconds(MonoBehaviour behaviour, float seconds)
    
	{
		return behaviour.StartCoroutine(WaitForRealSecondsIEnumerator(seconds));
	}

	#endregion
    void Awake()
	{
	
	}

    #region HELPERS

    /**
	 * Moves a transform and all of its children to a layer.
	 * 
	 * USAGE 1:
	 * GalmeLorLibrary.MoveToLayer(gameObject.transform, LayerMask.NameToLayer("MyLayer"));
	 * USAGE 2:
	 * public main Transform
	 * private Transform currentLayered;
	 * GalmeLorLibrary.MoveToLayer(currentLayered, LayerMask.NameToLayer("Invisible"));
	 * GalmeLorLibrary.MoveToLayer(mainTransform, LayerMask.NameToLayer("Default"));
	 * 
	 */
	public static void MoveToLayer(Transform root, int layer)
    {
	    root.gameObject.layer = layer;
	    foreach(Transform child in root)
	    {
			MoveToLayer(child, layer);
	    }
	}
	
	
	/**
	 * Get the angle between when a vector unit changes
	 * USAGE:
	 * public Vector2 v1,v2;
	 * angle =  GalmeLorLibrary.GetVectorsAngle2D(v1,v2);
	 * you get the angle between both
	 */
	public float GetVectorsAngle2D(Vector2 v0,Vector2 v1)
	{
		float a = Mathf.Atan2( v0.x, v0.y);
		float b = Mathf.Atan2(v1.x, v1.y);
		// Atan2(x, y) measures from the y axis; the negated difference in degrees is wrapped into
		// -180..180. E.g. (0,1) to (1,0) gives -90.
		float degree = (b-a)*(-1)*360/(2*Mathf.PI);
		
		if(degree > 180)
			return degree -360;
		if(degree < -180)
			return degree +360;
		
		return degree;
	}
	

	/**
	 * Waits for seconds in Realtime useful for stuff that needs to be independend from the gameTime. 
	 * I like it for VFX and UserInterface Timing! Works on Unity5 on Unity4
	 * 
	 */
	private static IEnumerator WaitForRealSecondsIEnumerator(float seconds) 
	{
		float endRealTime = Time.realtimeSinceStartup + seconds;
		// Real time is checked every frame, so timeScale never stretches or shortens the wait.
		while (endRealTime > Time.realtimeSinceStartup) 
		{
	    	yield return 1;
		}
	}

	private IEnumerator WaitOneRealSecond()
	{
		yield return StartCoroutine(WaitForRealSecondsIEnumerator(1f));
	}
    
    
    #endregion
    
    #region GLOBAL
    /**
     * 
     * Multiplication for iPad (and similar resolutions).
     * 
     */
    public static float ScreenProportiesNormalizedFactor
    {
	    get
	    {
	        // -1 means not yet computed; the factor is cached once, so later resolution or
	        // orientation changes are not picked up.
	        if(screenProportiesNormalizedFactor == -1)
	        {
				int w = UnityEngine.Screen.width;
	        	int h = UnityEngine.Screen.height;
	        	// Swap so w is always the longer side and portrait and landscape give the same
	        	// factor.
	        	if(w < h)
	        	{
  					w = h;
					h = UnityEngine.Screen.width;
	        	}
				
	            // 4:3 gives 2.25*1.333-3 = 0 and 16:9 gives 2.25*1.778-3 = 1.
	            screenProportiesNormalizedFactor = 2.25f * ((float)w / h) - 3;
	        }
	        return screenProportiesNormalizedFactor;
	    }
	}

	public static bool IsSlowDevice {
		get {
			return true;
		}
	}
	
	public static bool IsVeryFastDevice {
		get {
			return false;
		}
	}
	
	public static bool IsRetinaDevice {
		get {
			// E.g. 1536x2048 counts as retina, 768x1024 does not.
			return	 Mathf.Min(Screen.width,Screen.height) > 768 && 
					Mathf.Max(Screen.width,Screen.height) > 1024;
		}
	}

	public static bool IsLowMemoryDevice {
		get {
			return true;
		}
	}
	
	public static bool IsIPadDevice () {
		return false;
	}

	private static float screenProportiesNormalizedFactor = -1f;

	#endregion
	
}
