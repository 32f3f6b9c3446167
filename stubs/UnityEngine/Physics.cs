// Stand-in for the Unity engine (Physics, colliders, Rigidbody, collisions): plain physics, boxes as axis-aligned world boxes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force,
        Impulse
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        /// <summary>
        /// Colliders without their own override, such as capsule and mesh here, report a zero-size
        /// box at the object's position; Unity gives their real world extent.
        /// </summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        internal bool Usable => !_dead && enabled && gameObject.Live && gameObject.activeInHierarchy;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                // Rotation is ignored: the box stays axis-aligned and the center is only scaled,
                // while Unity's bounds enclose the rotated box.
                Vector3 s = transform.lossyScale, z = Vector3.Scale(size, s);
                return new Bounds(transform.position + Vector3.Scale(center, s), new Vector3(Math.Abs(z.x), Math.Abs(z.y), Math.Abs(z.z)));
            }
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public int direction { get; set; } = 1;
        public float height { get; set; } = 2;
        public float radius { get; set; } = 0.5f;
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public float distance { get; internal set; }
        public Vector3 normal { get; internal set; }
        public Vector3 point { get; internal set; }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public ContactPoint[] contacts { get; internal set; }
        public GameObject gameObject => collider?.gameObject;
        public Vector3 relativeVelocity { get; internal set; }
    }

    public class Rigidbody : Component
    {
        Vector3 _force, _impulse;

        public float mass { get; set; } = 1;
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public Vector3 centerOfMass { get; set; }
        public bool isKinematic { get; set; }

        public Quaternion rotation
        {
            get => transform.rotation;
            set => transform.rotation = value;
        }

        public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (mode == ForceMode.Impulse) _impulse += force;
            else _force += force;
        }

        /// <summary>
        /// The position is dropped, so no torque results, unlike Unity.
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode) => AddForce(force, mode);
        public void AddRelativeForce(Vector3 force) => AddForce(transform.TransformDirection(force));
        /// <summary>
        /// Empty body: Unity would change angular velocity.
        /// </summary>
        public void AddTorque(Vector3 torque) { }
        public void MoveRotation(Quaternion rot) => rotation = rot;

        internal void Integrate(float dt)
        {
            if (!isKinematic)
            {
                velocity += (_force * dt + _impulse) * (1f / mass);
                var p = transform.position;
                // Only x and z move; vertical velocity is never applied, and no gravity, drag or
                // collision response runs, unlike Unity.
                transform.position = new Vector3(p.x + velocity.x * dt, p.y, p.z + velocity.z * dt);
            }
            _force = _impulse = Vector3.zero;
        }
    }

    public static class Physics
    {
        static readonly HashSet<(Rigidbody, Collider)> Inside = new HashSet<(Rigidbody, Collider)>();

        static IEnumerable<T> Live<T>() where T : Component
        {
            foreach (var go in GameObject.LiveActive())
                foreach (var c in go._components.ToArray())
                    if (c is T t) yield return t;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            Vector3 d = direction.normalized;
            bool found = false;
            // Only box colliders can be hit and triggers are always skipped, whereas Unity by
            // default also hits triggers.
            foreach (var box in Live<BoxCollider>())
            {
                if (!box.Usable || box.isTrigger || (layerMask & (1 << box.gameObject.layer)) == 0) continue;
                Bounds b = box.bounds;
                Vector3 min = b.min, max = b.max;
                float near = float.NegativeInfinity, far = float.PositiveInfinity;
                var normal = Vector3.zero;
                bool miss = false;
                for (int i = 0; i < 3 && !miss; i++)
                {
                    float o = i == 0 ? origin.x : i == 1 ? origin.y : origin.z, v = i == 0 ? d.x : i == 1 ? d.y : d.z;
                    float lo = i == 0 ? min.x : i == 1 ? min.y : min.z, hi = i == 0 ? max.x : i == 1 ? max.y : max.z;
                    if (Math.Abs(v) < 1e-9f)
                    {
                        miss = o < lo || o > hi;
                        continue;
                    }
                    float t1 = (lo - o) / v, t2 = (hi - o) / v;
                    if (t1 > t2) (t1, t2) = (t2, t1);
                    if (t1 > near)
                    {
                        near = t1;
                        normal = new Vector3(i == 0 ? -Math.Sign(v) : 0, i == 1 ? -Math.Sign(v) : 0, i == 2 ? -Math.Sign(v) : 0);
                    }
                    far = Math.Min(far, t2);
                }
                if (miss || near > far || near < 0 || near > maxDistance || found && near >= hitInfo.distance) continue;
                found = true;
                hitInfo = new RaycastHit { collider = box, distance = near, normal = normal, point = origin + d * near };
            }
            return found;
        }

        internal static void Step(float dt)
        {
            var bodies = new List<Rigidbody>(Live<Rigidbody>());
            foreach (var rb in bodies) rb.Integrate(dt);
            var triggers = new List<BoxCollider>();
            foreach (var box in Live<BoxCollider>())
                if (box.isTrigger && box.Usable) triggers.Add(box);
            foreach (var rb in bodies)
                foreach (var trigger in triggers)
                {
                    if (rb._dead || trigger.GetComponentInParent<Rigidbody>() == rb) continue;
                    bool inside = trigger.Usable && trigger.bounds.Contains(rb.transform.position);
                    // Leaving only clears the pair; no OnTriggerExit or OnTriggerStay is sent,
                    // unlike Unity.
                    if (!inside) Inside.Remove((rb, trigger));
                    else if (Inside.Add((rb, trigger)))
                    {
                        var own = rb.GetComponentInChildren<Collider>();
                        foreach (var c in trigger.gameObject._components.ToArray()) Engine.Send(c, "OnTriggerEnter", own);
                        foreach (var c in rb.gameObject._components.ToArray()) Engine.Send(c, "OnTriggerEnter", trigger);
                    }
                }
            Inside.RemoveWhere(p => p.Item1._dead || p.Item2._dead);
        }

        internal static void Reset() => Inside.Clear();
    }
}
