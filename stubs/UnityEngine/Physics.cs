// Stands in for the Unity engine: box colliders as world AABBs, raycasts, a simple rigidbody step and the trigger/collision message pass.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }
    public enum CollisionDetectionMode { Discrete = 0, Continuous = 1, ContinuousDynamic = 2 }
    public enum RigidbodyInterpolation { None = 0, Interpolate = 1, Extrapolate = 2 }
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public class Collider : Component
    {
        bool m_Enabled = true, m_IsTrigger;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>() ?? GetComponent<Rigidbody>();
        /// <summary>
        /// Any collider other than BoxCollider is a box of zero size at its transform's position,
        /// so rays and contacts treat it as a point, unlike Unity, which uses the collider's real
        /// shape.
        /// </summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        public Vector3 ClosestPointOnBounds(Vector3 position) => bounds.ClosestPoint(position);
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            // The ray is tested against the world axis-aligned bounds, here and in RaycastAll
            // alike, so a rotated box is hit on its enclosing box rather than on its own faces as
            // in Unity.
            if (!Physics.RayBox(bounds, ray.origin, ray.direction, maxDistance, out float d, out Vector3 n)) return false;
            hitInfo = new RaycastHit { point = ray.GetPoint(d), normal = n, distance = d, collider = this };
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        Vector3 m_Center, m_Size = Vector3.one;
        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 size { get => m_Size; set => m_Size = value; }
        /// <summary>The world axis-aligned box around the transformed local box.</summary>
        public override Bounds bounds
        {
            get
            {
                var m = transform.localToWorldMatrix;
                var e = m_Size * 0.5f;
                var ext = new Vector3(
                    Math.Abs(m.m00) * e.x + Math.Abs(m.m01) * e.y + Math.Abs(m.m02) * e.z,
                    Math.Abs(m.m10) * e.x + Math.Abs(m.m11) * e.y + Math.Abs(m.m12) * e.z,
                    Math.Abs(m.m20) * e.x + Math.Abs(m.m21) * e.y + Math.Abs(m.m22) * e.z);
                return new Bounds(m.MultiplyPoint3x4(m_Center), ext * 2);
            }
        }
    }

    public class Collider2D : Behaviour
    {
        /// <summary>No 2D shape is ever set up, so no point is inside.</summary>
        public bool OverlapPoint(Vector2 point) => false;
    }

    /// <summary>
    /// Step reads only velocity, drag, useGravity, isKinematic and the position bits of
    /// constraints; mass, angularDrag, interpolation, collision detection and the rotation bits are
    /// stored but never change motion, unlike Unity, where they do.
    /// </summary>
    public class Rigidbody : Component
    {
        Vector3 m_Velocity;
        float m_Mass = 1, m_Drag, m_AngularDrag = 0.05f;
        bool m_UseGravity = true, m_IsKinematic;
        RigidbodyConstraints m_Constraints;
        RigidbodyInterpolation m_Interpolate;
        CollisionDetectionMode m_CollisionDetection;
        public Vector3 velocity { get => m_Velocity; set => m_Velocity = value; }
        public float mass { get => m_Mass; set => m_Mass = value; }
        public float drag { get => m_Drag; set => m_Drag = value; }
        public float angularDrag { get => m_AngularDrag; set => m_AngularDrag = value; }
        public bool useGravity { get => m_UseGravity; set => m_UseGravity = value; }
        public bool isKinematic { get => m_IsKinematic; set => m_IsKinematic = value; }
        public RigidbodyConstraints constraints { get => m_Constraints; set => m_Constraints = value; }
        public RigidbodyInterpolation interpolation { get => m_Interpolate; set => m_Interpolate = value; }
        public CollisionDetectionMode collisionDetectionMode { get => m_CollisionDetection; set => m_CollisionDetection = value; }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public ContactPoint[] contacts { get; internal set; }
        public Transform transform => collider?.transform;
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        public Transform transform => collider?.transform;
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 4, DefaultRaycastLayers = -5, AllLayers = -1;
        /// <summary>
        /// Fixed here with only a getter, whereas Unity lets Physics.gravity be set.
        /// </summary>
        public static Vector3 gravity { get; } = new Vector3(0, -9.81f, 0);
        static HashSet<(Collider, Collider)> contacts = new();
        internal static void Reset() { contacts.Clear(); }

        /// <summary>Colliders that take part in physics now: enabled, on active objects in the scene.</summary>
        static List<Collider> Live()
        {
            var l = new List<Collider>();
            foreach (var g in EngineLoop.gameObjects)
                if (!g.m_destroyed && g.activeInHierarchy)
                    foreach (var c in g.m_comps) if (c is Collider col && col.enabled && !col.m_destroyed) l.Add(col);
            return l;
        }

        internal static bool RayBox(Bounds b, Vector3 o, Vector3 d, float max, out float dist, out Vector3 normal)
        {
            float t0 = float.NegativeInfinity, t1 = float.PositiveInfinity; int axis = -1; float sign = 0;
            Vector3 mn = b.min, mx = b.max;
            dist = 0; normal = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-12f) { if (o[i] < mn[i] || o[i] > mx[i]) return false; continue; }
                float a = (mn[i] - o[i]) / d[i], c = (mx[i] - o[i]) / d[i];
                if (a > c) (a, c) = (c, a);
                if (a > t0) { t0 = a; axis = i; sign = -Math.Sign(d[i]); }
                t1 = Math.Min(t1, c);
                if (t0 > t1) return false;
            }
            if (t0 < 0 || t0 > max || axis < 0) return false;
            dist = t0; normal[axis] = sign;
            return true;
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            var dir = direction.normalized;
            var hits = new List<RaycastHit>();
            foreach (var c in Live())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.isTrigger && q == QueryTriggerInteraction.Ignore) continue;
                if (RayBox(c.bounds, origin, dir, maxDistance, out float d, out Vector3 n))
                    hits.Add(new RaycastHit { point = origin + dir * d, normal = n, distance = d, collider = c });
            }
            return hits.ToArray();
        }

        /// <summary>One fixed step: moves dynamic rigidbodies (gravity, velocity, push-out from solid boxes), then sends trigger and collision messages.</summary>
        internal static void Step(float dt)
        {
            var live = Live();
            var bodies = live.Select(c => c.attachedRigidbody).ToArray();
            foreach (var g in EngineLoop.gameObjects.ToArray())
            {
                if (g.m_destroyed || !g.activeInHierarchy || !(g.GetComponent(typeof(Rigidbody)) is Rigidbody rb) || rb.isKinematic) continue;
                if (rb.useGravity) rb.velocity += gravity * dt;
                if (rb.drag > 0) rb.velocity *= Math.Max(0, 1 - rb.drag * dt);
                var v = rb.velocity;
                var cs = rb.constraints;
                if ((cs & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
                if ((cs & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
                if ((cs & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
                g.m_trs.position += v * dt;
                foreach (var mine in live)
                {
                    if (mine.m_go != g || mine.isTrigger) continue;
                    Bounds a = mine.bounds;
                    for (int j = 0; j < live.Count; j++)
                    {
                        var other = live[j];
                        if (other.isTrigger || bodies[j] == rb) continue;
                        Bounds b = other.bounds;
                        if (!a.Intersects(b)) continue;
                        // push out along the axis of least penetration
                        int axis = 0; float best = float.MaxValue, push = 0;
                        for (int i = 0; i < 3; i++)
                        {
                            float up = b.max[i] - a.min[i], down = a.max[i] - b.min[i], p = up < down ? up : -down;
                            if (Math.Abs(p) < best) { best = Math.Abs(p); axis = i; push = p; }
                        }
                        var pos = g.m_trs.position; pos[axis] += push; g.m_trs.position = pos; a = mine.bounds;
                        var vel = rb.velocity;
                        if (vel[axis] * push < 0) { vel[axis] = 0; rb.velocity = vel; }
                    }
                }
            }

            var now = new HashSet<(Collider, Collider)>();
            var boxes = live.Select(c => c.bounds).ToArray();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i], b = live[j];
                    if (a.m_go == b.m_go || !boxes[i].Intersects(boxes[j])) continue;
                    var ra = bodies[i]; var rb = bodies[j];
                    if (ra == null && rb == null || ra != null && ra == rb) continue;
                    if (!(a.isTrigger || b.isTrigger) && (ra == null || ra.isKinematic) && (rb == null || rb.isKinematic)) continue;
                    var key = a.m_id < b.m_id ? (a, b) : (b, a);
                    now.Add(key);
                    Contact(key.Item1, key.Item2, contacts.Contains(key) ? "Stay" : "Enter");
                }
            foreach (var key in contacts)
                if (!now.Contains(key) && Alive(key.Item1) && Alive(key.Item2)) Contact(key.Item1, key.Item2, "Exit");
            contacts = now;
        }

        static bool Alive(Collider c) => !c.m_destroyed && c.enabled && c.m_go.activeInHierarchy;

        static void Contact(Collider a, Collider b, string phase)
        {
            bool trigger = a.isTrigger || b.isTrigger;
            Deliver(a, b, phase, trigger);
            Deliver(b, a, phase, trigger);
        }

        static void Deliver(Collider self, Collider other, string phase, bool trigger)
        {
            object arg = other;
            if (!trigger)
            {
                // A Collision gets one contact point, the point on the other collider's bounds
                // nearest this collider's bounds centre, unlike Unity, which reports the actual
                // contact points.
                var p = other.bounds.ClosestPoint(self.bounds.center);
                arg = new Collision { collider = other, contacts = new[] { new ContactPoint { point = p } } };
            }
            string msg = (trigger ? "OnTrigger" : "OnCollision") + phase;
            var targets = self.m_go.m_comps.OfType<MonoBehaviour>().ToList();
            var body = self.attachedRigidbody;
            if (body != null && body.m_go != self.m_go) targets.AddRange(body.m_go.m_comps.OfType<MonoBehaviour>());
            foreach (var mb in targets) if (!mb.m_destroyed) EngineLoop.Send(mb, msg, new[] { arg });
        }
    }
}
