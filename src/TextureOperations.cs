/*
 * Builds a quad mesh for the SmallBanner graphics component and provides helpers that shift or
 * scale UV arrays and log mesh data. CreateMeshFilterOfType puts the mesh from CreateMeshOfType on
 * a MeshFilter attached to a new GameObject. TilingToAtlasElementOfType gives a tiling vector per
 * component type. Start stores the first instance in a static field.
 */
using UnityEngine;

public class TextureOperations : MonoBehaviour
{
	public enum GraphicsComponent : int
	{
	    SmallBanner          = 0,
	}

    /// <summary>
    /// Set only by the first instance whose Start runs; later instances leave it unchanged.
    /// </summary>
    public static TextureOperations instance;
    public Transform actPrefab;
    public int elementsInLine;

	void Start ()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

	void Update ()
    {
	
	}

    public void Initialize(int elementsCount)
    {

    }

    /// <summary>
    /// Changes the passed array in place and returns that same array, so the caller's data is
    /// altered; offset (0, 0.5) moves (1, 0.375) to (1, 0.875).
    /// </summary>
    public static Vector2[] MoveUvByOffset(Vector2[] actUv, Vector2 uvOffset)
    {
        for(int i = 0; i < actUv.Length; i++)
        {
            actUv[i] += uvOffset;
        }
        return actUv;
    }

    /// <summary>
    /// Scales in place about the UV origin, so scale 0.5 turns (1, 0.375) into (0.5, 0.1875).
    /// </summary>
    public Vector2[] ScaleUv(Vector2[] actUv, float scale)
    {
        for (int i = 0; i < actUv.Length; i++)
        {
            actUv[i] *= scale;
        }
        return actUv;
    }

    public static Vector2 TilingToAtlasElementOfType(GraphicsComponent type)
    {
        // A type other than SmallBanner leaves this as the zero vector.
        Vector2 tilingVector = new Vector2();

        if (type == TextureOperations.GraphicsComponent.SmallBanner)
	    {
	        tilingVector = new Vector2(1, 0.325f);
            Debug.Log("TILING VECTOR: " + tilingVector.ToString());
        
	    }

        return tilingVector;
    }

    public MeshFilter CreateMeshFilterOfType (GraphicsComponent type)
    {
        // Creates a new unnamed GameObject that the caller must manage or destroy.
        MeshFilter mesh = new GameObject().AddComponent<MeshFilter>();

        Mesh meshTmp = CreateMeshOfType(type);

        mesh.mesh = meshTmp;

        return mesh;
    }

    public static Mesh CreateMeshOfType(GraphicsComponent type)
    {
        Mesh mesh = new Mesh();

        if (type == TextureOperations.GraphicsComponent.SmallBanner)
        {
            // The quad is 1 wide and spans y from 0.375 to 1; the triangle indices run clockwise
            // seen from negative z, which Unity treats as the front face.
            Vector3[] vertices = new Vector3[]
            {
                new Vector3(0f, 1f, 0f),
                new Vector3(1f, 1f, 0f),
                new Vector3(1f, 0.375f, 0f),
                new Vector3(0f, 0.375f, 0f)
            };

            Vector2[] uvs = new Vector2[4];

            for (int i = 0; i < uvs.Length; i++)
            {
                // Each UV copies its vertex's x and y, so the quad samples the texture region x
                // 0..1, y 0.375..1.
                uvs[i] = new Vector2(vertices[i].x, vertices[i].y);
            }

            mesh.vertices = vertices;
            mesh.uv = uvs;
            // The secondary UV channel gets the same coordinates as the first.
            mesh.uv2 = uvs;

            mesh.triangles = new int[]
            {
                0, 1, 2,
                2, 3, 0
            };
        }

        return mesh;
    }

    public void DebugMeshVerticles(Mesh debugMesh)
    {
        Debug.Log("Mesh: " + debugMesh.name + " verticles:");

        for (int i = 0; i < debugMesh.vertices.Length; i++)
        {
            Debug.Log(debugMesh.vertices[i].ToString());
        }

        Debug.Log(" --- --- --- ");
    }

    public void DebugMeshTriangles(Mesh debugMesh)
    {
        Debug.Log("Mesh: " + debugMesh.name + " triangles:");

        for (int i = 0; i < debugMesh.triangles.Length; i++)
        {
            Debug.Log(debugMesh.triangles[i].ToString());
        }

        Debug.Log(" --- --- --- ");
    }

    public void DebugMeshUv(Mesh debugMesh)
    {
        Debug.Log("UVUVUVUVUVUUVUV");
        Debug.Log("uv:");

        foreach (Vector2 uv in debugMesh.uv)
        {
            Debug.Log(uv.ToString());
        }

        Debug.Log("uv1:");
        
        foreach (Vector2 uv1 in debugMesh.uv2)
        {
            Debug.Log(uv1.ToString());
        }

        Debug.Log("uv2:");

        foreach (Vector2 uv2 in debugMesh.uv2)
        {
            Debug.Log(uv2.ToString());
        }
    }
}
