/*
 * Gathers static helpers for a Unity game: platform and screen checks, cheap id generation,
 * rectangle and sign math, mesh building and copying, debug line drawing, transform and component
 * lookups, color string round-tripping, texture resizing, coroutine waits and bounds calculation.
 * The methods stand alone apart from a few reuses, such as CreateUniqueId building on TimeStamp,
 * CopyColliderToObject on GetOrAddComponent, and the GameObject overload of CalculateObjectBounds
 * on the array overload. The shared state is the separator character, used by both ColorToString
 * and ColorFromString, and the cached platform result behind IsInEditor.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public static class UtilPMGUI
{
	/// <summary>
	/// Joins the r, g and b parts in ColorToString and splits them in ColorFromString, so both must
	/// use the same character.
	/// </summary>
	public static char separator = (char)0x1e;
	/// <summary>
	/// Null until IsInEditor first runs; the platform check is then done once and reused.
	/// </summary>
	private static bool? isEditor;
	/**
	 * Returns true if the game is running in the editor or in a desktop player.
	 */
	public static bool IsInEditor()
	{
		if (!isEditor.HasValue) {
			isEditor =   Application.platform == RuntimePlatform.WindowsEditor 
				|| Application.platform == RuntimePlatform.OSXEditor 
				|| Application.platform == RuntimePlatform.WindowsPlayer
				|| Application.platform == RuntimePlatform.OSXPlayer
				;
		}
		return isEditor.Value;
	}
	
	/// <summary>
	/// Creates the unique id. Should be unique in the space of concurrent game objects
	/// </summary>
	/// <returns>The unique identifier.</returns>
	public static int CreateUniqueId()
	{
		// Adds a random offset in [0, 1000000) to the millisecond stamp, so two ids made in the
		// same millisecond are unlikely to match.
		return (TimeStamp() + UnityEngine.Random.Range(0,1000000));
	}

	/// <summary>
	/// Returns an uid (possibly not unique) - fast fallback implementation
	/// </summary>
	/// <returns>The stamp.</returns>
	public static int TimeStamp()
	{
		DateTime d1 = DateTime.Now;
		DateTime d2 = new DateTime(1970,1,1);
		// Milliseconds since the Unix epoch, with the epoch taken as local time, reduced modulo
		// int.MaxValue so the cast to int fits; the value wraps every int.MaxValue milliseconds,
		// roughly 24.8 days.
		return (int)((long)(d1 - d2.ToLocalTime()).TotalMilliseconds % int.MaxValue);
	}

    /**
     * If this Rect contains the coordinates for a point
     */
    public static bool Contains(Rect rect, Vector2 position)
    {
        // An axis whose min exceeds its max accepts any coordinate; otherwise the bounds are
        // inclusive, so a rect with xMin 0 and xMax 10 contains x = 10.
        return (rect.xMin > rect.xMax || position.x >= rect.xMin && position.x <= rect.xMax)
            && (rect.yMin > rect.yMax || position.y >= rect.yMin && position.y <= rect.yMax);
    }
		
    public static float Sign(float value)
    {
        return Sign(value, 1.0f);
    }

    public static float Sign(float value, float defaultWhenZero)
    {
        // Zero, including negative zero, returns defaultWhenZero; the one-argument overload passes
        // 1.
        if (value > 0.0f)
        {
            return 1.0f;
        }
        else if (value < 0.0f)
        {
            return -1.0f;
        }
					
        return defaultWhenZero;
    }

    public static int BoolToInt(bool val)
    {
        return val ? 1 : 0;
    }

    public static bool IntToBool(int val)
    {
        return val != 0;
    }

    public static Mesh CreateMeshCopy(Mesh sourceMesh)
	{
		Mesh newMesh = new Mesh();
		newMesh.name = sourceMesh.name;
		newMesh.Clear();
		
		// Vertices are set before triangles because Unity checks triangle indices against the
		// current vertex count; only positions, uv, colors and triangles are copied, not normals
		// or other channels.
		newMesh.vertices = sourceMesh.vertices;
		newMesh.uv = sourceMesh.uv;
		newMesh.colors = sourceMesh.colors;
		
		newMesh.triangles = sourceMesh.triangles;
		return newMesh;
	}
    
    public static bool IsScreenHD()
	{
		// Taking the smaller and larger side makes the test independent of orientation: 1280x720
		// and 720x1280 both pass, while 1024x600 fails on the small side.
		int smallSide = Mathf.Min(Screen.width, Screen.height);
		int bigSide = Mathf.Max(Screen.width, Screen.height);
        return smallSide > 700 && bigSide > 1000;
	}
    
    public static void SetMeshColors(Mesh mesh, Color col)
	{
		// One entry per vertex, since Unity requires the colors array to match the vertex count.
		Color[] colors = new Color[mesh.vertices.Length];
		for (int i=0; i<mesh.vertices.Length; ++i) {
			colors[i] = col;
		}
		mesh.colors = colors;
	}
		
    public static Vector3 TranslatePointerPosition(Camera camera, Vector3 pointer)
    {
        Vector3 result = camera.ScreenToWorldPoint(pointer);
        // Depth is replaced with the camera's world z plus 1, putting the point one unit ahead
        // along world z rather than at the depth given in pointer.
        result.z = camera.transform.position.z + 1.0f;
        return result;
    }
	
	public static void DrawBounds(Bounds bounds, Color col)
	{
		// Four edges of the x/y rectangle at the center depth, then a diagonal from min to max
		// that also shows the z extent.
		Debug.DrawLine(new Vector3(bounds.max.x, bounds.max.y, bounds.center.z), new Vector3(bounds.min.x, bounds.max.y, bounds.center.z), col);
		Debug.DrawLine(new Vector3(bounds.max.x, bounds.max.y, bounds.center.z), new Vector3(bounds.max.x, bounds.min.y, bounds.center.z), col);
		Debug.DrawLine(new Vector3(bounds.min.x, bounds.max.y, bounds.center.z), new Vector3(bounds.min.x, bounds.min.y, bounds.center.z), col);
		Debug.DrawLine(new Vector3(bounds.min.x, bounds.min.y, bounds.center.z), new Vector3(bounds.max.x, bounds.min.y, bounds.center.z), col);
		Debug.DrawLine(bounds.min, bounds.max, col);
	}

	public static void DrawRect(Rect rect, Color col, float depth)
	{
		Debug.DrawLine(new Vector3(rect.xMax, rect.yMax, depth), new Vector3(rect.xMin, rect.yMax, depth), col);
		Debug.DrawLine(new Vector3(rect.xMax, rect.yMax, depth), new Vector3(rect.xMax, rect.yMin, depth), col);
		Debug.DrawLine(new Vector3(rect.xMin, rect.yMax, depth), new Vector3(rect.xMin, rect.yMin, depth), col);
		Debug.DrawLine(new Vector3(rect.xMin, rect.yMin, depth), new Vector3(rect.xMax, rect.yMin, depth), col);

	}

	public static void ResetTransform(Transform transform)
	{
		transform.localPosition = Vector3.zero;
		transform.localScale = Vector3.one;
		transform.localRotation = Quaternion.identity;
	}
	
	public static void MoveToLayer(Transform root, int layer)
	{
		// An explicit stack replaces recursion, so deep hierarchies cost no call depth; root and
		// every descendant get the layer.
		Stack<Transform> stack = new Stack<Transform>();
		stack.Push(root);
		while (stack.Count > 0)
		{
			Transform current = stack.Pop();
			current.gameObject.layer = layer;
			foreach (Transform child in current)
			{
				stack.Push(child);
			}
		}
	}
	
	public static Color ColorFromString(string serial)
	{
		string[] vals = serial.Split(separator);
		if (vals.Length > 2)
		{
			try
			{
				// At least three parts are needed and extra parts are ignored; shorter input or
				// any parse failure gives white. Alpha is never stored, so it comes back as 1.
				return new Color(float.Parse(vals[0]), float.Parse(vals[1]), float.Parse(vals[2]));
			}
			catch
			{
				//ignore
			}
		}
		return Color.white;
	}
	
	public static string ColorToString(Color color)
	{
		// float.ToString and float.Parse both use the current culture, so a string made here reads
		// back reliably only under the same culture.
		return color.r.ToString() + separator + color.g.ToString() + separator + color.b.ToString();
	}

    public static void SwitchAutorotationState(bool state) {
        // true allows all four orientations with auto-rotation; false fixes the screen to
        // landscape and clears every auto-rotate flag.
        if (state)
            Screen.orientation = ScreenOrientation.AutoRotation;
        else
            Screen.orientation = ScreenOrientation.Landscape;

        Screen.autorotateToLandscapeLeft = state;
        Screen.autorotateToLandscapeRight = state;
        Screen.autorotateToPortrait = state;
        Screen.autorotateToPortraitUpsideDown = state;
    }

	/**
	 * Creates a component if non existent or gives the one that exists.
	 */
	public static T GetOrAddComponent<T>(GameObject gameObject) where T : Component
	{
		T theComponent = gameObject.GetComponent<T>();
		// Unity's overloaded == treats a missing component as null, so a new one is added only
		// when none of type T is present.
		if (theComponent == null)
		{
			theComponent = gameObject.AddComponent<T>();
		}
		return theComponent;
	}

    // Not really the optimal but functioning solution
	public static bool HasComponentInChildren<T>(GameObject go) where T : Component
    {
        // GetComponentInChildren also checks go itself and, by default, searches only active
        // objects.
        T comp = go.GetComponentInChildren(typeof(T)) as T;
        return (comp != null);
    }

	/**
	 * Gets all children components of type T including the component on the transform
	 * itself.
	 */
	public static T[] GetComponentsInChildrenAndParent<T>(Transform t) where T : Component
	{
		List<T> rsl = new List<T>();
		T component = t.GetComponent<T>();
		if (component != null)
		{
			rsl.Add(component);
		}
		// GetComponentsInChildren also returns t's own component, so the one added above appears
		// twice; Distinct drops the repeat and keeps first-seen order.
		rsl.AddRange(t.GetComponentsInChildren<T>());
		
		return rsl.Distinct().ToArray();
	}
	
	public static List<T> GetComponentsInChildrenRecursively<T>(Transform t) where T : Component
	{
		List<T> rsl = new List<T>();
		// GetComponentsInChildren already covers all descendants, and the recursion adds them
		// again. Repeated entries are removed before returning.
		rsl.AddRange(t.GetComponentsInChildren<T>());
		foreach (Transform child in t)
		{
			rsl.AddRange(GetComponentsInChildrenRecursively<T>(child));
		}
		return rsl.Distinct().ToList();
	}
    #region Meshes

    // Generates a plane mesh of the passed definition
    public static Mesh PrepareMesh(float meshWidth, float meshHeight)
    {
        // offset all verts by halfWidth and halfHeight (so plane's center is in the middle of itself)
        Vector3 offset = new Vector3(-meshWidth / 20, -meshHeight / 20, 0);

        // A 2x2 grid gives four vertices and one quad of two triangles. Sizes are scaled by 0.1
        // and shifted back by half of that, centering the plane: meshWidth 10 puts x at -0.5 and
        // 0.5.
        int w = 2;
        int h = 2;
        int numVerts = w * h;

        // Generate the mesh data
        Vector3[] vertices = new Vector3[numVerts];
        Vector2[] uv = new Vector2[numVerts];
        Vector2[] uv1 = new Vector2[numVerts];
        Vector2[] uv2 = new Vector2[numVerts];
        int[] triangles = new int[(h - 1) * (w - 1) * 6];


        int x, z, index;
        for (z = 0; z < h; z++)
        {
            for (x = 0; x < w; x++)
            {
                index = z * w + x;
                float xf = x / (w - 1f);
                float zf = z / (h - 1f);

                vertices[index] = new Vector3(x * meshWidth / (w - 1) * 0.1f, z * meshHeight / (h - 1) * 0.1f, 0);
                vertices[index] += offset;
                // UVs run from 0 to 1 along each axis, so the whole texture covers the quad.
                uv[index] = new Vector3(xf, zf * 1.0f, 0);
            }
        }

        index = 0;
        for (z = 0; z < h - 1; z++)
        {
            for (x = 0; x < w - 1; x++)
            {
                // For the single quad this writes 0, 2, 1 and then 2, 3, 1, where 0 and 1 are the
                // bottom row and 2 and 3 the top row.
                triangles[index++] = (z) * (w) + (x);
                triangles[index++] = (z + 1) * (w) + x;
                triangles[index++] = z * w + x + 1;

                triangles[index++] = (z + 1) * w + x;
                triangles[index++] = (z + 1) * w + x + 1;
                triangles[index++] = z * w + x + 1;
            }
        }


        // The arrays made earlier are replaced by copies of uv, so the mesh's two UV channels get
        // the same coordinates.
        uv1 = uv.Clone() as Vector2[];
        uv2 = uv.Clone() as Vector2[]; // Cloning uv coordinates for both uv channels

        // Create a new Mesh and populate with the data
        Mesh mesh = new Mesh();
        mesh.name = "plane" + meshWidth + "x" + meshHeight;
        mesh.vertices = vertices;
        mesh.uv = uv1;
        mesh.uv2 = uv2;
        mesh.triangles = triangles;

        // Normals are computed from the triangles, since none are supplied.
        mesh.RecalculateNormals();
        return mesh;
    }

    #endregion

    #region strings
    private static string Wrap(string text, int textWidth)
	{
		// Text that fits is returned unchanged and without a trailing newline; wrapped text ends
		// every line, the last included, with a newline.
		if (text.Length <= textWidth)
		{
			return text;
		}
		List<string> lines = new List<string>();
		string tmp = string.Empty;
		while(text.Length > 0)
		{
			if (text.Length >= textWidth)
			{
				tmp = text.Substring(0, textWidth);
				// Breaks at the last space in the chunk when one exists past index 0, and
				// otherwise cuts mid-word at textWidth. The space stays at the start of the next
				// chunk: "hello world" at width 8 gives "hello" and then " world".
				int lastSpace = tmp.LastIndexOf(" ");
				if (lastSpace > 0)
				{
					tmp = tmp.Substring(0, lastSpace);
				}
			}
			else
			{
				tmp = text;
			}
			lines.Add(tmp);
			text = text.Remove(0, tmp.Length);
		}
		tmp = string.Empty;
		foreach(string kstr in lines)
		{
			tmp = tmp + kstr + "\n";
		}
		return tmp;
	}
    #endregion
    
	/**
	 * Creates a resized copy of a texture using bilinear filtering. Reads the texture pixel by pixel, which is slow.
	 * @param tex
	 * @param width
	 * @param height
	 * @return
	 */
	public static Texture2D ResizeTexture(Texture2D tex, int width, int height)
    {
        int useMethod = 1; // 1-Bilinear
        Texture2D result = new Texture2D(width, height);

        if (useMethod == 1)
        {
			Color myColor;Color myColor2;
			Color myColor3;Color myColor4;
			// Ratios map each target pixel back to source coordinates: resizing 4 to 2 wide gives
			// ratioX 2, so target column 1 samples source column 2.
			float ratioX = ((float)tex.width) / width;
			float ratioY = ((float)tex.height) / height;
			for (int i = 0; i < width; i++) {
				for (int j = 0; j < height; j++) {
					int x1 = (int)Mathf.Floor(i * ratioX);
					int y1 = (int)Mathf.Floor(j  * ratioY);

		            // The neighbour is clamped to the last column or row, so edge pixels blend
		            // with themselves.
		            int x2 = x1 + 1;
		            if (x2 >= tex.width)
		            {
		                x2 = x1;
		            }
		            int y2 = y1 + 1;
		            if (y2 >= tex.height)
		            {
		                y2 = y1;
		            }

		            // Weights are the fractional parts of the source position: upscaling 2 to 4
		            // gives ratioX 0.5, so column 1 maps to 0.5, with x1 0 and weightX 0.5, an
		            // even mix of columns 0 and 1.
		            float weightX = i * ratioX - x1;
		            float oneMinusweightX = 1.0f - weightX;
		            float weightY = j * ratioY - y1;
		            float oneMinusweightY = 1.0f - weightY;

		            // GetPixel needs a readable texture; each channel is mixed along x on both
		            // rows and then along y.
		            myColor = tex.GetPixel(x1, y1);
		            myColor2 = tex.GetPixel(x2, y1);
		            myColor3 = tex.GetPixel(x1, y2);
		            myColor4 = tex.GetPixel(x2, y2);

		            float resultOne = oneMinusweightX * myColor.b + weightX * myColor2.b;
		            float resultTwo = oneMinusweightX * myColor3.b + weightX * myColor4.b;
		            float b = oneMinusweightY * resultOne + weightY * resultTwo;

		            resultOne = oneMinusweightX * myColor.g + weightX * myColor2.g;
		            resultTwo = oneMinusweightX * myColor3.g + weightX * myColor4.g;
		            float g = oneMinusweightY * resultOne + weightY * resultTwo;

		            resultOne = oneMinusweightX * myColor.r + weightX * myColor2.r;
		            resultTwo = oneMinusweightX * myColor3.r + weightX * myColor4.r;
		            float r = oneMinusweightY * resultOne + weightY * resultTwo;

		            // Alpha is not interpolated; new Color(r, g, b) sets it to 1.
		            result.SetPixel(i, j, new Color(r, g, b));
		        }
		    }
		    // Apply uploads the SetPixel changes, without which the GPU copy keeps the texture's
		    // initial contents.
		    result.Apply();
		}
        return result;
    }
    
    public static String StripBOM(String input)
    {
		return input;
    }
    
    public static Camera GetCameraWithTag(string tag)
    {
        // Returns the first match in Camera.allCameras, which lists only enabled cameras, or null
        // when none carries the tag.
        Camera[] cameras = Camera.allCameras;
        foreach (Camera cam in cameras)
        {
            if (cam.tag == tag)
            {
                return cam;
            }
        }
        return null;
	}
	
	/**
	 * Waits the specified amount of frames
	 */
	public static IEnumerator WaitForFrames(int waitFrames)
	{
		// Post-decrement yields exactly waitFrames times: 3 gives three end-of-frame waits, and 0
		// or less gives none.
		while (waitFrames-- > 0)
		{
			yield return new WaitForEndOfFrame();
		}
	}
	
	/**
	 * Waits the specified amount of seconds - using system time
	 */
	public static IEnumerator WaitForSecondsRealTime(float waitSeconds)
	{
		// realtimeSinceStartup ignores Time.timeScale, so the wait still ends while the game is
		// paused; elapsed time is checked once per frame, so it can overrun by up to a frame.
		float time = Time.realtimeSinceStartup;
		while((Time.realtimeSinceStartup-time) < waitSeconds)
		{
			yield return null;
		}
	}	
	
	/**
	 * Gets the world-space width of the screen according to the camera component it's attached to.
	 * If the camera is null, it will spit a warning.
	 * 
	 * We need this because unity simply doesn't provide the horizontal size of screen.
	 * 
	 * @param 	camera	Camera that renders the particular layer
	 * @returns	world-space width of the screen
	 */
	public static float ScreenWorldWidth(Camera camera)
	{
		if (camera == null)
		{
			Debug.LogWarning("Camera is null");
			return -1;
		}
		if(camera.orthographic)
		{
			// orthographicSize is half the visible height, so the width is twice it times the
			// aspect: size 5 on 1920x1080 gives 10 * 1.777 = 17.78. Perspective cameras return -1,
			// as a null camera does.
			float height = camera.orthographicSize;
			float aspect = (float)Screen.width/Screen.height;
			return (height*2)*aspect;
		}
		else
		{
			return -1;
		}
	}
		
	/** Gets the encapsulated bounds of the entire gameObject (all of its children mesh renderers)
	 * @param gameObject
	 */
	public static Bounds CalculateObjectBounds(GameObject gameObject)
	{
		MeshRenderer[] renderers = gameObject.GetComponentsInChildren<MeshRenderer>();
		return CalculateObjectBounds(renderers);
	}
	
	public static Bounds CalculateObjectBounds(MeshRenderer[] renderers)
	{
		// Default Bounds, with zero center and size, marks that nothing is found yet. It is
		// returned for a null or empty array, or when no renderer has bounds other than the
		// default.
		Bounds resultBounds = new Bounds();
		Bounds test;
		int i = 0;

		if (renderers != null && renderers.Length > 0)
		{
			// Finds the first non-null renderer whose bounds differ from the default, seeds the
			// result from it and leaves i just past it, so the second loop covers only the
			// renderers after it.
			for (; i < renderers.Length; ++i)
			{
				if (renderers[i] != null)
				{
					test = renderers[i].bounds;
					resultBounds = new Bounds();
					if (test != resultBounds)
					{
						++i;
						resultBounds = new Bounds(renderers[i-1].bounds.center, renderers[i-1].bounds.size);
						break;
					}
				}
			}
		}
		
		if (resultBounds != new Bounds())
		{
			for (; i < renderers.Length; ++i)
			{
				if (renderers[i] != null)
				{
					// Later renderers are encapsulated whatever their bounds, and null entries are
					// skipped.
					resultBounds.Encapsulate(renderers[i].bounds);
				}
			}
		}		
		return resultBounds;
	}

	public static void CopyColliderToObject(Collider source, GameObject dst)
	{
		// Only box, sphere and capsule colliders are handled. An existing collider of the same
		// type on dst is reused, and only its shape values are copied, not trigger, material or
		// capsule direction.
		if (source is BoxCollider)
		{
			BoxCollider collider = GetOrAddComponent<BoxCollider>(dst);
			BoxCollider srcCollider = ((BoxCollider)source);
			collider.center = srcCollider.center;
			collider.size = srcCollider.size;
		}
		else if (source is SphereCollider)
		{
			SphereCollider collider = GetOrAddComponent<SphereCollider>(dst);
			SphereCollider srcCollider = ((SphereCollider)source);
			collider.center = srcCollider.center;
			collider.radius = srcCollider.radius;
		}
		else if (source is CapsuleCollider)
		{
			CapsuleCollider collider = GetOrAddComponent<CapsuleCollider>(dst);
			CapsuleCollider srcCollider = ((CapsuleCollider)source);
			collider.center = srcCollider.center;
			collider.radius = srcCollider.radius;
			collider.height = srcCollider.height;
		}
		else
		{
			Debug.LogError("Unsupported collider type");
		}
	}
	
	//Function to return iOS Version for notch
	public static float GetiOSVersion()
	{
		float iOSVersion = -1;
		// Removes the leading platform text and parses only the first remaining character, so
		// "iPhone OS 9.3" gives 9; if that character is not a digit, TryParse leaves the result at
		// 0.
		string ver = SystemInfo.operatingSystem.Replace("iPhone OS ",string.Empty);
		float.TryParse(ver.Substring(0,1), out iOSVersion);
		return iOSVersion;
	}
}
