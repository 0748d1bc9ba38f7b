// Stand-in for the Facebook Unity SDK's FB class: init and login answer on a later frame and sign in one local
// player; the request and share dialogs open through the device dialogs (Send/Post or Cancel) and are kept in memory;
// the Graph API answers "me" and "me/apprequests" from memory; app events and purchases are logged as analytics.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using StandIns;

namespace Facebook.Unity
{
    public static class FB
    {
        private const string PlayerId = "100000000000001";
        private const string PlayerName = "Local Player";

        private static string appId;
        private static int logins;
        private static readonly List<Dictionary<string, object>> requests = new List<Dictionary<string, object>>();
        private static readonly List<Dictionary<string, object>> posts = new List<Dictionary<string, object>>();

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        /// <summary>
        /// In this stub onHideUnity is never called and cookie, logging, status, xfbml,
        /// frictionlessRequests, authResponse and javascriptSDKLocale are ignored, unlike the SDK,
        /// which calls onHideUnity when its UI hides or shows the game.
        /// </summary>
        public static void Init(string appId, bool cookie, bool logging, bool status, bool xfbml, bool frictionlessRequests,
            string authResponse, string javascriptSDKLocale, HideUnityDelegate onHideUnity, InitDelegate onInitComplete)
        {
            Log("Init " + appId);
            StandInRunner.After(0f, () =>
            {
                FB.appId = appId;
                IsInitialized = true;
                if (onInitComplete != null) onInitComplete();
            });
        }

        /// <summary>
        /// No login UI opens here: each call signs in the same local player with a new token,
        /// whereas the SDK lets the user log in through Facebook and may fail or be cancelled.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            Log("LogInWithReadPermissions " + string.Join(",", permissions));
            StandInRunner.After(0f, () =>
            {
                Result result;
                if (!IsInitialized)
                {
                    result = Failure("FB.Init() has not been called");
                }
                else
                {
                    logins++;
                    byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(appId + ":" + PlayerId + ":" + logins));
                    AccessToken.CurrentAccessToken = new AccessToken(Convert.ToHexString(hash), PlayerId);
                    Log("signed in " + PlayerName + " (" + PlayerId + ")");
                    result = new Result(new Dictionary<string, object>
                    {
                        { "access_token", AccessToken.CurrentAccessToken.TokenString }, { "user_id", PlayerId },
                        { "permissions", new List<string>(permissions) }
                    }, null);
                }
                if (callback != null) callback(result);
            });
        }

        public static void LogOut()
        {
            Log("LogOut");
            AccessToken.CurrentAccessToken = null;
        }

        /// <summary>
        /// formData is dropped in this stub, unlike the SDK, which sends it with the request.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, IDictionary<string, string> formData)
        {
            Graph(query, method, callback);
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, WWWForm formData)
        {
            Graph(query, method, callback);
        }

        /// <summary>
        /// In this stub only GET of "me" and "me/apprequests" is answered, from memory, and every
        /// other path fails, whereas the SDK sends the query to the Graph API.
        /// </summary>
        private static void Graph(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            Log("API " + method + " " + query);
            string path = query.Split('?')[0].Trim('/');
            StandInRunner.After(0f, () =>
            {
                Result result;
                if (!IsLoggedIn)
                {
                    result = Failure("An active access token must be used to query information about the current user.");
                }
                else if (path == "me" && method == HttpMethod.GET)
                {
                    result = new Result(new Dictionary<string, object> { { "id", PlayerId }, { "name", PlayerName } }, null);
                }
                else if (path == "me/apprequests" && method == HttpMethod.GET)
                {
                    result = new Result(new Dictionary<string, object> { { "data", requests } }, null);
                }
                else
                {
                    result = Failure("Unknown path components: /" + path);
                }
                if (callback != null) callback(result);
            });
        }

        /// <summary>
        /// filters, excludeIds and maxRecipients are ignored in this stub, unlike the SDK, which
        /// passes them to the request dialog.
        /// </summary>
        public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds,
            int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback)
        {
            List<string> recipients = to == null ? new List<string>() : new List<string>(to);
            Log("AppRequest " + title + ": " + message + " to " + recipients.Count + " friends");
            DeviceDialogs.ShowPopup(string.IsNullOrEmpty(title) ? "Facebook" : title, message, new[] { "Send", "Cancel" }, label =>
            {
                if (label != "Send")
                {
                    Cancelled(callback);
                    return;
                }
                string id = (requests.Count + 1).ToString();
                requests.Add(new Dictionary<string, object>
                {
                    { "id", id }, { "message", message }, { "data", data }, { "to", recipients }
                });
                Log("request " + id + " sent");
                if (callback != null) callback(new Result(new Dictionary<string, object> { { "request", id }, { "to", recipients } }, null));
            }, () => Cancelled(callback));
        }

        public static void FeedShare(string toId, Uri link, string linkName, string linkCaption, string linkDescription, Uri picture,
            string mediaSource, FacebookDelegate<IShareResult> callback)
        {
            Log("FeedShare " + link + " picture " + picture);
            DeviceDialogs.ShowPopup("Share on Facebook", linkName + " " + link + " " + linkDescription, new[] { "Post", "Cancel" }, label =>
            {
                if (label != "Post")
                {
                    Cancelled(callback);
                    return;
                }
                string id = toId + "_" + (posts.Count + 1);
                posts.Add(new Dictionary<string, object> { { "id", id }, { "link", link.ToString() }, { "name", linkName } });
                Log("post " + id + " shared");
                if (callback != null) callback(new Result(new Dictionary<string, object> { { "postId", id } }, null));
            }, () => Cancelled(callback));
        }

        /// <summary>
        /// In this stub the event is only logged, whereas the SDK sends it to Facebook's app
        /// events.
        /// </summary>
        public static void LogAppEvent(string logEvent, float? valueToSum, Dictionary<string, object> parameters)
        {
            Dictionary<string, object> values = parameters == null ? new Dictionary<string, object>() : new Dictionary<string, object>(parameters);
            if (valueToSum.HasValue) values["_valueToSum"] = valueToSum.Value;
            AnalyticsLog.Event("facebook", logEvent, values);
        }

        public static void LogPurchase(float logPurchase, string currency, Dictionary<string, object> parameters)
        {
            Dictionary<string, object> values = new Dictionary<string, object> { { "_valueToSum", logPurchase }, { "fb_currency", currency } };
            if (parameters != null)
            {
                foreach (KeyValuePair<string, object> pair in parameters) values[pair.Key] = pair.Value;
            }
            AnalyticsLog.Event("facebook", "fb_mobile_purchase", values);
        }

        private static Result Failure(string message)
        {
            Log("error: " + message);
            return new Result(new Dictionary<string, object>
            {
                { "error", new Dictionary<string, object> { { "message", message }, { "type", "OAuthException" } } }
            }, message);
        }

        private static void Cancelled<T>(FacebookDelegate<T> callback) where T : IResult
        {
            Log("dialog cancelled");
            if (callback != null) callback((T)(IResult)new Result(new Dictionary<string, object> { { "cancelled", true } }, null));
        }

        private static void Log(string line)
        {
            Debug.Log("[facebook] " + line);
        }
    }
}
