// Stand-in for Unity: Rigidbody (velocity, gravity, forces, constraints) and joints. Plain integration, no rotation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        const float Friction = 0.6f;

        public float mass { get; set; } = 1f;
        public Vector3 velocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public RigidbodyConstraints constraints { get; set; }

        internal Vector3 pendingForce;
        internal bool hasMove;
        internal Vector3 movePosition;

        public void MovePosition(Vector3 position)
        {
            movePosition = position;
            hasMove = true;
        }

        // As ForceMode.Force: the force acts over the next step. It falls to 0 at the radius.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            Vector3 d = transform.position - explosionPosition;
            float distance = d.magnitude;
            if (explosionRadius > 0f && distance > explosionRadius) return;
            float f = explosionRadius > 0f ? explosionForce * (1f - distance / explosionRadius) : explosionForce;
            pendingForce = pendingForce + (distance > 1e-5f ? d * (1f / distance) : Vector3.up) * f;
        }

        /// <summary>
        /// One fixed step: MovePosition, then (if not kinematic) forces, gravity and velocity move
        /// the transform; the body is pushed out of solid static or kinematic colliders, losing the
        /// speed into them, and slides with friction on what it rests on.
        /// </summary>
        internal void Step(float dt, List<Physics.Entry> all)
        {
            if (hasMove)
            {
                transform.position = movePosition;
                hasMove = false;
            }
            Vector3 force = pendingForce;
            pendingForce = Vector3.zero;
            if (isKinematic) return;
            Vector3 v = velocity + force * (dt / Math.Max(mass, 1e-6f));
            if (useGravity) v = v + Physics.gravity * dt;
            if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
            transform.position = transform.position + v * dt;

            bool resting = false;
            foreach (var own in all)
            {
                if (!ReferenceEquals(own.body, this) || own.collider.isTrigger) continue;
                foreach (var o in all)
                {
                    // Dynamic colliders are skipped here, so two non-kinematic bodies pass through
                    // each other, unlike Unity, where they collide.
                    if (ReferenceEquals(o.body, this) || o.collider.isTrigger || o.Dynamic) continue;
                    if (o.collider is CharacterController cc && !cc.detectCollisions) continue;
                    own.collider.GetBox(out Vector3 min, out Vector3 max);
                    if (!Physics.Overlaps(min, max, o.min, o.max, -1e-4f)) continue;
                    Vector3 push = Physics.Separation(min, max, o.min, o.max, out _);
                    // The push moves every axis, frozen ones included; in Unity, contacts do not
                    // move a body along a frozen position axis.
                    transform.position = transform.position + push;
                    if (push.x != 0f && push.x * v.x < 0f) v.x = 0f;
                    if (push.y != 0f && push.y * v.y < 0f) v.y = 0f;
                    if (push.z != 0f && push.z * v.z < 0f) v.z = 0f;
                    if (push.y > 0f) resting = true;
                }
            }
            if (resting)
            {
                var h = new Vector3(v.x, 0f, v.z);
                float speed = h.magnitude, loss = Friction * Math.Abs(Physics.gravity.y) * dt;
                h = speed > loss ? h * ((speed - loss) / speed) : Vector3.zero;
                v = new Vector3(h.x, v.y, h.z);
            }
            velocity = v;
        }
    }

    /// <summary>
    /// This class is empty: unlike Unity's CharacterJoint, it has no connected body or limits and
    /// holds nothing together.
    /// </summary>
    public class CharacterJoint : Component
    {
    }
}
