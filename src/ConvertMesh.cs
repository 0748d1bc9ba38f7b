/*
 * On Awake, passes the renderers of this object and its children to MaterialManager.Instance.
 */
using UnityEngine;

public class ConvertMesh : MonoBehaviour
{
	// Use this for initialization
	private void Awake ()
	{
		Renderer[] meshRenderers = base.GetComponentsInChildren<Renderer>();
		MaterialManager.Instance.ConvertObjectsToOneMaterial(meshRenderers);
	}
}
