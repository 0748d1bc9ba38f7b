/*
 * Downloads XML with WWW and turns the root element's children into a map from name to inner text.
 * DownloadXml starts the coroutine unless a download is already running; in that case the request
 * is only logged and dropped. The coroutine raises either XmlDownloadedEvent with the map or
 * XmlDownloadFailedEvent with a message, then clears the busy flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using PM.Models.XmlModels;
using PM.Utils;

public class PMXmlDownloader : MonoBehaviour
{
    public PMAction<string, Dictionary<string, string>> XmlDownloadedEvent;
    public PMAction<string, string> XmlDownloadFailedEvent;

    private bool downloading = false;
    private string urlToDownload;
    private Dictionary<string, string> lastDownloadedDict;

    private void OnXmlDownloaded(string url, Dictionary<string, string> xmlDictionary) {
        if (XmlDownloadedEvent != null) {
            XmlDownloadedEvent(url, xmlDictionary);
        }
    }

    private void OnXmlDownloadFailed(string url, string errorMessage) {
        if (XmlDownloadFailedEvent != null) {
            XmlDownloadFailedEvent(url, errorMessage);
        }
    }
        
    public void DownloadXml(string url) {
        if (downloading) {
            if (PMLogger.DEBUG) {
                PMLogger.Log("Can't download XML: " + url + ". Already downloading: " + urlToDownload, this);
            }
        } else {
            StartCoroutine(DownloadXmlCoroutine(url));
        }
    }

    private IEnumerator DownloadXmlCoroutine(string url) {
        if (PMLogger.DEBUG) {
            PMLogger.Log("Start download XML: " + url, this);
        }

        // StartCoroutine runs this code at once up to the first yield, so the flag is already set
        // when DownloadXml returns.
        downloading = true;
        urlToDownload = url;
        WWW www = new WWW(url);

        yield return www;

        if (!string.IsNullOrEmpty(www.error)) {
            OnXmlDownloadFailed(url, www.error);
        } else if (string.IsNullOrEmpty(www.text)) {
            OnXmlDownloadFailed(url, "Downloaded XML is empty!");
        } else {
            try {
                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver, external DTDs and entities are not fetched while parsing.
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(www.text);

                lastDownloadedDict = GetDictionaryFromXml(xmlDoc);
                OnXmlDownloaded(url, lastDownloadedDict);
            } catch(Exception ex) {
                OnXmlDownloadFailed(url, "Exception: " + ex);
            }
        }

        www.Dispose();

        downloading = false;
    }

    private Dictionary<string, string> GetDictionaryFromXml(XmlDocument xmlDoc) {
        if (PMLogger.DEBUG) {
            PMLogger.Log("GetDictionaryFromXml", PMLogLevel.LOW, this);
        }
        Dictionary<string, string> dict = new Dictionary<string, string>();

        XmlNodeList nodes = xmlDoc.DocumentElement.ChildNodes;
        foreach(var node in nodes) {
            XmlNode keyValueNode = (XmlNode) node;
            // ChildNodes includes comment and text nodes, stored under names such as "#comment". A
            // repeated element name keeps its last value, and nested elements are flattened into
            // their text.
            dict[keyValueNode.Name] = keyValueNode.InnerText;
        }
        return dict;
    }
}
