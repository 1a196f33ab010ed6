// Stand-in for Unity: Physics queries (ray and sphere casts on collider boxes), the fixed step
// (Rigidbody motion, trigger and collision messages), RaycastHit, Collision, ContactPoint, LayerMask.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
    }

    public struct ContactPoint
    {
        internal ContactPoint(Vector3 point, Vector3 normal)
        {
            this.point = point;
            this.normal = normal;
        }

        public Vector3 point { get; }
        public Vector3 normal { get; }
    }

    public class Collision
    {
        readonly Rigidbody body;

        internal Collision(Collider collider, Rigidbody body, ContactPoint[] contacts, Vector3 relativeVelocity)
        {
            this.collider = collider;
            this.body = body;
            this.contacts = contacts;
            this.relativeVelocity = relativeVelocity;
        }

        public Collider collider { get; }
        public GameObject gameObject { get { return body != null ? body.gameObject : collider.gameObject; } }
        public ContactPoint[] contacts { get; }
        public Vector3 relativeVelocity { get; }
    }

    public struct LayerMask
    {
        // Unity's builtin layers and the user layers the game names, at fixed indexes.
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Ground", "Shop" };

        int m_Mask;

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }

        public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
    }

    public static class Physics
    {
        const float ContactOffset = 0.01f;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        // ---- queries ----

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = -5, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return First(Cast(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction, false), out hitInfo);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = -5, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return First(Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask, queryTriggerInteraction, false), out hitInfo);
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = -5, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask, queryTriggerInteraction, false).ToArray();
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layermask = -5, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(origin, direction, 0f, maxDistance, layermask, queryTriggerInteraction, false).ToArray();
        }

        // Colliders the sphere already overlaps at the start are not found, as in Unity.
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = -5, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return First(Cast(ray.origin, ray.direction, radius, maxDistance, layerMask, queryTriggerInteraction, false), out hitInfo);
        }

        // Colliders the sphere overlaps at the start are found at distance 0, point zero and the
        // normal against the direction, as in Unity.
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = -5, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(origin, direction, radius, maxDistance, layerMask, queryTriggerInteraction, true).ToArray();
        }

        static bool First(List<RaycastHit> hits, out RaycastHit hitInfo)
        {
            hitInfo = hits.Count > 0 ? hits[0] : default(RaycastHit);
            return hits.Count > 0;
        }

        // Hits of a ray (radius 0) or a sphere swept from origin along direction, nearest first.
        static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, QueryTriggerInteraction q, bool startOverlaps)
        {
            var hits = new List<RaycastHit>();
            if (direction.sqrMagnitude == 0f) return hits;
            Vector3 dir = direction.normalized;
            foreach (var e in Gather())
            {
                if ((layerMask & (1 << e.collider.gameObject.layer)) == 0) continue;
                if (q == QueryTriggerInteraction.Ignore && e.collider.isTrigger) continue;
                Vector3 normal;
                float distance = e.collider.GetSphere(out Vector3 c, out float r)
                    ? SphereHit(origin, dir, c, r + radius, out normal)
                    : BoxHit(origin, dir, e.min - new Vector3(radius, radius, radius), e.max + new Vector3(radius, radius, radius), out normal);
                if (distance < 0f)
                {
                    if (startOverlaps && radius > 0f)
                        hits.Add(new RaycastHit { point = Vector3.zero, normal = -dir, distance = 0f, collider = e.collider });
                }
                else if (distance <= maxDistance && !float.IsPositiveInfinity(distance))
                {
                    hits.Add(new RaycastHit { point = origin + dir * distance - normal * radius, normal = normal, distance = distance, collider = e.collider });
                }
            }
            return hits.OrderBy(h => h.distance).ToList();
        }

        // Ray against a box: the distance to the entry point, infinity on a miss, -1 when the origin is inside.
        static float BoxHit(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out Vector3 normal)
        {
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axis = -1;
            normal = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                float oi = Axis(o, i), di = Axis(d, i), lo = Axis(min, i), hi = Axis(max, i);
                if (Math.Abs(di) < 1e-9f)
                {
                    if (oi < lo || oi > hi) return float.PositiveInfinity;
                    continue;
                }
                float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                if (t1 > tmin) { tmin = t1; axis = i; }
                tmax = Math.Min(tmax, t2);
            }
            if (tmin > tmax || tmax < 0f) return float.PositiveInfinity;
            if (tmin < 0f) return -1f;
            normal = WithAxis(Vector3.zero, axis, Axis(d, axis) > 0f ? -1f : 1f);
            return tmin;
        }

        // Ray against a sphere, with the same answers as BoxHit.
        static float SphereHit(Vector3 o, Vector3 d, Vector3 c, float r, out Vector3 normal)
        {
            normal = Vector3.zero;
            Vector3 m = o - c;
            float b = Dot(m, d), cc = Dot(m, m) - r * r;
            if (cc <= 0f) return -1f;
            float disc = b * b - cc;
            if (b > 0f || disc < 0f) return float.PositiveInfinity;
            float distance = -b - (float)Math.Sqrt(disc);
            normal = (o + d * distance - c).normalized;
            return distance;
        }

        // ---- the fixed step ----

        // A live, enabled collider with its Rigidbody and its world box for this step.
        internal class Entry
        {
            public Collider collider;
            public Rigidbody body;
            public Vector3 min, max;

            public bool Dynamic { get { return body != null && !body.isKinematic; } }
            public bool HasBody { get { return body != null || collider is CharacterController; } }
        }

        // The live colliders, looked up once per fixed step and per frame (a scene walk is costly and
        // every CharacterController.Move gathers); those disabled, hidden or destroyed since are skipped.
        static List<Collider> liveColliders;
        static int liveFrame = -1;
        static float liveFixedTime = -1f;

        internal static List<Entry> Gather()
        {
            if (liveColliders == null || liveFrame != Time.frameCount || liveFixedTime != Time.fixedTime)
            {
                liveColliders = Engine.Live<Collider>().ToList();
                liveFrame = Time.frameCount;
                liveFixedTime = Time.fixedTime;
            }
            var list = new List<Entry>();
            foreach (var c in liveColliders)
            {
                if (!c.enabled || c.destroyed || !c.gameObject.activeInHierarchy) continue;
                var e = new Entry { collider = c, body = c.attachedBody };
                c.GetBox(out e.min, out e.max);
                list.Add(e);
            }
            return list;
        }

        struct Pair : IEquatable<Pair>
        {
            public Collider a, b;

            public bool Equals(Pair o)
            {
                return ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b) || ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a);
            }

            public override bool Equals(object o) { return o is Pair p && Equals(p); }
            public override int GetHashCode() { return RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b); }
        }

        // Pairs in contact after the last step; the value tells a trigger pair.
        static readonly Dictionary<Pair, bool> pairs = new Dictionary<Pair, bool>();

        /// <summary>
        /// One fixed step, run by the frame loop after FixedUpdate: Rigidbodies move, then
        /// OnTriggerEnter/Stay/Exit and OnCollisionEnter/Stay/Exit are sent for the pairs that
        /// touch. A pair whose collider is disabled or destroyed is dropped without Exit, as in Unity.
        /// </summary>
        internal static void Step()
        {
            float dt = Time.fixedDeltaTime;
            var all = Gather();
            foreach (var rb in Engine.Live<Rigidbody>().ToList()) rb.Step(dt, all);
            all = Gather();

            var byCollider = new Dictionary<Collider, Entry>(ReferenceEqualityComparer.Instance);
            foreach (var e in all) byCollider[e.collider] = e;
            var now = new Dictionary<Pair, bool>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    bool trigger;
                    if (Interacts(all[i], all[j], out trigger) && Overlaps(all[i].min, all[i].max, all[j].min, all[j].max, ContactOffset))
                        now[new Pair { a = all[i].collider, b = all[j].collider }] = trigger;
                }

            var events = new List<KeyValuePair<Pair, string>>();
            foreach (var p in now)
                events.Add(new KeyValuePair<Pair, string>(p.Key, pairs.TryGetValue(p.Key, out bool was) && was == p.Value ? "Stay" : "Enter"));
            foreach (var p in pairs)
            {
                if (now.ContainsKey(p.Key) || !byCollider.TryGetValue(p.Key.a, out Entry a) || !byCollider.TryGetValue(p.Key.b, out Entry b)) continue;
                if (Interacts(a, b, out bool trigger) && trigger == p.Value)
                    events.Add(new KeyValuePair<Pair, string>(p.Key, "Exit"));
            }
            pairs.Clear();
            foreach (var p in now) pairs[p.Key] = p.Value;

            // Trigger messages come before collision messages, as in Unity.
            foreach (bool triggers in new[] { true, false })
                foreach (var ev in events)
                {
                    Entry a = byCollider[ev.Key.a], b = byCollider[ev.Key.b];
                    if ((a.collider.isTrigger || b.collider.isTrigger) != triggers) continue;
                    if (triggers)
                    {
                        SendTrigger(a, b, "OnTrigger" + ev.Value);
                        SendTrigger(b, a, "OnTrigger" + ev.Value);
                    }
                    else
                    {
                        bool exit = ev.Value == "Exit";
                        SendCollision(a, b, "OnCollision" + ev.Value, exit);
                        SendCollision(b, a, "OnCollision" + ev.Value, exit);
                    }
                }
        }

        // Whether two colliders report to each other, and whether as triggers. As in Unity: a
        // trigger pair needs a Rigidbody or CharacterController on one side; a collision pair needs
        // a non-kinematic Rigidbody on one side. Colliders of one GameObject or one Rigidbody, and a
        // CharacterController with detectCollisions off, report nothing.
        static bool Interacts(Entry a, Entry b, out bool trigger)
        {
            trigger = a.collider.isTrigger || b.collider.isTrigger;
            if (ReferenceEquals(a.collider.gameObject, b.collider.gameObject)) return false;
            if (a.body != null && ReferenceEquals(a.body, b.body)) return false;
            if (a.collider is CharacterController ca && !ca.detectCollisions) return false;
            if (b.collider is CharacterController cb && !cb.detectCollisions) return false;
            return trigger ? a.HasBody || b.HasBody : a.Dynamic || b.Dynamic;
        }

        // Trigger messages go to the collider's GameObject and to its Rigidbody's, if another one.
        static void SendTrigger(Entry self, Entry other, string message)
        {
            GameObject go = self.collider.gameObject;
            Send(go, message, other.collider);
            if (self.body != null && !ReferenceEquals(self.body.gameObject, go)) Send(self.body.gameObject, message, other.collider);
        }

        // Collision messages go to the Rigidbody's GameObject, or the collider's without one. The
        // contact normal points from the other collider to this one; Exit has no contacts.
        static void SendCollision(Entry self, Entry other, string message, bool exit)
        {
            var contacts = new ContactPoint[0];
            if (!exit)
            {
                Vector3 lo = Max(self.min, other.min), hi = Min(self.max, other.max);
                Separation(self.min, self.max, other.min, other.max, out Vector3 normal);
                contacts = new[] { new ContactPoint((lo + hi) * 0.5f, normal) };
            }
            var collision = new Collision(other.collider, other.body, contacts, Velocity(self) - Velocity(other));
            Send(self.body != null ? self.body.gameObject : self.collider.gameObject, message, collision);
        }

        static void Send(GameObject go, string message, object arg)
        {
            if (go != null) go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }

        static Vector3 Velocity(Entry e)
        {
            if (e.body != null) return e.body.velocity;
            return e.collider is CharacterController cc ? cc.lastVelocity : Vector3.zero;
        }

        // ---- box helpers ----

        // Boxes overlap; a positive margin lets touching boxes count, a negative one needs depth.
        internal static bool Overlaps(Vector3 amin, Vector3 amax, Vector3 bmin, Vector3 bmax, float margin)
        {
            return amin.x <= bmax.x + margin && amax.x >= bmin.x - margin
                && amin.y <= bmax.y + margin && amax.y >= bmin.y - margin
                && amin.z <= bmax.z + margin && amax.z >= bmin.z - margin;
        }

        // The shortest move along one axis that takes box a out of box b; direction is the unit
        // axis of that move, set even when the boxes only touch.
        internal static Vector3 Separation(Vector3 amin, Vector3 amax, Vector3 bmin, Vector3 bmax, out Vector3 direction)
        {
            int axis = 0;
            float best = float.PositiveInfinity, move = 0f, sign = 1f;
            for (int i = 0; i < 3; i++)
            {
                float up = Axis(bmax, i) - Axis(amin, i), down = Axis(amax, i) - Axis(bmin, i);
                float m = up < down ? up : -down;
                if (Math.Abs(m) < best)
                {
                    best = Math.Abs(m);
                    move = m;
                    sign = up < down ? 1f : -1f;
                    axis = i;
                }
            }
            direction = WithAxis(Vector3.zero, axis, sign);
            return WithAxis(Vector3.zero, axis, move);
        }

        internal static float Axis(Vector3 v, int axis) { return axis == 0 ? v.x : axis == 1 ? v.y : v.z; }

        internal static Vector3 WithAxis(Vector3 v, int axis, float value)
        {
            if (axis == 0) v.x = value;
            else if (axis == 1) v.y = value;
            else v.z = value;
            return v;
        }

        static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
        static Vector3 Min(Vector3 a, Vector3 b) { return new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z)); }
        static Vector3 Max(Vector3 a, Vector3 b) { return new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z)); }
    }
}

namespace UnityEngine.AI
{
    // The game imports this namespace and uses none of its types; one type makes the namespace exist.
    internal static class Namespace
    {
    }
}
