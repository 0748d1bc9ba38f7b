/*
 * Shows in-house ad graphics on a dedicated camera: a full-screen image or a small banner, with
 * textures loaded from Resources by prefix and number. Every show first hides all parts through
 * SetBanners, then enables the one it needs. Taps are found by raycasting each frame while the
 * button is held, and a latch blocks repeated hits until release. Digit strings, parsed by
 * UpdateSequences, choose which ad action SeqAction runs on each call. Awake must detect the
 * device before sizing the screen, because the size depends on the detected type.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PM.Utils;

public class ValvitixBanner : MonoBehaviour {
	/// <summary>
	/// A prefix plus a counter names a Resources texture, for example "FullScreen_3".
	/// </summary>
	public const string FULLSCREEN_PREFIX = "FullScreen_";
	public const string BANNER_PREFIX = "Banner_";
	
	/// <summary>
	/// Any value but whatever pins the full-screen image to its value plus one, so CB (2) loads
	/// "FullScreen_3". whatever takes the implicit value 9.
	/// </summary>
	public enum InterestitialProvider {
		AM   = 0,
		RM   = 1,
		CB   = 2,
		PH   = 3,
		IA   = 4,
		MP   = 5,
		MM   = 6,
		BP   = 7,
		AL   = 8,
		whatever
	}

	enum TYPE { FULLSCREEN, BANNER, POP_UP }
	public enum DeviceType { IPAD2 , IPAD3 , IPHONE3GS , IPHONE4 }

	public Camera ValvitixCamera;
	public GameObject ValvitixFullScreenBanner;
	public GameObject ValvitixSmallBanner;
	public GameObject ValvitixSmallBannerTopLeftPoint;
	public GameObject ValvitixCloseButton;
	public GameObject ValvitixScreen;
	public GameObject TopLeftPoint;
	public GameObject Lights;

	/// <summary>
	/// Cached by the Instance getter.
	/// </summary>
	private static ValvitixBanner instance; 
	
	Vector3 position;
	/// <summary>
	/// Latch set by a hit and cleared on button release, so one held press triggers at most one
	/// action.
	/// </summary>
	private bool buttonHitted = false;

	public bool ValvitixBannersOn = false;
	public InterestitialProvider interestitialProvider = InterestitialProvider.whatever;
	
	public string ValvitixPopUpTitle = "ValvitixPopUpTitle";
	public string ValvitixPopUpText  = "ValvitixPopUpText";
	
	private const float IPAD_WIDTH   = 1024f;
	private const float IPAD_HEIGHT  = 768f;
	private const float IPHONE_WIDTH = 480f;
	private const float IPHONE_HEIGHT = 320f;
	
	/// <summary>
	/// Reference resolution in pixels, used to turn pixel positions into fractions. SetScreenSize
	/// sets it and swaps width and height in portrait.
	/// </summary>
	private float actWidth  = IPHONE_WIDTH;
	private float actHeight = IPHONE_HEIGHT;
	
	/// <summary>
	/// The counters cycle through 1..max, so textures numbered above max are never picked by the
	/// counter.
	/// </summary>
	public const int maxFullscreen = 9;
	public const int maxBanners = 5;
	
	private int bannerCounter     = 1;
	private int fullscreenCounter = 1;
	
	public bool landscapeOrientation = true;
	
	public string moreScreenSeqString;
	public string backgroundSeqString;
	public string mainMenuSeqString;
	
	/// <summary>
	/// These stay null until UpdateSequences runs, and SeqAction needs that call first.
	/// </summary>
	private int[] moreScreenSeq;
	private int[] backgroundSeq;
	private int[] mainMenuSeq;
	
	/// <summary>
	/// Next index per sequence, wrapped to 0 once past the end.
	/// </summary>
	private int moreScreenSeqPos = 0;
	private int backgroundSeqPos = 0;
	private int mainMenuSeqPos   = 0;
	
	public enum SEQ_TYPE { MORE_SCREEN, MAIN_MENU, BACKGROUND };


	public DeviceType actDeviceType; 

	public delegate void ValvitixBannerDelegate();
	/// <summary>
	/// Raised after a tap on the close button or on the full-screen image, not on the small banner.
	/// </summary>
	public event ValvitixBannerDelegate EndOfFullscreenAdEvent;

    void OnEndOfFullscreenAd()
    {
        if (EndOfFullscreenAdEvent != null)
        {
            EndOfFullscreenAdEvent();
        }
    }
	
	public static ValvitixBanner Instance {
		get 
		{
			// Finds a scene instance on first use; it returns null if there is none, and callers
			// must handle that.
			if(instance == null)
			{
				instance = FindObjectOfType(typeof(ValvitixBanner)) as ValvitixBanner;
				if(instance == null)
				{
					return null;
				}
			}
			return instance;
		}
	}

	/// <summary>
	/// The order matters: the device type must be known before SetScreenSize picks sizes.
	/// CloseButtonClicked then starts with everything hidden, and the object survives scene loads.
	/// </summary>
	void Awake(){
		DiscoverDeviceType();
		SetScreenSize();
		DontDestroyOnLoad(gameObject);
		CloseButtonClicked();
	}
	
	void Update()
	{
		// The raycast runs on every frame the button is held; the latch turns that into a single
		// hit.
		if(Input.GetMouseButton(0))
		{
			CreateRayCastOnButton();
		}
		else if( Input.GetMouseButtonUp(0))
		{
			buttonHitted = false;
		}
	}
	
	private void LoadGraphics(TYPE actType, int number){
		// The numbered graphic comes from Resources onto the banner's renderer, and the banner is switched on.
		GameObject banner = actType == TYPE.FULLSCREEN ? ValvitixFullScreenBanner : ValvitixSmallBanner;
		string prefix = actType == TYPE.FULLSCREEN ? FULLSCREEN_PREFIX : BANNER_PREFIX;
		// If no texture has that name, Resources.Load returns null and the material is left
		// without a texture.
		banner.GetComponent<Renderer>().material.mainTexture = Resources.Load(prefix + number, typeof(Texture2D)) as Texture2D;
		banner.SetActive(true);
	}

	void SetFullScreenBkg() {
	}
	
	public void ShowFullScreen() {
		PMLogger.Log("ShowFullScreen");
		// SetBanners(true) first switches off every part, including the small banner, before the
		// full-screen image is re-enabled.
		SetBanners(true);
		
		// The reset happens before use: after image 9 the counter is 10, so the next call shows 1.
		if (fullscreenCounter > maxFullscreen) {
			fullscreenCounter = 1;
		}

		ValvitixFullScreenBanner.SetActive(true);

		if (interestitialProvider == InterestitialProvider.whatever) {
			LoadGraphics(TYPE.FULLSCREEN, fullscreenCounter);
		} else {
			LoadGraphics(TYPE.FULLSCREEN, (int) interestitialProvider + 1);
		}
		
		// The counter advances even when a provider pins the image.
		fullscreenCounter ++;
	}

	public void ShowSmallBanner() {
		PMLogger.Log("ShowSmallBanner");
		// Positions are in reference pixels. In iPhone landscape, 320x50 at left 80 and top 270
		// centres the banner (80+320+80=480) on the bottom edge (270+50=320).
		if (landscapeOrientation) {
			if (actDeviceType == DeviceType.IPHONE3GS || 
			    actDeviceType == DeviceType.IPHONE4)
			{
				ShowSmallBannerWithSpecificPosition(80f,270f,320f,50f);
			} else {
				ShowSmallBannerWithSpecificPosition(20f,350f,728f,90f);
			} 
		} else {
			if (actDeviceType == DeviceType.IPHONE3GS || 
			    actDeviceType == DeviceType.IPHONE4)
			{
				ShowSmallBannerWithSpecificPosition(0f,430f,320f,50f);
			} else {
				ShowSmallBannerWithSpecificPosition(20f,934f,728f,90f);
			} 
		}
	}
	
	public void ShowSmallBannerWithSpecificPosition(float left, float top, float width, float height) {
		SetBanners(true);
		
		if (bannerCounter > maxBanners) {
			bannerCounter = 1;
		}

		ValvitixSmallBannerTopLeftPoint.SetActive(true);
		// Pixels become fractions of the reference size, and y is negated because top counts
		// downward. With iPhone landscape, left 80 gives 80/480≈0.167 and top 270 gives
		// -270/320=-0.84375. The z value comes from ValvitixSmallBanner.
		ValvitixSmallBannerTopLeftPoint.transform.localPosition = new Vector3(left / actWidth, -top / actHeight, ValvitixSmallBanner.transform.localPosition.z);
		// Size is scaled the same way, so a 320x50 banner gives about 0.667 by 0.156.
		ValvitixSmallBannerTopLeftPoint.transform.localScale = new Vector3(width / actWidth, height / actHeight, ValvitixSmallBannerTopLeftPoint.transform.localScale.z);
        
		LoadGraphics(TYPE.BANNER, bannerCounter);
		
		bannerCounter ++;
	}

	public void HideSmallBanner() {
		PMLogger.Log("HideSmallBanner");
		// This hides every part, the full-screen image included, not only the small banner.
		SetBanners(false);
	}
	
	public void ShowPopUp() {
		PMLogger.Log("Valvitix ShowPopUp");
	}
	
	public void Sequencer() {

	}
	
	private void SetScreenSize() {
		
		if (landscapeOrientation) {
			// An orthographic size of 1 makes the view 2 units tall. The screen quad is 2 tall and
			// keeps the aspect in width: 2*1024/768≈2.6666667 on iPad and 2*480/320=3 on iPhone.
			ValvitixCamera.orthographicSize = 1f;

			if (actDeviceType == DeviceType.IPAD2 || actDeviceType == DeviceType.IPAD3) {
				ValvitixScreen.transform.localScale = new Vector3(2.6666667f,2f,0.1f);
				actWidth  = IPAD_WIDTH;
				actHeight = IPAD_HEIGHT;
			} else if (actDeviceType == DeviceType.IPHONE3GS || actDeviceType == DeviceType.IPHONE4) {
				ValvitixScreen.transform.localScale = new Vector3(3f,2f,0.1f);
				actWidth  = IPHONE_WIDTH;
				actHeight = IPHONE_HEIGHT;
			}
		} else if (!landscapeOrientation) {
			// In portrait the view is 3 units tall, and the quad scales swap their axes.
			ValvitixCamera.orthographicSize = 1.5f;
			
			if (actDeviceType == DeviceType.IPAD2 || actDeviceType == DeviceType.IPAD3) {
				ValvitixScreen.transform.localScale = new Vector3(2f,2.6666667f,0.1f);
				actWidth  = IPAD_HEIGHT;
				actHeight = IPAD_WIDTH;
			} else if (actDeviceType == DeviceType.IPHONE3GS || actDeviceType == DeviceType.IPHONE4) {
				ValvitixScreen.transform.localScale = new Vector3(2f,3f,0.1f);
				actWidth  = IPHONE_HEIGHT;
				actHeight = IPHONE_WIDTH;
			}
		}
		
	}

	/// <summary>
	/// Only the flag depends on status; every part is switched off either way, and callers
	/// re-enable what they show.
	/// </summary>
	private void SetBanners(bool status) {
		PMLogger.Log("SetBanners: " + status);
		ValvitixBannersOn = status;
		ValvitixSmallBanner.SetActive(false);
		ValvitixFullScreenBanner.SetActive(false);
		ValvitixSmallBannerTopLeftPoint.SetActive(false);
		ValvitixScreen.GetComponent<Renderer>().enabled = false;
	}
	
	private void CloseButtonClicked() {
		PMLogger.Log("CloseButtonClicked");
		SetBanners(false);
	}
	
	/// <summary>
	/// Both branches only log differently and close the banners.
	/// </summary>
	private void BannerClicked() {
		if (Application.isEditor) {
			PMLogger.Log("BannerClicked in Editor");
			CloseButtonClicked();
			return;
		}

		PMLogger.Log("BannerClicked but not in editor");
		CloseButtonClicked();
	}

	public void LightsOn() {
		// A coroutine started by name can be stopped by name, so a running fade is cut off before
		// the new one begins.
		StopCoroutine("ChangeCameraAlpha");
		StartCoroutine("ChangeCameraAlpha", true);
	}

	public void LightsOff() {
		StopCoroutine("ChangeCameraAlpha");
		StartCoroutine("ChangeCameraAlpha", false);
	}

	IEnumerator ChangeCameraAlpha(bool show) {
		Color camColor = Color.black;
		if(!show) {
			camColor.a = 0f;
			// Fades black in from alpha 0 toward 0.47 and stops past 0.4. Lerp only approaches its
			// target, so a target above the bound lets the loop end. At 60 fps the factor is about
			// 0.05, so the first step gives about 0.0235.
			while(camColor.a < 0.4f) {
				camColor.a = Mathf.Lerp(camColor.a, 0.47f, Time.deltaTime * 3);
				Lights.GetComponent<Renderer>().material.color = camColor;
	    		yield return new WaitForEndOfFrame();
			}

		} else {
			camColor = Lights.GetComponent<Renderer>().material.color;
			while(camColor.a > 0f) {
				// Aiming below 0 and clamping lets the alpha reach exactly 0, which ends the loop.
				camColor.a = Mathf.Lerp(camColor.a, -0.07f, Time.deltaTime * 3);
				if (camColor.a < 0f) {
					camColor.a = 0f;
				}

				Lights.GetComponent<Renderer>().material.color = camColor;
	    		yield return new WaitForEndOfFrame();
			}
		}
	}

	// SEQUENCER ---------------------------------------------------
	public void UpdateSequences() {
		// This must be called again after any sequence string changes; the parsed arrays do not
		// follow the strings.
		moreScreenSeq = SeqReader(moreScreenSeqString);
		backgroundSeq = SeqReader(backgroundSeqString);
		mainMenuSeq   = SeqReader(mainMenuSeqString);
	}
	
	
	private int[] SeqReader(string sequence) {
		char[] characters = sequence.ToCharArray();
		int[] intSeq = new int[characters.Length];
		for (int i = 0; i < characters.Length; i ++)
		{
			// Each character becomes one digit, so "1203" gives [1,2,0,3]. A non-digit gives -1,
			// which SeqAction treats as its default case. An empty string gives an empty array
			// that SeqAction cannot index, so the strings must be non-empty.
			intSeq[i] = (int) char.GetNumericValue(characters[i]);
		}
		
		return intSeq;
	}
	
	public void SeqAction(SEQ_TYPE actType) {
		switch(actType) {
		case SEQ_TYPE.MAIN_MENU:
			// Wraps first, then uses, then advances: for a length of 3, successive calls read
			// positions 0, 1, 2, 0 and so on.
			if (mainMenuSeqPos >= mainMenuSeq.Length) {
				mainMenuSeqPos = 0;
			}
			SeqAction(actType, mainMenuSeqPos, mainMenuSeq);
			mainMenuSeqPos ++;
			break;
			
		case SEQ_TYPE.BACKGROUND:
			if (backgroundSeqPos >= backgroundSeq.Length) {
				backgroundSeqPos = 0;
			}
			SeqAction(actType, backgroundSeqPos, backgroundSeq);
			backgroundSeqPos ++;
			break;
			
		case SEQ_TYPE.MORE_SCREEN:
			if (moreScreenSeqPos >= moreScreenSeq.Length) {
				moreScreenSeqPos = 0;
			}
			SeqAction(actType, moreScreenSeqPos, moreScreenSeq);
			moreScreenSeqPos ++;
			break;
		}
	}
	

	
	private void SeqAction(SEQ_TYPE actType, int actPos, int[] intSeq) {
		// In this table, 0, 3 and 5 only log, 1 shows the full-screen image, and 2 calls
		// ShowPopUp, which only logs. Digit 4 and any other value show the full-screen image,
		// except for MORE_SCREEN.
		switch(intSeq[actPos]) {
		case 0:
		    PMLogger.Log("!!!\tBanner Off");
		    break;
		    
		case 1:
		    PMLogger.Log("!!!\tRevMob fullScreen");
		    ShowFullScreen();
		    break;
		    
		case 2:
		    PMLogger.Log("!!!\tRevMob popUp");
		    ShowPopUp();
		    break;
		    
		case 3:
			PMLogger.Log("!!!\tChartboost MoreScreen");
			break;
		    
		case 4:
		    PMLogger.Log("!!!\tRevMob AdLink");
		    if (actType != SEQ_TYPE.MORE_SCREEN) {
				ShowFullScreen();
			}
		    break;
			
		case 5:
		    PMLogger.Log("!!!\tChartboost Interstitial");
		    break;
		    
		default:
		    PMLogger.Log("!!!\tDefault: RevMob AdLink");
		    if (actType != SEQ_TYPE.MORE_SCREEN) {
				ShowFullScreen();
			}
		    break;
		}
	}
	
	public void DiscoverDeviceType() {
		int sW = Screen.width;
		int sH = Screen.height;

		// In the editor, matching is skipped and the type set in the inspector is kept.
		if (Application.isEditor) {
			return;
		}
		
		// Either dimension is checked, so orientation does not matter. The first match wins: 480,
		// then 960, 1024 and 2048; any other size keeps the previous type.
		if ( (sW == IPHONE_WIDTH) || (sH == IPHONE_WIDTH) ) {
			actDeviceType  = DeviceType.IPHONE3GS;
		} else if ( (sW == 960) || (sH == 960) ) {
			actDeviceType  = DeviceType.IPHONE4;
		} else if ( (sW == IPAD_WIDTH) || (sH == IPAD_WIDTH) ) {
			actDeviceType  = DeviceType.IPAD2;
		} else if ( (sW == 2048) || (sH == 2048) ) {
			actDeviceType  = DeviceType.IPAD3;
		}
	}

	private Vector2 GetScreenMousePosition() {
		if ( (Application.platform == RuntimePlatform.Android) ||
		    (Application.platform == RuntimePlatform.IPhonePlayer) ) {
			// On a phone with no touch, the mouse position is used as the fallback.
			if (Input.touchCount > 0) {
				return new Vector2(Input.touches[0].position.x, Input.touches[0].position.y);
			}
		}
		return new Vector2(Input.mousePosition.x, Input.mousePosition.y);
	}
	
	private Vector3 GetMousePosition() {
		if ( (Application.platform == RuntimePlatform.Android) ||
		    (Application.platform == RuntimePlatform.IPhonePlayer) ) {
			if (Input.touchCount > 0) {
				// Converts the point using the Camera on this same GameObject at depth 10.
				return GetComponent<Camera>().ScreenToWorldPoint(new Vector3(Input.touches[0].position.x, Input.touches[0].position.y, 10));
			}
		}
		return GetComponent<Camera>().ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 10));
	}

	public void CreateRayCastOnButton()
	{
		RaycastHit hit = new RaycastHit();
		Ray ray = new Ray();
		// The Vector2 widens to a Vector3 with z set to 0.
		position = GetScreenMousePosition();
		
		ray = ValvitixCamera.ScreenPointToRay(new Vector3(position.x,position.y,position.z));

		// int.MinValue has only bit 31 set, so the ray hits layer 31 alone, up to the camera's far
		// plane.
		if(!buttonHitted && Physics.Raycast (ray, out hit, ValvitixCamera.farClipPlane, int.MinValue))
		{
			if (hit.collider.gameObject.Equals(ValvitixCloseButton)) {
				PMLogger.Log("ValvitixBanners: CloseButton hit");
				buttonHitted = true;
				CloseButtonClicked();
                OnEndOfFullscreenAd();
			} else 
			if (hit.collider.gameObject.Equals(ValvitixFullScreenBanner)) {
				PMLogger.Log("ValvitixBanners: FullScreenBanner hit");
				buttonHitted = true;
				BannerClicked();
                OnEndOfFullscreenAd();
			} else 
			if (hit.collider.gameObject.Equals(ValvitixSmallBannerTopLeftPoint)) {
				PMLogger.Log("ValvitixBanners: SmallBanner hit");
				buttonHitted = true;
				BannerClicked();
			}
		}
	}
}
