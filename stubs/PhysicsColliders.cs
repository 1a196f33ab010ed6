// Stand-in for Unity: colliders and the character controller. Plain world boxes, no physics engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        // World axis-aligned box that holds the shape.
        internal virtual void GetBox(out Vector3 min, out Vector3 max)
        {
            min = max = transform.position;
        }

        // The exact world sphere, for shapes that are spheres.
        internal virtual bool GetSphere(out Vector3 centre, out float radius)
        {
            centre = Vector3.zero;
            radius = 0f;
            return false;
        }

        // The Rigidbody this collider belongs to: on its own GameObject or the nearest parent.
        internal Rigidbody attachedBody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var rb = t.gameObject.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        // The box of a local box (centre, half size) turned and scaled by the transform.
        internal static void OrientedBox(Transform t, Vector3 centre, Vector3 half, out Vector3 min, out Vector3 max)
        {
            Vector3 s = t.lossyScale;
            Quaternion r = t.rotation;
            Vector3 c = t.TransformPoint(centre);
            Vector3 ax = r * new Vector3(half.x * Math.Abs(s.x), 0f, 0f);
            Vector3 ay = r * new Vector3(0f, half.y * Math.Abs(s.y), 0f);
            Vector3 az = r * new Vector3(0f, 0f, half.z * Math.Abs(s.z));
            var e = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
                Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
            min = c - e;
            max = c + e;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override void GetBox(out Vector3 min, out Vector3 max)
        {
            OrientedBox(transform, center, size * 0.5f, out min, out max);
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override bool GetSphere(out Vector3 centre, out float r)
        {
            Vector3 s = transform.lossyScale;
            centre = transform.TransformPoint(center);
            r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            return true;
        }

        internal override void GetBox(out Vector3 min, out Vector3 max)
        {
            GetSphere(out Vector3 c, out float r);
            min = c - new Vector3(r, r, r);
            max = c + new Vector3(r, r, r);
        }
    }

    // The capsule stands along its local Y axis and is held by its box.
    public class CapsuleCollider : Collider
    {
        /// <summary>
        /// Unity's CapsuleCollider also has a direction property; here the axis is always local Y
        /// and can't be changed.
        /// </summary>
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;

        internal override void GetBox(out Vector3 min, out Vector3 max)
        {
            OrientedBox(transform, center, new Vector3(radius, Math.Max(height * 0.5f, radius), radius), out min, out max);
        }
    }

    // An upright capsule moved by Move, held by its box. It does not turn with the transform.
    public class CharacterController : Collider
    {
        /// <summary>
        /// These values are fixed here, whereas in Unity stepOffset, skinWidth and slopeLimit are
        /// public properties set per controller.
        /// </summary>
        const float StepOffset = 0.3f;
        const float Skin = 0.02f;
        const float Eps = 1e-4f;

        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public bool detectCollisions { get; set; } = true;
        public bool isGrounded { get; private set; }

        /// <summary>
        /// Unity exposes this as the public velocity property; here it is internal and is set at
        /// the end of each Move.
        /// </summary>
        internal Vector3 lastVelocity;

        internal override void GetBox(out Vector3 min, out Vector3 max)
        {
            Vector3 s = transform.lossyScale;
            float r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.z));
            float h = Math.Max(height * 0.5f * Math.Abs(s.y), r);
            Vector3 c = transform.TransformPoint(center);
            min = c - new Vector3(r, h, r);
            max = c + new Vector3(r, h, r);
        }

        /// <summary>
        /// Moves by motion, axis by axis (Y, then X, then Z), stopping at solid colliders; a low
        /// obstacle (up to the step offset) is stepped onto. Each collider hit is reported with
        /// OnControllerColliderHit.
        /// </summary>
        public void Move(Vector3 motion)
        {
            // Unity's Move returns CollisionFlags; this one returns nothing, so callers can only
            // read isGrounded and the hit messages.
            if (!enabled || !gameObject.activeInHierarchy) return;
            var solids = new List<Physics.Entry>();
            foreach (var e in Physics.Gather())
            {
                if (e.collider.isTrigger || ReferenceEquals(e.collider, this) || e.collider.transform.IsChildOf(transform)) continue;
                if (e.collider is CharacterController other && !other.detectCollisions) continue;
                solids.Add(e);
            }
            GetBox(out Vector3 min, out Vector3 max);
            Vector3 start = min;
            var hits = new List<ControllerColliderHit>();
            var moveDirection = motion.normalized;
            bool below = false;

            // Sunk a little into something (spawned into the ground): stand on top of it.
            foreach (var s in solids)
            {
                float lift = s.max.y - min.y;
                if (Physics.Overlaps(min, max, s.min, s.max, -Eps) && lift > 0f && lift <= (max.y - min.y) * 0.5f)
                {
                    min.y += lift;
                    max.y += lift;
                    below = true;
                }
            }

            foreach (int axis in new[] { 1, 0, 2 })
            {
                float d = Physics.Axis(motion, axis);
                if (d == 0f) continue;
                float allowed = d;
                Physics.Entry blocker = null;
                foreach (var s in solids)
                {
                    if (!OverlapsAcross(min, max, s.min, s.max, axis)) continue;
                    float gap = d > 0f ? Physics.Axis(s.min, axis) - Physics.Axis(max, axis) : Physics.Axis(s.max, axis) - Physics.Axis(min, axis);
                    if (d > 0f ? gap < -Eps || gap >= allowed : gap > Eps || gap <= allowed) continue;
                    allowed = d > 0f ? Math.Max(gap, 0f) : Math.Min(gap, 0f);
                    blocker = s;
                }
                if (blocker != null && axis != 1 && TryStep(solids, ref min, ref max, axis, d, blocker)) continue;
                min = Physics.WithAxis(min, axis, Physics.Axis(min, axis) + allowed);
                max = Physics.WithAxis(max, axis, Physics.Axis(max, axis) + allowed);
                if (blocker == null) continue;
                if (axis == 1 && d < 0f) below = true;
                Vector3 normal = Physics.WithAxis(Vector3.zero, axis, d > 0f ? -1f : 1f);
                Vector3 point = (min + max) * 0.5f;
                point = Physics.WithAxis(point, axis, Physics.Axis(d > 0f ? max : min, axis));
                hits.Add(new ControllerColliderHit(blocker.collider, point, normal, moveDirection));
            }

            if (!below && motion.y <= 0f)
            {
                foreach (var s in solids)
                {
                    float gap = min.y - s.max.y;
                    if (gap >= -Eps && gap <= Skin && OverlapsAcross(min, max, s.min, s.max, 1)) below = true;
                }
            }

            Vector3 moved = min - start;
            transform.position = transform.position + moved;
            isGrounded = below;
            float dt = Time.deltaTime;
            lastVelocity = dt > 0f ? moved * (1f / dt) : Vector3.zero;
            foreach (var hit in hits)
                gameObject.SendMessage("OnControllerColliderHit", hit, SendMessageOptions.DontRequireReceiver);
        }

        // Steps onto an obstacle whose top is within the step offset, if the space above is free.
        bool TryStep(List<Physics.Entry> solids, ref Vector3 min, ref Vector3 max, int axis, float d, Physics.Entry blocker)
        {
            float lift = blocker.max.y - min.y;
            if (lift <= 0f || lift > StepOffset) return false;
            Vector3 shift = Physics.WithAxis(new Vector3(0f, lift + Eps, 0f), axis, d);
            Vector3 a = min + shift, b = max + shift;
            foreach (var s in solids)
                if (Physics.Overlaps(a, b, s.min, s.max, -Eps)) return false;
            min = a;
            max = b;
            return true;
        }

        // Overlap on the two axes other than the one moved along (touching does not count).
        static bool OverlapsAcross(Vector3 amin, Vector3 amax, Vector3 bmin, Vector3 bmax, int axis)
        {
            for (int i = 0; i < 3; i++)
            {
                if (i == axis) continue;
                if (Physics.Axis(amin, i) >= Physics.Axis(bmax, i) - Eps || Physics.Axis(amax, i) <= Physics.Axis(bmin, i) + Eps) return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Unlike Unity's ControllerColliderHit, this hit has no controller, rigidbody, transform or
    /// moveLength.
    /// </summary>
    public class ControllerColliderHit
    {
        internal ControllerColliderHit(Collider collider, Vector3 point, Vector3 normal, Vector3 moveDirection)
        {
            this.collider = collider;
            this.point = point;
            this.normal = normal;
            this.moveDirection = moveDirection;
        }

        public Collider collider { get; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Vector3 point { get; }
        public Vector3 normal { get; }
        public Vector3 moveDirection { get; }
    }
}
