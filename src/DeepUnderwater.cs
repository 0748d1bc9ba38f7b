/*
 * Runs in the editor as well as in play, passing the camera's rendered image through a material
 * built from the underwater shader.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DeepUnderwater : MonoBehaviour
{

	private Material material;
	public Shader underwater;
	public Texture causticTex;

	void Awake()
	{
		material = new Material(underwater);
	}

	void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		Graphics.Blit(source, destination, material);
	}

	void OnDestroy()
	{
		if (material == null) return;
		// Destroy is only valid in play mode, so edit mode needs DestroyImmediate.
		if (Application.isPlaying) Destroy(material);
		else DestroyImmediate(material);
	}
}
