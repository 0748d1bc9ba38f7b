/*
 * Holds one app-request outcome: the SDK result, success flag, request id and recipients.
 */
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;

public class FBAppRequestResult
{ 
    public IAppRequestResult Result;
    public bool IsSucceeded = false;

    public string ReuqestId = string.Empty;
    public List<string> Recipients = new List<string>();
}
