// XmlLoader's callbacks: the parsed name-to-text parameters, or the path that failed to load.
using System.Collections.Generic;

public delegate void XmlLoadDelegate(Dictionary<string, string> xmlParams);
public delegate void XmlLoadFailDelegate(string xmlPath);
