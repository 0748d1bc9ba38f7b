/*
 * Wraps the Facebook Unity SDK in a provider component that initializes the SDK, runs one
 * user-facing action at a time (login, app request, invite, feed share, or share with an uploaded
 * texture) and reports each outcome through events. The actualAction field acts as a state
 * machine. Public entry points proceed only while it is waiting. They store their arguments in
 * fbInvokeDetail and call a helper that first makes sure the SDK is initialized and the user is
 * logged in. The SDK callbacks either re-enter those helpers or call MakeFacebookFail, which
 * raises the matching fail event and returns to waiting. Graph API calls bypass that state and go
 * through their own queue, with one request sent at a time.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using Facebook.MiniJSON;
using System.Security.Cryptography;
using PM.Utils;
using System.Linq;

public class FacebookProvider : MonoBehaviour, IProvider
{
    /// <summary>
    /// App id read from ids[0] in Initialize and passed to every FB.Init call.
    /// </summary>
    private string facebookAppid;

    /// <summary>
    /// Current step of the state machine: start until SDK init completes, waiting when idle,
    /// otherwise the action in progress. Entry points refuse a new action unless this is waiting.
    /// </summary>
    private FacebookAction actualAction;

    /// <summary>
    /// Arguments of the pending action, keyed by name. Each entry point clears and refills it, and
    /// the FB* helpers read it back after any init or login detour. Values are boxed, so the
    /// helpers' casts must match the types stored here.
    /// </summary>
    private Dictionary<string, object> fbInvokeDetail;

    /// <summary>
    /// First-in, first-out queue of Graph API calls. The head stays queued while its request is
    /// sent and is removed only in FBAPICallback.
    /// </summary>
    private Queue<GraphRequest> graphRequestQueue;
    /// <summary>
    /// True from the moment FBGraphRequest sends the head request until FBAPICallback runs. While
    /// it is true, FBGraphRequest sends nothing else.
    /// </summary>
    private bool whileGraphRequestProgress;

    /// <summary>
    /// Handler of the current app request. FBAppRequestCallback calls it with (null, parsed
    /// response) or with (FB_RESULT_IS_EMPTY, null).
    /// </summary>
    private Action<string, object> appRequestHandler;

    /// <summary>
    /// Last successful login result. FacebookLogin replays it instead of opening a new login while
    /// the SDK still reports a logged-in user.
    /// </summary>
    private ILoginResult fbResult;
    /// <summary>
    /// Id and name taken from the me Graph response by FBInfoCallBack.
    /// </summary>
    private PMFacebookInfo fbInfo;
    public PMFacebookInfo FBInfo { get { return fbInfo; } }

    /// <summary>
    /// Raised at the end of the frame in which init completes, through the
    /// WaitBeforeFBInitializeCompleted coroutine.
    /// </summary>
    public event AdAction FacebookIsInitializedEvent;
    private void OnFacebookIsInitialized()
    {
        if(FacebookIsInitializedEvent != null)
        {
            FacebookIsInitializedEvent();
        }
    }

    public event AdAction<PMFacebookInfo> FacebookLoginCompletedEvent;
    /// <summary>
    /// Receives the raw login result, either fresh from FacebookLoginCallback or replayed from
    /// fbResult.
    /// </summary>
    public event AdAction<ILoginResult> FacebookLoginCompletedWithResultEvent;
    public event AdAction FacebookLoginFailEvent;
    private void OnFacebookLoginCompleted(PMFacebookInfo info)
    {
        if(FacebookLoginCompletedEvent != null)
        {
            FacebookLoginCompletedEvent(info);
        }
    }

    private void OnFacebookLoginCompletedWithResult(ILoginResult fbResult)
    {
		if(PMLogger.DEBUG) PMLogger.Log("IOSFacebookProvider OnFacebookLoginCompletedWithResult 1");
        if(FacebookLoginCompletedWithResultEvent != null)
        {
            if(PMLogger.DEBUG) PMLogger.Log("IOSFacebookProvider OnFacebookLoginCompletedWithResult 2");
            FacebookLoginCompletedWithResultEvent(fbResult);
        }
    }

    private void OnFacebookLoginFail()
    {
        if(FacebookLoginFailEvent != null)
        {
            FacebookLoginFailEvent();
        }
    }

    public event AdAction FacebookInviteCompletedEvent;
    public event AdAction FacebookInviteFailEvent;
    private void OnFacebookInviteCompleted()
    {
        if(FacebookInviteCompletedEvent != null)
        {
            FacebookInviteCompletedEvent();
        }
    }

    private void OnFacebookInviteFail()
    {
        if(FacebookInviteFailEvent != null)
        {
            FacebookInviteFailEvent();
        }
    }

    public event AdAction FacebookShareCompletedEvent;
    public event AdAction FacebookShareFailEvent;
    private void OnFacebookShareCompleted()
    {
        if(FacebookShareCompletedEvent != null)
        {
            FacebookShareCompletedEvent();
        }
    }

    private void OnFacebookShareFail()
    {
        if(FacebookShareFailEvent != null)
        {
            FacebookShareFailEvent();
        }
    }

    public event AdAction FacebookAppRequestCompletedEvent;
    public event AdAction FacebookAppRequestFailEvent;
    private void OnFacebookAppRequestCompleted()
    {
        if(FacebookAppRequestCompletedEvent != null)
        {
            FacebookAppRequestCompletedEvent();
        }
    }

    private void OnFacebookAppRequestFail()
    {
        if(FacebookAppRequestFailEvent != null)
        {
            FacebookAppRequestFailEvent();
        }
    }

    /// <summary>
    /// Raised by OnApplicationPause when the app pauses while an action is still in progress.
    /// </summary>
    public event AdAction FalseBackFromBackgroundEvent;
    private void OnFalseBackFromBackground()
    {
        if(FalseBackFromBackgroundEvent != null)
        {
            FalseBackFromBackgroundEvent();
        }
    }
    
    /// <summary>
    /// Must run before the other instance entry points, because it creates fbInvokeDetail, which
    /// they fill. A null or empty ids array throws when ids[0] is read. A null parent leaves the
    /// object where it is.
    /// </summary>
    public void Initialize(Transform parent, string[] ids)
    {
        if(PMLogger.DEBUG) PMLogger.Log("Start Facebook Initialization");
        if(parent != null)
            transform.parent = parent;
        fbInvokeDetail = new Dictionary<string,object>();
        facebookAppid = ids[0];
        // Set before FBInit so that OnInitComplete, or the already-initialized branch, recognizes
        // plain startup and only moves the state to waiting.
        actualAction = FacebookAction.start;
        FBInit();
        if(PMLogger.DEBUG) PMLogger.Log("End Facebook Initialization");
    }

    private bool isProviderEnable = true;
    public bool IsProviderEnable
    {
        get
        {
            return isProviderEnable;
        }
        set
        {
            isProviderEnable = value;
        }
    }

    public void FacebookLogEvent(string eventName, Dictionary<string, string> parameters)
    {
        FacebookLogEvent(eventName, parameters, null);
    }

    /// <summary>
    /// Logs an achieved-level app event with the level under the Level key. It does nothing before
    /// the SDK is initialized.
    /// </summary>
    public static void FacebookLogPurchase(int level)
    {
        if(FB.IsInitialized)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("Level", level);
            FB.LogAppEvent("FBSDKAppEventNameAchievedLevel", null, param);
        }
    }

    /// <summary>
    /// Copies the string parameters into the object dictionary that FB.LogAppEvent takes. A null
    /// map sends an empty one. The event is dropped without notice before init.
    /// </summary>
    public void FacebookLogEvent(string eventName, Dictionary<string, string> parameters, float? valueToSum)
    {
        if(FB.IsInitialized)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();
            if(parameters != null)
            {
                foreach(var key in parameters.Keys)
                {
                    param.Add(key, parameters[key]);
                }
            }
            FB.LogAppEvent(eventName, valueToSum, param);
        }
    }

    /// <summary>
    /// Logs the purchase with purchaseId as its only extra parameter. It is skipped before init.
    /// </summary>
    public static void FacebookLogPurchase(float price, string currency, string purchaseId)
    {
        if(FB.IsInitialized)
        {
            FB.LogPurchase(price, currency, new Dictionary<string, object>() { { "purchaseId", purchaseId } });
        }
    }

    /// <summary>
    /// Opens the page named by the PM_FB_SITE_TO_LIKE remote parameter. The ?ref=0 suffix is added
    /// unless PM_FB_LIKE_SAFARI is exactly FALSE, so any other value, including an empty one, adds
    /// it.
    /// </summary>
    public static void FacebookLike()
    {
        if(PluginManager.GetRemoteParameter("PM_FB_SITE_TO_LIKE") != string.Empty)
        {
            string fbPageUrl = PluginManager.GetRemoteParameter("PM_FB_SITE_TO_LIKE");
            if(PluginManager.GetRemoteParameter("PM_FB_LIKE_SAFARI") != "FALSE")
                Application.OpenURL(fbPageUrl + "?ref=0");
            else
                Application.OpenURL(fbPageUrl);
        }
        else
        {
            if(PMLogger.DEBUG) PMLogger.Log("NEED TO SET FB PAGE LIKE");
        }
    }

    /// <summary>
    /// A non-empty remote PM_FB_SITE_TO_LIKE overrides the URL passed in. The same suffix rule as
    /// the parameterless overload applies.
    /// </summary>
    public static void FacebookLike(string fbPageUrl)
    {
        if(PluginManager.GetRemoteParameter("PM_FB_SITE_TO_LIKE") != string.Empty)
        {
            fbPageUrl = PluginManager.GetRemoteParameter("PM_FB_SITE_TO_LIKE");
        }
        if(PluginManager.GetRemoteParameter("PM_FB_LIKE_SAFARI") != "FALSE")
            Application.OpenURL(fbPageUrl + "?ref=0");
        else
            Application.OpenURL(fbPageUrl);
    }

    /// <summary>
    /// Only one enum value is handled: a remote parameter named PM_FB_SITE_ followed by the enum
    /// name overrides its built-in page. Any other value opens nothing.
    /// </summary>
    public static void FacebookLike(PMFBSite site)
    {
        switch(site)
        {
            case PMFBSite.hungry_bear_melvidex_games:
                {
                    string fbPageUrl = "http://www.facebook.com/examplegamestudio";
                    if(PluginManager.GetRemoteParameter("PM_FB_SITE_" + site.ToString()) != string.Empty)
                        fbPageUrl = PluginManager.GetRemoteParameter("PM_FB_SITE_" + site.ToString());
                    if(PluginManager.GetRemoteParameter("PM_FB_LIKE_SAFARI") != "FALSE")
                        Application.OpenURL(fbPageUrl + "?ref=0");
                    else
                        Application.OpenURL(fbPageUrl);
                }
                break;
        }
    }

    /// <summary>
    /// Has three outcomes. With a live session and a cached result, it replays the result at once
    /// without a dialog. When idle, it starts a login. In any other state, including start before
    /// init finishes, it raises the fail event and leaves the running action alone.
    /// </summary>
    public void FacebookLogin()
    {
        if(PMLogger.DEBUG) PMLogger.Log("FB FacebookLogin");
        if(FB.IsInitialized && FB.IsLoggedIn && fbResult != null)
        {
            OnFacebookLoginCompletedWithResult(fbResult);
        }
        else if(actualAction == FacebookAction.waiting)
        {
            actualAction = FacebookAction.login;
            FBLogin();
        }
        else
        {
            OnFacebookLoginFail();
        }
    }

    public bool IsFacebookInitialized()
    {
        return FB.IsInitialized;
    }

    public bool IsFacebookLoggedIn()
    {
        return FB.IsInitialized && FB.IsLoggedIn;
    }

    /// <summary>
    /// Returns an empty string rather than null when the SDK is not initialized or the user is not
    /// logged in.
    /// </summary>
    public string FacebookUserId()
    {
        if(FB.IsInitialized && FB.IsLoggedIn)
        {
            return AccessToken.CurrentAccessToken.UserId;
        }
        return string.Empty;
    }

    public string FacebookAccessToken()
    {
        if(FB.IsInitialized && FB.IsLoggedIn)
        {
            return AccessToken.CurrentAccessToken.TokenString;
        }
        return string.Empty;
    }

    /// <summary>
    /// Stores the arguments and the handler, then runs FBAppRequest, which may first init or log
    /// in. The excludeIds and to arrays are copied into new lists. A null to is left out of the
    /// map, so FBAppRequest sends an empty recipient list. If busy or still starting, it raises the
    /// fail event at once and does not call the handler.
    /// </summary>
    public void FacebookAppRequest(string message, string[] to, string data, string title, string[] excludeIds, int maxRecipents, Action<string, object> completionHandler)
    {
        if(PMLogger.DEBUG) PMLogger.Log("FB FacebookAppRequest");
        if(actualAction == FacebookAction.waiting)
        {
            actualAction = FacebookAction.app_request;
            appRequestHandler = completionHandler;
            fbInvokeDetail.Clear();
            fbInvokeDetail.Add("message", message);
            fbInvokeDetail.Add("data", data);
            fbInvokeDetail.Add("title", title);
            fbInvokeDetail.Add("maxRecipents", maxRecipents);
            fbInvokeDetail.Add("excludeIds", excludeIds != null ? new List<string>(excludeIds) : null);
            if(to != null)
                fbInvokeDetail.Add("to", new List<string>(to));
            FBAppRequest();
        }
        else
        {
            OnFacebookAppRequestFail();
        }
    }

    public void FacebookInvite(string subject, string inviteMessage, string inviteLink)
    {
        FacebookInvite(subject, inviteMessage, inviteLink, null);
    }

    /// <summary>
    /// toFBUsers is copied because FBInvite consumes the stored list in batches of 50. The caller's
    /// list stays unchanged.
    /// </summary>
    public void FacebookInvite(string subject, string inviteMessage, string inviteLink, List<string> toFBUsers)
    {
        if(PMLogger.DEBUG) PMLogger.Log("FB FacebookInvite");
        if(actualAction == FacebookAction.waiting)
        {
            actualAction = FacebookAction.invite;
            fbInvokeDetail.Clear();
            fbInvokeDetail.Add("subject", subject);
            fbInvokeDetail.Add("inviteMessage", inviteMessage);
            fbInvokeDetail.Add("inviteLink", inviteLink);

            if(toFBUsers != null)
                fbInvokeDetail.Add("toFBUsers", new List<string>(toFBUsers));

            FBInvite();
        }
        else
        {
            OnFacebookInviteFail();
        }
    }
	/// <summary>
	/// picture may be null or empty to share without an image. link must be an absolute URI, or the
	/// Uri constructor in FBShare throws.
	/// </summary>
	public void FacebookShare(string subject, string link, string picture, string shareMessage)
    {
        if(PMLogger.DEBUG) PMLogger.Log("FB FacebookShare");
        if(actualAction == FacebookAction.waiting)
        {
            actualAction = FacebookAction.share;
            fbInvokeDetail.Clear();
            fbInvokeDetail.Add("subject", subject);
            fbInvokeDetail.Add("picture", picture);
            fbInvokeDetail.Add("link", link);
            fbInvokeDetail.Add("shareMessage", shareMessage);
            FBShare();
        }
        else
        {
            OnFacebookShareFail();
        }
    }

    /// <summary>
    /// The texture is first uploaded to an image server, and the returned URL becomes the shared
    /// picture. The share_with_texture state lets the callbacks resume this path instead of
    /// FBShare.
    /// </summary>
    public void FacebookShareWithTexture(string subject, string link, Texture2D pictureUrl, string shareMessage)
    {
        if(PMLogger.DEBUG) PMLogger.Log("FB FacebookShare with Texture");
        if(actualAction == FacebookAction.waiting)
        {
            actualAction = FacebookAction.share_with_texture;
            fbInvokeDetail.Clear();
            fbInvokeDetail.Add("subject", subject);
            fbInvokeDetail.Add("picture", pictureUrl);
            fbInvokeDetail.Add("link", link);
            fbInvokeDetail.Add("shareMessage", shareMessage);
            FBShareWithTexture();
        }
        else
        {
            OnFacebookShareFail();
        }
    }

    /// <summary>
    /// Leaves actualAction and fbResult as they are. FacebookLogin checks FB.IsLoggedIn before it
    /// replays fbResult.
    /// </summary>
    public void FacebookLogout()
    {
        FB.LogOut();
    }

    /// <summary>
    /// Queues the call and tries to send it. If another Graph request is in flight, this one waits
    /// until FBAPICallback finishes the current one. It does not touch actualAction, so it can run
    /// while a dialog action is in progress. The queue is created on first use.
    /// </summary>
    public void FacebookGraphRequest(string path, HTTPMethod httpMethod, Action<string, object> completionHandler, Dictionary<string, object> parameters=null)
    {
        if(graphRequestQueue == null)
            graphRequestQueue = new Queue<GraphRequest>();
        
        GraphRequest gr = new GraphRequest();
        gr.path = path;
        gr.httpMethod = httpMethod;
        gr.completionHandler = completionHandler;
        gr.parameters = parameters;
        graphRequestQueue.Enqueue(gr);
        FBGraphRequest();
    }

    /// <summary>
    /// Sends the queue head without removing it, so FBAPICallback can dequeue the matching request.
    /// Each parameter value is converted with ToString, so a null value throws here. Any method
    /// other than GET is sent as POST.
    /// </summary>
    void FBGraphRequest()
    {
        if(!whileGraphRequestProgress && graphRequestQueue != null && graphRequestQueue.Count > 0)
        {
            whileGraphRequestProgress = true;
            GraphRequest gr = graphRequestQueue.Peek();
            
            Dictionary<string, string> p = null;
            
            if(gr.parameters != null)
            {
                p = new Dictionary<string, string>();
                foreach(KeyValuePair<string, object> pp in gr.parameters)
                {
                    p.Add(pp.Key, pp.Value.ToString());
                }
            }
            
            Facebook.Unity.HttpMethod method = Facebook.Unity.HttpMethod.GET;
            if(gr.httpMethod == HTTPMethod.GET)
            {
                method = Facebook.Unity.HttpMethod.GET;
            }
            else
            {
                method = Facebook.Unity.HttpMethod.POST;
            }
            
            if(p != null)
                FB.API(gr.path, method, FBAPICallback, p);
            else
                FB.API(gr.path, method, FBAPICallback, new WWWForm());
        }
    }

    #region Helper Methods

    /// <summary>
    /// When the SDK is already initialized, OnInitComplete is not called, so this branch makes the
    /// start-to-waiting change and schedules the initialized event itself.
    /// </summary>
    void FBInit()
    {
        if(PMLogger.DEBUG) PMLogger.Log("FB FBInit");
        if(!FB.IsInitialized)
        {
            FB.Init(facebookAppid, true, true, true, false, true, null, "en_US", null, OnInitComplete);
        }
        else
        {
            if(PMLogger.DEBUG) PMLogger.Log("IOSFacebookProvider Init Was Already Complete");
            if(actualAction == FacebookAction.start) actualAction = FacebookAction.waiting;
            StartCoroutine(WaitBeforeFBInitializeCompleted());
        }
    }

    /// <summary>
    /// If the SDK is not initialized, it re-inits, and OnInitComplete then comes back to FBLogin
    /// because the state is no longer start. Otherwise it asks for the user_friends and user_photos
    /// read permissions, and FacebookLoginCallback handles the result.
    /// </summary>
    void FBLogin()
    {
        if(PMLogger.DEBUG) PMLogger.Log("FB FBLogin");
        if(!FB.IsInitialized)
        {
            FB.Init(facebookAppid, true, true, true, false, true, null, "en_US", null, OnInitComplete);
        }
        else
        {
            var perms = new List<string>() { "user_friends", "user_photos" };
            FB.LogInWithReadPermissions(perms, FacebookLoginCallback);
        }
    }

    /// <summary>
    /// Passes through the same gates as the other action helpers: init, then login, then the SDK
    /// dialog. FacebookLoginCallback re-enters this method when actualAction is app_request.
    /// </summary>
    void FBAppRequest()
    {
        if(PMLogger.DEBUG) PMLogger.Log("FB FBAppRequest");
        if(!FB.IsInitialized)
        {
            FBInit();
        }
        else if(!FB.IsLoggedIn)
        {
            FBLogin();
        }
        else
        {
            List<string> to = new List<string>();
            if(fbInvokeDetail.ContainsKey("to"))
                to = (List<string>)fbInvokeDetail["to"];
            // The casts rely on the types stored by FacebookAppRequest, and maxRecipents is
            // unboxed as int.
            FB.AppRequest((string)fbInvokeDetail["message"], to, null, (List<string>)fbInvokeDetail["excludeIds"], (int)fbInvokeDetail["maxRecipents"], (string)fbInvokeDetail["data"], (string)fbInvokeDetail["title"], FBAppRequestCallback);
        }
    }

    void FBInvite()
    {
        if(PMLogger.DEBUG) PMLogger.Log("FB FBInvite");
        if(!FB.IsInitialized)
        {
            FBInit();
        }
        else if(!FB.IsLoggedIn)
        {
            FBLogin();
        }
        else
        {
            // The subject becomes the dialog title and is cut to its first 50 characters.
            string subject = (string)fbInvokeDetail["subject"];
            if(subject.Length > 50)
                subject = subject.Substring(0, 50);

            // Recipients go out in batches of at most 50. Each call takes the first 50, or all
            // that remain, from the stored list and removes them. FBInviteRequestCallback then
            // calls FBInvite again until the list is empty. For example, 120 ids leave as 50, then
            // 50, then 20.
            List<string> toFBList = new List<string>();
            if(fbInvokeDetail.ContainsKey("toFBUsers"))
            {
                List<string> fbUsers = (List<string>)fbInvokeDetail["toFBUsers"];
                if(fbUsers.Count > 50)
                {
                    toFBList = new List<string>();
                    for(int i = 0; i != 50; i++)
                        toFBList.Add(fbUsers[i]);

                    fbUsers.RemoveRange(0, 50);
                }
                else
                {
                    toFBList = new List<string>();
                    for(int i = 0; i != fbUsers.Count; i++)
                        toFBList.Add(fbUsers[i]);
                    fbUsers.Clear();
                }
            }

            if(PMLogger.DEBUG)
            {
                for(int i = 0; i != toFBList.Count; i++)
                    Debug.Log("INVITE USER::" + toFBList[i]);
            }

            // The message and the link are joined with no separator. No filters, exclusions or
            // recipient limit are passed, and data is empty.
            FB.AppRequest((string)fbInvokeDetail["inviteMessage"] + (string)fbInvokeDetail["inviteLink"], toFBList, null, null, null, string.Empty, subject, FBInviteRequestCallback);
        }
    }

    void FBShare()
    {
		if(PMLogger.DEBUG) PMLogger.Log("FB FBShare");
        if(!FB.IsInitialized)
        {
            FBInit();
        }
        else if(!FB.IsLoggedIn)
        {
            FBLogin();
        }
        else
        {
			// A null or empty picture shares without an image instead of building a Uri from it.
			string pictureUrl = (string)fbInvokeDetail["picture"];
            FB.FeedShare(AccessToken.CurrentAccessToken.UserId, new Uri((string)fbInvokeDetail["link"]), (string)fbInvokeDetail["subject"], string.Empty, (string)fbInvokeDetail["shareMessage"], 
						string.IsNullOrEmpty(pictureUrl) ? null : new Uri(pictureUrl), 
						string.Empty, FBFeedCallback);
        }
    }

    /// <summary>
    /// After the init and login gates, it hands the texture to the SendImageToServer coroutine. The
    /// share itself happens in the string overload once the upload returns a URL.
    /// </summary>
    void FBShareWithTexture()
    {
        if(PMLogger.DEBUG) PMLogger.Log("FB FBShare");
        if(!FB.IsInitialized)
        {
            FBInit();
        }
        else if(!FB.IsLoggedIn)
        {
            FBLogin();
        }
        else
        {
            Texture2D tx = (Texture2D)fbInvokeDetail["picture"];
			StartCoroutine(SendImageToServer(tx));
        }
    }

    /// <summary>
    /// Called only from SendImageToServer after a successful upload. The response body is trimmed
    /// and must be an absolute URL, or the Uri constructor throws. An empty body shares without an
    /// image.
    /// </summary>
    void FBShareWithTexture(string url)
    {
        if(PMLogger.DEBUG) PMLogger.Log("FacebookProvider :: FBShareWithTexture :: " + url);
        FB.FeedShare(AccessToken.CurrentAccessToken.UserId, new Uri((string)fbInvokeDetail["link"]), (string)fbInvokeDetail["subject"], 
            string.Empty, (string)fbInvokeDetail["shareMessage"],
            string.IsNullOrEmpty(url) ? null : new Uri(url.Trim(), UriKind.Absolute),
            string.Empty, FBFeedCallback);
    }
	
	/// <summary>
	/// Encodes the texture as a JPEG at quality 88 and posts it with a value r and an auth field
	/// that is the hex MD5 of a fixed prefix followed by r. The remote PM_SHARE_IMG_URL parameter,
	/// when set, replaces the upload URL.
	/// </summary>
	private IEnumerator SendImageToServer(Texture2D picture)
    {
        var bytes = ImageConversion.EncodeToJPG(picture, 88);
        var form = new WWWForm();
        // r is seconds since startup multiplied by the current millisecond of the clock. For
        // example, 12.5 seconds at millisecond 40 gives 500. It is 0 whenever the millisecond is
        // 0.
        float r = Time.realtimeSinceStartup * System.DateTime.Now.Millisecond;
        form.AddField("r", r.ToString());
        form.AddField("auth", CreateMD5("SHARE_UPLOAD_SALT_PLACEHOLDER" + r.ToString()));
        form.AddBinaryData("image", bytes, "screenShot.jpg", "image/jpg");
        string screenShotURL = "http://interactiveicons.example/screenshot/screenshot.php";
		if(PluginManager.GetRemoteParameter("PM_SHARE_IMG_URL") != string.Empty)
		{
			screenShotURL = PluginManager.GetRemoteParameter("PM_SHARE_IMG_URL");
		} 
        var w = new WWW(screenShotURL, form);
        yield return w;
        
        // A transport error or a body of exactly NOPE fails the share. Any other body is taken as
        // the image URL.
        if (!string.IsNullOrEmpty(w.error) || w.text == "NOPE")
        {
            if(PMLogger.DEBUG) PMLogger.Log(w.error);
            if(PMLogger.DEBUG) PMLogger.Log("FacebookProvider :: SendImageToServer :: error uploading jpg :: ");
			MakeFacebookFail();
        }
        else
        {
            if(PMLogger.DEBUG) PMLogger.Log("FacebookProvider :: SendImageToServer :: Finished Uploading Screenshot :: " + w.text);
            FBShareWithTexture(w.text);
        }
        w.Dispose();
    }

    /// <summary>
    /// Hashes the UTF-8 bytes and writes each byte as two lowercase hex digits, so byte 10 becomes
    /// 0a and the result is always 32 characters.
    /// </summary>
    string CreateMD5(string stringToHash)
    {
        string hash = string.Empty;
        HashAlgorithm hashAlg = MD5.Create();
        byte[] hashedBytes = hashAlg.ComputeHash(System.Text.Encoding.UTF8.GetBytes(stringToHash));
        hashAlg.Clear();
        
        for (int i = 0; i < hashedBytes.Length; i++)
        {
            hash += System.Convert.ToString(hashedBytes[i], 16).PadLeft(2, '0');
        }
        return hash;
    }
	
	/// <summary>
	/// Single failure path: raises the fail event that matches the current action, then always
	/// returns to waiting so a new action can start. The start state raises nothing here but is
	/// still reset to waiting.
	/// </summary>
	private void MakeFacebookFail()
	{
		switch(actualAction)
        	{
	            case FacebookAction.share:
	                OnFacebookShareFail();
	                break;
	            case FacebookAction.share_with_texture:
	                OnFacebookShareFail();
	                break;
	            case FacebookAction.login:
	                OnFacebookLoginFail();
	                break;
	            case FacebookAction.invite:
	                OnFacebookInviteFail();
	                break;
	            case FacebookAction.app_request:
	                OnFacebookAppRequestFail();
	                break;
        	}
    	actualAction = FacebookAction.waiting;
	}

    /// <summary>
    /// Asks for the user's id and name. FBInfoCallBack stores them and raises
    /// FacebookLoginCompletedEvent.
    /// </summary>
    private void GetFBLoginInfo()
    {
        FB.API("me?fields=id,name", Facebook.Unity.HttpMethod.GET, FBInfoCallBack, new WWWForm());
    }

    #endregion Helper Methods

    #region Callbacks

    /// <summary>
    /// Dequeues the request that FBGraphRequest sent and clears the in-flight flag. It then reports
    /// to the handler: the raw text as the error when the response is not a JSON object or has an
    /// error key, the parsed object otherwise, and FB_RESULT_IS_EMPTY when the result is null.
    /// Last, it sends the next queued request.
    /// </summary>
    void FBAPICallback(IGraphResult result)
    {
        var gr = graphRequestQueue.Dequeue();
        whileGraphRequestProgress = false;

        if(PMLogger.DEBUG) PMLogger.Log("FBAPICallback");
        if(result != null)
        {
            Dictionary<string, object> data = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
            if(data == null || data.ContainsKey("error"))
                gr.completionHandler(result.RawResult, null);
            else
                gr.completionHandler(null, data);
        }
        else
            gr.completionHandler("FB_RESULT_IS_EMPTY", null);

        FBGraphRequest();
    }

    /// <summary>
    /// Checks the parsed response in order: a cancelled key fails, a request key succeeds, a
    /// non-empty Error fails, and anything else counts as success.
    /// </summary>
    void FBFeedCallback(IShareResult result)
    {
        if(PMLogger.DEBUG) PMLogger.Log("FBFeedCallback");
        if(result != null)
        {
            Dictionary<string, object> detailResult = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
            object postObject = 0;
            object cancelObject;
            if(detailResult.TryGetValue("cancelled", out cancelObject))
            {
                if(PMLogger.DEBUG) PMLogger.Log("Share cancelled");
                MakeFacebookFail();
            }
            else if(detailResult.TryGetValue("request", out postObject))
            {
                actualAction = FacebookAction.waiting;
                OnFacebookShareCompleted();
            }
            else if(!string.IsNullOrEmpty(result.Error))
            {
                MakeFacebookFail();
            }
            else
            {
                actualAction = FacebookAction.waiting;
                OnFacebookShareCompleted();
            }
        }
        else
        {
            MakeFacebookFail();
        }
    }

    /// <summary>
    /// The handler receives the parsed response before it is classified, so it also sees cancelled
    /// results. After that, cancelled fails, request succeeds and anything else fails.
    /// </summary>
    void FBAppRequestCallback(IAppRequestResult result)
    {
        if(PMLogger.DEBUG) PMLogger.Log("FBAppRequestCallback");
        if(result != null)
        {
            appRequestHandler(null, Json.Deserialize(result.RawResult));
            Dictionary<string, object> detailResult = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
            object postObject = 0;
            object cancelObject;
            if(detailResult.TryGetValue("cancelled", out cancelObject))
            {
                if(PMLogger.DEBUG) PMLogger.Log("Request cancelled");
                MakeFacebookFail();
            }
            else if(detailResult.TryGetValue("request", out postObject))
            {
                if(PMLogger.DEBUG) PMLogger.Log("Request sent");
                actualAction = FacebookAction.waiting;
                OnFacebookAppRequestCompleted();
            }
            else
            {
                if(PMLogger.DEBUG) PMLogger.Log("AppRequest not work=" + result);
                MakeFacebookFail();
            }
        }
        else
        {
            appRequestHandler("FB_RESULT_IS_EMPTY", null);
            MakeFacebookFail();
        }
    }

    /// <summary>
    /// On a request key, it sends the next batch while the stored list still holds ids. It
    /// completes only when the list is empty or when no list was given. The completion event fires
    /// once per invite, not once per batch, and a cancel on a later batch raises the fail event.
    /// </summary>
    void FBInviteRequestCallback(IAppRequestResult result)
    {
        if(PMLogger.DEBUG) PMLogger.Log("FBInviteRequestCallback");
        if(result != null)
        {
            Dictionary<string, object> detailResult = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
            object postObject = 0;
            object cancelObject;
            if(detailResult.TryGetValue("cancelled", out cancelObject))
            {
                if(PMLogger.DEBUG) PMLogger.Log("Request cancelled");
                MakeFacebookFail();
            }
            else if(detailResult.TryGetValue("request", out postObject))
            {
                if(PMLogger.DEBUG) PMLogger.Log("Request sent");
                if(fbInvokeDetail.ContainsKey("toFBUsers") && fbInvokeDetail["toFBUsers"] != null)
                {
                    if((fbInvokeDetail["toFBUsers"] as List<string>).Count <= 0)
                    {
                        actualAction = FacebookAction.waiting;
                        OnFacebookInviteCompleted();
                    }
                    else
                    {
                        FBInvite();
                    }
                }
                else
                {
                    actualAction = FacebookAction.waiting;
                    OnFacebookInviteCompleted();
                }
            }
            else
            {
                if(PMLogger.DEBUG) PMLogger.Log("Invite not work=" + result);
                MakeFacebookFail();
            }
        }
        else
        {
            MakeFacebookFail();
        }
    }

    /// <summary>
    /// A successful login either finishes a plain login, caching the result for FacebookLogin to
    /// replay, or resumes the action that needed login by re-entering its helper, which now passes
    /// the login gate. A null result, an error or no session fails the current action.
    /// </summary>
    void FacebookLoginCallback(ILoginResult result)
    {
		if(PMLogger.DEBUG) PMLogger.Log("IOSFacebookProvider FacebookLoginCallback");
        if(result != null && string.IsNullOrEmpty(result.Error) && FB.IsLoggedIn)
        {
			if(PMLogger.DEBUG) PMLogger.Log("IOSFacebookProvider FacebookLoginCallback isLoggedIn");
            if(actualAction == FacebookAction.login)
            {
				if(PMLogger.DEBUG) PMLogger.Log("IOSFacebookProvider FacebookLoginCallback isLoggedIn 2");
                actualAction = FacebookAction.waiting;
                fbResult = result;
                OnFacebookLoginCompletedWithResult(result);
            }
            else if(actualAction == FacebookAction.invite)
            {
                FBInvite();
            }
            else if(actualAction == FacebookAction.app_request)
            {
                FBAppRequest();
            }
            else if(actualAction == FacebookAction.share)
            {
                FBShare();
            }
            else if(actualAction == FacebookAction.share_with_texture)
            {
                FBShareWithTexture();
            }
        }
        else
        {
            MakeFacebookFail();
        }
    }

    /// <summary>
    /// Schedules the initialized event each time init completes. In start, it only moves to
    /// waiting. Otherwise an action triggered the init: with a live session and a cached result it
    /// resumes that action, and without them it starts a login whose callback resumes the action.
    /// If the SDK is still not initialized, the action fails.
    /// </summary>
    void OnInitComplete()
    {
        StartCoroutine(WaitBeforeFBInitializeCompleted());
        if(PMLogger.DEBUG) PMLogger.Log("IOSFacebookProvider OnInitComplete");
        if(actualAction == FacebookAction.start) actualAction = FacebookAction.waiting;
        else if(FB.IsInitialized)
        {
            if(FB.IsLoggedIn && fbResult != null)
            {
                if(actualAction == FacebookAction.login)
                {
                    actualAction = FacebookAction.waiting;
                    OnFacebookLoginCompletedWithResult(fbResult);
                }
                else if(actualAction == FacebookAction.invite)
                {
                    FBInvite();
                }
                else if(actualAction == FacebookAction.share)
                {
                    FBShare();
                }
                else if(actualAction == FacebookAction.share_with_texture)
                {
                    FBShareWithTexture();
                }
            }
            else
            {
                FBLogin();
            }
        }
        else
        {
            MakeFacebookFail();
        }
    }

    /// <summary>
    /// Builds PMFacebookInfo from the me response. A missing id or name leaves that field at its
    /// default. On success, it returns to waiting before raising the event.
    /// </summary>
    void FBInfoCallBack(IGraphResult result)
    {
        if(PMLogger.DEBUG) PMLogger.Log("IOSFacebookProvider UserCallBack");
        if(result != null && string.IsNullOrEmpty(result.Error))
        {
            var json = result.RawResult;
            Dictionary<string, object> data = Json.Deserialize(json) as Dictionary<string, object>;
            PMFacebookInfo info = new PMFacebookInfo();
            if(data != null && data.ContainsKey("id")) info.id = data["id"].ToString();
            if(data != null && data.ContainsKey("name")) info.name = data["name"].ToString();
            fbInfo = info;
            actualAction = FacebookAction.waiting;
            OnFacebookLoginCompleted(info);
        }
        else
        {
            MakeFacebookFail();
        }
    }

    #endregion Callbacks
    
    /// <summary>
    /// Only a pause during an active action raises the event. Pauses while idle or still starting
    /// are ignored.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if(pause && actualAction != FacebookAction.waiting && actualAction != FacebookAction.start)
        {
            OnFalseBackFromBackground();
        }
    }

    /// <summary>
    /// Waits for the end of the current frame before raising the initialized event.
    /// </summary>
    IEnumerator WaitBeforeFBInitializeCompleted()
    {
        yield return new WaitForEndOfFrame();
        OnFacebookIsInitialized();
    }

    /// <summary>
    /// States of actualAction: start until init completes, waiting when idle, and the rest name the
    /// action in progress.
    /// </summary>
    private enum FacebookAction
    {
        waiting,
        start,
        share,
        share_with_texture,
        login,
        invite,
        api_call,
        app_request
    }
}
