/*
 * Keeps the remote settings in two linked forms: the static XmlDocument doc with its root, and the
 * sorted configDict that the IMGUI list edits row by row. Downloads and file loads fill both.
 * Apply changes and Save to file rebuild root's children from configDict, then hand the result to
 * PluginManager.RefreshConfig or write it to disk. Removals picked in the list are queued and
 * applied only after the scroll view has been drawn. Popup answers come back through
 * PluginManager's shared popup event, and waitingForChoice gates them. ShowConfigEditorGUI derives
 * the production, test and current urls and requests the first download, and CreateStyles turns
 * screen ratios into pixel sizes.
 */
using System.Xml;
using PM.Utils;
using System.IO;
using UnityEngine;
using System.Collections.Generic;


public class PMConfigEditorGUI : MonoBehaviour {

	/// <summary>
	/// Receives the config key whose campaign was clicked, the url that was actually downloaded and
	/// the parsed campaign entries.
	/// </summary>
	public delegate void CampaignDownloadedDelegate(string name, string url, Dictionary<string, string> dict);
	public CampaignDownloadedDelegate CampaignDownloadedEvent;
	
	private System.Version version = new System.Version(1, 7, 2);

	const string scriptName = "PMConfigEditorGUI";

	/// <summary>
	/// Chosen through the Once/Always popup; SaveConfigUrlToLoadOnNextLaunch passes its negation as
	/// the load-once flag.
	/// </summary>
	public bool AlwaysLoadSavedConfigUrl = false;

	const string customConfigUrlName = "custConfName";
	const string customConfigUrlDefault = "Custom config url";
	/// <summary>
	/// Appended to the production url to form the test url, and stripped from the end of a test url
	/// to recover production; ShowConfigEditorGUI overwrites it, and a text field lets the tester
	/// edit it.
	/// </summary>
	string testConfigSuffix = "_TEST";
	/// <summary>
	/// Pixel sizes that CreateStyles computes from the matching ratio fields below.
	/// </summary>
	int guiBeginHeight;
	int scrollbarWidth;
	int smallButtonHeight;
	int fieldHeight;
	int labelWidth;
	int headerHeight;
	int listWidth;
	int listHeight;
		
	int buttonsInRow = 6;

	/// <summary>
	/// Fractions of screen height or width, turned into pixels through PMUtils in GetHeight and
	/// GetWidth.
	/// </summary>
	float buttonsStartHeightRatio = 0.7f;
	float guiBeginHeightRatio = 0.15f;
	float smallButtonHeightRatio = 0.07f;
	float buttonHeightRatio = 0.075f;
	float fieldHeightRatio = 0.05f;
	float labelWidthRatio = 0.1f;
	float headerHeightRatio = 0.08f;
	float listWidthRatio = 1f;
	float listHeightRatio = 0.335f;
	float scrollBarWidthRatio = 0.06f;

	bool hidden = true;
	/// <summary>
	/// ShowConfigEditorGUI clears this through RecalculateScreenSizeNow every time the overlay
	/// opens.
	/// </summary>
	bool initialized = false;
	/// <summary>
	/// Set when this class opens a popup that needs an answer; PopupButtonClicked ignores clicks
	/// while it is false, because the popup event is shared.
	/// </summary>
	bool waitingForChoice = false;

	Vector2 scrollPosition = Vector2.zero;
	public Texture2D NonTransparentBackgroundTexture;
	Texture2D backgroundColorTex;
	/// <summary>
	/// Alpha 0.8, so the list box stays partly see-through unless NonTransparentBackgroundTexture
	/// is assigned.
	/// </summary>
	Color backgroundColor = new Color(0f, 0.5f, 0.5f, 0.8f);

	GUIStyle buttonStyle;
	GUIStyle textFieldStyle;
	GUIStyle labelStyle;

	enum ConfigType {
		Original,
		Production,
		Test,
		Custom
	}

	string configUrlProduction = string.Empty;
	string originalConfigUrl;
	string configUrlTest;
	string currentConfigUrl;
	public string CurrentConfigUrl { get {return currentConfigUrl;} }
	/// <summary>
	/// Starts as the placeholder text, which ClearCustomConfigUrlOnClick empties once the field
	/// gets focus.
	/// </summary>
	string customConfigUrlText = customConfigUrlDefault;
	string fileName = string.Empty;
	string focusedGUIElemName;
	/// <summary>
	/// Remembered before the download starts so that OnCampaignDownloaded can report which key the
	/// campaign belongs to.
	/// </summary>
	string downloadingCampaingName;
	
	/// <summary>
	/// Per-row scratch values written while the scroll list is drawn.
	/// </summary>
	string key;
	string value;
	/// <summary>
	/// Contents of the editor row under the list; EditEntry fills them from a row.
	/// </summary>
	string editedKey = "new_key";
	string editedValue = "new_value";
	string keyToRemove;

	/// <summary>
	/// Holding queues that are drained after the list loop has finished, so configDict is not
	/// changed while the foreach enumerates it.
	/// </summary>
	List<string> keysToRemove = new List<string>();
	Dictionary<string, string> keysToAdd = new Dictionary<string, string>();

	/// <summary>
	/// Sorted by key, so rows appear in key order and AddToConfig can compute a row's scroll offset
	/// from its index.
	/// </summary>
	SortedDictionary<string, string> configDict = new SortedDictionary<string, string>();
	/// <summary>
	/// Static so that the static GetConfigDictionary can read the same document the instance edits.
	/// </summary>
	static XmlDocument doc = new XmlDocument();
	static XmlNode root = null;

	PMGUIButtonArranger buttonArranger;
	PMProvidersGUI providersOnGUI;
	PMConfigDownloader configDownloader;
	PMXmlDownloader xmlDownloader ;

	/// <summary>
	/// True only for a non-null dictionary with at least one entry; the setter discards its value.
	/// </summary>
	bool haveConfig { get {return configDict != null && configDict.Count > 0;} set {} }

	#region Event handling
	void OnEnable () {
		PluginManager.PopupButtonClickEvent += PopupButtonClicked;
	}
	
	void OnDisable () {
		PluginManager.PopupButtonClickEvent -= PopupButtonClicked;
	}
	#endregion // Event handling
			
	/// <summary>
	/// Both downloaders are added as components on this GameObject, and their success and failure
	/// callbacks are wired before anything can request a download.
	/// </summary>
	void Awake ()
	{
		backgroundColorTex = PMUtils.CreateColorTexture(1, 1, backgroundColor);
		
		configDownloader = gameObject.AddComponent<PMConfigDownloader>();
		configDownloader.ConfigDownloadedEvent += ConfigDownloaded;
		configDownloader.ConfigDownloadFailedEvent += ConfigDownloadFailed;

		xmlDownloader = gameObject.AddComponent<PMXmlDownloader>();
		xmlDownloader.XmlDownloadedEvent += OnCampaignDownloaded;
		xmlDownloader.XmlDownloadFailedEvent += CampaignDownloadFailed;
	}
	
	void Start ()
	{
		buttonArranger = new PMGUIButtonArranger(buttonsInRow, buttonHeightRatio, buttonsStartHeightRatio);
	}
		
	public void HideConfigEditorGUI ()
	{
		if (PMLogger.DEBUG) PMLogger.Log("HideConfigEditor",PMLogLevel.LOW, this);
		 
		hidden = true;
	}

	/// <summary>
	/// Derives the urls first, then downloads only when no entries are loaded yet, so reopening the
	/// overlay keeps unsaved edits; the custom field is prefilled with the current url.
	/// </summary>
	public void ShowConfigEditorGUI (string testConfigSuffix, float startHeightRatio)
	{
		if (PMLogger.DEBUG) PMLogger.Log("ShowConfigEditorGUI v." + version, this);
		
		guiBeginHeightRatio = startHeightRatio;
		this.testConfigSuffix = testConfigSuffix;
		
		GetConfigUrls();

		if (!haveConfig) {
			DownloadConfig(currentConfigUrl);
			customConfigUrlText = currentConfigUrl;
		}

		RecalculateScreenSizeNow();

		hidden = false;

	}

	public void RecalculateScreenSizeNow()
	{
		initialized = false;
	}

	void OnGUI()
	{
		if (hidden) return;
		if (!initialized) {
			CreateStyles();
			initialized = true;
		}
		DisplayConfigEditorGUI();
	}
					
	void DisplayConfigEditorGUI()
	{
		DisplayConfigScrollView();
		DisplayLoadSaveButtons();
	}

	/// <summary>
	/// Replaces the skin's box background for the three stacked regions and restores the original
	/// at the end: the header at guiBeginHeight, the list headerHeight below it, and the editor row
	/// listHeight below that.
	/// </summary>
	void DisplayConfigScrollView()
	{
		Texture2D originalBoxTexture = GUI.skin.box.normal.background;
		
		if (NonTransparentBackgroundTexture != null)
			GUI.skin.box.normal.background = NonTransparentBackgroundTexture;
		else
			GUI.skin.box.normal.background = backgroundColorTex;
		
		GUILayout.BeginArea(new Rect(0, guiBeginHeight, listWidth, headerHeight));
		GUILayout.BeginVertical("box");

		GUILayout.BeginHorizontal();
		GUILayout.Label("Config:", labelStyle, GUILayout.Height(fieldHeight), GUILayout.Width(labelWidth));
		GUILayout.TextField(currentConfigUrl, labelStyle, GUILayout.Width(GetWidth(0.5f*listWidthRatio)), GUILayout.Height(smallButtonHeight));
		if (GUILayout.Button("Load this url on next launch", buttonStyle, GUILayout.Height(smallButtonHeight)))
		{
			LoadUrlOnNextLaunchPopup();
		}
		if (GUILayout.Button("Reset saved url", buttonStyle, GUILayout.Height(smallButtonHeight)))
		{
			ResetConfigUrlToLoad();
		}
		GUILayout.EndHorizontal();

		GUILayout.EndVertical();
		GUILayout.EndArea ();

		GUI.skin.verticalScrollbar.fixedWidth = scrollbarWidth * listWidthRatio;
		GUI.skin.verticalScrollbarThumb.fixedWidth = scrollbarWidth * listWidthRatio;

		// Content height is one row of fieldHeight plus 4 px per entry; for example, 20 keys with
		// a 40 px fieldHeight give 880 px to scroll.
		scrollPosition = GUI.BeginScrollView(new Rect(0, guiBeginHeight + headerHeight, listWidth, listHeight), scrollPosition, new Rect(0, 0, GetWidth(listWidthRatio-scrollBarWidthRatio), configDict.Count*(fieldHeight+4)));
		GUILayout.BeginVertical ("box");
		foreach (KeyValuePair<string, string> keyVal in configDict) {
			GUILayout.BeginHorizontal();
			key = keyVal.Key;
			
			// Keys containing either marker are drawn as buttons that fetch and show the campaign
			// their value points to.
			if (key.Contains("ADS_CAMPAIGN") || key.Contains("LOCATION_CAMPAIGN"))
			{
				 if (GUILayout.Button(key, buttonStyle, GUILayout.Width(GetWidth(0.42f*listWidthRatio)), GUILayout.Height(fieldHeight)))
				{
					ShowCampaign(key, keyVal.Value);
				}
			}
			else 
				GUILayout.TextField(key, textFieldStyle, GUILayout.Width(GetWidth(0.42f*listWidthRatio)), GUILayout.Height(fieldHeight));
			value = GUILayout.TextField(keyVal.Value, textFieldStyle, GUILayout.Width(GetWidth(0.41f*listWidthRatio)), GUILayout.Height(fieldHeight));
			if (GUILayout.Button("E", buttonStyle, GUILayout.Width(GetWidth(0.07f*listWidthRatio)), GUILayout.Height(fieldHeight))) {
				EditEntry(key, keyVal.Value);
			}
			GUILayout.EndHorizontal();
			// The edited value is written back straight away, and the loop stops because changing
			// a SortedDictionary invalidates the running enumerator; the remaining rows are
			// skipped for this pass only.
			if (value != keyVal.Value) {
				// Update the value in the dictionary if it's changed
				configDict[key] = value;
				break;
			}
		}
		GUILayout.EndVertical();
		GUI.EndScrollView();

		// Three and a half field heights leave room for the key/value row and the button row.
		GUILayout.BeginArea(new Rect(0, guiBeginHeight + headerHeight + listHeight, listWidth, (int)(3.5f*fieldHeight)));
		GUILayout.BeginVertical("box");

		GUILayout.BeginHorizontal();
		editedKey = GUILayout.TextField(editedKey, textFieldStyle, GUILayout.Height(fieldHeight), GUILayout.Width(GetWidth(0.49f*listWidthRatio)));
		editedValue = GUILayout.TextField(editedValue, textFieldStyle, GUILayout.Height(fieldHeight), GUILayout.Width(GetWidth(0.49f*listWidthRatio)));
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		if (GUILayout.Button("EDIT/ADD", buttonStyle, GUILayout.Height(smallButtonHeight))) {
			AddToConfig(editedKey, editedValue);
		}
		if (GUILayout.Button("REMOVE", buttonStyle, GUILayout.Height(smallButtonHeight))) {
			RemoveConfirm(editedKey);
		}
		if (GUILayout.Button("Apply changes", buttonStyle, GUILayout.Height(smallButtonHeight))) {
			ApplyChanges();
		}
		GUILayout.EndHorizontal();
		
		GUILayout.EndVertical();
		GUILayout.EndArea ();

		GUI.skin.box.normal.background = originalBoxTexture;

		// Drained only after EndScrollView, once the foreach over configDict has completed.
		if (keysToRemove.Count > 0) {
			RemoveDictEntry();
		}

		if (keysToAdd.Count > 0) {
			AddDictEntry();
		}
	}

	/// <summary>
	/// FirstButton starts the arranged grid and each NextButton takes the next slot, so the call
	/// order sets the on-screen order.
	/// </summary>
	void DisplayLoadSaveButtons()
	{
		if (GUI.Button(buttonArranger.FirstButton(), "Load Test config", buttonStyle))
		{
			SwitchConfig(ConfigType.Test);
		}

		testConfigSuffix = GUI.TextField(buttonArranger.NextButton(), testConfigSuffix, textFieldStyle);

		if (GUI.Button(buttonArranger.NextButton(), "Load Original config", buttonStyle))
		{
			SwitchConfig(ConfigType.Original);
		}

		if (GUI.Button(buttonArranger.NextButton(), "Load Production config", buttonStyle))
		{
			SwitchConfig(ConfigType.Production);
		}

		if (GUI.Button(buttonArranger.NextButton(), "Save to file", buttonStyle))
		{
			SaveConfigToFile();
		}

		if (GUI.Button(buttonArranger.NextButton(), "Load from file", buttonStyle))
		{
			LoadConfigFromFile();
		}

		if (GUI.Button(buttonArranger.NextButton(), "Load custom config", buttonStyle)) {
			SwitchConfig(ConfigType.Custom);
		}

		// The custom url field takes the next slot and stretches from there to the right screen
		// edge (width 1 - pos.x).
		Vector2 pos = buttonArranger.GetNextPosRatio();
		GUI.SetNextControlName(customConfigUrlName);
		customConfigUrlText = GUI.TextField(PluginManager.MakeRect(pos.x, pos.y, 1-pos.x, buttonHeightRatio), customConfigUrlText, textFieldStyle);

		ClearCustomConfigUrlOnClick();
	}
	
	void ShowCampaign(string campaignName, string campaignUrl)
	{
		if (string.IsNullOrEmpty(campaignUrl)) {
			if (PMLogger.DEBUG)
				PMLogger.Log("Can't show campaign. Campaign url is null!");
			return;
		}

		downloadingCampaingName = campaignName;

		string xmlUrl = PluginManager.GetLocalParameter("ftp_url");
		if (PMLogger.DEBUG)
			PMLogger.Log("ShowCampaign: " + campaignUrl + ", xmlUrl: " + xmlUrl, this);
			
		if (campaignUrl.StartsWith("http://") || campaignUrl.StartsWith("https://")) {
			xmlDownloader.DownloadXml(campaignUrl);
		}
		else {
			
			if (xmlUrl.EndsWith("/"))
			{
				xmlUrl = xmlUrl.Substring(0, xmlUrl.LastIndexOf("/"));
			}

			// Each leading "/" or "../" moves up one level: the campaign url loses text up to its
			// first slash, and the base url loses its last segment.
			while (campaignUrl.StartsWith("/") || campaignUrl.StartsWith("../"))
			{
				campaignUrl = campaignUrl.Substring(campaignUrl.IndexOf("/")+1);
				xmlUrl = xmlUrl.Substring(0, xmlUrl.LastIndexOf("/"));
			}
			
			xmlDownloader.DownloadXml(xmlUrl + "/" + campaignUrl);
		}

	}

	/// <summary>
	/// Runs only during Repaint, when the focused control name is reliable. The field is cleared
	/// only while it still holds the placeholder, so typed urls are not wiped.
	/// </summary>
	void ClearCustomConfigUrlOnClick()
	{
		if (Event.current.type == EventType.Repaint)
		{
			focusedGUIElemName = GUI.GetNameOfFocusedControl();
			if (focusedGUIElemName.Equals(customConfigUrlName) && customConfigUrlText.Equals(customConfigUrlDefault)) {
				customConfigUrlText = string.Empty;
			}
		}
	}

	/// <summary>
	/// The Once/Always answer arrives later in PopupButtonClicked, which then saves
	/// currentConfigUrl.
	/// </summary>
	void LoadUrlOnNextLaunchPopup()
	{
		string[] controlls = {"Once", "Always"};
		PluginManager.ShowPopup("Load url on next launch", "Load config from current url on next launch", controlls);
		waitingForChoice = true;
	}

	/// <summary>
	/// A null url only logs a warning; nothing is stored and no popup is shown.
	/// </summary>
	void SaveConfigUrlToLoadOnNextLaunch(string configUrl)
	{
		if (PMLogger.DEBUG) PMLogger.Log("SaveConfigUrlToLoadOnNextLaunch: " + configUrl + ", ALWAYS: " + AlwaysLoadSavedConfigUrl, PMLogLevel.NORMAL, this);

		if (configUrl != null) {
			PlatformPluginManager.SetNewStartConfigForTest(!AlwaysLoadSavedConfigUrl, configUrl);
			PluginManager.ShowPopup("Config url saved", "You can now quit the game and start again. The game will be loaded with config: " + configUrl + (AlwaysLoadSavedConfigUrl == false ? " - ONCE" : " - ALWAYS"), "OK");
		}
		else {
			if (PMLogger.DEBUG) PMLogger.LogWarning("Config url is null!", this);
		}

	}

	/// <summary>
	/// The message names originalConfigUrl, the url taken from the local xmlUrl parameter.
	/// </summary>
	void ResetConfigUrlToLoad()
	{
		PlatformPluginManager.CancelNewStartConfigForTest();
		PluginManager.ShowPopup("Config url restored", "You can now quit the game and start again. The game will be loaded with config: " + originalConfigUrl, "OK");
	}
		
	/// <summary>
	/// Test builds production + suffix, for example ".../conf.xml" + "_TEST" gives
	/// ".../conf.xml_TEST". Custom strips "//cdn." from the typed text and writes the result back
	/// to the field. Every case then refreshes fileName and downloads.
	/// </summary>
	void SwitchConfig(ConfigType targetConfig) {
		switch (targetConfig) {
		case ConfigType.Original:
			currentConfigUrl = originalConfigUrl;
			if (PMLogger.DEBUG) PMLogger.Log ("PLIST CONFIG: " + PluginManager.GetLocalParameter("xmlUrl"), PMLogLevel.HIGH, this);
			break;
		case ConfigType.Production:
			currentConfigUrl = configUrlProduction;
			break;
		case ConfigType.Test:
			currentConfigUrl = configUrlProduction + testConfigSuffix;
			break;
		case ConfigType.Custom:
			customConfigUrlText = StripCdnFromUrl(customConfigUrlText);
			currentConfigUrl = customConfigUrlText;
			break;
		}
		fileName = GetFileName(currentConfigUrl);
		
		DownloadConfig(currentConfigUrl);
	}

	string StripCdnFromUrl(string configUrl) {
		const string cdn="//cdn.";
		if (configUrl.Contains(cdn)) {
			if (PMLogger.DEBUG) PMLogger.Log("Strip config url of 'cdn.': " + configUrl, this);
			return configUrl.Replace(cdn, "//");
		}
		return configUrl;
	}

	/// <summary>
	/// Clears the list before anything else, so it stays empty if the download fails. Urls not
	/// starting with "http" are reported through the same failure handler without any request.
	/// </summary>
	void DownloadConfig(string url) {

		if (PMLogger.DEBUG) PMLogger.Log("Download config: " + url, PMLogLevel.HIGH, this);

		configDict.Clear ();

		if (!url.StartsWith("http")) {
			ConfigDownloadFailed(url, "Provide config url starting with http://");
			return;
		}

		configDownloader.DownloadConfig(url);
	}

	/// <summary>
	/// Replaces the shared document and copies each child of the root as name to inner text; a
	/// repeated element name overwrites the earlier one. The result is then applied live.
	/// </summary>
	void ConfigDownloaded(string url, XmlDocument xmlDoc) {

		if (PMLogger.DEBUG) PMLogger.Log("Config downloaded SUCCESSFULLY: " + url, PMLogLevel.HIGH, this);
		
		doc = xmlDoc;
		root = doc.DocumentElement;
		XmlNodeList elemList = root.ChildNodes;
		foreach (XmlNode xmlNode in elemList) {
			configDict[xmlNode.Name] = xmlNode.InnerText;
		}

		ApplyConfig(configDict);
	}

	void ConfigDownloadFailed(string url, string message) {
		string message1 = "Download of config FAILED!!! Config: " + url + "\n" + message;
		PMLogger.LogWarning(message1, this);
		PluginManager.ShowPopup("Config download FAIL!", message1, "OK");
	}

	void OnCampaignDownloaded(string url, Dictionary<string, string> dict) {
		if (PMLogger.DEBUG) PMLogger.Log("Campaign downloaded successfully: " + url, this);
		if (CampaignDownloadedEvent != null)
			CampaignDownloadedEvent(downloadingCampaingName, url, dict);
	}

	void CampaignDownloadFailed(string url, string error) {
		if (PMLogger.DEBUG) PMLogger.LogWarning("Campaign download FAILED! Error: " + error + ". Campaign url: " + url, this);
		PluginManager.ShowPopup("Campaign download FAILED!", "Error: " + error + ". Campaign url: " + url, "OK");
	}

	/// <summary>
	/// Null is never treated as a test url.
	/// </summary>
	bool IsTestConfig(string url) {
		return url != null && url.EndsWith(testConfigSuffix);
	}

	/// <summary>
	/// When the current url ends with the suffix, Remove cuts from its last occurrence:
	/// "h/conf_TEST" gives production "h/conf". Otherwise the suffix is appended to get the test
	/// url.
	/// </summary>
	void GetConfigUrls() {

		originalConfigUrl = StripCdnFromUrl(PluginManager.GetLocalParameter("xmlUrl"));
		currentConfigUrl = PlatformPluginManager.XmlUrl;
		currentConfigUrl = StripCdnFromUrl(currentConfigUrl);

		if (IsTestConfig(currentConfigUrl)) {
			configUrlTest = currentConfigUrl;
			configUrlProduction = currentConfigUrl.Remove(currentConfigUrl.LastIndexOf(testConfigSuffix));
		}
		else {
			configUrlProduction = currentConfigUrl;
			configUrlTest = currentConfigUrl + testConfigSuffix;
		}
		
		if (PMLogger.DEBUG) {
			PMLogger.Log("Production config: " + configUrlProduction, PMLogLevel.NORMAL, this);
			PMLogger.Log("Test config: " + configUrlTest, PMLogLevel.NORMAL, this);
			PMLogger.Log ("Current config: " + currentConfigUrl, PMLogLevel.HIGH, this);
			PMLogger.Log ("Plist config: " + PluginManager.GetLocalParameter("xmlUrl"), PMLogLevel.HIGH, this);
		}
		
		fileName = GetFileName(currentConfigUrl);

		root = doc.DocumentElement;
	}

	/// <summary>
	/// Returns the text after the last "/"; with no slash, LastIndexOf gives -1 and the whole url
	/// is returned.
	/// </summary>
	string GetFileName(string url) {
		return url.Substring(url.LastIndexOf("/") + 1);
	}

	/// <summary>
	/// ValidateKeys runs first because CreateElement rejects empty names and names starting with a
	/// digit. RemoveAll clears the root's attributes as well as its children. Each key becomes an
	/// element with type="Standard", and the config is then applied from the rebuilt XML. Returns
	/// false when keys are invalid or no document is loaded.
	/// </summary>
	bool ApplyChanges() {

		if (!ValidateKeys())
			return false;

		root = doc.DocumentElement;
		if (root == null) {
			if (PMLogger.DEBUG) {
				PMLogger.Log("Download config first!", this);
			}
			return false;
		}
		List<XmlElement> elems = new List<XmlElement>();
		foreach (KeyValuePair<string, string> keyValue in configDict) {
			XmlElement elem;
			try {
				elem = doc.CreateElement(keyValue.Key);
			} catch (XmlException) {
				if (PMLogger.DEBUG) PMLogger.Log("The key " + keyValue.Key + " is not a valid XML name.", this);
				return false;
			}
			elem.SetAttribute("type", "Standard");
			elem.InnerText = keyValue.Value;
			elems.Add(elem);
		}
		
		root.RemoveAll();
		foreach (XmlElement elem in elems) {
			root.AppendChild(elem);
		}
		
		ApplyConfig();

		return true;
	}

	/// <summary>
	/// Reads the entries back from the static document, not from configDict.
	/// </summary>
	void ApplyConfig() {
		ApplyConfig(GetConfigDictionary());
	}

	/// <summary>
	/// Copied into a plain Dictionary, the type RefreshConfig takes.
	/// </summary>
	void ApplyConfig(SortedDictionary<string, string> sortedDict) {
		ApplyConfig (new Dictionary<string, string>(sortedDict));
	}

	void ApplyConfig(Dictionary<string, string> dict) {
		PluginManager.RefreshConfig(dict);
	}

	/// <summary>
	/// Same rebuild as ApplyChanges, except that children are removed one at a time, so the root's
	/// own attributes are kept. The XML is saved under fileName, the last segment of the current
	/// url.
	/// </summary>
	void SaveConfigToFile() {

		if (!ValidateKeys())
			return;
		
		root = doc.DocumentElement;
		if (root == null) {
			if (PMLogger.DEBUG) {
				PMLogger.Log("Download config first!", this);
			}
			return;
		}

		List<XmlElement> elems = new List<XmlElement>();
		foreach (KeyValuePair<string, string> keyValue in configDict) {
			XmlElement elem;
			try {
				elem = doc.CreateElement(keyValue.Key);
			} catch (XmlException) {
				if (PMLogger.DEBUG) PMLogger.Log("The key " + keyValue.Key + " is not a valid XML name.", this);
				return;
			}
			elem.SetAttribute("type", "Standard");
			elem.InnerText = keyValue.Value;
			elems.Add(elem);
		}
		
		while (root.ChildNodes.Count > 0) {
			root.RemoveChild(root.ChildNodes[0]);
		}
		foreach (XmlElement elem in elems) {
			root.AppendChild(elem);
		}
		
		configDownloader.SaveConfigToFile(fileName, root.OuterXml);
	}

	/// <summary>
	/// The list is cleared first; when LoadConfigFromFile returns null, the list stays empty and
	/// nothing is applied.
	/// </summary>
	void LoadConfigFromFile() {

		configDict.Clear ();

		XmlDocument loadedDoc = configDownloader.LoadConfigFromFile(fileName);
		if (loadedDoc != null) {
			doc = loadedDoc;
		
			root = doc.DocumentElement;
			
			XmlNodeList elemList = root.ChildNodes;
			foreach (XmlNode xmlNode in elemList) {
				configDict[xmlNode.Name] = xmlNode.InnerText;
			}
			
			if (PMLogger.DEBUG) PMLogger.Log("Config loaded from file SUCCESSFULLY: " + fileName, this);
			
			ApplyConfig();
		}
	}

	/// <summary>
	/// Rejects only empty keys and keys whose first character char.IsNumber accepts, which covers
	/// Unicode numerals as well as 0-9.
	/// </summary>
	bool ValidateKeys() {
		List<string> keys = new List<string>(configDict.Keys);
		for (int i = 0; i < keys.Count; i++) {
			if (string.IsNullOrEmpty(keys[i])) {
				if (PMLogger.DEBUG) PMLogger.Log("The key with index " + i + " is empty.", this);
				return false;
			}
			if (char.IsNumber(keys[i][0])) {
				if (PMLogger.DEBUG) PMLogger.Log("The key " + keys[i] + " starts with a number, which is not allowed.", this);
				return false;
			}
		}
		return true;
	}

	public string GetConfigXML() {
		return root.OuterXml;
	}

	/// <summary>
	/// A repeated element name keeps its first value here, while ConfigDownloaded keeps the last.
	/// It also refreshes the static root.
	/// </summary>
	public static Dictionary<string, string> GetConfigDictionary() {

		Dictionary<string, string> _configDict = new Dictionary<string, string>();

		root = doc.DocumentElement;
		XmlNodeList elemList = root.ChildNodes;
		foreach (XmlNode xmlNode in elemList) {
			if (!_configDict.ContainsKey(xmlNode.Name)) {
				_configDict.Add(xmlNode.Name, xmlNode.InnerText);
			} else {
				if (PMLogger.DEBUG) {
					PMLogger.Log("PMConfigEditorGUI : The key " + xmlNode.Name + " already exists.");
				}
			}
		}
		if (PMLogger.DEBUG) {
			PMLogger.Log("PMConfigEditorGUI : Config dictionary LOADED. Entries: " + _configDict.Count);
		}

		return _configDict;
	}
	
	/// <summary>
	/// Copies the row into the editor fields only; nothing changes until EDIT/ADD is pressed.
	/// </summary>
	void EditEntry (string key, string value) {
		editedKey = key;
		editedValue = value;
	}
	
	/// <summary>
	/// The key is stored until the popup answer comes back; "Remove" queues it, and the entry
	/// disappears on the next draw of the list.
	/// </summary>
	void RemoveConfirm (string key) {
		keyToRemove = key;
		waitingForChoice = true;
		PluginManager.ShowPopup("Remove key", "Really remove '" + key + "'?", new string[2]{"Remove", "Cancel"});
	}
	
	/// <summary>
	/// Button labels come from the shared popup, so clicks are handled only while this class waits
	/// for an answer.
	/// </summary>
	void PopupButtonClicked (string button) {
		
		if (!waitingForChoice)
			return;
		
		switch(button)
		{
		case "Always":
			AlwaysLoadSavedConfigUrl = true;
			waitingForChoice = false;
			SaveConfigUrlToLoadOnNextLaunch(currentConfigUrl);
			break;
		case "Once":
			AlwaysLoadSavedConfigUrl = false;
			waitingForChoice = false;
			SaveConfigUrlToLoadOnNextLaunch(currentConfigUrl);
			break;
		case "Remove":
			// With no stored key the method returns and waitingForChoice stays set.
			if (string.IsNullOrEmpty(keyToRemove))
				return;
			keysToRemove.Add(keyToRemove);
			keyToRemove = string.Empty;
			waitingForChoice = false;
			break;
		case "Cancel":
			waitingForChoice = false;
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// Removing a key that is no longer present does nothing.
	/// </summary>
	void RemoveDictEntry () {
		for (int i = 0; i < keysToRemove.Count; i++) {
			if (PMLogger.DEBUG) PMLogger.Log("Remove: " + keysToRemove[i], this);
			configDict.Remove(keysToRemove[i]);
		}
		keysToRemove.Clear();
	}
	
	/// <summary>
	/// Keys that already exist are skipped with a warning; the queue is emptied either way.
	/// </summary>
	void AddDictEntry () {
		foreach (KeyValuePair<string, string> keyValue in keysToAdd) {
			if (!configDict.ContainsKey(keyValue.Key)) {
				if (PMLogger.DEBUG) PMLogger.Log("AddDictEntry: " + keyValue.Key + ", " + keyValue.Value, this);
				configDict.Add(keyValue.Key, keyValue.Value);
			}
			else {
				PMLogger.LogWarning("Key: " + keyValue.Key + " already in config, can't add!", this);
			}
		}
		keysToAdd.Clear();
	}
	
	/// <summary>
	/// Sets or overwrites the value at once, then counts the key's position in sorted order to
	/// scroll to it; for example, the third key with a 40 px fieldHeight scrolls to y = 2 × 44 =
	/// 88.
	/// </summary>
	void AddToConfig (string key, string value) {
		if (!configDict.ContainsKey(key)) {
			PluginManager.ShowPopup("Added entry", "Added key '" + key + "' with value '" + value + "'.", "OK");
			if (PMLogger.DEBUG) PMLogger.Log("Added: " + key + " - " + value, this);
		} else {
			PluginManager.ShowPopup("Value changed", "The key '" + key + "' has new value '" + value + "'.", "OK");
			if (PMLogger.DEBUG) PMLogger.Log("The key '" + key + "' has new value '" + value + "'.", this);
		}
		configDict[key] = value;
		
		int pos = 0;
		foreach (KeyValuePair<string, string> keyValue in configDict) {
			if (keyValue.Key.Equals(key)) {
				break;
			}
			pos++;
		}
		scrollPosition = new Vector2(0, pos*(fieldHeight+4));
	}

	int GetWidth(float screenWidthPortion) {
		return PMUtils.GetPixelWidth(screenWidthPortion);
	}
	
	int GetHeight(float screenHeightPortion) {
		return PMUtils.GetPixelHeight(screenHeightPortion);
	}
	
	/// <summary>
	/// Copies the current skin's button, text field and label styles, converts every ratio to
	/// pixels and updates the arranger, which Start must already have created.
	/// </summary>
	void CreateStyles() {
		buttonStyle = PMUtils.CreateStyle(GUI.skin.button);
		textFieldStyle = PMUtils.CreateStyle(GUI.skin.textField);
		labelStyle = PMUtils.CreateStyle(GUI.skin.label);
		
		guiBeginHeight = GetHeight(guiBeginHeightRatio);
		smallButtonHeight = GetHeight(smallButtonHeightRatio);
		fieldHeight = GetHeight(fieldHeightRatio);
		labelWidth = GetWidth(labelWidthRatio);
		headerHeight = GetHeight(headerHeightRatio);
		listWidth = GetWidth(listWidthRatio);
		listHeight = GetHeight(listHeightRatio);
		
		scrollbarWidth = GetWidth(scrollBarWidthRatio);
		
		buttonArranger.SetParameters(buttonsInRow, buttonHeightRatio, buttonsStartHeightRatio);
	}
	
}
