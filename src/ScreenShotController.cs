/*
 * Captures a screenshot into an off-screen RenderTexture and saves the 2D result as a PNG, then
 * passes the texture to a completion callback. TakeScreenShot stores the paths and callbacks,
 * drops any capture already running and starts the coroutine. CreateRenderTexture swaps the 2D
 * camera's target texture and the canvas scale, and DisposeRenderTexture puts both back. The 3D
 * image is either supplied by the caller or rendered from a temporary clone of MainCamera3D. It is
 * shown through image3dRender, so the 2D camera's render contains it.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class ScreenShotController : MonoBehaviour {

	public bool testFacebookShare;
	public bool testTextureNull;
	public bool testTextureFacebookNull;

	static ScreenShotController instance;

	/// <summary>
	/// Finds the component in the scene on first use and caches it; the result is null if none
	/// exists.
	/// </summary>
	public static ScreenShotController Instance {
		get{ 
			if (instance == null) {
				instance = FindObjectOfType<ScreenShotController> ();
			}
			return instance;
		}
	}


	Vector2 screenshotSize = new Vector2(512, 512);

	UnityEngine.Events.UnityAction<Texture2D> onScreenShotCompleted;
	UnityEngine.Events.UnityAction onScreenShotFail;

	[SerializeField]
	Camera ScreenShotCamera2D;

	[SerializeField]
	Camera MainCamera3D;

	[SerializeField]
	UnityEngine.UI.RawImage image3dRender;

	[SerializeField]
	bool useAlwaysWhite;

	[SerializeField]
	Canvas ScreenShotCanvas;

	[SerializeField]
	GameObject qrCodeObject;

	[System.Serializable]
	public struct ObjectParams{

		public Vector2 positionWithQrCode;

		public Vector2 positionWithoutQrCode;


		public RectTransform rectTransform ;

	}

	public ObjectParams[] changePosObjects;

	RenderTexture screenshotRenderTexture;

	Texture2D screenshotTexture2D;
	Texture2D screenshotTexture3D;

	Texture2D screenshotTexture2DForFacebook;

	static string screenshotPath;
	static string screenshotFacebookPath;

	const string TakeScreenShotCouritineName = "TakeScreenShotCouritine";

	const string FacebookScreenContent = "ShareForFacebook/FB_Content";
	const string FacebookScreenGradient = "ShareForFacebook/FB_Gradient";


	public void TakeScreenShot(string path, string pathFacebook, Texture2D predefinedTexture,  UnityEngine.Events.UnityAction<Texture2D> completedEvent, UnityEngine.Events.UnityAction failEvent)
	{

		// The capture is twice as wide as it is tall, and each render reads a centred half. For
		// example, a qualitySize of 512 gives 1024x512, and each render reads a 512x512 region
		// starting at x = 256.
		screenshotSize.x = qualitySize * 2;
		 
		screenshotSize.y = qualitySize;

		// Stopping by name only works because the coroutine was started by the same string name. A
		// capture already running is dropped, and its completion callback never fires; its render
		// texture is released and the camera and canvas restored.
		StopCoroutine(TakeScreenShotCouritineName);
		DisposeRenderTexture();

		screenshotPath = path;
		screenshotFacebookPath = pathFacebook;

		onScreenShotCompleted = completedEvent;
		onScreenShotFail = failEvent;

		// A non-null texture here skips the 3D render, and the coroutine destroys it after use, so
		// the caller gives it up.
		screenshotTexture3D = predefinedTexture;

		StartCoroutine (TakeScreenShotCouritineName);
	}
	
	public void ClearScreenshotTextures()
	{
		if (screenshotTexture2D != null)
			Destroy(screenshotTexture2D);

		if (screenshotTexture2DForFacebook != null)
			Destroy(screenshotTexture2DForFacebook);
	
		// The fields are nulled, and unused assets unloaded, only when at least one texture
		// existed.
		if (screenshotTexture2D != null || screenshotTexture2DForFacebook != null)
		{
			screenshotTexture2D = null;

			screenshotTexture2DForFacebook = null;

			Resources.UnloadUnusedAssets();
		}
	}

	IEnumerator TakeScreenShotCouritine()
	{
		CreateRenderTexture((int)screenshotSize.x, (int)screenshotSize.y);
		// Two frames pass between swapping the camera target and canvas scale and the first
		// render.
		yield return null;
		yield return null;

		if (screenshotTexture3D == null) {
			// The clone renders behind other cameras at depth -10 and leaves out the "3DUI" layer.
			// It is destroyed as soon as its frame has been read.
			Camera MainCamera3DDub = Instantiate (MainCamera3D);

			MainCamera3DDub.depth = -10;

			MainCamera3DDub.transform.parent = MainCamera3D.transform.parent;
			MainCamera3DDub.transform.localPosition = MainCamera3D.transform.localPosition;
			MainCamera3DDub.transform.localRotation = MainCamera3D.transform.localRotation;

			MainCamera3DDub.cullingMask &= ~(1 << LayerMask.NameToLayer ("3DUI"));

			screenshotTexture3D = PerformRender (MainCamera3DDub, (int)(screenshotSize.x / 2), (int)screenshotSize.y);
			Destroy (MainCamera3DDub.gameObject);
		}

		image3dRender.texture = screenshotTexture3D;

		screenshotTexture2D = PerformRender( ScreenShotCamera2D, (int)screenshotSize.x  / 2, (int)screenshotSize.y );

		Destroy (screenshotTexture3D);
		screenshotTexture3D = null; 
		screenshotTexture2DForFacebook = null;

		// If the write fails, the texture and path are cleared, so the wait below is skipped and
		// the callback receives null.
		try
		{
			File.WriteAllBytes(screenshotPath, screenshotTexture2D.EncodeToPNG());

		}catch(System.Exception ex)
		{
			Debug.LogError("[MAGIK] texture for share EX: " + ex.Message);

			screenshotTexture2D = null;

			screenshotPath = string.Empty;
		}


		DisposeRenderTexture();

		if (!string.IsNullOrEmpty(screenshotPath))
		{
			
			// Waits for the file to appear, then until its length is the same on two checks in a
			// row. For example, sizes of -1, 40000 and 40000 end the wait on the third check.
			do
			{
				yield return null;
			}
			while (!File.Exists(screenshotPath));


			//wait for file IO
			long size = -1;
            bool fileIsSaved = false;
			while (!fileIsSaved)
			{
				FileInfo fileInfo = new FileInfo(screenshotPath);

				if (fileInfo.Exists)
				{
					if (size == fileInfo.Length)
					{
						fileIsSaved = true;
					}
					
					size = fileInfo.Length;
				}

				yield return null;
			}
		}


		// Runs whether or not the file was written.
		onScreenShotCompleted(screenshotTexture2D);

		yield return null;

		Resources.UnloadUnusedAssets();
	}
	
	Texture2D ScaleTexture(Texture2D source, int targetWidth, int targetHeight) {
		Texture2D result = new Texture2D(targetWidth, targetHeight, source.format, false);

		float incX = (1.0f / targetWidth);
		float incY = (1.0f / targetHeight);

		for (int i = 0; i < result.height; ++i) {
			for (int j = 0; j < result.width; ++j) {        
				Color newColor = source.GetPixelBilinear((float)j / result.width, (float)i / result.height);
				result.SetPixel(j, i, newColor);
			}
		}

		result.Apply();
		return result;
	}



	// -- screenshot render
	RenderTexture tmpTexture;

	public int[] sizesPerQuality;
	int qualitySize;

	float tmpScaleFactor;

	/// <summary>
	/// Saves the camera target and canvas scale for DisposeRenderTexture to restore. The canvas
	/// scale becomes height/1024, so a height of 512 gives 0.5.
	/// </summary>
	public void CreateRenderTexture(int width, int height) {

		tmpTexture = ScreenShotCamera2D.targetTexture;

		screenshotRenderTexture = new RenderTexture(width, height, 24);
        screenshotRenderTexture.autoGenerateMips = false;

		tmpScaleFactor = ScreenShotCanvas.scaleFactor;
		ScreenShotCanvas.scaleFactor = height/1024f;

		ScreenShotCamera2D.targetTexture = screenshotRenderTexture;
	}

	/// <summary>
	/// The null check makes a second call a no-op, so restoring happens at most once for each
	/// CreateRenderTexture.
	/// </summary>
	public void DisposeRenderTexture() {
		if (screenshotRenderTexture != null) {

			screenshotRenderTexture.DiscardContents();
			screenshotRenderTexture.Release ();

			Destroy (screenshotRenderTexture);

			screenshotRenderTexture = null;

			ScreenShotCamera2D.targetTexture = tmpTexture;

			ScreenShotCanvas.scaleFactor = tmpScaleFactor;

		}
	}

    /// <summary>
    /// Renders the camera into screenshotRenderTexture and copies a horizontally centred
    /// width-by-height region into a new ARGB32 texture. The camera is left disabled, still
    /// targeting that render texture.
    /// </summary>
    public Texture2D PerformRender(Camera cam, int width, int height)
    {
        cam.enabled = true;
        cam.targetTexture = screenshotRenderTexture;
		Texture2D screenShotTexture2d = new Texture2D(width , height , TextureFormat.ARGB32, false);
        cam.Render();
        RenderTexture.active = screenshotRenderTexture;
		screenShotTexture2d.ReadPixels(new Rect((screenshotSize.x-width)/2, 0, width, height), 0, 0);
		screenShotTexture2d.Apply ();
        RenderTexture.active = null;

        cam.enabled = false;

		return screenShotTexture2d;
    }

	void Start()
	{
		

		if (MainCamera3D == null) {
			MainCamera3D = Camera.main;
		}

		// Does nothing unless a render texture has already been created.
		DisposeRenderTexture ();

	}

}
