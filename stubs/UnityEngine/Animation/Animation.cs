// Stand-in for Unity's legacy Animation, AnimationState and AnimationClip: named clips with a length and wrap
// mode; playing states advance with game time at their speed, fade their weight in a cross-fade, stop and rewind
// at the end of a Once clip, loop, ping-pong or hold (ClampForever); queued clips start when the others are done.
// A clip's Transform curves (local position, scale, Euler angles) are applied to the animated objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

    public class AnimationClip : Object
    {
        [Serializable]
        class Binding { public string path; public Type type; public string property; public AnimationCurve curve; }
        readonly List<Binding> curves = new List<Binding>();

        public AnimationClip() { }

        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; }
        public float length
        {
            get
            {
                float len = 0f;
                foreach (Binding b in curves)
                    if (b.curve.length > 0) len = Math.Max(len, b.curve[b.curve.length - 1].time);
                return len;
            }
        }

        // A binding that does not reach a Transform property is kept (it counts for the length) and not applied.
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            curves.RemoveAll(b => b.path == relativePath && b.type == type && b.property == propertyName);
            if (curve != null) curves.Add(new Binding { path = relativePath ?? "", type = type, property = propertyName, curve = curve });
        }

        internal void Sample(Transform root, float time)
        {
            foreach (Binding b in curves)
            {
                Transform t = b.path == "" ? root : root.Find(b.path);
                int dot = b.property.LastIndexOf('.');
                // Only a Transform's local position, scale and Euler angles are driven here, while
                // Unity's legacy clips can also animate rotation and other components' properties.
                if (t == null || b.type != typeof(Transform) || dot < 0) continue;
                int axis = "xyz".IndexOf(b.property.Substring(dot + 1), StringComparison.Ordinal);
                string prop = b.property.Substring(0, dot);
                if (axis < 0 || b.property.Length - dot != 2) continue;
                float v = b.curve.Evaluate(time);
                if (prop == "m_LocalPosition" || prop == "localPosition") { Vector3 p = t.localPosition; p[axis] = v; t.localPosition = p; }
                else if (prop == "m_LocalScale" || prop == "localScale") { Vector3 s = t.localScale; s[axis] = v; t.localScale = s; }
                else if (prop.StartsWith("localEulerAngles", StringComparison.Ordinal)) { Vector3 e = t.localEulerAngles; e[axis] = v; t.localEulerAngles = e; }
            }
        }
    }

    [Serializable]
    public class AnimationState
    {
        internal float fadeTarget, fadeSpeed;

        internal AnimationState(AnimationClip clip, string name)
        {
            this.clip = clip;
            this.name = name;
        }

        public AnimationClip clip { get; }
        public string name { get; set; }
        public bool enabled { get; set; }
        public float weight { get; set; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public WrapMode wrapMode { get; set; }
        public float length => clip == null ? 0f : clip.length;
        public float normalizedTime
        {
            get { return length > 0 ? time / length : 0f; }
            set { time = value * length; }
        }
    }

    public class Animation : Behaviour
    {
        [Serializable]
        class Queued { public AnimationState state; public float fade; public QueueMode mode; }
        List<AnimationState> states = new List<AnimationState>();
        List<Queued> queue = new List<Queued>();

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }

        public bool isPlaying => states.Exists(s => s.enabled);
        public AnimationState this[string name] => states.Find(s => s.name == name);

        public void AddClip(AnimationClip clip, string newName)
        {
            states.RemoveAll(s => s.name == newName);
            states.Add(new AnimationState(clip, newName));
        }

        internal override void ActivateComponent()
        {
            if (playAutomatically && clip != null) Play();
        }

        public bool Play()
        {
            if (clip == null) return false;
            AnimationState s = states.Find(x => ReferenceEquals(x.clip, clip));
            if (s == null) { AddClip(clip, clip.name); s = this[clip.name]; }
            return Play(s.name);
        }

        // Stops the others; a state that is already playing goes on from where it is.
        public bool Play(string animation)
        {
            AnimationState s = Find(animation);
            if (s == null) return false;
            queue.Clear();
            // This stub has no layers, so every other state stops, while Unity's default play mode
            // stops only the states on the same layer.
            foreach (AnimationState o in states) if (o != s) StopState(o);
            Start(s, 0f, false);
            return true;
        }

        public void CrossFade(string animation, float fadeLength = 0.3f)
        {
            AnimationState s = Find(animation);
            if (s == null) return;
            queue.Clear();
            Start(s, fadeLength, true);
        }

        public AnimationState CrossFadeQueued(string animation, float fadeLength = 0.3f, QueueMode queue = QueueMode.CompleteOthers) =>
            Enqueue(animation, fadeLength, queue);

        public AnimationState PlayQueued(string animation, QueueMode queue = QueueMode.CompleteOthers) =>
            Enqueue(animation, 0f, queue);

        public void Stop()
        {
            queue.Clear();
            foreach (AnimationState s in states) StopState(s);
        }

        public void Rewind()
        {
            foreach (AnimationState s in states) s.time = 0f;
        }

        AnimationState Find(string name)
        {
            AnimationState s = this[name];
            if (s == null)
                Debug.LogWarning("The animation state " + name + " could not be played because it couldn't be found!\nPlease attach an animation clip with the name '" + name + "' to this GameObject.");
            return s;
        }

        AnimationState Enqueue(string animation, float fade, QueueMode mode)
        {
            AnimationState s = Find(animation);
            if (s == null) return null;
            if (mode == QueueMode.PlayNow) { s.time = 0f; Start(s, fade, true); }
            else queue.Add(new Queued { state = s, fade = fade, mode = mode });
            // The named state itself is queued and returned, while Unity queues and returns a
            // separate clone of the state, so changes to the returned state here also change the
            // original.
            return s;
        }

        // With a fade the state's weight rises over fadeLength and the others fall to zero and stop.
        void Start(AnimationState s, float fadeLength, bool fadeOthers)
        {
            if (!s.enabled) s.weight = fadeLength > 0 ? 0f : 1f;
            s.enabled = true;
            s.fadeTarget = 1f;
            s.fadeSpeed = fadeLength > 0 ? 1f / fadeLength : 0f;
            if (fadeLength <= 0) s.weight = 1f;
            if (!fadeOthers) return;
            foreach (AnimationState o in states)
            {
                if (o == s || !o.enabled) continue;
                if (fadeLength <= 0) { StopState(o); continue; }
                o.fadeTarget = 0f;
                o.fadeSpeed = 1f / fadeLength;
            }
        }

        static void StopState(AnimationState s)
        {
            s.enabled = false;
            s.time = 0f;
            s.fadeSpeed = 0f;
        }

        WrapMode ModeOf(AnimationState s)
        {
            if (s.wrapMode != WrapMode.Default) return s.wrapMode;
            if (s.clip != null && s.clip.wrapMode != WrapMode.Default) return s.clip.wrapMode;
            return wrapMode == WrapMode.Default ? WrapMode.Once : wrapMode;
        }

        bool Done(AnimationState s) => !s.enabled || (ModeOf(s) == WrapMode.ClampForever && s.time >= s.length);

        internal override void EngineFrame()
        {
            float dt = Time.deltaTime;
            foreach (AnimationState s in states.ToArray())
            {
                if (!s.enabled) continue;
                s.time += dt * s.speed;
                if (s.fadeSpeed > 0)
                {
                    s.weight = Mathf.MoveTowards(s.weight, s.fadeTarget, s.fadeSpeed * dt);
                    if (s.weight == s.fadeTarget) s.fadeSpeed = 0f;
                    if (s.weight <= 0f) { StopState(s); continue; }
                }
                float len = s.length;
                WrapMode mode = ModeOf(s);
                bool ended = s.speed >= 0 ? s.time >= len : s.time <= 0;
                float at = mode == WrapMode.Loop && len > 0 ? Mathf.Repeat(s.time, len)
                         : mode == WrapMode.PingPong && len > 0 ? Mathf.PingPong(s.time, len)
                         : Mathf.Clamp(s.time, 0f, len);
                // Each enabled state writes its sampled values in list order, so the last one wins
                // whatever its weight, while Unity blends the curves of all playing states by
                // their weights.
                if (s.clip != null) s.clip.Sample(transform, at);
                if (ended && (mode == WrapMode.Once || mode == WrapMode.Default)) StopState(s);
            }
            if (queue.Count > 0 && states.TrueForAll(Done))
            {
                Queued q = queue[0];
                queue.RemoveAt(0);
                foreach (AnimationState o in states) if (o != q.state) StopState(o);
                q.state.time = 0f;
                Start(q.state, q.fade, false);
            }
        }
    }
}
