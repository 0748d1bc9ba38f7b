// Stand-in for Unity's Collider, BoxCollider, SphereCollider and CapsuleCollider: shapes placed in the world by
// their transform (boxes as oriented boxes, spheres as spheres, capsules as capsules), with world bounds, ray
// tests and overlap tests for Physics and the trigger messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        internal static readonly List<Collider> all = new List<Collider>();
        bool listed;

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        // Unity answers empty bounds for a collider that is off.
        public Bounds bounds
        {
            get
            {
                if (!Usable) return new Bounds();
                if (IsSphere(out Vector3 c, out float r)) return new Bounds(c, Vector3.one * (2 * r));
                Obb b = GetObb();
                Vector3 ext = Vector3.zero;
                for (int i = 0; i < 3; i++)
                    ext[i] = Math.Abs(b.u0[i]) * b.e.x + Math.Abs(b.u1[i]) * b.e.y + Math.Abs(b.u2[i]) * b.e.z;
                return new Bounds(b.c, ext * 2);
            }
        }

        internal bool Usable => !destroyed && enabled && gameObject != null && !gameObject.isAsset && gameObject.activeInHierarchy;

        // A collider is in the physics world from its creation, before its scene's objects wake.
        public Collider() { ActivateComponent(); }
        internal override void ActivateComponent()
        {
            if (!listed && !destroyed) { listed = true; all.Add(this); }
        }
        internal override void DestroyComponent(bool wasActive)
        {
            all.RemoveAll(c => ReferenceEquals(c, this));
            listed = false;
            base.DestroyComponent(wasActive);
        }
        internal override void AfterClone(Object original) { listed = false; ActivateComponent(); }

        // The shape in the world: a sphere, or else an oriented box.
        internal virtual bool IsSphere(out Vector3 c, out float r) { c = Vector3.zero; r = 0; return false; }
        internal virtual Obb GetObb() => new Obb { c = transform.position, u0 = Vector3.right, u1 = Vector3.up, u2 = Vector3.forward };

        // A ray that starts inside the shape does not hit it, as in Unity.
        internal virtual bool Cast(Ray ray, out float dist, out Vector3 normal)
        {
            if (IsSphere(out Vector3 c, out float r)) return CastSphere(ray, c, r, out dist, out normal);
            return GetObb().Cast(ray, out dist, out normal);
        }

        internal static bool CastSphere(Ray ray, Vector3 c, float r, out float dist, out Vector3 normal)
        {
            dist = 0; normal = Vector3.zero;
            Vector3 oc = ray.origin - c;
            float b = Vector3.Dot(oc, ray.direction), cc = Vector3.Dot(oc, oc) - r * r;
            float disc = b * b - cc;
            if (cc < 0 || disc < 0) return false;
            float t = -b - (float)Math.Sqrt(disc);
            if (t < 0) return false;
            dist = t;
            normal = (ray.GetPoint(t) - c).normalized;
            return true;
        }

        internal static bool Overlap(Collider a, Collider b)
        {
            bool sa = a.IsSphere(out Vector3 ca, out float ra), sb = b.IsSphere(out Vector3 cb, out float rb);
            if (sa && sb) return (ca - cb).sqrMagnitude <= (ra + rb) * (ra + rb);
            if (sa) return (b.GetObb().Closest(ca) - ca).sqrMagnitude <= ra * ra;
            if (sb) return (a.GetObb().Closest(cb) - cb).sqrMagnitude <= rb * rb;
            return Obb.Intersect(a.GetObb(), b.GetObb());
        }

        // Centre, scale and rotation of a shape's own frame in the world.
        internal Vector3 WorldCenter(Vector3 center) => transform.TransformPoint(center);
        internal Vector3 AxisScale => Abs(transform.lossyScale);
        internal static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
    }

    internal struct Obb
    {
        public Vector3 c, u0, u1, u2, e;

        public Vector3 Axis(int i) => i == 0 ? u0 : i == 1 ? u1 : u2;

        public Vector3 Closest(Vector3 p)
        {
            Vector3 d = p - c, r = c;
            for (int i = 0; i < 3; i++) r += Axis(i) * Mathf.Clamp(Vector3.Dot(d, Axis(i)), -e[i], e[i]);
            return r;
        }

        public bool Cast(Ray ray, out float dist, out Vector3 normal)
        {
            dist = 0; normal = Vector3.zero;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int hitAxis = -1; float hitSign = 0;
            Vector3 d = ray.origin - c;
            for (int i = 0; i < 3; i++)
            {
                float o = Vector3.Dot(d, Axis(i)), v = Vector3.Dot(ray.direction, Axis(i));
                if (Math.Abs(v) < 1e-9f) { if (Math.Abs(o) > e[i]) return false; continue; }
                float t1 = (-e[i] - o) / v, t2 = (e[i] - o) / v;
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                if (t1 > tmin) { tmin = t1; hitAxis = i; hitSign = v > 0 ? -1 : 1; }
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            if (hitAxis < 0 || tmin < 0) return false;
            dist = tmin;
            normal = Axis(hitAxis) * hitSign;
            return true;
        }

        // Separating-axis test of two oriented boxes.
        public static bool Intersect(Obb a, Obb b)
        {
            Vector3 t = b.c - a.c;
            var axes = new List<Vector3>(15);
            for (int i = 0; i < 3; i++) { axes.Add(a.Axis(i)); axes.Add(b.Axis(i)); }
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                {
                    Vector3 x = Vector3.Cross(a.Axis(i), b.Axis(j));
                    if (x.sqrMagnitude > 1e-8f) axes.Add(x.normalized);
                }
            foreach (Vector3 l in axes)
            {
                float ra = 0, rb = 0;
                for (int i = 0; i < 3; i++)
                {
                    ra += a.e[i] * Math.Abs(Vector3.Dot(a.Axis(i), l));
                    rb += b.e[i] * Math.Abs(Vector3.Dot(b.Axis(i), l));
                }
                if (Math.Abs(Vector3.Dot(t, l)) > ra + rb) return false;
            }
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override Obb GetObb()
        {
            Quaternion q = transform.rotation;
            Vector3 s = Vector3.Scale(AxisScale, Abs(size)) * 0.5f;
            return new Obb { c = WorldCenter(center), u0 = q * Vector3.right, u1 = q * Vector3.up, u2 = q * Vector3.forward, e = s };
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override bool IsSphere(out Vector3 c, out float r)
        {
            Vector3 s = AxisScale;
            c = WorldCenter(center);
            r = Math.Abs(radius) * Math.Max(s.x, Math.Max(s.y, s.z));
            return true;
        }
    }

    // Overlaps are tested against the capsule's oriented box; rays against the capsule itself.
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;

        void Shape(out Vector3 c, out Vector3 axis, out float half, out float r)
        {
            Vector3 s = AxisScale;
            int d = Mathf.Clamp(direction, 0, 2);
            r = Math.Abs(radius) * Math.Max(s[(d + 1) % 3], s[(d + 2) % 3]);
            half = Math.Max(Math.Abs(height) * s[d] * 0.5f, r);
            Vector3 unit = Vector3.zero;
            unit[d] = 1;
            axis = transform.rotation * unit;
            c = WorldCenter(center);
        }

        /// <summary>
        /// The bounds of a capsule also come from this box. A tilted capsule therefore gets wider
        /// bounds here than in Unity, which bounds the rounded shape itself.
        /// </summary>
        internal override Obb GetObb()
        {
            Shape(out Vector3 c, out Vector3 axis, out float half, out float r);
            Quaternion q = transform.rotation;
            Vector3 e = new Vector3(r, r, r);
            e[Mathf.Clamp(direction, 0, 2)] = half;
            return new Obb { c = c, u0 = q * Vector3.right, u1 = q * Vector3.up, u2 = q * Vector3.forward, e = e };
        }

        internal override bool Cast(Ray ray, out float dist, out Vector3 normal)
        {
            Shape(out Vector3 c, out Vector3 a, out float half, out float r);
            float seg = half - r;
            Vector3 p0 = c - a * seg, p1 = c + a * seg;
            dist = 0; normal = Vector3.zero;
            float along = Mathf.Clamp(Vector3.Dot(ray.origin - p0, a), 0, 2 * seg);
            if ((ray.origin - (p0 + a * along)).sqrMagnitude < r * r) return false;
            bool hit = false;
            dist = float.PositiveInfinity;
            foreach (Vector3 end in new[] { p0, p1 })
                if (CastSphere(ray, end, r, out float t, out Vector3 n) && t < dist) { hit = true; dist = t; normal = n; }
            Vector3 w = ray.origin - p0;
            Vector3 dp = ray.direction - a * Vector3.Dot(ray.direction, a), wp = w - a * Vector3.Dot(w, a);
            float A = Vector3.Dot(dp, dp), B = Vector3.Dot(wp, dp), C = Vector3.Dot(wp, wp) - r * r;
            if (A > 1e-12f && B * B - A * C >= 0)
            {
                float t = (-B - (float)Math.Sqrt(B * B - A * C)) / A;
                float s = Vector3.Dot(ray.GetPoint(t) - p0, a);
                if (t >= 0 && s >= 0 && s <= 2 * seg && t < dist) { hit = true; dist = t; normal = (wp + dp * t).normalized; }
            }
            return hit;
        }
    }
}
