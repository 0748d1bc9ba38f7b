// Stand-in for Unity's player loop: one call to Frame() runs one fixed 1/60 s frame (input, scene loads,
// Start, physics messages, built-in components, Update, coroutines and Invokes, LateUpdate, OnGUI, end of frame,
// deferred destruction). The player (player/) drives it.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>
    /// Here a coroutine that yields this resumes in the next frame's pass after Update, unlike
    /// Unity, which resumes it right after the next physics step.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float until;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < until;
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> pred;
        public WaitUntil(Func<bool> predicate) { pred = predicate; }
        public override bool keepWaiting => !pred();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> pred;
        public WaitWhile(Func<bool> predicate) { pred = predicate; }
        public override bool keepWaiting => pred();
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_done;
        internal float m_progress;
        internal Action onDone;
        public bool isDone => m_done;
        public float progress => m_done ? 1f : m_progress;
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        public event Action<AsyncOperation> completed;
        internal void Finish()
        {
            if (m_done) return;
            m_done = true;
            onDone?.Invoke();
            completed?.Invoke(this);
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal readonly string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal object wait;
        internal int waitFrame;
        internal float resumeAt;
        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner; root = routine; this.methodName = methodName;
            stack.Push(routine);
        }
    }

    public static class EngineLoop
    {
        /// <summary>
        /// Time moves by this fixed step every frame here, whereas Unity's deltaTime follows the
        /// real time each frame took.
        /// </summary>
        public const float FrameStep = 1f / 60f;
        internal static string activeSceneName = "";
        public static bool quitRequested { get; internal set; }

        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        class Invocation { public MonoBehaviour owner; public string method; public float at; public float rate; public bool cancelled; }
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<(float at, Action action)> timers = new List<(float, Action)>();
        static readonly List<Object> destroyQueue = new List<Object>();

        // Runs one frame.
        public static void Frame()
        {
            Time.Advance(FrameStep);
            Input.BeginFrame();
            EngineHooks.RunSceneFrame();
            foreach (var mb in MonoBehaviour.live.ToArray())
            {
                if (mb.started || mb.destroyed || !mb.isActiveAndEnabled) continue;
                mb.started = true;
                Messages.Call(mb, "Start");
            }
            EngineHooks.RunPhysicsFrame();
            foreach (var go in GameObject.all.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (var c in go.components.ToArray())
                    if (!c.destroyed && !(c is MonoBehaviour) && c.IsEnabledForFrame) c.EngineFrame();
            }
            CallOnScripts("Update");
            RunTimers();
            ResumeCoroutines(false);
            CallOnScripts("LateUpdate");
            EngineHooks.RunGUIBegin();
            CallOnScripts("OnGUI");
            EngineHooks.RunGUIEnd();
            ResumeCoroutines(true);
            foreach (var o in destroyQueue.ToArray()) o.DestroyNow();
            destroyQueue.Clear();
            Input.EndFrame();
        }

        static void CallOnScripts(string method)
        {
            foreach (var mb in MonoBehaviour.live.ToArray())
                if (mb.started && !mb.destroyed && mb.isActiveAndEnabled) Messages.Call(mb, method);
        }

        // Sends OnApplicationPause / OnApplicationFocus / OnApplicationQuit to every live script.
        public static void SendToAll(string method, params object[] args)
        {
            foreach (var mb in MonoBehaviour.live.ToArray())
                if (!mb.destroyed) Messages.Call(mb, method, args);
        }

        internal static void QueueDestroy(Object o) { if (!destroyQueue.Contains(o)) destroyQueue.Add(o); }
        internal static void After(float seconds, Action a) { timers.Add((Time.time + seconds, a)); }

        static void RunTimers()
        {
            foreach (var t in timers.ToArray())
                if (Time.time >= t.at) { timers.Remove(t); t.action(); }
            foreach (var inv in invokes.ToArray())
            {
                if (inv.cancelled || Time.time < inv.at) continue;
                if (inv.owner.destroyed) { invokes.Remove(inv); continue; }
                if (inv.rate > 0) inv.at += inv.rate; else invokes.Remove(inv);
                if (!Messages.Has(inv.owner, inv.method)) Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
                else Messages.Call(inv.owner, inv.method);
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
        {
            invokes.Add(new Invocation { owner = owner, method = method, at = Time.time + time, rate = rate });
        }
        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            foreach (var inv in invokes.ToArray())
                if (inv.owner == (object)owner && (method == null || inv.method == method)) { inv.cancelled = true; invokes.Remove(inv); }
        }
        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            foreach (var inv in invokes) if (inv.owner == (object)owner && (method == null || inv.method == method)) return true;
            return false;
        }

        // ---- coroutines ----
        internal static void Start(Coroutine c)
        {
            coroutines.Add(c);
            Step(c);
        }
        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (var c in coroutines.ToArray())
                if (c.owner == (object)owner && (which == null || which(c))) { c.done = true; coroutines.Remove(c); }
        }

        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(c); return; }
                if (c.done) return;
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                object y = top.Current;
                if (y is Coroutine inner && inner.done) continue;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { c.stack.Push(nested); continue; }
                c.wait = y;
                c.waitFrame = Time.frameCount;
                if (y is WaitForSeconds w) c.resumeAt = Time.time + w.m_Seconds;
                return;
            }
        }

        // As a new process would: the scripts' static flags, numbers, strings and lazily made objects go back to
        // the values they had when the first run started, and static delegates drop the handlers of destroyed objects.
        static List<(System.Reflection.FieldInfo field, object value)> initialStatics;

        static IEnumerable<System.Reflection.FieldInfo> ScriptStatics()
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (asm == typeof(Object).Assembly || asm.IsDynamic || asm.EntryPoint != null) continue;
                var refs = asm.GetReferencedAssemblies();
                if (!Array.Exists(refs, r => r.Name == typeof(Object).Assembly.GetName().Name) || Array.Exists(refs, r => r.Name == "xunit.core")) continue;
                Type[] types;
                try { types = asm.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { types = Array.FindAll(e.Types, t => t != null); }
                foreach (var t in types)
                {
                    if (t.ContainsGenericParameters || t.IsInterface) continue;
                    foreach (var f in t.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                        if (!f.IsLiteral && !f.IsInitOnly) yield return f;
                }
            }
        }

        static void ReloadStatics()
        {
            if (initialStatics == null)
            {
                // The scripts' assemblies that no code has touched yet (the SDK stand-ins) are loaded first, so
                // their statics are in the snapshot too.
                for (int i = 0; i < 2; i++)
                    foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                        foreach (var r in asm.GetReferencedAssemblies())
                            try { System.Reflection.Assembly.Load(r); } catch (System.IO.IOException) { }
                initialStatics = new List<(System.Reflection.FieldInfo, object)>();
                foreach (var f in ScriptStatics())
                {
                    object value = f.GetValue(null);
                    if (f.FieldType.IsValueType || f.FieldType == typeof(string) || value == null) initialStatics.Add((f, value));
                }
            }
            else foreach (var s in initialStatics) s.field.SetValue(null, s.value);
            foreach (var f in ScriptStatics())
            {
                if (!(f.GetValue(null) is Delegate d)) continue;
                Delegate kept = null;
                foreach (var h in d.GetInvocationList())
                    if (!(h.Target is Object o && o.destroyed)) kept = Delegate.Combine(kept, h);
                f.SetValue(null, kept);
            }
        }

        static void Finish(Coroutine c) { c.done = true; coroutines.Remove(c); }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            object y = c.wait;
            if (y is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (y is WaitForSeconds) return Time.time >= c.resumeAt;
            if (y is Coroutine inner) return inner.done;
            if (y is CustomYieldInstruction cy) return !cy.keepWaiting;
            if (y is AsyncOperation op) return op.isDone;
            return c.waitFrame < Time.frameCount;
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { Finish(c); continue; }
                if (Ready(c, endOfFrame)) Step(c);
            }
        }

        // Clears every object, script, coroutine and timer and the scripts' statics (a new run in the same process).
        public static void Reset()
        {
            foreach (var go in GameObject.all.ToArray()) if (go.transform.parent == null) go.DestroyNow();
            ReloadStatics();
            GameObject.all.Clear();
            MonoBehaviour.live.Clear();
            coroutines.Clear(); invokes.Clear(); timers.Clear(); destroyQueue.Clear();
            Object.looseObjects.Clear();
            activeSceneName = "";
            quitRequested = false;
            Time.Reset();
            // The random generator starts from this same seed on every run here, unlike Unity,
            // which seeds it differently at each launch.
            Random.InitState(12345);
            EngineHooks.RunReset();
        }
    }

    // Engine parts written in other files plug into the frame here.
    internal static partial class EngineHooks
    {
        static partial void SceneFrame();
        static partial void PhysicsFrame();
        static partial void GUIBegin();
        static partial void GUIEnd();
        static partial void ResetState();
        internal static void RunSceneFrame() => SceneFrame();
        internal static void RunPhysicsFrame() => PhysicsFrame();
        internal static void RunGUIBegin() => GUIBegin();
        internal static void RunGUIEnd() => GUIEnd();
        internal static void RunReset() => ResetState();
    }
}
