// Stand-in for Unity's Material, Shader and MaterialPropertyBlock: materials hold their shader, named
// properties and keywords as data; nothing is drawn. A material has a property once it is given a value.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> byName = new Dictionary<string, Shader>();

        Shader(string name) { m_name = name; }

        // There are no compiled shaders here: every name finds its one shader object.
        public static Shader Find(string name)
        {
            if (name == null) return null;
            if (!byName.TryGetValue(name, out var s)) byName[name] = s = new Shader(name);
            return s;
        }
    }

    public class Material : Object
    {
        Dictionary<string, object> props = new Dictionary<string, object>();
        HashSet<string> keywords = new HashSet<string>();
        internal Renderer owner;

        public Material(Shader shader) { this.shader = shader; m_name = ""; }
        public Material(Material source)
        {
            shader = source.shader;
            m_name = source.name;
            props = new Dictionary<string, object>(source.props);
            keywords = new HashSet<string>(source.keywords);
            mainTextureOffset = source.mainTextureOffset;
        }

        internal override void AfterClone(Object original)
        {
            props = new Dictionary<string, object>(props);
            keywords = new HashSet<string>(keywords);
            owner = null;
        }

        public Shader shader { get; set; }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return Get<Texture>("_MainTex"); } set { props["_MainTex"] = value; } }
        /// <summary>
        /// Unity keeps this offset in the _MainTex_ST property. In this stub it is a separate
        /// value, so HasProperty and the property dictionary never see it.
        /// </summary>
        public Vector2 mainTextureOffset { get; set; }

        T Get<T>(string name) => props.TryGetValue(name, out var v) && v is T t ? t : default(T);

        public bool HasProperty(string name) => props.ContainsKey(name);
        public void SetColor(string name, Color value) { props[name] = value; }
        public Color GetColor(string name) => Get<Color>(name);
        public void SetFloat(string name, float value) { props[name] = value; }
        public float GetFloat(string name) => Get<float>(name);
        public void SetVector(string name, Vector4 value) { props[name] = value; }

        public void EnableKeyword(string keyword) { keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { keywords.Remove(keyword); }
        public bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);
    }

    public sealed class MaterialPropertyBlock
    {
        internal Dictionary<string, object> values = new Dictionary<string, object>();

        public void SetColor(string name, Color value) { values[name] = value; }
        public Color GetColor(string name) => values.TryGetValue(name, out var v) && v is Color c ? c : default(Color);
    }
}
