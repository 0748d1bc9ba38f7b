/*
 * Hosts a two-button native Android dialog on a new GameObject, then turns the button index that
 * comes back into YES or NO for OnComplete and dispatch listeners before destroying itself.
 */
using UnityEngine;
using System;

public class AndroidDialog : BaseAndroidPopup {	
	/// <summary>
	/// The empty delegate lets Invoke run when no handler is attached.
	/// </summary>
	public Action<AndroidDialogResult> OnComplete = delegate {};
	public string yes;
	public string no;
	
	public static AndroidDialog Create(string title, string message) {
		return Create (title, message, "Yes", "No");
	}

	public static AndroidDialog Create(string title, string message, string yes, string no) {
		AndroidDialog popup = new GameObject ("AndroidPopUp").AddComponent<AndroidDialog>();
		popup.title =  title;
		popup.message =  message;
		popup.yes =  yes;
		popup.no =  no;		
		popup.init();				
		
		return popup;
	}


	public void init() {
		AN_PoupsProxy.showDialog(title, message, yes, no);
		
	}

	public void onPopUpCallBack(string buttonIndex) {
		int index = System.Convert.ToInt16 (buttonIndex);
		
		// "0" maps to YES and "1" to NO; any other index notifies nobody, but the object is still
		// destroyed.
		switch (index) {
		case 0:
			OnComplete.Invoke (AndroidDialogResult.YES);
			dispatch ("complete", AndroidDialogResult.YES);
			break;
		case 1:
			OnComplete.Invoke (AndroidDialogResult.NO);
			dispatch ("complete", AndroidDialogResult.NO);
			break;
		}
		UnityEngine.Object.Destroy(gameObject);
	}	
}
