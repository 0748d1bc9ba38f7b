// Stand-in for Unity's GameObject: components, activation with the Awake/OnEnable/OnDisable life cycle, tags,
// layers, messages and the name searches.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

    public sealed partial class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        internal bool m_active = true;
        internal string sceneName;
        internal bool dontDestroyOnLoad;
        Transform m_transform;
        string m_tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            m_name = name ?? "";
            m_transform = new Transform();
            m_transform.m_gameObject = this;
            this.components.Add(m_transform);
            Register();
            foreach (var t in components) AddComponent(t);
        }

        internal void InitClone(GameObject src)
        {
            components = new List<Component>();
            m_name = src.m_name;
            m_active = src.m_active;
            m_tag = src.m_tag;
            layer = src.layer;
            NewId();
        }

        internal void BindTransform() { m_transform = (Transform)components[0]; }

        internal void Register()
        {
            if (m_transform == null) m_transform = (Transform)components[0];
            sceneName = EngineLoop.activeSceneName;
            all.Add(this);
        }

        public Transform transform => m_transform;
        public GameObject gameObject => this;
        /// <summary>
        /// Any integer is kept as the layer here, while Unity accepts only 0 to 31 and logs an
        /// error for other values.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag here, unlike Unity, which throws when a tag that is not
        /// defined in the tag manager is set.
        /// </summary>
        public string tag { get { return m_tag; } set { m_tag = value; } }
        public bool CompareTag(string t) => m_tag == t;
        public bool activeSelf => m_active;
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_transform; t != null; t = t.m_parent)
                    if (!t.gameObject.m_active) return false;
                return !destroyed;
            }
        }
        public bool isStatic { get; set; }

        public void SetActive(bool value)
        {
            if (m_active == value || destroyed) return;
            var before = new List<GameObject>();
            CollectHierarchy(before);
            var was = new Dictionary<GameObject, bool>();
            foreach (var g in before) was[g] = g.activeInHierarchy;
            m_active = value;
            foreach (var g in before)
            {
                bool now = g.activeInHierarchy;
                if (now == was[g] || (now && deferred != null)) continue;
                if (now) g.AwakeAndEnableComponents();
                else g.DisableComponents();
            }
        }

        internal void CollectHierarchy(List<GameObject> into)
        {
            into.Add(this);
            foreach (var c in m_transform.children.ToArray()) c.gameObject.CollectHierarchy(into);
        }

        internal void AwakeAndEnableComponents()
        {
            foreach (var c in components.ToArray())
            {
                if (c.destroyed || !activeInHierarchy) continue;
                c.ActivateComponent();
            }
        }
        internal void DisableComponents()
        {
            foreach (var c in components.ToArray())
                if (!c.destroyed) c.DeactivateComponent();
        }

        // A registered prefab lies outside every scene: no frame, search or scene unload reaches it, and it
        // keeps the active state it was built with (build it inactive so no script wakes in it).
        internal bool isAsset;
        internal void MakeAsset()
        {
            var l = new List<GameObject>();
            CollectHierarchy(l);
            foreach (var g in l)
            {
                g.isAsset = true;
                all.Remove(g);
                foreach (var c in g.components) if (c is MonoBehaviour mb) MonoBehaviour.live.Remove(mb);
            }
            m_active = true;
        }

        // While a scene is built every object is made first; then each wakes in creation order, as a
        // loaded scene does, so an Awake finds every object of its scene.
        static List<GameObject> deferred;
        internal static bool deferring => deferred != null;
        internal static void BeginDeferredActivation() { deferred = new List<GameObject>(all); }
        internal static void EndDeferredActivation()
        {
            var made = all.FindAll(g => !deferred.Contains(g));
            deferred = null;
            foreach (var g in made) if (!g.destroyed && g.activeInHierarchy) g.AwakeAndEnableComponents();
        }

        internal void MarkDontDestroy()
        {
            var l = new List<GameObject>();
            CollectHierarchy(l);
            foreach (var g in l) g.dontDestroyOnLoad = true;
        }

        // ---- components ----
        public Component AddComponent(Type type)
        {
            if (destroyed) return null;
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && GetComponent(req) == null && req != type) AddComponent(req);
            if (typeof(Transform).IsAssignableFrom(type)) return ReplaceTransform(type);
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = this;
            components.Add(c);
            if (activeInHierarchy && deferred == null) c.ActivateComponent();
            return c;
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        // A RectTransform takes the place of the plain Transform, keeping its place in the hierarchy.
        Transform ReplaceTransform(Type type)
        {
            if (type.IsInstanceOfType(m_transform)) return m_transform;
            var t = (Transform)Activator.CreateInstance(type, true);
            foreach (var f in InstanceFields(typeof(Transform)))
                if (f.DeclaringType != typeof(Object)) f.SetValue(t, f.GetValue(m_transform));
            t.children = new List<Transform>(m_transform.children);
            foreach (var c in t.children) c.m_parent = t;
            if (t.m_parent != null) t.m_parent.children[t.m_parent.children.IndexOf(m_transform)] = t;
            m_transform.destroyed = true;
            components[0] = t;
            m_transform = t;
            return t;
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>()
        {
            foreach (var c in components) if (!c.destroyed && c is T t) return t;
            return default(T);
        }
        public Component GetComponent(string type)
        {
            foreach (var c in components) if (!c.destroyed && c.GetType().Name == type) return c;
            return null;
        }
        public Component[] GetComponents(Type type)
        {
            var r = new List<Component>();
            foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) r.Add(c);
            return r.ToArray();
        }
        public T[] GetComponents<T>()
        {
            var r = new List<T>();
            foreach (var c in components) if (!c.destroyed && c is T t) r.Add(t);
            return r.ToArray();
        }
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var l = GetComponentsInChildren<T>(includeInactive);
            return l.Length > 0 ? l[0] : default(T);
        }
        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            var l = GetComponentsInChildren(type, includeInactive);
            return l.Length > 0 ? l[0] : null;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var r = new List<T>();
            CollectInChildren(r, includeInactive);
            return r.ToArray();
        }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); CollectInChildren(results, includeInactive); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var r = new List<Component>();
            foreach (var c in GetComponentsInChildren<Component>(includeInactive)) if (type.IsInstanceOfType(c)) r.Add(c);
            return r.ToArray();
        }
        void CollectInChildren<T>(List<T> r, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (var c in components) if (!c.destroyed && c is T t) r.Add(t);
            foreach (var ch in m_transform.children.ToArray()) ch.gameObject.CollectInChildren(r, includeInactive);
        }
        public T GetComponentInParent<T>()
        {
            for (Transform t = m_transform; t != null; t = t.m_parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var r = new List<T>();
            for (Transform t = m_transform; t != null; t = t.m_parent)
                if (includeInactive || t.gameObject.activeInHierarchy) r.AddRange(t.gameObject.GetComponents<T>());
            return r.ToArray();
        }

        // ---- messages ----
        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool found = false;
            foreach (var c in components.ToArray())
                if (!c.destroyed && c is MonoBehaviour) found |= value == null ? Messages.Send(c, methodName) : Messages.Send(c, methodName, value);
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        /// <summary>
        /// The options argument is ignored, so a broadcast that no object receives logs nothing
        /// here, unlike Unity, which logs an error under RequireReceiver.
        /// </summary>
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            var l = new List<GameObject>();
            CollectHierarchy(l);
            foreach (var g in l) if (g.activeInHierarchy) g.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
        }
        /// <summary>
        /// The options argument is ignored here too, so no receiver on the way up gives no error,
        /// unlike Unity under RequireReceiver.
        /// </summary>
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            for (Transform t = m_transform; t != null; t = t.m_parent) t.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
        }

        // ---- searches ----
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.Contains("/"))
            {
                string[] parts = name.TrimStart('/').Split('/');
                foreach (var g in all.ToArray())
                {
                    if (g.destroyed || g.m_transform.m_parent != null || g.m_name != parts[0] || !g.activeInHierarchy) continue;
                    Transform t = parts.Length == 1 ? g.m_transform : g.m_transform.Find(string.Join("/", parts, 1, parts.Length - 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            foreach (var g in all.ToArray()) if (!g.destroyed && g.m_name == name && g.activeInHierarchy) return g;
            return null;
        }
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        /// <summary>
        /// A tag that is not defined simply finds nothing here, while Unity throws for it.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (var g in all.ToArray()) if (!g.destroyed && g.m_tag == tag && g.activeInHierarchy) return g;
            return null;
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var r = new List<GameObject>();
            foreach (var g in all.ToArray()) if (!g.destroyed && g.m_tag == tag && g.activeInHierarchy) r.Add(g);
            return r.ToArray();
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            bool wasActive = activeInHierarchy;
            foreach (var ch in m_transform.children.ToArray()) ch.gameObject.DestroyNow();
            foreach (var c in components.ToArray())
            {
                if (wasActive) c.DeactivateComponent();
                c.DestroyComponent(wasActive);
            }
            if (m_transform.m_parent != null) m_transform.m_parent.children.Remove(m_transform);
            destroyed = true;
            all.Remove(this);
        }
    }
}
