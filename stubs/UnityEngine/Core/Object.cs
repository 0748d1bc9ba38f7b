// Stand-in for Unity's Object: identity, names, destruction (a destroyed object equals null), Instantiate with
// reference remapping inside the clone, and the searches over live objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

    public partial class Object
    {
        static int nextId = 1;
        int m_id = nextId++;
        internal string m_name = "";
        internal bool destroyed;
        public HideFlags hideFlags { get; set; }

        public virtual string name { get { return m_name; } set { m_name = value ?? ""; } }
        public int GetInstanceID() => m_id;
        internal void NewId() { m_id = nextId++; }
        public override int GetHashCode() => m_id;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object x, Object y)
        {
            bool ax = Alive(x), ay = Alive(y);
            if (!ax || !ay) return ax == ay;
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object o) => Alive(o);

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (!Alive(obj)) return;
            if (t > 0) { EngineLoop.After(t, () => Destroy(obj, 0f)); return; }
            EngineLoop.QueueDestroy(obj);
        }
        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
        /// <summary>
        /// allowDestroyingAssets is ignored here, while Unity refuses to destroy an asset unless it
        /// is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (!Alive(obj)) return;
            obj.DestroyNow();
        }
        internal virtual void DestroyNow() { destroyed = true; }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            go.transform.root.gameObject.MarkDontDestroy();
        }

        // ---- searches over live objects (active GameObjects only) ----
        public static Object FindObjectOfType(Type type)
        {
            foreach (var o in FindAll(type, false)) return o;
            return null;
        }
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object[] FindObjectsOfType(Type type) => FindAll(type, false).ToArray();
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var l = FindAll(typeof(T), false);
            var r = new T[l.Count];
            for (int i = 0; i < r.Length; i++) r[i] = (T)l[i];
            return r;
        }
        public static Object[] FindObjectsOfTypeAll(Type type) => FindAll(type, true).ToArray();
        internal static List<Object> FindAll(Type type, bool includeInactive)
        {
            var r = new List<Object>();
            foreach (var go in GameObject.all.ToArray())
            {
                if (go.destroyed || (!includeInactive && !go.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(go)) { r.Add(go); continue; }
                foreach (var c in go.components)
                    if (!c.destroyed && type.IsInstanceOfType(c)) r.Add(c);
            }
            foreach (var o in ScriptableObjects())
                if (type.IsInstanceOfType(o)) r.Add(o);
            return r;
        }
        internal static readonly List<WeakReference<Object>> looseObjects = new List<WeakReference<Object>>();
        static IEnumerable<Object> ScriptableObjects()
        {
            foreach (var w in looseObjects.ToArray())
                if (w.TryGetTarget(out var o) && Alive(o)) yield return o;
        }

        // ---- Instantiate ----
        public static Object Instantiate(Object original) => Clone(original, null, false, null, null);
        public static Object Instantiate(Object original, Transform parent) => Clone(original, parent, false, null, null);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Clone(original, parent, instantiateInWorldSpace, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, null, true, position, rotation);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Clone(original, parent, true, position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Clone(original, parent, worldPositionStays, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Clone(original, parent, true, position, rotation);

        static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = (Object)original.MemberwiseClone();
                copy.m_id = nextId++;
                copy.m_name = original.m_name + "(Clone)";
                copy.AfterClone(original);
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var gos = new List<GameObject>();
            CollectClones(srcGo, map, gos);
            foreach (var pair in new List<KeyValuePair<object, object>>(map))
                if (pair.Key is Component sc) CopyFields(sc, (Component)pair.Value, map);
            GameObject root = (GameObject)map[srcGo];
            root.m_name = srcGo.m_name + "(Clone)";
            Transform rt = root.transform;
            rt.m_parent = null;
            if (parent != null) rt.SetParent(parent, worldStays && !pos.HasValue ? true : false);
            if (pos.HasValue) { rt.position = pos.Value; rt.rotation = rot.Value; }
            foreach (var go in gos) go.Register();
            if (!GameObject.deferring)
                foreach (var go in gos) if (go.activeInHierarchy) go.AwakeAndEnableComponents();
            if (original is GameObject) return root;
            return (Object)map[original];
        }

        static void CollectClones(GameObject src, Dictionary<object, object> map, List<GameObject> gos)
        {
            var go = (GameObject)RuntimeHelpers.GetUninitializedObject(typeof(GameObject));
            go.InitClone(src);
            map[src] = go;
            gos.Add(go);
            foreach (var c in src.components)
            {
                if (c.destroyed) continue;
                var cc = (Component)RuntimeHelpers.GetUninitializedObject(c.GetType());
                map[c] = cc;
                go.components.Add(cc);
            }
            go.BindTransform();
            foreach (Transform child in src.transform.children) CollectClones(child.gameObject, map, gos);
        }

        static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();
        internal static List<FieldInfo> InstanceFields(Type t)
        {
            if (fieldCache.TryGetValue(t, out var l)) return l;
            l = new List<FieldInfo>();
            for (Type x = t; x != null && x != typeof(object); x = x.BaseType)
                l.AddRange(x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
            fieldCache[t] = l;
            return l;
        }

        /// <summary>
        /// Every instance field is copied here, private and non-serialized ones too, and a
        /// Dictionary or other unhandled reference is shared with the original. Unity copies only
        /// serialized fields, so the others start from their initializers in the clone.
        /// </summary>
        static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
        {
            foreach (var f in InstanceFields(src.GetType()))
            {
                if (f.DeclaringType == typeof(Object)) continue;
                f.SetValue(dst, Remap(f.GetValue(src), map));
            }
            dst.m_id = nextId++;
            dst.m_name = src.m_name;
            dst.AfterClone(src);
        }

        static object Remap(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (map.TryGetValue(v, out var m)) return m;
            if (v is Delegate d)
                return d.Target != null && map.TryGetValue(d.Target, out var target) && d.GetInvocationList().Length == 1 ? Delegate.CreateDelegate(d.GetType(), target, d.Method) : d;
            if (v is Object || v is string || v.GetType().IsValueType) return v;
            if (v is Array arr)
            {
                Type et = arr.GetType().GetElementType();
                if (et.IsValueType || et == typeof(string)) return arr.Clone();
                var copy = Array.CreateInstance(et, arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(Remap(arr.GetValue(i), map), i);
                map[v] = copy;
                return copy;
            }
            Type t = v.GetType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                map[v] = list;
                foreach (var e in (IList)v) list.Add(Remap(e, map));
                return list;
            }
            if (t.IsSerializable && !(v is IEnumerable) && t.Assembly != typeof(object).Assembly)
            {
                // Unity copies serializable plain classes by value.
                var copy = RuntimeHelpers.GetUninitializedObject(t);
                map[v] = copy;
                foreach (var f in InstanceFields(t)) f.SetValue(copy, Remap(f.GetValue(v), map));
                return copy;
            }
            return v;
        }

        internal virtual void AfterClone(Object original) { }
    }

    public abstract class ScriptableObject : Object
    {
        protected ScriptableObject() { looseObjects.Add(new WeakReference<Object>(this)); }
        public static ScriptableObject CreateInstance(Type t)
        {
            var o = (ScriptableObject)Activator.CreateInstance(t, true);
            o.m_name = "";
            Messages.Send(o, "Awake");
            Messages.Send(o, "OnEnable");
            return o;
        }
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
    }
}
