// Stand-in for the Unity engine (not Unity): colliders (box, sphere, capsule, mesh as a box) and their world shapes.
using System;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool isTrigger;
        public bool enabled { get => enabledSelf; set => enabledSelf = value; }
        public Bounds bounds { get { Refresh(); return new Bounds((min + max) * 0.5f, max - min); } }

        [NonSerialized] internal bool indexed, big, pend;
        [NonSerialized] internal Rigidbody rb;
        [NonSerialized] internal int id, slot, stamp, x0, x1, z0, z1;
        [NonSerialized] internal Vector3 min, max;     // world box, refreshed by the index
        internal int Id => id != 0 ? id : (id = ++Physics.ids);

        internal abstract void GetShape(out Shape s);
        [NonSerialized] internal Shape shape;          // world shape as of the last refresh
        internal void Refresh() { GetShape(out shape); shape.Aabb(out min, out max); }
        internal void Move(Vector3 d) { shape.a += d; shape.b += d; shape.c += d; min += d; max += d; }

        protected internal override void EngineEnable() => Physics.Add(this);
        protected internal override void EngineDisable() => Physics.Remove(this);

        // world pose in one walk up the hierarchy (scale as the product of local scales, as lossyScale)
        internal void Pose(Vector3 center, out Vector3 c, out Quaternion q, out Vector3 sc)
        {
            Transform t = transform;
            c = t.localPosition + t.localRotation * Vector3.Scale(t.localScale, center); q = t.localRotation; sc = t.localScale;
            for (Transform u = t.parent; u != null; u = u.parent)
            {
                c = u.localPosition + u.localRotation * Vector3.Scale(u.localScale, c);
                q = u.localRotation * q;
                sc = Vector3.Scale(u.localScale, sc);
            }
        }

        internal void Box(Vector3 center, Vector3 size, out Shape s)
        {
            s = default;
            s.box = true;
            Pose(center, out s.c, out s.q, out Vector3 sc);
            s.e = G.Abs(Vector3.Scale(size, sc)) * 0.5f;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override void GetShape(out Shape s) => Box(center, size, out s);
    }

    // a mesh collider is taken as the unit box under its transform
    public class MeshCollider : Collider
    {
        internal override void GetShape(out Shape s) => Box(Vector3.zero, Vector3.one, out s);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override void GetShape(out Shape s)
        {
            s = default;
            Pose(center, out s.a, out _, out Vector3 sc);
            sc = G.Abs(sc);
            s.b = s.a;
            s.r = radius * Math.Max(sc.x, Math.Max(sc.y, sc.z));
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2;
        public int direction = 1;   // 0 x, 1 y, 2 z
        internal override void GetShape(out Shape s)
        {
            s = default;
            Pose(center, out Vector3 c, out Quaternion q, out Vector3 sc);
            sc = G.Abs(sc);
            float along = direction == 0 ? sc.x : direction == 1 ? sc.y : sc.z;
            float across = direction == 0 ? Math.Max(sc.y, sc.z) : direction == 1 ? Math.Max(sc.x, sc.z) : Math.Max(sc.x, sc.y);
            s.r = radius * across;
            Vector3 ax = q * (direction == 0 ? Vector3.right : direction == 1 ? Vector3.up : Vector3.forward);
            float half = Math.Max(0, height * along * 0.5f - s.r);
            s.a = c - ax * half; s.b = c + ax * half;
        }
    }

    // a collider in world space: a core segment a-b swept by radius r (sphere when a == b), or an oriented box
    internal struct Shape
    {
        public bool box;
        public Vector3 a, b; public float r;
        public Vector3 c, e; public Quaternion q;

        public void Aabb(out Vector3 mn, out Vector3 mx)
        {
            if (!box) { Vector3 rv = new Vector3(r, r, r); mn = Vector3.Min(a, b) - rv; mx = Vector3.Max(a, b) + rv; return; }
            Vector3 x = q * new Vector3(e.x, 0, 0), y = q * new Vector3(0, e.y, 0), z = q * new Vector3(0, 0, e.z);
            Vector3 h = G.Abs(x) + G.Abs(y) + G.Abs(z);
            mn = c - h; mx = c + h;
        }

        // distance from p to the surface (0 or less inside)
        public float Dist(Vector3 p)
        {
            if (!box) return (p - G.OnSeg(p, a, b)).magnitude - r;
            Vector3 l = Quaternion.Inverse(q) * (p - c);
            return new Vector3(Math.Max(Math.Abs(l.x) - e.x, 0), Math.Max(Math.Abs(l.y) - e.y, 0), Math.Max(Math.Abs(l.z) - e.z, 0)).magnitude;
        }

        // first entry along the unit ray; a ray starting inside does not hit (as in Unity)
        public bool Ray(Vector3 o, Vector3 d, out float t, out Vector3 n)
        {
            n = default;
            if (box)
            {
                Quaternion iq = Quaternion.Inverse(q);
                Vector3 lo = iq * (o - c), ld = iq * d;
                if (!G.RayBox(lo, ld, -e, e, out t, out _, out int axis) || t <= 0) return false;
                Vector3 ln = Vector3.zero;
                ln[axis] = -Math.Sign(ld[axis]);
                n = q * ln;
                return true;
            }
            t = float.PositiveInfinity;
            if (Dist(o) < 0) return false;
            if (Sphere(o, d, a, ref t)) n = (o + d * t - a) / r;
            if (Sphere(o, d, b, ref t)) n = (o + d * t - b) / r;
            float len = (b - a).magnitude;
            if (len > 1e-6f)
            {   // the cylinder between the end spheres
                Vector3 u = (b - a) / len, w = o - a;
                Vector3 dp = d - u * Vector3.Dot(d, u), wp = w - u * Vector3.Dot(w, u);
                float A = dp.sqrMagnitude, B = Vector3.Dot(wp, dp), Cc = wp.sqrMagnitude - r * r, disc = B * B - A * Cc;
                if (A > 1e-12f && disc >= 0)
                {
                    float tc = (-B - MathF.Sqrt(disc)) / A, sa = Vector3.Dot(w + d * tc, u);
                    if (tc >= 0 && tc < t && sa >= 0 && sa <= len) { t = tc; n = (wp + dp * tc) / r; }
                }
            }
            return t < float.PositiveInfinity;
        }

        bool Sphere(Vector3 o, Vector3 d, Vector3 ctr, ref float t)
        {
            Vector3 w = o - ctr;
            float B = Vector3.Dot(w, d), Cc = w.sqrMagnitude - r * r, disc = B * B - Cc;
            if (Cc < 0 || disc < 0) return false;
            float ts = -B - MathF.Sqrt(disc);
            if (ts < 0 || ts >= t) return false;
            t = ts;
            return true;
        }

        const float Skin = 0.01f;

        // the world boxes already overlap; refine where one side is round (two boxes: the boxes decide)
        public static bool Overlap(in Shape s1, in Shape s2)
        {
            // Two boxes count as overlapping whenever their world-axis bounds do. A rotated pair
            // can therefore touch here where Unity, which tests the rotated boxes themselves,
            // would find no contact.
            if (s1.box && s2.box) return true;
            return s1.box ? CoreDist(s2, s1) <= Skin : CoreDist(s1, s2) <= Skin;
        }

        static float CoreDist(in Shape core, in Shape other)
        {
            // A round core is tested at nine evenly spaced points, or at one for a sphere, and
            // counts as touching when within Skin. A small box lying between two samples can be
            // missed, where Unity tests the capsule exactly. For example, a core 4 units long is
            // sampled every 0.5 units.
            int n = (core.b - core.a).sqrMagnitude < 1e-12f ? 1 : 9;
            float m = float.PositiveInfinity;
            for (int i = 0; i < n; i++) m = Math.Min(m, other.Dist(core.a + (core.b - core.a) * (n == 1 ? 0 : i / (n - 1f))));
            return m - core.r;
        }
    }

    internal static class G
    {
        public static Vector3 Abs(Vector3 a) => new Vector3(Math.Abs(a.x), Math.Abs(a.y), Math.Abs(a.z));

        public static Vector3 OnSeg(Vector3 p, Vector3 a, Vector3 b)
        {
            Vector3 ab = b - a;
            float l2 = ab.sqrMagnitude;
            return l2 < 1e-12f ? a : a + ab * Math.Clamp(Vector3.Dot(p - a, ab) / l2, 0, 1);
        }

        public static bool RayBox(Vector3 o, Vector3 d, Vector3 mn, Vector3 mx, out float t0, out float t1) => RayBox(o, d, mn, mx, out t0, out t1, out _);

        // slab test: entry t0 (may be negative when starting inside), exit t1, and the entry axis
        public static bool RayBox(Vector3 o, Vector3 d, Vector3 mn, Vector3 mx, out float t0, out float t1, out int axis)
        {
            t0 = float.NegativeInfinity; t1 = float.PositiveInfinity; axis = 0;
            for (int i = 0; i < 3; i++)
            {
                float oi = o[i], di = d[i], lo = mn[i], hi = mx[i];
                if (Math.Abs(di) < 1e-9f) { if (oi < lo || oi > hi) return false; continue; }
                float ta = (lo - oi) / di, tb = (hi - oi) / di;
                if (ta > tb) (ta, tb) = (tb, ta);
                if (ta > t0) { t0 = ta; axis = i; }
                t1 = Math.Min(t1, tb);
            }
            return t0 <= t1 && t1 >= 0;
        }
    }
}
