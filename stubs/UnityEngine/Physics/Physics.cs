// Stand-in for Unity's Physics, RaycastHit and LayerMask: rays cast for real against the colliders in the world,
// filtered by layer mask, and the per-frame physics messages (EngineHooks.PhysicsFrame): OnTriggerEnter/Exit
// when a trigger starts or stops overlapping another collider, and OnMouse* for the collider under the pointer
// as seen from Camera.main.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit
    {
        internal Collider m_collider;
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider => m_collider;
        public Transform transform => m_collider == null ? null : m_collider.transform;
    }

    public struct LayerMask
    {
        // Unity's built-in layers, then each layer name the game asks for, from 8 on.
        static readonly string[] names = {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "BricksForLevelInit", "3DUI", "Obstacles", "Disabled", "", "", "", "",
            "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };

        public int value { get; set; }
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int intVal) => new LayerMask { value = intVal };

        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName);
        public static string LayerToName(int layer) => layer < 0 || layer >= names.Length ? "" : names[layer];
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int l = NameToLayer(n);
                if (l >= 0) mask |= 1 << l;
            }
            return mask;
        }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 4;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit> hits = Cast(ray, maxDistance, layerMask);
            hitInfo = hits.Count > 0 ? hits[0] : new RaycastHit();
            return hits.Count > 0;
        }

        /// <summary>
        /// Hits come back nearest first here, while Unity gives RaycastAll results in no set order.
        /// </summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Cast(ray, maxDistance, layerMask).ToArray();

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Cast(new Ray(origin, direction), maxDistance, layerMask).ToArray();

        // Every hit within reach, nearest first; trigger colliders are hit too, as Unity does by default.
        static List<RaycastHit> Cast(Ray ray, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            if (ray.direction.sqrMagnitude < 0.5f) return hits;
            foreach (Collider c in Live())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (!c.Cast(ray, out float d, out Vector3 n) || d > maxDistance) continue;
                hits.Add(new RaycastHit { m_collider = c, point = ray.GetPoint(d), normal = n, distance = d });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        static List<Collider> Live()
        {
            Collider.all.RemoveAll(c => c.destroyed);
            return Collider.all.FindAll(c => c.Usable);
        }

        // ---- triggers ----
        static Dictionary<(int, int), (Collider a, Collider b)> touching = new Dictionary<(int, int), (Collider, Collider)>();

        /// <summary>
        /// Unity sends trigger messages only when one of the two colliders has a Rigidbody, and
        /// sends OnTriggerStay every frame of contact. This stub pairs any trigger with any
        /// overlapping collider on another object, with no Rigidbody check, and sends only
        /// OnTriggerEnter and OnTriggerExit.
        /// </summary>
        internal static void StepTriggers()
        {
            List<Collider> live = Live();
            var now = new Dictionary<(int, int), (Collider a, Collider b)>();
            Bounds[] box = live.ConvertAll(c => c.bounds).ToArray();
            for (int i = 0; i < live.Count; i++)
            {
                Collider a = live[i];
                if (!a.isTrigger) continue;
                for (int j = 0; j < live.Count; j++)
                {
                    Collider b = live[j];
                    if (j == i || (b.isTrigger && j < i) || ReferenceEquals(a.gameObject, b.gameObject)) continue;
                    if (!box[i].Intersects(box[j]) || !Collider.Overlap(a, b)) continue;
                    int ia = a.GetInstanceID(), ib = b.GetInstanceID();
                    now[(Math.Min(ia, ib), Math.Max(ia, ib))] = (a, b);
                }
            }
            var before = touching;
            touching = now;
            foreach (var pair in now)
                if (!before.ContainsKey(pair.Key)) SendPair(pair.Value.a, pair.Value.b, "OnTriggerEnter");
            // A pair that ends because one side was switched off or destroyed gets no message, as in Unity.
            foreach (var pair in before)
                if (!now.ContainsKey(pair.Key) && pair.Value.a.Usable && pair.Value.b.Usable) SendPair(pair.Value.a, pair.Value.b, "OnTriggerExit");
        }

        static void SendPair(Collider a, Collider b, string message)
        {
            SendToScripts(a.gameObject, message, b);
            SendToScripts(b.gameObject, message, a);
        }

        static void SendToScripts(GameObject go, string message, params object[] args)
        {
            if (go == null) return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour && !c.destroyed) Messages.Send(c, message, args);
        }

        // ---- mouse ----
        static GameObject mouseOver, mousePressed;

        internal static void StepMouse()
        {
            GameObject hit = null;
            Camera cam = Camera.main;
            if (cam != null && Raycast(cam.ScreenPointToRay(Input.mousePosition), out RaycastHit h, cam.farClipPlane, cam.cullingMask & DefaultRaycastLayers))
                hit = h.collider.gameObject;
            // Unity also sends OnMouseOver every frame while the pointer stays on a collider, but
            // this stub sends only OnMouseEnter and OnMouseExit as the pointer changes objects.
            if (!ReferenceEquals(hit, mouseOver))
            {
                if (mouseOver != null) SendToScripts(mouseOver, "OnMouseExit");
                mouseOver = hit;
                if (hit != null) SendToScripts(hit, "OnMouseEnter");
            }
            if (Input.GetMouseButtonDown(0))
            {
                mousePressed = hit;
                if (hit != null) SendToScripts(hit, "OnMouseDown");
            }
            else if (Input.GetMouseButton(0) && mousePressed != null) SendToScripts(mousePressed, "OnMouseDrag");
            if (Input.GetMouseButtonUp(0) && !ReferenceEquals(mousePressed, null))
            {
                GameObject pressed = mousePressed;
                mousePressed = null;
                if (pressed == null) return;
                SendToScripts(pressed, "OnMouseUp");
                if (ReferenceEquals(pressed, hit)) SendToScripts(pressed, "OnMouseUpAsButton");
            }
        }
    }

    internal static partial class EngineHooks
    {
        static partial void PhysicsFrame()
        {
            Physics.StepTriggers();
            Physics.StepMouse();
        }
    }
}
