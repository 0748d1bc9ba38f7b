/*
 * Debug buttons, drawn with the immediate-mode GUI, that call into the ValvitixBanner scene
 * instance, which must exist or the calls throw. The buttons stack downward from (5,5): 160x40
 * when both screen sides are under 960, otherwise 320x80. Each button sits its height plus 10
 * below the last, so small buttons start at y 5, 55, 105 and so on.
 */
using UnityEngine;

public class ValvitixBannerGUI : MonoBehaviour {
	
	void Start () {
	
	}
	
	void Update () {
	
	}
	
	void OnGUI()
	{
		float y = 5;
		float x = 5;
		
		float buttonWidth = Screen.width < 960 && Screen.height < 960 ? 160 : 320;
		float buttonHeight = Screen.width < 960 && Screen.height < 960 ? 40 : 80;
		float buttonDistance = buttonHeight + 10;
		
		if(GUI.Button(new Rect(x, y, buttonWidth, buttonHeight), "ValvitixFullScreen"))
		{
			ValvitixBanner.Instance.ShowFullScreen();
		}
		
		if(GUI.Button(new Rect(x, y += buttonDistance, buttonWidth, buttonHeight), "ValvitixSmallBanner"))
		{
			ValvitixBanner.Instance.ShowSmallBanner();
		}

		if(GUI.Button(new Rect(x, y += buttonDistance, buttonWidth, buttonHeight), "ValvitixShowPopUp"))
		{
			ValvitixBanner.Instance.ShowPopUp();
		}

		if(GUI.Button(new Rect(x, y += buttonDistance, buttonWidth, buttonHeight), "ShowSmallBannerWithSpecificPosition"))
		{
			ValvitixBanner.Instance.ShowSmallBannerWithSpecificPosition(100, 175, 320, 50 );
		}
		
		if(GUI.Button(new Rect(x, y+=buttonDistance, buttonWidth, buttonHeight), "Sequence test (122333444455555)"))
		{
			
			// All three strings are set and parsed together, and the main-menu sequence then runs
			// once; its first digit, 1, shows the full-screen image.
			ValvitixBanner.Instance.moreScreenSeqString = "122333444455555";
			ValvitixBanner.Instance.backgroundSeqString = "122333444455555";
			ValvitixBanner.Instance.mainMenuSeqString = "122333444455555";
			ValvitixBanner.Instance.UpdateSequences();
			ValvitixBanner.Instance.SeqAction(ValvitixBanner.SEQ_TYPE.MAIN_MENU);
			
		}
	}
}
