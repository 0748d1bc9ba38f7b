// One queued FacebookProvider graph request: its path, method, parameters and the handler of its result.
using System;
using System.Collections.Generic;

public class GraphRequest
{
    public string path;
    public HTTPMethod httpMethod;
    public Action<string, object> completionHandler;
    public Dictionary<string, object> parameters;
}
