/*
 * Converts renderers to one shared vertex-colour material. For each eligible renderer, it copies
 * the mesh and bakes the old material's colour or sampled texture into the copy's vertex colours.
 * It then swaps in the copy and assigns the shared material. The lazily found singleton creates
 * that material and subscribes to LevelManager's level-loaded callback on first use, through
 * either Instance or Awake. ConvertMaterials handles every SceneElementFbx in the scene,
 * ConvertObjectsToOneMaterial filters a caller's renderers by shader, and after each level load
 * SkinnedMeshesPrepared records whether a MaterialChanger exists.
 */
using UnityEngine;
using System;

public class MaterialManager : MonoBehaviour {

    static MaterialManager _instance = null;

    Material sharedMaterial;
    public Material SharedMaterial
    {
        get
        {
            return sharedMaterial;
        }
        private set
        {
            sharedMaterial = value;
        }
    }

    bool skinnedMeshesPrepared;
    public bool SkinnedMeshesPrepared
    {
        get
        {
            return skinnedMeshesPrepared;
        }
        private set
        {
            skinnedMeshesPrepared = value;
        }
    }

    // Singleton property
    public static MaterialManager Instance
    {
        get
        {
            if (_instance == null)
            {
                // If no MaterialManager is in the scene, _instance stays null and the initialized
                // check below throws.
                _instance = FindObjectOfType<MaterialManager>();
            }
            if(!_instance.initialized)
            {
                _instance.Initialize();
            }
            return _instance;
        }
    }


    bool initialized = false;

    void Awake()
    {
        // The flag keeps Awake from repeating setup that an earlier Instance access already ran.
        // Repeating it would create a second material and subscribe the handler twice.
        if (!initialized)
        {
            Initialize();
        }
    }
    void Initialize()
    {
        SharedMaterial = new Material(Shader.Find("CustomMobile/VertexColor"));

        LevelManager levelManager = LevelManager.Instance;
        // Delegate.Combine appends this handler to any existing subscribers instead of replacing
        // them.
        levelManager.OnLevelLoadIsDone = (Action<int>)System.Delegate.Combine(levelManager.OnLevelLoadIsDone, new Action<int>(HandleOnLevelLoadIsDone));

        initialized = true;
    }

    public void ConvertMaterials()
    {
        PrepareFbxSceneElements();
    }

    void HandleOnLevelLoadIsDone(int obj)
    {
        MaterialChanger mc = FindObjectOfType<MaterialChanger> ();
        SkinnedMeshesPrepared = mc != null;
    }

    void PrepareFbxSceneElements()
    {
        SceneElementFbx[] fbxElements = FindObjectsOfType<SceneElementFbx>();
        foreach (SceneElementFbx el in fbxElements)
        {
            Renderer[] renderers = el.GetComponentsInChildren<Renderer>();
            foreach (Renderer ren in renderers)
            {
                Mesh m = GetColorizedMesh(ren);
                if (m == null) continue;
                ReplaceMesh(ren, m);
                ren.material = sharedMaterial;
            }
        }
    }

    public void ConvertObjectsToOneMaterial(Renderer[] renderers)
    {
        foreach (Renderer ren in renderers)
        {
            // Renderers under a Brick, statically batched renderers and renderers with more than
            // one material are left untouched.
            if (ren.GetComponentInParent<Brick>() != null)
                continue;
            
            if (ren.isPartOfStaticBatch || ren.materials.Length != 1)
                continue;

            // Only plain colour shaders are converted, along with Standard and the textured custom
            // shader when they have no main texture.
            if (ren.material.shader.name == "Mobile/Diffuse(Color-mat)" || ren.material.shader.name == "CustomMobile/Col (Diffuse)" ||
                (ren.material.shader.name == "Standard" && ren.material.mainTexture == null) || (ren.material.shader.name == "CustomMobile/Tex+Col (Diffuse)" && ren.material.mainTexture == null))
            {
                Mesh m = GetColorizedMesh(ren);
                if (m == null) continue;
                ReplaceMesh(ren, m);
                ren.material = sharedMaterial;
            }
        }
    }

    static Mesh GetColorizedMesh(Renderer renderer)
    {
        // A material with neither _Color nor _MainTex yields null, and callers then skip the
        // renderer.
        if (renderer.material == null || (!renderer.material.HasProperty("_Color") && !renderer.material.HasProperty("_MainTex"))) return null;

        SkinnedMeshRenderer smr = renderer as SkinnedMeshRenderer;
        // A non-skinned renderer without a MeshFilter has no mesh to colourize.
        MeshFilter mf = smr ? null : renderer.GetComponent<MeshFilter>();
        Mesh sharedMesh = smr ? smr.sharedMesh : (mf ? mf.sharedMesh : null);
        if (sharedMesh == null) return null;

        // Vertex data can only be read from a readable mesh, so unreadable meshes are logged and
        // skipped.
        if (!sharedMesh.isReadable)
        {
            Debug.LogWarning(renderer.gameObject.name + ": mesh is not readable, cannot prepare batching!");
            return null;
        }

        // The colours are written into a copy, so the shared mesh asset used by other renderers
        // keeps its own colours.
        Mesh newMesh = Instantiate(sharedMesh);
        Color[] newColor = new Color[sharedMesh.vertexCount];

        Texture2D mainTex = renderer.material.HasProperty("_MainTex") ? (Texture2D)renderer.material.mainTexture : null;
        if (mainTex)
        {
            for (int i = 0; i < newColor.Length; i++)
            {
                // UVs are scaled to pixel coordinates and truncated; e.g. u 0.5 on a 256-wide
                // texture gives x 128, so each vertex takes the single texel under its UV.
                int xet = (int)(newMesh.uv[i].x * mainTex.width);
                int yet = (int)(newMesh.uv[i].y * mainTex.height);

                Color colorFromTex = mainTex.GetPixel(xet, yet);
                newColor[i] = colorFromTex;
            }
        }
        else
        {
            // Without a texture, every vertex takes the material's colour.
            Color col = renderer.material.color;
            for(int i = 0; i < newColor.Length; ++i)
            {
                newColor[i] = col;
            }
            newMesh.colors = newColor;
        }
        newMesh.colors = newColor;

        return newMesh;
    }

    static void ReplaceMesh(Renderer renderer, Mesh newMesh)
    {
        SkinnedMeshRenderer smr = renderer as SkinnedMeshRenderer;
        // Skinned renderers take the mesh directly and others take it through their MeshFilter; a
        // renderer with neither is left unchanged.
        if (smr)
        {
            smr.sharedMesh = newMesh;
        }
        else
        {
            MeshFilter mf = renderer.GetComponent<MeshFilter>();
            if (mf)
            {
                mf.sharedMesh = newMesh;
            }
        }
    }

}
