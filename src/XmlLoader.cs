/*
 * Downloads an XML config from a URL, caches the text under a folder in persistent data, and
 * publishes the direct children of its "config" node as a name-to-text dictionary through
 * XmlLoadEvent. LoadXml restarts the LoadXmlFromServer coroutine, which may also start XmlTimeout,
 * and the two share a PMSemafor to tell whether the timer fired first. After a failed download, a
 * cached copy is read through LoadXmlFromFile if one exists. Otherwise, and on timeout, a
 * directory-name clash or a parse error, XmlLoadFailEvent is raised instead.
 */
using PM.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using UnityEngine;

public class XmlLoader : MonoBehaviour
{
	public static XmlLoader instance;

	/// <summary>
	/// Replaced by each parse and cleared by Init.
	/// </summary>
	private Dictionary<string, string> xmlParamsDict;

	private float timeout = 10f;

	private bool timeoutFromPlist;

	public event XmlLoadDelegate XmlLoadEvent;

		public void OnXmlLoadEvent(Dictionary<string, string> xmlParams)
	{
		if (this.XmlLoadEvent != null)
		{
			this.XmlLoadEvent(xmlParams);
		}
	}

	public event XmlLoadFailDelegate XmlLoadFailEvent;

		public void OnXmlLoadFailEvent(string xmlPath)
	{
		if (this.XmlLoadFailEvent != null)
		{
			this.XmlLoadFailEvent(xmlPath);
		}
	}

	private float GetTimeout()
	{
		float result;
		// The "timeout" local parameter is parsed with the invariant culture, so "5.5" gives 5.5
		// seconds. An empty or unparsable value keeps the current timeout and is tried again on
		// the next call, while a good value is read only once.
		if (!this.timeoutFromPlist && PluginManager.GetLocalParameter("timeout") != string.Empty && float.TryParse(PluginManager.GetLocalParameter("timeout"), NumberStyles.Float, CultureInfo.InvariantCulture, out result))
		{
			this.timeoutFromPlist = true;
			this.timeout = result;
		}
		return this.timeout;
	}

	public void Init()
	{
		XmlLoader.instance = this;
		this.xmlParamsDict = null;
	}

	public void LoadXml(string url)
	{
		if (PMLogger.DEBUG)
		{
			PMLogger.Log("Start loading XML from url: " + url, this);
		}
		// Stopping by name ends any earlier run started by this name, so a new request replaces a
		// pending one.
		base.StopCoroutine("LoadXmlFromServer");
		base.StartCoroutine("LoadXmlFromServer", url);
	}

	private IEnumerator LoadXmlFromServer(string url)
	{
		Debug.Log("Start XML COROUTINE");
		PMSemafor loadingInProgress = new PMSemafor();
		WWW xmlFile = new WWW(url);
		// GetTimeout also updates the field passed below, and a value of zero or less starts no
		// timer.
		if (this.GetTimeout() > 0f)
		{
			base.StartCoroutine(this.XmlTimeout(xmlFile, loadingInProgress, this.timeout));
		}
		loadingInProgress.Block();
		yield return xmlFile;
		loadingInProgress.Unblock();
		// Still blocked after Unblock means XmlTimeout called Block a second time while the
		// request was pending, so the timer has already raised the failure.
		if (loadingInProgress.IsBlocked)
		{
			if (PMLogger.DEBUG)
			{
				PMLogger.Log("XML TIMEOUT " + this.timeout + " we are deeply sorry, so sorry");
			}
		}
		else
		{
			if (!xmlFile.isDone || xmlFile.error != null)
			{
				Debug.LogWarning("!!! XmlLoader: ERROR XML -> " + xmlFile.error + ". " + xmlFile.url);
				xmlFile.Dispose();
				string path = XmlLoader.GetXmlDirectoryPath();
				path = url.Replace("http:/", path);
				FileInfo fileInfo = new FileInfo(path);
				if (fileInfo.Exists)
				{
					base.StartCoroutine(this.LoadXmlFromFile("file://" + path));
				}
				else
				{
					this.OnXmlLoadFailEvent(url);
				}
			}
			else
			{
				string path2 = XmlLoader.GetXmlDirectoryPath();
				path2 = url.Replace("http:/", path2);
				FileInfo fileInfo2 = new FileInfo(path2);
				if (!fileInfo2.Directory.Exists)
				{
					// A file with the directory's name would make directory creation fail, so the
					// load is reported as failed.
					if (File.Exists(fileInfo2.DirectoryName))
					{
						Debug.LogError("IOException: Cannot create: " + fileInfo2.DirectoryName + " - file with this name exists! Can not create directory with same name as file!");
						xmlFile.Dispose();
						this.OnXmlLoadFailEvent(url);
						yield break;
					}
					Directory.CreateDirectory(fileInfo2.Directory.FullName);
				}
				// A failed cache write is only logged, and parsing still goes ahead with the
				// downloaded text.
				try
				{
					File.WriteAllText(path2, xmlFile.text);
				}
				catch (Exception ex)
				{
					Debug.Log("ERROR: XmlLoader: LoadXmlFromServer: File.WriteAllText -> method stopped " + ex.Message);
				}
				this.ReadXmlFromFile(xmlFile.text, xmlFile.url);
				xmlFile.Dispose();
			}
		}
		yield break;
	}

	private string GetConfigPath(string url)
	{
		return string.Empty;
	}

	private IEnumerator LoadXmlFromFile(string filePath)
	{
		WWW xmlFile = new WWW(filePath);
		yield return xmlFile;
		if (!xmlFile.isDone || xmlFile.error != null)
		{
			this.OnXmlLoadFailEvent(filePath);
		}
		else
		{
			this.ReadXmlFromFile(xmlFile.text, xmlFile.url);
		}
		xmlFile.Dispose();
		yield break;
	}

	private IEnumerator XmlTimeout(WWW www, PMSemafor loadingInProgress, float timeout)
	{
		float startTime = Time.realtimeSinceStartup;
		// Real time since startup keeps counting when Time.timeScale is changed.
		while (Time.realtimeSinceStartup - startTime < timeout)
		{
			yield return new WaitForEndOfFrame();
		}
		if (loadingInProgress.IsBlocked)
		{
			if (PMLogger.DEBUG)
			{
				PMLogger.Log("DISPOSO XMLO");
			}
			// This second Block is what LoadXmlFromServer checks after its own Unblock.
			loadingInProgress.Block();
			this.OnXmlLoadFailEvent(www.url);
			www.Dispose();
		}
		yield break;
	}

	private void ReadXmlFromFile(string xmlFileText, string xmlFileUrl)
	{
		this.xmlParamsDict = new Dictionary<string, string>();
		XmlDocument xmlDocument = new XmlDocument();
		// With no resolver, external DTDs and entities are not fetched.
		xmlDocument.XmlResolver = null;
		try
		{
			xmlDocument.LoadXml(xmlFileText);
		}
		catch (Exception ex)
		{
			Debug.Log("Exception during Read XML From file: " + ex.Message);
			this.OnXmlLoadFailEvent(xmlFileUrl);
			return;
		}
		XmlNode xmlNode = null;
		// Scans only the document's top-level nodes for one named "config".
		for (int i = 0; i != xmlDocument.ChildNodes.Count; i++)
		{
			if (xmlDocument.ChildNodes[i].Name.Equals("config"))
			{
				xmlNode = xmlDocument.ChildNodes[i];
			}
		}
		if (xmlNode != null)
		{
			for (int j = 0; j != xmlNode.ChildNodes.Count; j++)
			{
				XmlNode xmlNode2 = xmlNode.ChildNodes[j];
				// Names and values are trimmed and the first duplicate wins, e.g. <a> 1
				// </a><a>2</a> gives a = "1". The event fires even when no "config" node exists,
				// with an empty dictionary.
				if (!this.xmlParamsDict.ContainsKey(xmlNode2.Name.Trim()))
				{
					this.xmlParamsDict.Add(xmlNode2.Name.Trim(), xmlNode2.InnerText.Trim());
				}
			}
		}
		this.OnXmlLoadEvent(this.xmlParamsDict);
	}

	private bool CheckXMLNodeValue(XmlReader reader)
	{
		// Moves one node forward and compares its value exactly, so "True" logs a warning and
		// returns false.
		reader.Read();
		if (reader.Value == "true")
		{
			return true;
		}
		if (reader.Value == "false")
		{
			return false;
		}
		Debug.LogWarning("Bad value in XML node. Value: " + reader.Value + " (should be true/false).");
		return false;
	}

	public static string GetXmlDirectoryPath()
	{
		// The folder is created on demand, so callers can build cache paths from the result.
		string text = PMUtils.PersistentDataPath + PMUtils.DirSeparator + "PMXmls";
		if (!Directory.Exists(text))
		{
			Directory.CreateDirectory(text);
		}
		return text;
	}
}
