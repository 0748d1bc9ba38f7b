/*
 * Caches textures under string tags in two separate maps, one for bubble icons and one for general
 * resources, behind static calls that all go through a lazily created singleton component.
 * Textures come either from a URL, downloaded in a coroutine, or from Unity's Resources folder.
 * Listeners learn the outcome through static events that carry the resource type and tag. A tag
 * that is already cached reports success at once without reloading. Textures loaded from Resources
 * are recorded in a shared set, so clearing forgets them instead of destroying them, while
 * downloaded textures are destroyed when cleared.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace PMResources
{
	public class PMResource{
		public PMNResourceType type;
		public PMNResourcePlace place;
		public string path;
	}
}

public class PMResourcesManager : MonoBehaviour {
	/// <summary>
	/// Each map is created on first use by whichever accessor touches it, so a null map only means
	/// nothing has been stored or queried yet.
	/// </summary>
	Dictionary<string, Texture2D> bubbleIcons ;
	Dictionary<string, Texture2D> resources;

	/// <summary>
	/// Holds textures that came from Resources.Load, and the clear methods check it to choose
	/// between destroying a texture and only dropping it. It is created only in the Instance
	/// getter.
	/// </summary>
	HashSet<Texture2D> resourcesFromAssets;

	public static PMResourcesManager instance;

	/// <summary>
	/// Each event passes the resource type and tag, and the three On... helpers below raise them
	/// only when at least one handler is subscribed.
	/// </summary>
	public static event ResourceLoaded PMResorcesLoadedEvent;
	public static event ResourceLoaded FailToLoadUrlPMResourceEvent;
	public static event ResourceLoaded FailToLoadPMResourceEvent;

	void OnResourcesLoaded(PMResourceType type, string tag){
		if (PMResorcesLoadedEvent != null)
			PMResorcesLoadedEvent (type, tag);
	}
	void OnFailToLoadUrlResource(PMResourceType type, string tag){
		if(FailToLoadUrlPMResourceEvent!=null)
			FailToLoadUrlPMResourceEvent(type, tag);
	}
	void OnFailToLoadResource(PMResourceType type, string tag){
		if(FailToLoadPMResourceEvent!=null)
			FailToLoadPMResourceEvent(type, tag);
	}

	/// <summary>
	/// On first access this builds a new GameObject carrying this component, initialises the asset
	/// set, and parents the object under the first PlatformPluginManager found in the scene, if
	/// there is one. Every static call below goes through here, so any of them can trigger
	/// creation.
	/// </summary>
	public static PMResourcesManager Instance{
		get{
			if(instance == null){
				GameObject go = new GameObject();
				instance = go.AddComponent<PMResourcesManager>();
				go.name = "PMResourcesManager";
				instance.resourcesFromAssets = new HashSet<Texture2D>();
				PlatformPluginManager pm = (PlatformPluginManager)FindObjectOfType(typeof(PlatformPluginManager));
				if(pm!=null){
					go.transform.parent = pm.transform;
				}
			}
			return instance;
		}
	}

	public static Texture2D GetResource(string tag){
		return GetResource (PMResourceType.resources, tag);
	}
	/// <summary>
	/// An unknown type returns null, and so does a missing tag, so a null result does not tell the
	/// two cases apart.
	/// </summary>
	public static Texture2D GetResource(PMResourceType type, string tag){
		switch (type) {
		case PMResourceType.bubbles:
			return Instance.getBubbleIcon (tag);
		case PMResourceType.resources:
			return Instance.getStandardResource (tag);
		default:
			return null;
		};
	}

	public static bool HaveResource(string tag){
		return HaveResource (PMResourceType.resources, tag);
	}
	public static bool HaveResource(PMResourceType type, string tag){
		switch (type) {
		case PMResourceType.bubbles:
			return Instance.haveBubbleIcon (tag);
		case PMResourceType.resources:
			return Instance.haveStandardResource (tag);
		default:
			return false;
		};
	}

	public static void ClearResource(string tag){
		ClearResource (PMResourceType.resources, tag);
	}
	/// <summary>
	/// An unknown type is ignored without raising any event.
	/// </summary>
	public static void ClearResource(PMResourceType type, string tag){
		switch (type) {
		case PMResourceType.bubbles:
			Instance.clearBubbleResource (tag);
			break;
		case PMResourceType.resources:
			Instance.clearStandardResource (tag);
			break;
		default:
			break;
		};
	}

	public static void ClearResources(PMResourceType type){
		switch (type) {
		case PMResourceType.bubbles:
			Instance.clearBubbleResources ();
			break;
		case PMResourceType.resources:
			Instance.clearStandardResources ();
			break;
		default:
			break;
		};
	}
	public static void ClearResources(){
		Instance.clearResources ();
	}

	public static void TryLoadResourceFromUrl(string tag, string url){
		Instance.tryLoadResourceFromUrl (PMResourceType.resources, tag, url);
	}
	public static void TryLoadResourceFromUrl(PMResourceType type, string tag, string url){
		Instance.tryLoadResourceFromUrl (type, tag, url);
	}
	public static void TryLoadResourceFromPath(string tag, string path){
		Instance.tryLoadResourceFromPath (PMResourceType.resources, tag, path);
	}
	public static void TryLoadResourceFromPath(PMResourceType type, string tag, string path){
		Instance.tryLoadResourceFromPath (type, tag, path);
	}

	/// <summary>
	/// Destroys the cached texture unless it came from Resources, in which case it is only removed
	/// from the asset set. Either way the tag leaves the map, and a tag that is not present does
	/// nothing.
	/// </summary>
	void clearStandardResource(string tag){
		if(resources == null)
			resources = new Dictionary<string, Texture2D>();
		if(resources.ContainsKey(tag)){
			if(!resourcesFromAssets.Contains(resources[tag])){
				GameObject.Destroy(resources[tag]);
			} else {
				resourcesFromAssets.Remove(resources[tag]);
			}
			resources.Remove(tag);
		}
	}
	void clearBubbleResource(string tag){
		if(bubbleIcons == null)
			bubbleIcons = new Dictionary<string, Texture2D>();
		if(bubbleIcons.ContainsKey(tag)){
			if(!resourcesFromAssets.Contains(bubbleIcons[tag])){
				GameObject.Destroy(bubbleIcons[tag]);
			} else {
				resourcesFromAssets.Remove(bubbleIcons[tag]);
			}
			bubbleIcons.Remove(tag);
		}
	}

	/// <summary>
	/// Applies the same rule as clearing one tag to every entry. The map is cleared after the loop,
	/// because removing entries while enumerating a Dictionary would throw.
	/// </summary>
	void clearStandardResources(){
		if(resources == null)
			resources = new Dictionary<string, Texture2D>();
		foreach(KeyValuePair<string, Texture2D> kvp in resources){
			if(!resourcesFromAssets.Contains(kvp.Value)){
				GameObject.Destroy(kvp.Value);
			} else {
				resourcesFromAssets.Remove(kvp.Value);
			}
		}
		resources.Clear();
	}
	void clearBubbleResources(){
		if(bubbleIcons == null)
			bubbleIcons = new Dictionary<string, Texture2D>();
		foreach(KeyValuePair<string, Texture2D> kvp in bubbleIcons){
			if(!resourcesFromAssets.Contains(kvp.Value)){
				GameObject.Destroy(kvp.Value);
			} else {
				resourcesFromAssets.Remove(kvp.Value);
			}
		}
		bubbleIcons.Clear();
	}
	void clearResources(){
		clearBubbleResources ();
		clearStandardResources ();
	}

	bool haveBubbleIcon(string tag){
		if(bubbleIcons == null)
			bubbleIcons = new Dictionary<string, Texture2D> ();
		return bubbleIcons.ContainsKey (tag);
	}
	bool haveStandardResource(string tag){
		if(resources == null)
			resources = new Dictionary<string, Texture2D> ();
		return resources.ContainsKey (tag);
	}

	Texture2D getBubbleIcon(string tag){
		if(bubbleIcons == null)
			bubbleIcons = new Dictionary<string, Texture2D> ();
		if(bubbleIcons.ContainsKey(tag)){
			return bubbleIcons[tag];
		}
		return null;
	}
	Texture2D getStandardResource(string tag){
		if(resources == null)
			resources = new Dictionary<string, Texture2D> ();
		if(resources.ContainsKey(tag)){
			return resources[tag];
		}
		return null;
	}

	/// <summary>
	/// When the tag is cached, the loaded event fires synchronously before this returns; otherwise
	/// it fires later from the coroutine. HaveResource also creates the target map, which
	/// LoadResource relies on when it adds to it.
	/// </summary>
	void tryLoadResourceFromUrl(PMResourceType type, string tag, string url){
		if (HaveResource (type, tag)) {
			OnResourcesLoaded(type, tag);
		} else {
			StartCoroutine (LoadResource (type, tag, url));
		}
	}
	void tryLoadResourceFromPath(PMResourceType type, string tag, string path){
		if (HaveResource (type, tag)) {
			OnResourcesLoaded(type, tag);
		} else {
			// The path is relative to a Resources folder and given without a file extension.
			Texture2D tex = (Texture2D) Resources.Load(path);
			if(tex==null){
				OnFailToLoadResource(type, tag);
			}else{
				switch (type) {
				case  PMResourceType.bubbles:
					// The map exists because HaveResource above created it, and Add cannot meet a
					// duplicate because the tag was just found absent.
					bubbleIcons.Add(tag, tex);
					break;
				case PMResourceType.resources:
					resources.Add(tag, tex);
					break;
				}
				// Marking the texture as asset-backed makes clearing drop it instead of destroying
				// it.
				resourcesFromAssets.Add(tex);
				OnResourcesLoaded(type, tag);
			}
		}
	}

	IEnumerator LoadResource(PMResourceType type, string tag, string url)
	{
		WWW www = new WWW(url);

		if (PM.Utils.PMLogger.DEBUG) {
			PM.Utils.PMLogger.Log ("DOwnload icon=" + url);
		}
		
		// Resumes once the request finishes, and only an empty error string counts as success.
		yield return www;
		if (www.isDone && string.IsNullOrEmpty(www.error))
		{
			switch (type) {
			// If the tag was stored while this download ran, the earlier texture is kept, this one
			// is not stored, and the loaded event still fires. Downloaded textures are never added
			// to the asset set, so clearing destroys them.
			case  PMResourceType.bubbles:
				if(!bubbleIcons.ContainsKey(tag))
					bubbleIcons.Add(tag, www.texture);
				break;
			case PMResourceType.resources:
				if(!resources.ContainsKey(tag))
					resources.Add(tag, www.texture);
				break;
			}
			OnResourcesLoaded(type, tag);
		}else{
			Debug.LogWarning ("WARNING PMResourcesManager : problem with connections");
			OnFailToLoadUrlResource(type, tag);
		}
		www.Dispose();
	}
}
