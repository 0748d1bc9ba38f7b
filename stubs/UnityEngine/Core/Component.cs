// Stand-in for Unity's Component, Behaviour and MonoBehaviour: the life cycle (Awake, OnEnable, Start, Update,
// LateUpdate, OnGUI, OnDisable, OnDestroy), coroutines, Invoke and messages, driven by EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public partial class Component : Object
    {
        internal GameObject m_gameObject;
        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject == null ? null : m_gameObject.transform;
        public override string name { get { return m_gameObject == null ? m_name : m_gameObject.name; } set { if (m_gameObject != null) m_gameObject.name = value; } }
        public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }
        public bool CompareTag(string t) => m_gameObject.CompareTag(t);

        public Component GetComponent(Type type) => m_gameObject.GetComponent(type);
        public T GetComponent<T>() => m_gameObject.GetComponent<T>();
        public Component GetComponent(string type) => m_gameObject.GetComponent(type);
        public Component[] GetComponents(Type type) => m_gameObject.GetComponents(type);
        public T[] GetComponents<T>() => m_gameObject.GetComponents<T>();
        public void GetComponents<T>(List<T> results) => m_gameObject.GetComponents(results);
        public T GetComponentInChildren<T>() => m_gameObject.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => m_gameObject.GetComponentInChildren<T>(includeInactive);
        public Component GetComponentInChildren(Type t) => m_gameObject.GetComponentInChildren(t);
        public T[] GetComponentsInChildren<T>() => m_gameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_gameObject.GetComponentsInChildren<T>(includeInactive);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) => m_gameObject.GetComponentsInChildren(includeInactive, results);
        public Component[] GetComponentsInChildren(Type t, bool includeInactive = false) => m_gameObject.GetComponentsInChildren(t, includeInactive);
        public T GetComponentInParent<T>() => m_gameObject.GetComponentInParent<T>();
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => m_gameObject.GetComponentsInParent<T>(includeInactive);

        public void SendMessage(string methodName) => m_gameObject.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => m_gameObject.SendMessage(methodName, value);
        public void SendMessage(string methodName, SendMessageOptions o) => m_gameObject.SendMessage(methodName, o);
        public void SendMessage(string methodName, object value, SendMessageOptions o) => m_gameObject.SendMessage(methodName, value, o);
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions o = SendMessageOptions.RequireReceiver) => m_gameObject.BroadcastMessage(methodName, value, o);
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions o = SendMessageOptions.RequireReceiver) => m_gameObject.SendMessageUpwards(methodName, value, o);

        // Engine hooks: a built-in component overrides these.
        internal virtual void EngineFrame() { }
        internal virtual void ActivateComponent() { }
        internal virtual void DeactivateComponent() { }
        internal virtual void DestroyComponent(bool wasActive) { destroyed = true; }
        internal virtual bool IsEnabledForFrame => m_gameObject != null && m_gameObject.activeInHierarchy;

        internal override void DestroyNow()
        {
            if (destroyed) return;
            // Destroying the Transform destroys its whole game object here, unlike Unity, which
            // refuses to destroy a Transform, logs an error and leaves the object in place.
            if (this is Transform) { m_gameObject.DestroyNow(); return; }
            bool wasActive = m_gameObject != null && m_gameObject.activeInHierarchy;
            if (wasActive) DeactivateComponent();
            DestroyComponent(wasActive);
            destroyed = true;
            m_gameObject?.components.Remove(this);
        }
    }

    public partial class Behaviour : Component
    {
        internal bool m_enabled = true;
        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (destroyed || m_gameObject == null || !m_gameObject.activeInHierarchy) return;
                if (value) ActivateComponent(); else DeactivateComponent();
            }
        }
        public bool isActiveAndEnabled => m_enabled && m_gameObject != null && m_gameObject.activeInHierarchy;
        internal override bool IsEnabledForFrame => isActiveAndEnabled;
    }

    public partial class MonoBehaviour : Behaviour
    {
        internal static readonly List<MonoBehaviour> live = new List<MonoBehaviour>();
        internal bool awoken, started, enableReported;
        public bool useGUILayout { get; set; } = true;

        internal override void ActivateComponent()
        {
            if (!awoken)
            {
                awoken = true;
                live.Add(this);
                Messages.Call(this, "Awake");
                if (destroyed || !m_gameObject.activeInHierarchy) return;
            }
            if (m_enabled && !enableReported)
            {
                enableReported = true;
                Messages.Call(this, "OnEnable");
            }
        }
        internal override void DeactivateComponent()
        {
            if (enableReported)
            {
                enableReported = false;
                Messages.Call(this, "OnDisable");
            }
            if (!m_gameObject.activeInHierarchy || destroyed) EngineLoop.StopCoroutines(this, null);
        }
        internal override void DestroyComponent(bool wasActive)
        {
            if (awoken) Messages.Call(this, "OnDestroy");
            destroyed = true;
            EngineLoop.StopCoroutines(this, null);
            EngineLoop.CancelInvokes(this, null);
            live.Remove(this);
        }

        internal override void AfterClone(Object original) { awoken = started = enableReported = false; }

        public static void print(object message) => Debug.Log(message);

        // ---- coroutines ----
        public Coroutine StartCoroutine(IEnumerator routine) => StartCoroutineNamed(routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Messages.Find(GetType(), methodName, value == null ? 0 : 1) ?? Messages.Find(GetType(), methodName, 1);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var args = m.GetParameters().Length == 1 ? new[] { value } : new object[0];
            return StartCoroutineNamed((IEnumerator)m.Invoke(this, args), methodName);
        }
        public Coroutine StartCoroutine_Auto(IEnumerator routine) => StartCoroutine(routine);
        Coroutine StartCoroutineNamed(IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (m_gameObject == null || !m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine, methodName);
            EngineLoop.Start(c);
            return c;
        }
        public void StopCoroutine(string methodName) => EngineLoop.StopCoroutines(this, c => c.methodName == methodName);
        public void StopCoroutine(IEnumerator routine) => EngineLoop.StopCoroutines(this, c => c.root == routine);
        public void StopCoroutine(Coroutine routine) => EngineLoop.StopCoroutines(this, c => c == routine);
        public void StopAllCoroutines() => EngineLoop.StopCoroutines(this, null);

        // ---- Invoke ----
        public void Invoke(string methodName, float time) => EngineLoop.AddInvoke(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => EngineLoop.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => EngineLoop.CancelInvokes(this, null);
        public void CancelInvoke(string methodName) => EngineLoop.CancelInvokes(this, methodName);
        public bool IsInvoking() => EngineLoop.IsInvoking(this, null);
        public bool IsInvoking(string methodName) => EngineLoop.IsInvoking(this, methodName);
    }

    // Calls a script method by name, as Unity sends its messages (any visibility, inherited too).
    internal static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo Find(Type t, string name, int argc)
        {
            var key = (t, name, argc);
            if (cache.TryGetValue(key, out var m)) return m;
            m = null;
            for (Type x = t; x != null && m == null && x != typeof(object); x = x.BaseType)
                foreach (var mi in x.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length == argc && !mi.ContainsGenericParameters) { m = mi; break; }
            cache[key] = m;
            return m;
        }

        // Calls one life-cycle method; a thrown exception is logged as Unity does, and the frame goes on.
        internal static object Call(Object target, string name, params object[] args)
        {
            var m = Find(target.GetType(), name, args.Length);
            if (m == null) return null;
            try
            {
                object r = m.Invoke(m.IsStatic ? null : target, args);
                if (r is IEnumerator e && target is MonoBehaviour mb && !mb.destroyed && mb.gameObject.activeInHierarchy)
                    EngineLoop.Start(new Coroutine(mb, e, name));
                return r;
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); return null; }
        }

        internal static bool Has(Object target, string name, int argc = 0) => Find(target.GetType(), name, argc) != null;

        // SendMessage: a method with the argument, or one with none.
        internal static bool Send(Object target, string name, params object[] args)
        {
            if (Find(target.GetType(), name, args.Length) != null) { Call(target, name, args); return true; }
            if (args.Length > 0 && Find(target.GetType(), name, 0) != null) { Call(target, name); return true; }
            return false;
        }
    }
}
