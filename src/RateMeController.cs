/*
 * Shows the rate-me board at most once, after four or more completed levels, and never while the
 * app is in review. The stored flag is set before showing, so the check in ShowIfNeeded stops
 * later calls. The config's safe flag decides which of the two object groups is visible. Both
 * buttons log an analytics event for that variant and leave through BackButton; the yes button
 * first opens the store page.
 */
using UnityEngine;




public class RateMeController : MonoBehaviour {
	
	public GuiRectAnim myAnim;
	
	
	public GameObject[] safeObjects;
	public GameObject[] unsafeObjects;
	
	
	public void ShowIfNeeded(){
		if(GameDataManager.GetInt(GameDataManager.PrefsType.ShowRateMePopupWasShown,-1) == 1) return;
		
		if(PluginManager.IsInReview()) return;
		
		if( GameDataManager.Instance.GetCompletedLevelsCount() >= 4) {
			GameDataManager.SetInt(GameDataManager.PrefsType.ShowRateMePopupWasShown, 1);
			Show();
		}
	}
	
	/// <summary>
	/// The two loops set each group to opposite states, so exactly one variant shows.
	/// </summary>
	private void Show(){
		
		for(int i = 0; i < safeObjects.Length; i++){
			
			safeObjects[i].SetActive(PluginsBinding.Instance.safeRateMePopup);
			
		}
		
		for(int i = 0; i < unsafeObjects.Length; i++){
			
			unsafeObjects[i].SetActive(!PluginsBinding.Instance.safeRateMePopup);
			
		}
		
		BoardManager.Instance.SwitchBoard(BoardManager.Board.rateMe);
		
	}
	
	public void NoButton(){
		
		if(PluginsBinding.Instance.safeRateMePopup)
			EventManager.TrackGAEvent(EventManager.GAEventType.ScrRateMe_Safe_No);
		else
			EventManager.TrackGAEvent(EventManager.GAEventType.ScrRateMe_Unsafe_No);
		
		GameManager.Instance.BackButton();
		
	}

	
	public void YesButton(){
		
		if(PluginsBinding.Instance.safeRateMePopup)
			EventManager.TrackGAEvent(EventManager.GAEventType.ScrRateMe_Safe_Yes);
		else
			EventManager.TrackGAEvent(EventManager.GAEventType.ScrRateMe_Unsafe_Yes);
		
		PluginManager.DisplayAppInStore( PluginManager.GetLocalParameter("appId") );
		
		GameManager.Instance.BackButton();
		
	}

	
}
