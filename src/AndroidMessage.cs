/*
 * Shows a native Android message dialog with one button. Create builds the component and calls
 * init, which sends the text to AN_PoupsProxy. The button callback runs OnComplete, dispatches
 * complete and destroys the object.
 */
using UnityEngine;

public class AndroidMessage : BaseAndroidPopup {
	
	public string ok;	
	
	/// <summary>
	/// Starts as an empty action, so calling it needs no null check.
	/// </summary>
	public System.Action OnComplete = ()=> {};
	
		public static AndroidMessage Create(string title, string message) {
		return Create(title, message, "Ok");
	}
	
	public static AndroidMessage Create(string title, string message, string ok) {
		AndroidMessage p = new GameObject("AndroidPopUp").AddComponent<AndroidMessage>();
		p.title = title;
		p.message = message;
		p.ok = ok;
		
		p.init();
		return p;
	}


    public void init() { 
        AN_PoupsProxy.showMessage(title, message, ok);
    }
	
	public void onPopUpCallBack(string buttonIndex) {
		OnComplete();
		dispatch("complete");
		Destroy(gameObject);
	}
}
