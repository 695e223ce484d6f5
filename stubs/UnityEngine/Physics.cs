// Stand-in for the Unity engine (not Unity): physics — Physics (raycasts, the fixed step), Rigidbody, RaycastHit, Collision, ForceMode.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1 }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
    }

    public class Collision
    {
        public Vector3 relativeVelocity { get; internal set; }
        public Collider collider { get; internal set; }
        public GameObject gameObject => collider.gameObject;
    }

    public class Rigidbody : Component
    {
        public float mass = 1, drag;
        public bool useGravity = true, isKinematic;
        public Vector3 velocity;
        [NonSerialized] internal Vector3 accel, preVel;   // pending Force/Acceleration; velocity of the last step before contacts
        [NonSerialized] internal bool grounded;
        [NonSerialized] internal List<Collider> cols;      // indexed colliders attached to this body

        internal List<Collider> Cols => cols ??= new List<Collider>();

        public Vector3 worldCenterOfMass => Physics.SolidBounds(this, true, out Vector3 mn, out Vector3 mx) ? (mn + mx) * 0.5f : transform.position;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: accel += force / mass; break;
                case ForceMode.Acceleration: accel += force; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                default: velocity += force; break;
            }
        }

        /// <summary>
        /// The position argument is ignored in this stub, so the force only changes linear velocity
        /// and never adds spin; Unity also applies torque when the point is off the centre of mass.
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) => AddForce(force, mode);

        protected internal override void EngineEnable() { Physics.bodies.Add(this); Physics.Reattach(this); }
        protected internal override void EngineDisable() { Physics.bodies.Remove(this); Physics.Reattach(this); }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        public const int DefaultRaycastLayers = -5;

        /// <summary>
        /// Friction is one fixed coefficient here, used only against the ground a body rests on;
        /// Unity takes friction from the physic materials of the colliders in contact.
        /// </summary>
        const float Cell = 8f, BigSize = 64f, Skin = 0.01f, Friction = 0.6f;
        internal static int ids;
        internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        static readonly Dictionary<long, List<Collider>> grid = new Dictionary<long, List<Collider>>();
        static readonly List<Collider> bigs = new List<Collider>(), stat = new List<Collider>(), dyn = new List<Collider>(), pending = new List<Collider>();
        static int gx0 = int.MaxValue, gz0 = int.MaxValue, gx1 = int.MinValue, gz1 = int.MinValue;   // occupied cells
        static int stampNo, rr;

        struct Pair { public Collider a, b; public Rigidbody ra, rb; public bool trig; }
        static Dictionary<long, Pair> pairs = new Dictionary<long, Pair>(), next = new Dictionary<long, Pair>();
        static readonly List<(Pair p, int phase)> msgs = new List<(Pair, int)>();
        static readonly string[] names = { "OnCollisionEnter", "OnCollisionStay", "OnCollisionExit", "OnTriggerEnter", "OnTriggerStay", "OnTriggerExit" };

        // ---- raycasts ----
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(origin, direction, out _, maxDistance, layerMask, queryTriggerInteraction);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default;
            Flush();
            float len = direction.magnitude;
            if (len < 1e-9f) return false;
            Vector3 d = direction / len;
            float best = maxDistance;
            int st = ++stampNo;
            bool found = false;
            RaycastHit h = default;
            void Test(Collider c)
            {
                if (c.stamp == st) return;
                c.stamp = st;
                if ((layerMask & (1 << c.gameObject.layer)) == 0) return;
                if (c.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore) return;
                c.GetShape(out Shape s);
                if (s.Ray(origin, d, out float t, out Vector3 n) && t <= best)
                {
                    best = t; found = true;
                    h = new RaycastHit { point = origin + d * t, normal = n, distance = t, collider = c };
                }
            }
            foreach (var c in bigs) Test(c);
            foreach (var c in dyn)   // cached boxes may be a frame old: test with a margin
                if (G.RayBox(origin, d, c.min - new Vector3(2, 2, 2), c.max + new Vector3(2, 2, 2), out float t0, out _) && t0 <= best) Test(c);
            // static colliders: walk the grid cells along the ray, nearest first
            if (gx0 <= gx1 && G.RayBox(origin, d, new Vector3(gx0 * Cell, -1e9f, gz0 * Cell), new Vector3((gx1 + 1) * Cell, 1e9f, (gz1 + 1) * Cell), out float ta, out float tb))
            {
                ta = Math.Max(ta, 0); tb = Math.Min(tb, best);
                float horiz = MathF.Sqrt(d.x * d.x + d.z * d.z) * (tb - ta);
                int n = Math.Min((int)(horiz / Cell) + 1, 100000);
                for (int i = 0; i < n && best >= ta + (tb - ta) * i / n; i++)
                {
                    Vector3 p = origin + d * (ta + (tb - ta) * i / n), q = origin + d * (ta + (tb - ta) * (i + 1) / n);
                    int x0 = C(Math.Min(p.x, q.x)), x1 = C(Math.Max(p.x, q.x)), z0 = C(Math.Min(p.z, q.z)), z1 = C(Math.Max(p.z, q.z));
                    for (int x = x0; x <= x1; x++)
                        for (int z = z0; z <= z1; z++)
                            if (grid.TryGetValue(Key(x, z), out var list)) foreach (var c in list) Test(c);
                }
            }
            hitInfo = h;
            return found;
        }

        // ---- index ----
        static int C(float v) => (int)MathF.Floor(v / Cell);
        static long Key(int x, int z) => ((long)x << 32) ^ (uint)z;

        internal static void Add(Collider c)
        {
            if (c.indexed) return;
            c.indexed = true;
            c.rb = FindBody(c);
            var list = c.rb != null ? dyn : stat;
            c.slot = list.Count; list.Add(c);
            if (c.rb != null) c.rb.Cols.Add(c);
            c.pend = true; pending.Add(c);   // filed at the next query: the caller may still set its size or pose
        }

        static void Flush()
        {
            foreach (var c in pending)
                if (c.pend) { c.pend = false; c.Refresh(); if (c.rb == null) Insert(c); }
            pending.Clear();
        }

        internal static void Remove(Collider c)
        {
            if (!c.indexed) return;
            c.indexed = false;
            var list = c.rb != null ? dyn : stat;
            var last = list[list.Count - 1];
            list[c.slot] = last; last.slot = c.slot; list.RemoveAt(list.Count - 1);
            if (c.rb != null) c.rb.Cols.Remove(c); else if (!c.pend) Unlink(c);
            c.pend = false;
            c.rb = null;
        }

        internal static void Reattach(Rigidbody body)
        {
            foreach (var c in body.GetComponentsInChildren<Collider>(true))
                if (c.indexed) { Remove(c); Add(c); }
        }

        static Rigidbody FindBody(Collider c)
        {
            for (Transform t = c.transform; t != null; t = t.parent)
            {
                var r = t.GetComponent<Rigidbody>();
                if (r != null) return r.live ? r : null;
            }
            return null;
        }

        static void Insert(Collider c)
        {
            c.x0 = C(c.min.x); c.x1 = C(c.max.x); c.z0 = C(c.min.z); c.z1 = C(c.max.z);
            c.big = c.max.x - c.min.x > BigSize || c.max.z - c.min.z > BigSize;
            if (c.big) { bigs.Add(c); return; }
            gx0 = Math.Min(gx0, c.x0); gx1 = Math.Max(gx1, c.x1); gz0 = Math.Min(gz0, c.z0); gz1 = Math.Max(gz1, c.z1);
            for (int x = c.x0; x <= c.x1; x++)
                for (int z = c.z0; z <= c.z1; z++)
                {
                    if (!grid.TryGetValue(Key(x, z), out var list)) grid[Key(x, z)] = list = new List<Collider>();
                    list.Add(c);
                }
        }

        static void Unlink(Collider c)
        {
            if (c.big) { bigs.Remove(c); return; }
            for (int x = c.x0; x <= c.x1; x++)
                for (int z = c.z0; z <= c.z1; z++)
                    if (grid.TryGetValue(Key(x, z), out var list)) list.Remove(c);
        }

        internal static bool SolidBounds(Rigidbody body, bool refresh, out Vector3 mn, out Vector3 mx)
        {
            mn = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue); mx = -mn;
            bool any = false;
            foreach (var c in body.Cols)
                if (!c.isTrigger) { if (refresh) c.Refresh(); mn = Vector3.Min(mn, c.min); mx = Vector3.Max(mx, c.max); any = true; }
            return any;
        }

        // highest top of a static solid collider at (x, z) within (lo, hi]; -inf if none
        static float Support(float x, float z, float lo, float hi)
        {
            float best = float.NegativeInfinity;
            void Test(Collider c)
            {
                if (c.isTrigger || x < c.min.x || x > c.max.x || z < c.min.z || z > c.max.z || c.max.y <= lo) return;
                float y0 = c.max.y + 1;
                if (c.shape.Ray(new Vector3(x, y0, z), new Vector3(0, -1, 0), out float t, out _) && y0 - t > lo && y0 - t <= hi) best = Math.Max(best, y0 - t);
            }
            foreach (var c in bigs) Test(c);
            if (grid.TryGetValue(Key(C(x), C(z)), out var list)) foreach (var c in list) Test(c);
            return best;
        }

        // ---- the fixed step (called by Engine after FixedUpdate) ----
        internal static void EngineStep(float dt)
        {
            Flush();
            // statics may have been moved by scripts: re-file a slice of them each step
            for (int k = stat.Count == 0 ? 0 : Math.Min(stat.Count, stat.Count / 25 + 8); k > 0; k--)
            {
                // Only a slice of static colliders (a twenty-fifth of them plus eight) is re-filed
                // each step, so a static collider moved by a script can stay filed under its old
                // cells for many steps; Unity syncs every moved collider before it simulates.
                var c = stat[rr = (rr + 1) % stat.Count];
                if (c.pend) continue;
                int x0 = c.x0, x1 = c.x1, z0 = c.z0, z1 = c.z1;
                c.Refresh();
                if (c.big || C(c.min.x) != x0 || C(c.max.x) != x1 || C(c.min.z) != z0 || C(c.max.z) != z1) { Unlink(c); Insert(c); }
            }

            foreach (var c in dyn) c.Refresh();
            float g = -gravity.y;
            foreach (var body in bodies)
            {
                if (body.isKinematic) { body.preVel = default; continue; }
                Vector3 v = body.velocity;
                if (body.useGravity) v += gravity * dt;
                v += body.accel * dt; body.accel = default;
                if (body.drag > 0) v *= Math.Max(0, 1 - body.drag * dt);
                body.preVel = v;
                Transform tr = body.transform;
                Vector3 p0 = tr.position, np = p0 + v * dt;
                // This stub only settles a body onto static colliders below it: walls and other
                // bodies are never pushed apart and only produce messages, unlike Unity, which
                // resolves every solid contact.
                if (SolidBounds(body, false, out Vector3 mn, out Vector3 mx))
                {   // rest on the highest solid top under the body between its new bottom and half its height above the old one;
                    // a body that was resting follows the ground down a slope
                    float b0 = mn.y, b1 = mn.y + v.y * dt, hs = MathF.Sqrt(v.x * v.x + v.z * v.z);
                    float lo = body.grounded && v.y <= 0 ? b1 - hs * dt - 0.05f : b1;
                    float top = Support((mn.x + mx.x) * 0.5f + v.x * dt, (mn.z + mx.z) * 0.5f + v.z * dt, lo, Math.Max(b0, b1) + (mx.y - mn.y) * 0.5f);
                    body.grounded = top > lo;
                    if (body.grounded)
                    {
                        np.y += top - b1;
                        if (v.y < 0) v.y = 0;
                        if (hs > 0) { float f = Math.Max(0, hs - Friction * g * dt) / hs; v.x *= f; v.z *= f; }
                    }
                }
                tr.position = np;
                body.velocity = v;
                foreach (var c in body.Cols) c.Move(np - p0);
            }

            // overlapping pairs: each body collider against statics (grid + big ones) and against other bodies' colliders
            next.Clear();
            foreach (var c in dyn)
            {
                int st = ++stampNo;
                foreach (var s in bigs) Consider(c, s);
                for (int x = C(c.min.x); x <= C(c.max.x); x++)
                    for (int z = C(c.min.z); z <= C(c.max.z); z++)
                        if (grid.TryGetValue(Key(x, z), out var list))
                            foreach (var s in list) if (s.stamp != st) { s.stamp = st; Consider(c, s); }
            }
            var sorted = dyn.ToArray();
            Array.Sort(sorted, (a, b) => a.min.x.CompareTo(b.min.x));
            for (int i = 0; i < sorted.Length; i++)
                for (int j = i + 1; j < sorted.Length && sorted[j].min.x <= sorted[i].max.x + Skin; j++) Consider(sorted[i], sorted[j]);

            msgs.Clear();
            foreach (var kv in next) msgs.Add((kv.Value, pairs.ContainsKey(kv.Key) ? 1 : 0));
            foreach (var kv in pairs) if (!next.ContainsKey(kv.Key)) msgs.Add((kv.Value, 2));
            (pairs, next) = (next, pairs);
            foreach (var (p, phase) in msgs)
            {
                Send(p.a, p.ra, p.b, p.rb, p.trig, phase);
                Send(p.b, p.rb, p.a, p.ra, p.trig, phase);
            }
        }

        static void Consider(Collider a, Collider b)
        {
            if (a.rb == b.rb) return;
            if (a.min.x > b.max.x + Skin || b.min.x > a.max.x + Skin || a.min.y > b.max.y + Skin || b.min.y > a.max.y + Skin
                || a.min.z > b.max.z + Skin || b.min.z > a.max.z + Skin) return;
            bool trig = a.isTrigger || b.isTrigger;
            if (!trig && (a.rb == null || a.rb.isKinematic) && (b.rb == null || b.rb.isKinematic)) return;
            if (!Shape.Overlap(a.shape, b.shape)) return;
            if (a.Id > b.Id) (a, b) = (b, a);
            next[((long)a.Id << 32) | (uint)(b.Id * 2 + (trig ? 1 : 0))] = new Pair { a = a, b = b, ra = a.rb, rb = b.rb, trig = trig };
        }

        static void Send(Collider self, Rigidbody selfRb, Collider other, Rigidbody otherRb, bool trig, int phase)
        {
            string name = names[(trig ? 3 : 0) + phase];
            object arg = trig ? other : new Collision
            {
                collider = other,
                relativeVelocity = (selfRb != null ? selfRb.preVel : default) - (otherRb != null ? otherRb.preVel : default)
            };
            Deliver(self.gameObject, name, arg);
            if (selfRb != null && selfRb.gameObject != self.gameObject) Deliver(selfRb.gameObject, name, arg);
        }

        static void Deliver(GameObject go, string name, object arg)
        {
            if (go != null && go.activeInHierarchy) go.SendMessage(name, arg, SendMessageOptions.DontRequireReceiver);
        }
    }
}
