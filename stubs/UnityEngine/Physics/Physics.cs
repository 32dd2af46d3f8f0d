// Stand-in for UnityEngine.Physics and QueryTriggerInteraction (Unity's engine is not available here): ray and sphere queries and trigger messages, worked out on the colliders' shapes without a physics engine.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        /// <summary>A collider in world space: the segment a-b swept by radius.</summary>
        internal struct Shape
        {
            internal Vector3 a, b;
            internal float radius;
        }

        // Trigger pairs that overlapped at the last fixed step.
        static readonly List<KeyValuePair<Collider, Collider>> touching = new List<KeyValuePair<Collider, Collider>>();

        static Physics()
        {
            Engine.Resetting += () => touching.Clear();
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = new RaycastHit();
            Vector3 d = direction.normalized;
            if (d == Vector3.zero)
            {
                return false;
            }
            bool found = false;
            foreach (Collider c in Colliders())
            {
                float t;
                if (Queried(c, layerMask, queryTriggerInteraction) && RayHits(c.WorldShape(), origin, d, out t) && t <= maxDistance && (!found || t < hitInfo.distance))
                {
                    hitInfo = new RaycastHit(c, origin + d * t, t);
                    found = true;
                }
            }
            return found;
        }

        // Only the start of the sweep: the colliders within radius of origin, reported as Unity reports
        // a sweep's initial overlaps (distance 0, point zero).
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Colliders())
            {
                Shape s = c.WorldShape();
                if (Queried(c, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal) && (origin - ClosestOnCore(s, origin)).magnitude <= s.radius + radius)
                {
                    hits.Add(new RaycastHit(c, Vector3.zero, 0f));
                }
            }
            return hits.ToArray();
        }

        /// <summary>Sends OnTriggerEnter/Exit for trigger pairs that began or stopped overlapping; run after each fixed step's FixedUpdate.</summary>
        internal static void UpdateTriggers()
        {
            List<Collider> colliders = Colliders();
            Shape[] shapes = colliders.Select(c => c.WorldShape()).ToArray();
            List<KeyValuePair<Collider, Collider>> now = new List<KeyValuePair<Collider, Collider>>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if ((a.isTrigger || b.isTrigger) && a.transform.root != b.transform.root && Overlap(a, shapes[i], b, shapes[j]))
                    {
                        now.Add(new KeyValuePair<Collider, Collider>(a, b));
                    }
                }
            }
            // A destroyed, disabled or deactivated collider is no longer listed, so its pairs exit here.
            foreach (KeyValuePair<Collider, Collider> pair in touching.ToArray())
            {
                if (!now.Any(p => Same(p, pair)))
                {
                    touching.Remove(pair);
                    SendTrigger(pair, "OnTriggerExit");
                }
            }
            foreach (KeyValuePair<Collider, Collider> pair in now)
            {
                if (!touching.Any(p => Same(p, pair)))
                {
                    touching.Add(pair);
                    SendTrigger(pair, "OnTriggerEnter");
                }
            }
        }

        static List<Collider> Colliders()
        {
            List<Collider> list = new List<Collider>();
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (go.activeInHierarchy)
                {
                    foreach (Component c in go.components)
                    {
                        Collider collider = c as Collider;
                        if (collider != null && collider.enabled)
                        {
                            list.Add(collider);
                        }
                    }
                }
            }
            return list;
        }

        static bool Queried(Collider c, int layerMask, QueryTriggerInteraction query)
        {
            // UseGlobal hits triggers, as Unity's default queriesHitTriggers is true.
            return (layerMask & (1 << c.gameObject.layer)) != 0 && !(c.isTrigger && query == QueryTriggerInteraction.Ignore);
        }

        static bool Same(KeyValuePair<Collider, Collider> p, KeyValuePair<Collider, Collider> q)
        {
            return (ReferenceEquals(p.Key, q.Key) && ReferenceEquals(p.Value, q.Value)) || (ReferenceEquals(p.Key, q.Value) && ReferenceEquals(p.Value, q.Key));
        }

        static void SendTrigger(KeyValuePair<Collider, Collider> pair, string message)
        {
            SendTrigger(pair.Key.gameObject, message, pair.Value);
            SendTrigger(pair.Value.gameObject, message, pair.Key);
        }

        static void SendTrigger(GameObject go, string message, Collider other)
        {
            if (go.destroyed || !go.activeInHierarchy)
            {
                return;
            }
            // As in Unity, disabled behaviours get trigger messages too.
            foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
            {
                if (b.awoken && !b.destroyed)
                {
                    Engine.Send(b, message, other);
                }
            }
        }

        #region Geometry

        static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p)
        {
            Vector3 ab = b - a;
            float len2 = ab.sqrMagnitude;
            return len2 < 1e-12f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len2);
        }

        // The nearest point to p of the shape's segment.
        internal static Vector3 ClosestOnCore(Shape s, Vector3 p)
        {
            return ClosestOnSegment(s.a, s.b, p);
        }

        static float CoreDistance(Shape s, Vector3 p)
        {
            return (p - ClosestOnCore(s, p)).magnitude;
        }

        // A collider of no primitive shape (the voxel map's) is met where its ClosestPoint comes within the other's radius of the other's segment.
        static bool Overlap(Collider a, Shape s, Collider b, Shape t)
        {
            if (!(b is SphereCollider || b is CapsuleCollider))
            {
                return Reaches(b, s);
            }
            if (!(a is SphereCollider || a is CapsuleCollider))
            {
                return Reaches(a, t);
            }
            return Overlap(s, t);
        }

        static bool Reaches(Collider c, Shape s)
        {
            Vector3 p = ClosestOnCore(s, c.ClosestPoint(Middle(s)));
            return (c.ClosestPoint(p) - p).magnitude <= s.radius;
        }

        static bool Overlap(Shape s, Shape t)
        {
            if ((Middle(s) - Middle(t)).magnitude > Reach(s) + Reach(t))
            {
                return false;
            }
            // The distance from a point of s's segment to t's core is convex along the segment: ternary search.
            float lo = 0f, hi = 1f;
            for (int i = 0; i < 40 && s.a != s.b; i++)
            {
                float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
                if (CoreDistance(t, Vector3.Lerp(s.a, s.b, m1)) <= CoreDistance(t, Vector3.Lerp(s.a, s.b, m2)))
                {
                    hi = m2;
                }
                else
                {
                    lo = m1;
                }
            }
            return CoreDistance(t, Vector3.Lerp(s.a, s.b, (lo + hi) * 0.5f)) <= s.radius + t.radius;
        }

        static Vector3 Middle(Shape s)
        {
            return (s.a + s.b) * 0.5f;
        }

        // The radius of a sphere around Middle that holds the shape.
        static float Reach(Shape s)
        {
            return (s.b - s.a).magnitude * 0.5f + s.radius;
        }

        // Where the ray (unit direction d) enters the shape; a ray starting inside hits nothing, as in Unity.
        static bool RayHits(Shape s, Vector3 o, Vector3 d, out float distance)
        {
            distance = Mathf.Infinity;
            if (CoreDistance(s, o) < s.radius)
            {
                return false;
            }
            distance = Mathf.Min(RaySphere(o, d, s.a, s.radius), RaySphere(o, d, s.b, s.radius));
            Vector3 axis = s.b - s.a;
            float length = axis.magnitude;
            if (length > 1e-6f)
            {
                // The side of the cylinder between the two end spheres.
                axis /= length;
                Vector3 w = o - s.a;
                Vector3 dp = d - axis * Vector3.Dot(d, axis);
                Vector3 wp = w - axis * Vector3.Dot(w, axis);
                float qa = dp.sqrMagnitude, qb = Vector3.Dot(wp, dp), qc = wp.sqrMagnitude - s.radius * s.radius;
                float disc = qb * qb - qa * qc;
                if (qa > 1e-12f && disc >= 0f)
                {
                    float t = (-qb - Mathf.Sqrt(disc)) / qa;
                    float along = Vector3.Dot(w + d * t, axis);
                    if (t >= 0f && along >= 0f && along <= length && t < distance)
                    {
                        distance = t;
                    }
                }
            }
            if (float.IsInfinity(distance))
            {
                return false;
            }
            return true;
        }

        static float RaySphere(Vector3 o, Vector3 d, Vector3 center, float radius)
        {
            Vector3 w = o - center;
            float b = Vector3.Dot(w, d), c = w.sqrMagnitude - radius * radius;
            float disc = b * b - c;
            if (disc < 0f)
            {
                return Mathf.Infinity;
            }
            float t = -b - Mathf.Sqrt(disc);
            return t >= 0f ? t : Mathf.Infinity;
        }

        #endregion
    }
}
