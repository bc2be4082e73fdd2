// Stand-in for Unity's physics: colliders as world-space spheres and boxes, queries on them, trigger messages, layers; no dynamics.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    internal struct Shape
    {
        public bool sphere;
        public Vector3 c;
        public float r;
        public Bounds box;
    }

    public abstract class Collider : Component
    {
        public bool enabled = true, isTrigger;
        public Bounds bounds { get { var s = ShapeAt(transform.position, transform.rotation); return s.sphere ? new Bounds(s.c, Vector3.one * (2f * s.r)) : s.box; } }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
        internal abstract Shape ShapeAt(Vector3 pos, Quaternion rot);
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        public Vector3 center;
        internal override Shape ShapeAt(Vector3 pos, Quaternion rot)
        {
            var s = transform.lossyScale;
            return new Shape { sphere = true, c = pos + rot * Vector3.Scale(center, s), r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))) };
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one, center;
        internal override Shape ShapeAt(Vector3 pos, Quaternion rot) { return new Shape { box = Physics.Box(pos, rot, transform.lossyScale, center, size) }; }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public float mass = 1f;
        public Vector3 velocity;
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            var dv = mode == ForceMode.Force || mode == ForceMode.Impulse ? force / mass : force;
            // Velocity changes at once, and Force and Acceleration are scaled by a fixed 0.02
            // step, whereas Unity applies forces during the next physics step using
            // Time.fixedDeltaTime; nothing here moves a body by its velocity.
            velocity += mode == ForceMode.Force || mode == ForceMode.Acceleration ? dv * 0.02f : dv;
        }
        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddForce(new Vector3(x, y, z), mode); }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public float distance { get; internal set; }
    }

    public struct LayerMask
    {
        static readonly string[] names = new string[32];
        static LayerMask() { names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; names[5] = "UI"; }

        public static void DeclareLayer(int layer, string name) { names[layer] = name; }
        public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var n in layerNames) { var layer = NameToLayer(n); if (layer >= 0) mask |= 1 << layer; }
            return mask;
        }
    }

    public static class Physics
    {
        const int DefaultRaycastLayers = ~(1 << 2), AllLayers = -1;
        static HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>>();

        internal static void Reset()
        {
            touching.Clear();
            Rendering.Reset();
        }

        /// <summary>
        /// A rotated box becomes the axis-aligned box that encloses it, so queries and trigger
        /// checks on it are looser than in Unity, which tests the oriented box itself.
        /// </summary>
        internal static Bounds Box(Vector3 pos, Quaternion rot, Vector3 scale, Vector3 center, Vector3 size)
        {
            var h = Vector3.Scale(size, scale) * 0.5f;
            Vector3 ax = rot * new Vector3(h.x, 0, 0), ay = rot * new Vector3(0, h.y, 0), az = rot * new Vector3(0, 0, h.z);
            var e = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
            return new Bounds(pos + rot * Vector3.Scale(center, scale), e * 2f);
        }

        /// <summary>
        /// UseGlobal is treated as Collide, so triggers are hit; this matches Unity only while
        /// Physics.queriesHitTriggers keeps its default of true.
        /// </summary>
        static IEnumerable<Collider> Colliders(int layerMask, QueryTriggerInteraction triggers)
        {
            return Engine.objects.Where(g => g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0)
                .SelectMany(g => g.components.OfType<Collider>())
                .Where(c => c.enabled && !(c.isTrigger && triggers == QueryTriggerInteraction.Ignore)).ToArray();
        }

        static Shape Of(Collider c) { return c.ShapeAt(c.transform.position, c.transform.rotation); }

        static float[] A(Vector3 v) { return new[] { v.x, v.y, v.z }; }
        static Vector3 Axis(int i, float sign) { return new Vector3(i == 0 ? sign : 0, i == 1 ? sign : 0, i == 2 ? sign : 0); }

        static bool Penetration(Shape a, Shape b, out Vector3 dir, out float dist)
        {
            if (!a.sphere && b.sphere)
            {
                var hit = Penetration(b, a, out dir, out dist);
                dir = -dir;
                return hit;
            }
            if (a.sphere && b.sphere)
            {
                var d = a.c - b.c;
                var m = d.magnitude;
                dir = m > 0f ? d / m : Vector3.up;
                dist = a.r + b.r - m;
            }
            else if (a.sphere)
            {
                var d = a.c - b.box.ClosestPoint(a.c);
                var m = d.magnitude;
                if (m > 0f) { dir = d / m; dist = a.r - m; }
                else Least(A(a.c - b.box.min), A(b.box.max - a.c), a.r, out dir, out dist);
            }
            else
            {
                float[] lo = A(a.box.min), hi = A(a.box.max), blo = A(b.box.min), bhi = A(b.box.max), o = new float[3];
                for (int i = 0; i < 3; i++) o[i] = Math.Min(hi[i], bhi[i]) - Math.Max(lo[i], blo[i]);
                int k = Array.IndexOf(o, o.Min());
                dir = Axis(k, A(a.box.center)[k] >= A(b.box.center)[k] ? 1f : -1f);
                dist = o[k];
            }
            return dist > 0f;
        }

        static void Least(float[] toMin, float[] toMax, float extra, out Vector3 dir, out float dist)
        {
            dir = Vector3.up;
            dist = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                if (toMin[i] < dist) { dist = toMin[i]; dir = Axis(i, -1f); }
                if (toMax[i] < dist) { dist = toMax[i]; dir = Axis(i, 1f); }
            }
            dist += extra;
        }

        static bool Cast(Ray ray, float radius, Shape s, out float t)
        {
            Vector3 o = ray.origin, d = ray.direction;
            if (s.sphere)
            {
                var r = s.r + radius;
                var oc = o - s.c;
                float b = Vector3.Dot(oc, d), cc = Vector3.Dot(oc, oc) - r * r, disc = b * b - cc;
                t = -b - (float)Math.Sqrt(Math.Max(disc, 0f));
                return cc > 0f && disc >= 0f && t >= 0f;
            }
            var box = s.box;
            box.Expand(2f * radius);
            return box.IntersectRay(ray, out t) && !box.Contains(o);
        }

        static bool Cast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction q)
        {
            hitInfo = new RaycastHit { distance = float.PositiveInfinity };
            foreach (var c in Colliders(layerMask, q))
            {
                float t;
                if (Cast(ray, radius, Of(c), out t) && t <= maxDistance && t < hitInfo.distance)
                    hitInfo = new RaycastHit { collider = c, distance = t };
            }
            return hitInfo.collider != null;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(ray, 0f, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(new Ray(origin, direction), 0f, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(ray, radius, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        static IEnumerable<Collider> Overlapping(Vector3 position, float radius, int layerMask, QueryTriggerInteraction q)
        {
            var probe = new Shape { sphere = true, c = position, r = radius };
            Vector3 dir;
            float dist;
            return Colliders(layerMask, q).Where(c => Penetration(probe, Of(c), out dir, out dist));
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Overlapping(position, radius, layerMask, queryTriggerInteraction).Any();
        }

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            int count = 0;
            foreach (var c in Overlapping(position, radius, layerMask, queryTriggerInteraction).Take(results.Length)) results[count++] = c;
            return count;
        }

        public static bool ComputePenetration(Collider colliderA, Vector3 positionA, Quaternion rotationA, Collider colliderB, Vector3 positionB, Quaternion rotationB, out Vector3 direction, out float distance)
        {
            if (Penetration(colliderA.ShapeAt(positionA, rotationA), colliderB.ShapeAt(positionB, rotationB), out direction, out distance)) return true;
            direction = Vector3.zero;
            distance = 0f;
            return false;
        }

        /// <summary>
        /// Only OnTriggerEnter and OnTriggerExit are sent, whereas Unity also sends OnTriggerStay
        /// on every physics step and OnCollision messages for solid contacts.
        /// </summary>
        internal static void Step()
        {
            var all = Colliders(AllLayers, QueryTriggerInteraction.Collide).ToArray();
            var shapes = all.Select(Of).ToArray();
            var bodies = all.Select(c => c.attachedRigidbody).ToArray();
            var now = new HashSet<Tuple<Collider, Collider>>();
            for (int i = 0; i < all.Length; i++)
                for (int j = i + 1; j < all.Length; j++)
                {
                    Collider a = all[i], b = all[j];
                    Vector3 dir;
                    float dist;
                    if ((a.isTrigger || b.isTrigger) && bodies[i] != bodies[j] && Penetration(shapes[i], shapes[j], out dir, out dist))
                        now.Add(a.GetInstanceID() < b.GetInstanceID() ? Tuple.Create(a, b) : Tuple.Create(b, a));
                }
            var present = new HashSet<Collider>(all);
            var before = touching;
            touching = now;
            foreach (var pair in before)
                if (!now.Contains(pair) && present.Contains(pair.Item1) && present.Contains(pair.Item2)) Notify(pair, "OnTriggerExit");
            foreach (var pair in now)
                if (!before.Contains(pair)) Notify(pair, "OnTriggerEnter");
            Rendering.Step();
        }

        static void Notify(Tuple<Collider, Collider> pair, string message)
        {
            Notify(pair.Item1, pair.Item2, message);
            Notify(pair.Item2, pair.Item1, message);
        }

        static void Notify(Collider self, Collider other, string message)
        {
            var targets = self.GetComponents<MonoBehaviour>().ToList();
            var body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject) targets.AddRange(body.GetComponents<MonoBehaviour>());
            foreach (var b in targets) Engine.Send(b, message, other);
        }
    }
}
