/*
 * Fetches a config XML over HTTP for listeners and keeps config files in the app's data folder.
 * DownloadConfig runs a coroutine that waits for the request and then raises one event:
 * ConfigDownloadedEvent with the parsed document, or ConfigDownloadFailedEvent for a network
 * error, an empty body or bad XML. Both carry the URL, so parallel downloads stay distinguishable.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using UnityEngine;
using PM.Utils;

/// <summary>
/// Downloads a config XML for the config editor, and saves or loads one under
/// Application.persistentDataPath.
/// </summary>
public class PMConfigDownloader : MonoBehaviour
{
    /// <summary>
    /// These are plain delegate fields, not events, so = replaces earlier listeners, and with none
    /// set an outcome is silently dropped.
    /// </summary>
    public PMAction<string, XmlDocument> ConfigDownloadedEvent;
    public PMAction<string, string> ConfigDownloadFailedEvent;

    public void DownloadConfig(string url) {
        StartCoroutine(DownloadConfigCoroutine(url));
    }

    private IEnumerator DownloadConfigCoroutine(string url) {
        if (PMLogger.DEBUG) {
            PMLogger.Log("Start download config: " + url, this);
        }

        WWW www = new WWW(url);
        // Suspends until the request finishes, whether it succeeded or failed.
        yield return www;

        if (!string.IsNullOrEmpty(www.error)) {
            OnConfigDownloadFailed(url, www.error);
        } else if (string.IsNullOrEmpty(www.text)) {
            OnConfigDownloadFailed(url, "Downloaded config is empty!");
        } else {
            XmlDocument xmlDoc;
            try {
                xmlDoc = ParseXml(www.text);
            } catch (Exception ex) {
                OnConfigDownloadFailed(url, "Exception: " + ex.Message);
                // Disposed here because yield break skips the Dispose after the branches.
                www.Dispose();
                yield break;
            }
            if (ConfigDownloadedEvent != null) {
                ConfigDownloadedEvent(url, xmlDoc);
            }
        }
        www.Dispose();
    }

    /// <summary>
    /// Only the last segment of name is used, so a file never lands outside the data folder.
    /// </summary>
    public void SaveConfigToFile(string name, string xml) {
        string path = GetPath(name);
        if (path == null) {
            PMLogger.LogWarning("Can't save config: no file name.", this);
            return;
        }
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(path, xml);
        if (PMLogger.DEBUG) {
            PMLogger.Log("Config saved to file: " + path, this);
        }
    }

    /// <summary>
    /// Returns null when the file is absent or is not XML.
    /// </summary>
    public XmlDocument LoadConfigFromFile(string name) {
        string path = GetPath(name);
        if (path == null || !File.Exists(path)) {
            PMLogger.LogWarning("Config file not found: " + name, this);
            return null;
        }
        try {
            // Only XmlException becomes null; an I/O error while reading still reaches the caller.
            return ParseXml(File.ReadAllText(path));
        } catch (XmlException ex) {
            PMLogger.LogWarning("Config file is not valid XML: " + path + ". " + ex.Message, this);
            return null;
        }
    }

    private void OnConfigDownloadFailed(string url, string message) {
        if (ConfigDownloadFailedEvent != null) {
            ConfigDownloadFailedEvent(url, message);
        }
    }

    private static XmlDocument ParseXml(string text) {
        XmlDocument xmlDoc = new XmlDocument();
        // With no resolver, DTDs or entities that the text points to outside itself are not
        // fetched.
        xmlDoc.XmlResolver = null;
        xmlDoc.LoadXml(text);
        return xmlDoc;
    }

    private static string GetPath(string name) {
        // Path.GetFileName drops any folders: "../cfg/main.xml" gives "main.xml", while "cfg/"
        // gives an empty name and so null.
        string fileName = string.IsNullOrEmpty(name) ? string.Empty : Path.GetFileName(name);
        if (fileName.Length == 0) {
            return null;
        }
        return Path.Combine(Application.persistentDataPath, fileName);
    }
}
