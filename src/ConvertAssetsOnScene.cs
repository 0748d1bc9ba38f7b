/*
 * Re-maps flat-coloured meshes in the scene onto one shared texture atlas. For each mesh whose
 * submesh count matches its material count, the vertices of every untextured coloured material get
 * the UV of the closest listed colour. All submeshes are then merged into one, drawn with
 * sharedMaterial.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConvertAssetsOnScene : MonoBehaviour
{
	[System.Serializable]
	public struct ColorUvPair
	{
		public Color color;
		public Vector2 uv;
	}

	public Texture2D mapTexture;
	public Material sharedMaterial;
	public List<ColorUvPair> colorUvPairs;

	void ConvertMeshes()
	{
		// get all meshes in scene
		MeshFilter[] meshes = FindObjectsOfType<MeshFilter>();

		// cycle through all meshes
		foreach (var meshFilter in meshes)
		{
			Mesh mesh = meshFilter.mesh;
			MeshRenderer meshRen = meshFilter.GetComponent<MeshRenderer>();
			if (mesh == null || meshRen == null)
			{
				Debug.LogWarning (meshFilter.gameObject.name + " has either no mesh or mesh renderer, skipping.");
				continue;
			}

			int materialCount = meshRen.materials.Length;
			int subMeshCount = mesh.subMeshCount;
			if (subMeshCount != materialCount)
			{
				Debug.LogWarning (meshFilter.gameObject.name + ": subMeshCount doesn't match materialCount, skipping.");
				continue;
			}

			Vector2[] newUv = mesh.uv;
			for (int subMeshIndex = 0; subMeshIndex < materialCount; ++subMeshIndex)
			{
				Material material = meshRen.materials[subMeshIndex];

				// we can only deal with materials that have a color but no texture at all
				if ( material.HasProperty("_Color") && 
					(!material.HasProperty("_MainTex") || material.mainTexture == null))
				{
					int [] tris = mesh.GetTriangles(subMeshIndex);
					Vector2 newUvs = GetTextureCoords (material.color);
					foreach(var tri in tris)
					{
						// Indexes by vertex, so a vertex shared by two such submeshes keeps the UV
						// written for the later one.
						newUv [tri] = newUvs;
					}
				}
			}

			meshRen.sharedMaterials = new Material[] { sharedMaterial };
			// Triangles for all submeshes are read before subMeshCount drops to 1, because
			// shrinking the count discards the later submeshes' triangles.
			int[] allTris = mesh.triangles;
			mesh.subMeshCount = 1;
			mesh.triangles = allTris;
			mesh.uv = newUv;
		}
	}

	Vector2 GetTextureCoords (Color color)
	{
		float minColorDistance = float.PositiveInfinity;
		// Needs at least one pair, since index 0 is read before the loop; ties keep the earlier
		// pair because the comparison is strict.
		Vector2 uv = colorUvPairs [0].uv;
		for (int i = 0; i < colorUvPairs.Count; ++i)
		{
			// Sums the channel differences and ignores alpha: red (1,0,0) against (0.9,0.1,0)
			// gives 0.1+0.1+0 = 0.2.
			float colorDistance =
				Mathf.Abs (color.r - colorUvPairs [i].color.r) +
				Mathf.Abs (color.g - colorUvPairs [i].color.g) +
				Mathf.Abs (color.b - colorUvPairs [i].color.b);
			if (colorDistance < minColorDistance)
			{
				minColorDistance = colorDistance;
				uv = colorUvPairs [i].uv;
			}
		}
		return uv;
	}
}
