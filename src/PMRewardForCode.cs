/*
 * Runs a redeem-code flow: a native prompt collects a code, a coroutine sends it with a time-based
 * signature to a reward server, and the JSON reply becomes static success or failure events. A
 * single component instance, created by InitIfDoesntExist, owns the coroutine, and
 * GetRewardForCode does nothing until that has been called. The prompt handlers are attached to
 * PluginManager events just before the prompt is shown and detached by whichever of them fires
 * first. The titles, messages, server URL, signing key and whether failure popups appear can each
 * be replaced through remote parameters.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

public class PMRewardForCode : MonoBehaviour {

	static PMRewardForCode instance;
	
	public static event AdActionString FailToGetRewardEvent;
	public static event AdAction<string, int> GetRewardSuccessEvent;
	
	static void OnFailToGetReward(string failCode){
		if (FailToGetRewardEvent != null)
			FailToGetRewardEvent (failCode);
	}
	static void OnGetRewardSuccess(string rewardType, int count){
		if (PM.Utils.PMLogger.DEBUG) {
			PM.Utils.PMLogger.Log ("PMRewardForCode : OnGetRewardSuccess : "+rewardType+" : " + count);
		}
		if (GetRewardSuccessEvent != null)
			GetRewardSuccessEvent (rewardType, count);
	}

	/// <summary>
	/// A null parent leaves the object at the scene root. Calling this again once the instance
	/// exists changes nothing, including the parent.
	/// </summary>
	public static void InitIfDoesntExist(Transform parent){
		if(instance == null){
			GameObject go = new GameObject("RewardForCode", typeof(PMRewardForCode));
			instance = (PMRewardForCode)go.GetComponent(typeof(PMRewardForCode));
			if(parent!=null){
				instance.transform.parent = parent;
			}
		}
	}

	public static void GetRewardForCode(){
		if(instance != null){
			instance.getRewardForCode ();
		}
	}

	/// <summary>
	/// Both handlers detach each other, so one prompt yields at most one callback and repeated
	/// requests do not stack subscriptions. A freshly built delegate still removes the earlier one,
	/// because delegate equality compares target and method.
	/// </summary>
	void PromptCancelled (){
		PluginManager.PromptCancelledEvent -= new AdAction (PromptCancelled);
		PluginManager.PromptWithOneFieldFinishedEvent -= new AdActionString (PromptFinnished);
		if (PM.Utils.PMLogger.DEBUG) {
			PM.Utils.PMLogger.Log ("PMRewardForCode : PromptCancelledEvent");
		}
	}
	void PromptFinnished (string text){
		PluginManager.PromptCancelledEvent -= new AdAction (PromptCancelled);
		PluginManager.PromptWithOneFieldFinishedEvent -= new AdActionString (PromptFinnished);
		if (PM.Utils.PMLogger.DEBUG) {
			PM.Utils.PMLogger.Log ("PMRewardForCode : PromptWithOneFieldFinishedEvent : "+text);
		}

		instance.GetReward (text);
	}

	void getRewardForCode(){
		if (PM.Utils.PMLogger.DEBUG) {
			PM.Utils.PMLogger.Log ("PMRewardForCode : getRewardForCode");
		}

		string title = "Redeem Code";
		string message = "Enter the code to get your reward";
		// A remote parameter equal to the empty string keeps the default text.
		if (PluginManager.GetRemoteParameter ("PM_REWARD_TITLE") != string.Empty) {
			title = PluginManager.GetRemoteParameter ("PM_REWARD_TITLE");
		}
		if (PluginManager.GetRemoteParameter ("PM_REWARD_MESSAGE") != string.Empty) {
			message = PluginManager.GetRemoteParameter ("PM_REWARD_MESSAGE");
		}


		// Subscribing before ShowPrompt ensures the handlers are in place when the prompt reports
		// back.
		PluginManager.PromptCancelledEvent += new AdAction (PromptCancelled);
		PluginManager.PromptWithOneFieldFinishedEvent += new AdActionString (PromptFinnished);
		PluginManager.ShowPrompt (title, message, string.Empty, false);
	}

	void GetReward(string code){
		StartCoroutine (GetRewardFromServer (code));
	}
	IEnumerator GetRewardFromServer(string code)
	{
		string url = "http://203.0.113.32/CodeRewards/Rewards";
		if(PluginManager.GetRemoteParameter("PM_REWARD_URL")!=string.Empty){
			url = PluginManager.GetRemoteParameter("PM_REWARD_URL");
		}
		// Uses local time as year-month-day-hour without zero padding, so hour 7 appears as "7",
		// not "07". The same string is hashed below, so the signature changes every hour.
		string timecode = DateTime.Now.Year + "-" + DateTime.Now.Month + "-" + DateTime.Now.Day + "-" + DateTime.Now.Hour;

		string prvkey = "YOUR_REWARD_PRIVATE_KEY";
		if(PluginManager.GetRemoteParameter("PM_REWARD_PRIVKEY") != string.Empty) {
			prvkey  = PluginManager.GetRemoteParameter("PM_REWARD_PRIVKEY");
		}

		// The signature is the lowercase hex MD5 of key, code and timecode joined by underscores.
		// The code is URL-escaped in the query but hashed unescaped.
		url = url+"/send?code="+Uri.EscapeDataString(code)+"&t="+timecode+"&r="+MD5(prvkey+"_"+code+"_"+timecode);
		if (PM.Utils.PMLogger.DEBUG) {
			PM.Utils.PMLogger.Log ("PMRewardForCode : GetRewardFromServer : "+url);
		}

		using (WWW www = new WWW(url)) {

		bool showFailPopup = true;
		// Only the exact string FALSE turns popups off, and failure events are raised either way.
		if (PluginManager.GetRemoteParameter ("PM_REWARD_SHOW_FAIL") == "FALSE") {
			showFailPopup = false;
		}

		yield return www;
		if (www.isDone && string.IsNullOrEmpty(www.error))
		{
			Debug.Log("PMRewardForCode : GetRewardFromServer : "+www.text);
			try{
				// Non-object JSON gives null, and a missing key or a non-bool Success throws. Both
				// end up in the catch below and report SERVICE_NOT_WORK.
				Dictionary<string, object> result = MiniJSON.Json.Deserialize(www.text) as Dictionary<string, object>;
				if(result.ContainsKey("Success")){
					// AUTHORIZATION_FAILED and CAMPAIGN_DISABLED use the generic service popup,
					// while WRONG_CODE and CODE_USED get their own messages. Any other error
					// string raises no event.
					if(!(bool)result["Success"]){
						if(result["Error"].ToString() == "AUTHORIZATION_FAILED"){
							GetRewardFail("AUTHORIZATION_FAILED", showFailPopup);
						} else if(result["Error"].ToString() == "CAMPAIGN_DISABLED"){
							GetRewardFail("CAMPAIGN_DISABLED", showFailPopup);
						} else if(result["Error"].ToString() == "WRONG_CODE"){
							Debug.LogWarning ("WARNING problem with connections to get REWARD " );
							if(showFailPopup)
								PluginManager.ShowPopup ("REDEEM ERROR", "WRONG CODE, PLEASE TRY AGAIN", "OK");
							OnFailToGetReward ("WRONG_CODE");
						} else if(result["Error"].ToString() == "CODE_USED"){
							Debug.LogWarning ("WARNING problem with connections to get REWARD " );
							if(showFailPopup)
								PluginManager.ShowPopup ("REDEEM ERROR", "This Code has already been Redeemed", "OK");
							OnFailToGetReward ("CODE_USED");
						}
					} else if((bool)result["Success"]){
						// Each reward key whose value parses as an int raises one success event,
						// so a reply with coins 100 and gems 5 gives two events. Entries that fail
						// to parse are skipped without notice.
						Dictionary<string, object> rewards = result["Rewards"] as Dictionary<string, object>;
						string[] keys = new string[rewards.Keys.Count];
						rewards.Keys.CopyTo(keys, 0);
						for (int i=0; i!= keys.Length; i++) {
							int count = 0;
							if (Int32.TryParse (rewards[keys[i]].ToString(), out count)) {
								OnGetRewardSuccess (keys[i], count);
							}
						}
					} else {
						GetRewardFail(showFailPopup);
					}
				} else {
					GetRewardFail(showFailPopup);
				}
			}catch(Exception e){
				Debug.Log ("GetRewardFromServer ERROR while parsing application ");
				Debug.Log (e.StackTrace);
				GetRewardFail(showFailPopup);
			}
		}else{
			GetRewardFail(showFailPopup);
		}
		}
	}
	/// <summary>
	/// Logs a warning, shows the service-unavailable popup if allowed, then raises the failure
	/// event with the given code.
	/// </summary>
	void GetRewardFail(string failCode, bool showFailPopup){
		Debug.LogWarning ("WARNING problem with connections to get REWARD " );
		if(showFailPopup)
			PluginManager.ShowPopup ("REDEEM ERROR", "SERVICE UNAVAILABLE, PLEASE TRY AGAIN LATER", "OK");
		OnFailToGetReward (failCode);
	}
	void GetRewardFail(bool showFailPopup){
		GetRewardFail ("SERVICE_NOT_WORK",showFailPopup);
	}

	string MD5(string textToHash)
	{
		// ASCII encoding turns each non-ASCII character into a question mark before hashing.
		byte[] bytesToHash = Encoding.ASCII.GetBytes(textToHash);
		Byte[] result = System.Security.Cryptography.MD5.Create().ComputeHash(bytesToHash);
		// BitConverter yields dash-separated uppercase pairs, and removing the dashes and lowering
		// the case gives 32 lowercase hex characters.
		return BitConverter.ToString(result).Replace("-", string.Empty).ToLower();
	}
}
