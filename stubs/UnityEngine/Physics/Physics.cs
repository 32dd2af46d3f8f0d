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

        /// <summary>A collider in world space: the segment a-b swept by radius, or an oriented box (center a).</summary>
        internal struct Shape
        {
            internal bool isBox;
            internal Vector3 a, b;
            internal float radius;
            internal Quaternion rotation;
            internal Vector3 extents;
        }

        // Trigger pairs that overlapped at the last fixed step.
        static readonly List<KeyValuePair<Collider, Collider>> touching = new List<KeyValuePair<Collider, Collider>>();

        static Physics()
        {
            Engine.Resetting += () => touching.Clear();
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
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
                Vector3 normal;
                if (Queried(c, layerMask, queryTriggerInteraction) && RayHits(c.WorldShape(), origin, d, out t, out normal) && t <= maxDistance && (!found || t < hitInfo.distance))
                {
                    hitInfo = new RaycastHit(c, origin + d * t, normal, t);
                    found = true;
                }
            }
            return found;
        }

        // Only the start of the sweep: the colliders within radius of origin, reported as Unity reports
        // a sweep's initial overlaps (distance 0, point zero, normal against the direction).
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Colliders())
            {
                Shape s = c.WorldShape();
                if (Queried(c, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal) && (origin - ClosestOnCore(s, origin)).magnitude <= s.radius + radius)
                {
                    hits.Add(new RaycastHit(c, Vector3.zero, -direction.normalized, 0f));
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
                    if ((a.isTrigger || b.isTrigger) && a.transform.root != b.transform.root && Overlap(shapes[i], shapes[j]))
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

        // The nearest point to p of the shape's segment or box (p itself inside the box).
        static Vector3 ClosestOnCore(Shape s, Vector3 p)
        {
            if (!s.isBox)
            {
                return ClosestOnSegment(s.a, s.b, p);
            }
            Vector3 local = Quaternion.Inverse(s.rotation) * (p - s.a);
            local = new Vector3(Mathf.Clamp(local.x, -s.extents.x, s.extents.x), Mathf.Clamp(local.y, -s.extents.y, s.extents.y), Mathf.Clamp(local.z, -s.extents.z, s.extents.z));
            return s.a + s.rotation * local;
        }

        static float CoreDistance(Shape s, Vector3 p)
        {
            return (p - ClosestOnCore(s, p)).magnitude;
        }

        static bool Overlap(Shape s, Shape t)
        {
            if ((Middle(s) - Middle(t)).magnitude > Reach(s) + Reach(t))
            {
                return false;
            }
            if (s.isBox && t.isBox)
            {
                return BoxesOverlap(s, t);
            }
            if (s.isBox)
            {
                Shape swap = s;
                s = t;
                t = swap;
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
            return s.isBox ? s.extents.magnitude : (s.b - s.a).magnitude * 0.5f + s.radius;
        }

        // Separating axis test: the boxes' 3 + 3 face normals and the 9 cross products of their edges.
        static bool BoxesOverlap(Shape s, Shape t)
        {
            Vector3[] u = { s.rotation * Vector3.right, s.rotation * Vector3.up, s.rotation * Vector3.forward };
            Vector3[] v = { t.rotation * Vector3.right, t.rotation * Vector3.up, t.rotation * Vector3.forward };
            List<Vector3> axes = new List<Vector3>(u.Concat(v));
            foreach (Vector3 x in u)
            {
                foreach (Vector3 y in v)
                {
                    axes.Add(Vector3.Cross(x, y));
                }
            }
            Vector3 d = t.a - s.a;
            foreach (Vector3 axis in axes)
            {
                if (axis.sqrMagnitude > 1e-8f && Mathf.Abs(Vector3.Dot(d, axis)) > Projected(s.extents, u, axis) + Projected(t.extents, v, axis))
                {
                    return false;
                }
            }
            return true;
        }

        static float Projected(Vector3 extents, Vector3[] axes, Vector3 axis)
        {
            return extents.x * Mathf.Abs(Vector3.Dot(axes[0], axis)) + extents.y * Mathf.Abs(Vector3.Dot(axes[1], axis)) + extents.z * Mathf.Abs(Vector3.Dot(axes[2], axis));
        }

        // Where the ray (unit direction d) enters the shape; a ray starting inside hits nothing, as in Unity.
        static bool RayHits(Shape s, Vector3 o, Vector3 d, out float distance, out Vector3 normal)
        {
            distance = Mathf.Infinity;
            normal = Vector3.zero;
            return s.isBox ? RayHitsBox(s, o, d, ref distance, ref normal) : RayHitsCapsule(s, o, d, ref distance, ref normal);
        }

        static bool RayHitsCapsule(Shape s, Vector3 o, Vector3 d, ref float distance, ref Vector3 normal)
        {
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
            Vector3 p = o + d * distance;
            normal = (p - ClosestOnSegment(s.a, s.b, p)).normalized;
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

        static bool RayHitsBox(Shape s, Vector3 o, Vector3 d, ref float distance, ref Vector3 normal)
        {
            Quaternion inverse = Quaternion.Inverse(s.rotation);
            Vector3 lo = inverse * (o - s.a), ld = inverse * d;
            float enter = float.NegativeInfinity, exit = Mathf.Infinity;
            int axis = -1;
            bool inside = true;
            for (int i = 0; i < 3; i++)
            {
                float oi = At(lo, i), di = At(ld, i), e = At(s.extents, i);
                inside &= Mathf.Abs(oi) < e;
                if (Mathf.Abs(di) < 1e-9f)
                {
                    if (Mathf.Abs(oi) > e)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (-e - oi) / di, t2 = (e - oi) / di;
                if (t1 > t2)
                {
                    float swap = t1;
                    t1 = t2;
                    t2 = swap;
                }
                if (t1 > enter)
                {
                    enter = t1;
                    axis = i;
                }
                exit = Mathf.Min(exit, t2);
            }
            if (inside || axis < 0 || enter > exit || enter < 0f)
            {
                return false;
            }
            float sign = At(ld, axis) > 0f ? -1f : 1f;
            distance = enter;
            normal = s.rotation * (axis == 0 ? Vector3.right : axis == 1 ? Vector3.up : Vector3.forward) * sign;
            return true;
        }

        static float At(Vector3 v, int i)
        {
            return i == 0 ? v.x : i == 1 ? v.y : v.z;
        }

        #endregion
    }
}
