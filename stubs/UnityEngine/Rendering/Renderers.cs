// Stand-in for Unity's Renderer, MeshRenderer, SkinnedMeshRenderer, SpriteRenderer, MeshFilter and TextMesh:
// materials (a renderer's own copy on first .material read), property blocks, world bounds and visibility.
// Nothing is drawn; each frame a renderer that has something to draw is tested against the cameras'
// frustums and its scripts get OnBecameVisible / OnBecameInvisible when that changes, as Unity sends them.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] m_materials = new Material[0];
        Dictionary<string, object> block;
        bool visible;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        // Static batching happens when Unity builds a scene; nothing is batched here.
        public bool isPartOfStaticBatch => false;

        public Material sharedMaterial
        {
            get { return m_materials.Length > 0 ? m_materials[0] : null; }
            set
            {
                var arr = m_materials.Length > 0 ? (Material[])m_materials.Clone() : new Material[1];
                arr[0] = value;
                m_materials = arr;
            }
        }
        public Material[] sharedMaterials
        {
            get { return (Material[])m_materials.Clone(); }
            set { m_materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        public Material material
        {
            get { return m_materials.Length > 0 ? Instance(0) : null; }
            set { sharedMaterial = value; }
        }
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_materials.Length; i++) Instance(i);
                return (Material[])m_materials.Clone();
            }
        }

        // A material this renderer did not make is copied once and the copy used from then on.
        Material Instance(int i)
        {
            Material m = m_materials[i];
            if (m == null || ReferenceEquals(m.owner, this)) return m;
            var copy = new Material(m) { name = m.name + " (Instance)" };
            copy.owner = this;
            var arr = (Material[])m_materials.Clone();
            arr[i] = copy;
            m_materials = arr;
            return copy;
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.values = block == null ? new Dictionary<string, object>() : new Dictionary<string, object>(block);
        }
        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            block = properties == null ? null : new Dictionary<string, object>(properties.values);
        }

        // The local box of what this renderer draws; false when it has nothing to draw.
        internal virtual bool LocalBounds(out Bounds b) { b = default(Bounds); return false; }

        public Bounds bounds
        {
            get
            {
                if (!LocalBounds(out Bounds local)) return new Bounds(transform.position, Vector3.zero);
                var corners = Corners(local);
                var b = new Bounds(corners[0], Vector3.zero);
                foreach (var c in corners) b.Encapsulate(c);
                return b;
            }
        }

        Vector3[] Corners(Bounds local)
        {
            var r = new Vector3[8];
            Vector3 mn = local.min, mx = local.max;
            Matrix4x4 m = transform.localToWorldMatrix;
            for (int i = 0; i < 8; i++)
                r[i] = m.MultiplyPoint3x4(new Vector3((i & 1) == 0 ? mn.x : mx.x, (i & 2) == 0 ? mn.y : mx.y, (i & 4) == 0 ? mn.z : mx.z));
            return r;
        }

        internal override void EngineFrame()
        {
            bool now = false;
            if (enabled && LocalBounds(out Bounds local))
            {
                var corners = Corners(local);
                foreach (var cam in Camera.Rendering())
                    if (cam.Sees(corners, gameObject.layer)) { now = true; break; }
            }
            if (now == visible) return;
            visible = now;
            string message = now ? "OnBecameVisible" : "OnBecameInvisible";
            foreach (var script in gameObject.GetComponents<MonoBehaviour>()) Messages.Send(script, message);
        }

        // A renderer whose object goes inactive leaves the scene; it is unseen again when it comes back.
        internal override void DeactivateComponent() { visible = false; }
    }

    public class MeshRenderer : Renderer
    {
        internal override bool LocalBounds(out Bounds b)
        {
            var mf = GetComponent<MeshFilter>();
            Mesh m = mf != null ? mf.sharedMesh : null;
            b = m != null ? m.bounds : default(Bounds);
            return m != null;
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }

        internal override bool LocalBounds(out Bounds b)
        {
            b = sharedMesh != null ? sharedMesh.bounds : default(Bounds);
            return sharedMesh != null;
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        static Material spritesDefault;

        // A new sprite renderer draws with Unity's shared Sprites-Default material (white _Color tint).
        public SpriteRenderer()
        {
            if (spritesDefault == null)
            {
                spritesDefault = new Material(Shader.Find("Sprites/Default")) { name = "Sprites-Default" };
                spritesDefault.color = Color.white;
                spritesDefault.mainTexture = null;
            }
            sharedMaterial = spritesDefault;
        }

        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;

        internal override bool LocalBounds(out Bounds b)
        {
            b = sprite != null ? sprite.bounds : default(Bounds);
            return sprite != null;
        }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }

        // Unity gives the filter its own copy of a shared mesh on first read, or a new mesh if it has none.
        public Mesh mesh
        {
            get
            {
                Mesh m = sharedMesh;
                if (m != null && ReferenceEquals(m.owner, this)) return m;
                Mesh copy = m != null ? Instantiate(m) : new Mesh();
                if (m != null) copy.name = m.name + " Instance";
                copy.owner = this;
                sharedMesh = copy;
                return copy;
            }
            set { sharedMesh = value; }
        }
    }

    [RequireComponent(typeof(MeshRenderer))]
    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }
}
