/*
 * Shows a popup whose title, text and link come from remote parameters, and opens that link when
 * the player accepts. Initialize checks those parameters right away if the plugin manager is
 * ready, or else when its ready event fires. It also subscribes ClickButton to the manager's popup
 * button event. ShowAd displays the popup only after all three parameters were found non-empty.
 * The labels in buttons are both shown in the popup and matched against the clicked label, so the
 * choices are told apart by their text.
 */
using UnityEngine;
using PM.Utils;

public class AndroidLinkPopupProvider : MonoBehaviour , IProvider , IAdsProvider {
	
	//it is global event for ads
	public event AdAction FalseBackFromBackgroundEvent;
	public event AdAction AdFailEvent;
	public event AdAction EndOfAdEvent;
	public event AdAction EndOfMoreGamesEvent;

	//block to store local things
	private bool isAdShow = false;
	private bool haveContent = false;
	private bool isCached = false;
	private bool isProviderEnable = true;

	/// <summary>
	/// Order matters: index 0 is the decline label and index 1 the accept label that opens the
	/// link. Editing a label changes both the popup and the match in ClickButton.
	/// </summary>
	private string[] buttons = {"No, thanks" , "Get it now!"};

	public void Initialize(Transform parent, string[] ids)
	{
		if (PMLogger.DEBUG) {
			PMLogger.Log("Start LinkPopup Initialization");
		}
	
		if (parent != null) {
			transform.parent=parent;
		}

		if(PluginManager.IsPluginManagerReady){
			CheckPopupContent();	
		}else{
			// Defers the content check until the plugin manager can serve remote parameters.
			PluginManager.PluginManagerIsReadyEvent+=CheckPopupContent;
		}
		PluginManager.PopupButtonClickEvent+=ClickButton;
		if (PMLogger.DEBUG) {
			PMLogger.Log("Finish LinkPopup Initialization");
		}
	}


	private void CheckPopupContent(){
		// Only sets haveContent when all three parameters are present. Nothing here clears it.
		if(PluginManager.GetRemoteParameter("LINK_POPUP_TITLE") != string.Empty && 
		   PluginManager.GetRemoteParameter("LINK_POPUP_TEXT") != string.Empty &&
		   PluginManager.GetRemoteParameter("LINK_POPUP_URL") != string.Empty)
		{
			haveContent=true;
		}
	}

	private void ClickButton(string button){
		// A label not in buttons raises no event, so clicks from other popups pass through. Both
		// known labels end the ad, and the accept label opens the URL first.
		if(button == buttons[0]){
			isAdShow = false;
			OnEndOfAd();
		}else if(button == buttons[1]){
			isAdShow = false;
			Application.OpenURL(PluginManager.GetRemoteParameter("LINK_POPUP_URL"));
			OnEndOfAd();
		}
	}

	//make event
	#region EVENT

	private void OnFalseBackFromBackground(){
		if(FalseBackFromBackgroundEvent != null){
			FalseBackFromBackgroundEvent();
		}
	}

	private void OnAdFail(){
		if(AdFailEvent != null){
			AdFailEvent();
		}
	}

	private void OnEndOfAd(){
		if(EndOfAdEvent != null){
			EndOfAdEvent();
		}
	}
	
	private void OnEndOfMoreGames(){
		if(EndOfMoreGamesEvent != null){
			EndOfMoreGamesEvent();
		}
	}
	#endregion

																			  
	//string array with this format { secure id }
	public void Initialize(string[] ids)
	{
		Initialize(null, ids);
	}

	//show ad with specified variant name on this ad network
	public bool ShowAd(string variant) {
		if (!PluginManager.IsPluginManagerReady) { return false; }

		// An empty title, text or URL on the server, or a content check that has not run yet,
		// makes ShowAd return false without showing anything.
		if(!haveContent){
			if (PMLogger.DEBUG) {
				PMLogger.Log ("You dont have content for link popup on server,please ad tags : LINK_POPUP_TITLE LINK_POPUP_TEXT LINK_POPUP_URL");
			}
			return false;
		}

		PluginManager.ShowPopup(PluginManager.GetRemoteParameter("LINK_POPUP_TITLE"),PluginManager.GetRemoteParameter("LINK_POPUP_TEXT"),buttons);
		isAdShow = true;
		return true;
	}

	//show more game or cross promo ad
	public bool ShowMoreGames(string variant) {
		// Returns false, so callers get no more-games support from this provider.
		return false;
	}

	public bool IsAdShowed {
		get {
			return isAdShow;
		}
	}

	public bool IsProviderEnable {
		get {
			return isProviderEnable;
		}
		set {
			isProviderEnable = value;
		}
	}

	public bool IsCached{
		get {
			return isCached;
		}
	}
}
