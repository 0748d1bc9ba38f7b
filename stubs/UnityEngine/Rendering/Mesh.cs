// Stand-in for Unity's Mesh: vertex data, submesh triangles, bounds and normals kept and computed as Unity
// does (array getters and setters copy). Nothing is uploaded or drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] m_vertices = new Vector3[0], m_normals = new Vector3[0];
        Vector2[] m_uv = new Vector2[0], m_uv2 = new Vector2[0];
        Color[] m_colors = new Color[0];
        List<int[]> subMeshes = new List<int[]> { new int[0] };
        Bounds m_bounds;

        internal Component owner;

        public Mesh() { m_name = ""; }

        internal override void AfterClone(Object original) { owner = null; }

        /// <summary>
        /// This is fixed at true in this stub. In Unity, a mesh imported without read/write access
        /// reports false.
        /// </summary>
        public bool isReadable => true;
        public int vertexCount => m_vertices.Length;
        public Bounds bounds => m_bounds;

        public Vector3[] vertices
        {
            get { return (Vector3[])m_vertices.Clone(); }
            set
            {
                m_vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone();
                RecalculateBounds();
            }
        }
        /// <summary>
        /// Unlike Unity, normals have no setter here, so RecalculateNormals is the only way to fill
        /// them.
        /// </summary>
        public Vector3[] normals => (Vector3[])m_normals.Clone();
        public Vector2[] uv { get { return (Vector2[])m_uv.Clone(); } set { m_uv = Checked(value, m_uv, "uv"); } }
        public Vector2[] uv2 { get { return (Vector2[])m_uv2.Clone(); } set { m_uv2 = Checked(value, m_uv2, "uv2"); } }
        public Color[] colors { get { return (Color[])m_colors.Clone(); } set { m_colors = Checked(value, m_colors, "colors"); } }

        // Unity refuses a per-vertex array whose length is not the vertex count (an empty one clears it).
        T[] Checked<T>(T[] value, T[] old, string what)
        {
            if (value == null || value.Length == 0) return new T[0];
            if (value.Length != m_vertices.Length)
            {
                Debug.LogError("Mesh." + what + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
                return old;
            }
            return (T[])value.Clone();
        }

        public int subMeshCount
        {
            get { return subMeshes.Count; }
            set
            {
                if (value < 0) return;
                var l = new List<int[]>(subMeshes);
                while (l.Count < value) l.Add(new int[0]);
                if (l.Count > value) l.RemoveRange(value, l.Count - value);
                subMeshes = l;
            }
        }

        public int[] triangles
        {
            get
            {
                var all = new List<int>();
                foreach (var s in subMeshes) all.AddRange(s);
                return all.ToArray();
            }
            set
            {
                if (!IndicesValid(value)) return;
                subMeshes = new List<int[]> { (int[])value.Clone() };
            }
        }

        public int[] GetTriangles(int submesh)
        {
            if (submesh < 0 || submesh >= subMeshes.Count)
            {
                Debug.LogError("Failed getting triangles. Submesh index is out of bounds.");
                return new int[0];
            }
            return (int[])subMeshes[submesh].Clone();
        }

        bool IndicesValid(int[] t)
        {
            if (t == null) return false;
            foreach (int i in t)
                if (i < 0 || i >= m_vertices.Length)
                {
                    Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
                    return false;
                }
            if (t.Length % 3 != 0)
            {
                Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3.");
                return false;
            }
            return true;
        }

        public void Clear()
        {
            m_vertices = new Vector3[0]; m_normals = new Vector3[0];
            m_uv = new Vector2[0]; m_uv2 = new Vector2[0]; m_colors = new Color[0];
            subMeshes = new List<int[]> { new int[0] };
            m_bounds = default(Bounds);
        }

        /// <summary>
        /// Unity exposes RecalculateBounds publicly. Here it is private and runs only from the
        /// vertices setter, so bounds change only when vertices are assigned or Clear resets them.
        /// </summary>
        void RecalculateBounds()
        {
            if (m_vertices.Length == 0) { m_bounds = default(Bounds); return; }
            var b = new Bounds(m_vertices[0], Vector3.zero);
            foreach (var v in m_vertices) b.Encapsulate(v);
            m_bounds = b;
        }

        // Each vertex normal is the normalised sum of the face normals around it (area weighted).
        public void RecalculateNormals()
        {
            var n = new Vector3[m_vertices.Length];
            foreach (var tris in subMeshes)
                for (int i = 0; i + 2 < tris.Length; i += 3)
                {
                    Vector3 a = m_vertices[tris[i]], b = m_vertices[tris[i + 1]], c = m_vertices[tris[i + 2]];
                    Vector3 f = Vector3.Cross(b - a, c - a);
                    n[tris[i]] += f; n[tris[i + 1]] += f; n[tris[i + 2]] += f;
                }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_normals = n;
        }
    }
}
