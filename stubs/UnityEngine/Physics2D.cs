// Stand-in for Unity's 2D physics: box, circle and polygon colliders as shapes in world space, raycasts and
// overlaps against them, rigid bodies that move by their velocity (and gravity), and the trigger messages
// (OnTriggerEnter2D/Stay/Exit) for overlapping pairs where one is a trigger and one has a Rigidbody2D.
// There is no collision response: the game stops its characters with its own raycasts. Only, as the frames here
// are longer than Unity's physics steps (1/30 s, not 1/50), a dynamic body's move that would take its solid
// colliders into a solid collider without a body is cut to the axis that stays clear, as Unity's solver would stop
// it there (else a character's last step, once its raycasts have stopped looking, could end inside a wall).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Colliders give every query their outline as world-space polygons from WorldPaths. The
    /// outline is cached until the shape counter or the transform changes, and its bounding box in
    /// m_min and m_max lets far pairs be skipped before the exact Geometry tests. The raycasts,
    /// overlaps, body moves and trigger pairs in Physics2D all rest on these outlines.
    /// </summary>
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }

        private Vector2 m_offset;
        private List<Vector2[]> m_cachedPaths;
        private Vector3 m_cachedPosition;
        private Quaternion m_cachedRotation;
        private Vector3 m_cachedScale;
        private int m_cachedShape = -1;
        internal int m_shape;
        internal Vector2 m_min;
        internal Vector2 m_max;

        public Vector2 offset
        {
            get { return m_offset; }
            set
            {
                m_offset = value;
                m_shape++;
            }
        }

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        /// <summary>The collider's outline in world space (a circle as a polygon).</summary>
        internal virtual List<Vector2[]> ComputeWorldPaths() => new List<Vector2[]>();

        /// <summary>The outline in world space, worked out again only when the shape or the transform has changed;
        /// its bounding box in m_min and m_max.</summary>
        internal List<Vector2[]> WorldPaths()
        {
            Transform t = transform;
            Vector3 position = t.position;
            Quaternion rotation = t.rotation;
            Vector3 scale = t.lossyScale;
            if (m_cachedPaths == null || m_cachedShape != m_shape || !position.Equals(m_cachedPosition) || !rotation.Equals(m_cachedRotation) || !scale.Equals(m_cachedScale))
            {
                m_cachedPaths = ComputeWorldPaths();
                m_cachedShape = m_shape;
                m_cachedPosition = position;
                m_cachedRotation = rotation;
                m_cachedScale = scale;
                m_min = new Vector2(float.PositiveInfinity, float.PositiveInfinity);
                m_max = new Vector2(float.NegativeInfinity, float.NegativeInfinity);
                foreach (Vector2[] path in m_cachedPaths)
                {
                    foreach (Vector2 point in path)
                    {
                        m_min = new Vector2(Math.Min(m_min.x, point.x), Math.Min(m_min.y, point.y));
                        m_max = new Vector2(Math.Max(m_max.x, point.x), Math.Max(m_max.y, point.y));
                    }
                }
            }
            return m_cachedPaths;
        }

        /// <summary>Whether the bounding boxes of the two outlines meet (both worked out first).</summary>
        internal static bool BoxesMeet(Collider2D a, Collider2D b)
        {
            a.WorldPaths();
            b.WorldPaths();
            return a.m_min.x <= b.m_max.x && a.m_max.x >= b.m_min.x && a.m_min.y <= b.m_max.y && a.m_max.y >= b.m_min.y;
        }

        internal bool IsLive => !m_destroyed && m_enabled && m_gameObject.activeInHierarchy && !m_gameObject.m_isPlaceholder;

        public Bounds bounds
        {
            get
            {
                List<Vector2> points = WorldPaths().SelectMany(p => p).ToList();
                if (points.Count == 0)
                {
                    return new Bounds(transform.position, Vector3.zero);
                }
                float minX = points.Min(p => p.x), maxX = points.Max(p => p.x);
                float minY = points.Min(p => p.y), maxY = points.Max(p => p.y);
                return new Bounds(new Vector3((minX + maxX) / 2f, (minY + maxY) / 2f, 0f), new Vector3(maxX - minX, maxY - minY, 0f));
            }
        }

        public bool OverlapPoint(Vector2 point) => WorldPaths().Any(path => Geometry.Contains(path, point));

        /// <summary>
        /// Only distance is filled here, while Unity also fills the points, normal and isValid.
        /// When the shapes overlap, it is the negated shortest vertex-to-edge distance between the
        /// outlines rather than Unity's separation depth.
        /// </summary>
        public ColliderDistance2D Distance(Collider2D collider)
        {
            List<Vector2[]> mine = WorldPaths();
            List<Vector2[]> theirs = collider.WorldPaths();
            bool overlapped = Geometry.Overlap(mine, theirs);
            float distance = Geometry.Distance(mine, theirs);
            return new ColliderDistance2D { distance = overlapped ? -distance : distance };
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        private Vector2 m_size = Vector2.one;

        public Vector2 size
        {
            get { return m_size; }
            set
            {
                m_size = value;
                m_shape++;
            }
        }

        internal override List<Vector2[]> ComputeWorldPaths()
        {
            Vector2 h = size * 0.5f;
            Vector2[] corners =
            {
                offset + new Vector2(-h.x, -h.y), offset + new Vector2(h.x, -h.y),
                offset + new Vector2(h.x, h.y), offset + new Vector2(-h.x, h.y)
            };
            return new List<Vector2[]> { corners.Select(c => (Vector2)transform.TransformPoint(c)).ToArray() };
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        private float m_radius = 0.5f;

        public float radius
        {
            get { return m_radius; }
            set
            {
                m_radius = value;
                m_shape++;
            }
        }

        /// <summary>
        /// A 16-point polygon stands in for Unity's exact circle. Its edge midpoints lie about 2%
        /// of the radius inside the true rim, since cos(π/16) ≈ 0.981.
        /// </summary>
        internal override List<Vector2[]> ComputeWorldPaths()
        {
            Vector3 scale = transform.lossyScale;
            float r = radius * Math.Max(Math.Abs(scale.x), Math.Abs(scale.y));
            Vector2 center = transform.TransformPoint(offset);
            Vector2[] points = new Vector2[16];
            for (int i = 0; i < points.Length; i++)
            {
                float angle = i * Mathf.PI * 2f / points.Length;
                points[i] = center + new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * r;
            }
            return new List<Vector2[]> { points };
        }
    }

    public sealed class PolygonCollider2D : Collider2D
    {
        private List<Vector2[]> m_paths = new List<Vector2[]>
        {
            new[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) }
        };

        public Vector2[] points
        {
            get { return m_paths.Count > 0 ? (Vector2[])m_paths[0].Clone() : new Vector2[0]; }
            set
            {
                if (m_paths.Count == 0)
                {
                    m_paths.Add(null);
                }
                m_paths[0] = (Vector2[])value.Clone();
                m_shape++;
            }
        }

        public int pathCount
        {
            get { return m_paths.Count; }
            set
            {
                while (m_paths.Count < value)
                {
                    m_paths.Add(new Vector2[0]);
                }
                if (m_paths.Count > value)
                {
                    m_paths.RemoveRange(value, m_paths.Count - value);
                }
                m_shape++;
            }
        }

        public void SetPath(int index, Vector2[] points)
        {
            pathCount = Math.Max(pathCount, index + 1);
            m_paths[index] = (Vector2[])points.Clone();
            m_shape++;
        }

        internal override List<Vector2[]> ComputeWorldPaths()
        {
            return m_paths.Where(p => p.Length > 0).Select(p => p.Select(v => (Vector2)transform.TransformPoint(v + offset)).ToArray()).ToList();
        }
    }

    public enum RigidbodyType2D
    {
        Dynamic = 0,
        Kinematic = 1,
        Static = 2
    }

    public sealed class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public float gravityScale { get; set; } = 1f;
        public RigidbodyType2D bodyType { get; set; }
        public float mass { get; set; } = 1f;
        public bool simulated { get; set; } = true;

        /// <summary>
        /// The velocity changes at once, where Unity applies the force during the next physics
        /// step. There is no ForceMode2D argument, so this always acts as Force mode.
        /// </summary>
        public void AddForce(Vector2 force)
        {
            if (bodyType == RigidbodyType2D.Dynamic)
            {
                velocity += force / mass * Time.fixedDeltaTime;
            }
        }
    }

    public struct RaycastHit2D
    {
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public float distance { get; set; }
        public Collider2D collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public struct ContactFilter2D
    {
        public bool useTriggers;
        public bool useLayerMask;
        public LayerMask layerMask;

        public void SetLayerMask(LayerMask mask)
        {
            layerMask = mask;
            useLayerMask = true;
        }
    }

    public struct ColliderDistance2D
    {
        public float distance { get; set; }
    }

    public class Physics2D
    {

        private static readonly HashSet<(Collider2D, Collider2D)> s_contacts = new HashSet<(Collider2D, Collider2D)>();

        public static bool queriesHitTriggers { get; set; } = true;

        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

        private static IEnumerable<Collider2D> LiveColliders()
        {
            return Object.FindObjectsOfType<Collider2D>().Where(c => c.IsLive);
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            return RaycastAll(origin, direction, distance, layerMask).FirstOrDefault();
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            Vector2 dir = direction.normalized;
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            foreach (Collider2D collider in LiveColliders())
            {
                if ((layerMask & (1 << collider.gameObject.layer)) == 0 || (collider.isTrigger && !queriesHitTriggers))
                {
                    continue;
                }
                List<Vector2[]> paths = collider.WorldPaths();
                Vector2 end = origin + dir * Math.Min(distance, 1e6f);
                if (Math.Max(origin.x, end.x) < collider.m_min.x || Math.Min(origin.x, end.x) > collider.m_max.x
                    || Math.Max(origin.y, end.y) < collider.m_min.y || Math.Min(origin.y, end.y) > collider.m_max.y)
                {
                    continue;
                }
                if (Geometry.Raycast(paths, origin, dir, distance, out float hitDistance, out Vector2 normal))
                {
                    hits.Add(new RaycastHit2D
                    {
                        collider = collider,
                        distance = hitDistance,
                        point = origin + dir * hitDistance,
                        normal = normal
                    });
                }
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        public static int OverlapCollider(Collider2D collider, ContactFilter2D contactFilter, Collider2D[] results)
        {
            List<Vector2[]> shape = collider.WorldPaths();
            int count = 0;
            foreach (Collider2D other in LiveColliders())
            {
                if (count >= results.Length)
                {
                    break;
                }
                if (other == collider || (other.isTrigger && !contactFilter.useTriggers)
                    || (contactFilter.useLayerMask && (contactFilter.layerMask & (1 << other.gameObject.layer)) == 0))
                {
                    continue;
                }
                if (Collider2D.BoxesMeet(collider, other) && Geometry.Overlap(shape, other.WorldPaths()))
                {
                    results[count++] = other;
                }
            }
            return count;
        }

        /// <summary>One physics step: bodies move by their velocity, then the trigger messages go out.</summary>
        internal static void UpdateTriggers()
        {
            foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                if (!body.simulated || body.bodyType == RigidbodyType2D.Static)
                {
                    continue;
                }
                if (body.bodyType == RigidbodyType2D.Dynamic && body.gravityScale != 0f)
                {
                    // Gravity and velocity are applied once per call with Time.deltaTime, where
                    // Unity applies them in steps of Time.fixedDeltaTime.
                    body.velocity += gravity * body.gravityScale * Time.deltaTime;
                }
                if (body.velocity != Vector2.zero)
                {
                    body.transform.position += ClearStep(body, body.velocity * Time.deltaTime);
                }
            }

            List<Collider2D> colliders = LiveColliders().ToList();
            Rigidbody2D[] bodies = colliders.Select(c => c.attachedRigidbody).ToArray();
            HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (!a.isTrigger && !b.isTrigger)
                    {
                        continue;
                    }
                    Rigidbody2D bodyA = bodies[i], bodyB = bodies[j];
                    if ((bodyA == null && bodyB == null) || (bodyA != null && bodyA == bodyB))
                    {
                        continue;
                    }
                    if (Collider2D.BoxesMeet(a, b) && Geometry.Overlap(a.WorldPaths(), b.WorldPaths()))
                    {
                        now.Add(a.m_instanceId < b.m_instanceId ? (a, b) : (b, a));
                    }
                }
            }
            foreach ((Collider2D a, Collider2D b) in s_contacts.ToList())
            {
                if (!now.Contains((a, b)))
                {
                    s_contacts.Remove((a, b));
                    if (a != null && a.m_gameObject.activeInHierarchy)
                    {
                        Runtime.SendTrigger(a, b, 2);
                    }
                    if (b != null && b.m_gameObject.activeInHierarchy)
                    {
                        Runtime.SendTrigger(b, a, 2);
                    }
                }
            }
            foreach ((Collider2D a, Collider2D b) in now)
            {
                int kind = s_contacts.Add((a, b)) ? 0 : 1;
                Runtime.SendTrigger(a, b, kind);
                Runtime.SendTrigger(b, a, kind);
            }
        }

        /// <summary>
        /// A dynamic body's step, or the part of it along one axis, that brings none of its solid colliders into a
        /// solid collider without a body that it was clear of; nothing if neither does.
        /// </summary>
        private static Vector3 ClearStep(Rigidbody2D body, Vector2 step)
        {
            List<Collider2D> own = body.bodyType != RigidbodyType2D.Dynamic ? new List<Collider2D>()
                : body.GetComponentsInChildren<Collider2D>().Where(c => c.IsLive && !c.isTrigger && c.attachedRigidbody == body).ToList();
            if (own.Count == 0)
            {
                return step;
            }
            List<Collider2D> walls = LiveColliders().Where(c => !c.isTrigger && c.attachedRigidbody == null).ToList();
            foreach (Vector2 tried in new[] { step, new Vector2(step.x, 0f), new Vector2(0f, step.y) })
            {
                if (tried != Vector2.zero && !own.Any(c => walls.Any(wall => Enters(c, wall, tried))))
                {
                    return tried;
                }
            }
            return Vector3.zero;
        }

        /// <summary>Whether the collider, moved by the step, would overlap the wall that it doesn't overlap now.</summary>
        private static bool Enters(Collider2D collider, Collider2D wall, Vector2 step)
        {
            List<Vector2[]> moved = collider.WorldPaths().Select(path => path.Select(p => p + step).ToArray()).ToList();
            wall.WorldPaths();
            bool boxesMeet = collider.m_min.x + Math.Min(step.x, 0f) <= wall.m_max.x && collider.m_max.x + Math.Max(step.x, 0f) >= wall.m_min.x
                && collider.m_min.y + Math.Min(step.y, 0f) <= wall.m_max.y && collider.m_max.y + Math.Max(step.y, 0f) >= wall.m_min.y;
            return boxesMeet && Geometry.Overlap(moved, wall.WorldPaths()) && !Geometry.Overlap(collider.WorldPaths(), wall.WorldPaths());
        }

        internal static void Reset()
        {
            s_contacts.Clear();
        }
    }

    /// <summary>Plane geometry on polygons (lists of closed outlines).</summary>
    internal static class Geometry
    {
        public static bool Contains(Vector2[] polygon, Vector2 point)
        {
            bool inside = false;
            for (int i = 0, j = polygon.Length - 1; i < polygon.Length; j = i++)
            {
                Vector2 a = polygon[i], b = polygon[j];
                if ((a.y > point.y) != (b.y > point.y) && point.x < (b.x - a.x) * (point.y - a.y) / (b.y - a.y) + a.x)
                {
                    inside = !inside;
                }
            }
            return inside;
        }

        private static IEnumerable<(Vector2, Vector2)> Edges(Vector2[] polygon)
        {
            for (int i = 0; i < polygon.Length; i++)
            {
                yield return (polygon[i], polygon[(i + 1) % polygon.Length]);
            }
        }

        private static bool SegmentsCross(Vector2 p1, Vector2 p2, Vector2 q1, Vector2 q2)
        {
            float d1 = Cross(q2 - q1, p1 - q1), d2 = Cross(q2 - q1, p2 - q1);
            float d3 = Cross(p2 - p1, q1 - p1), d4 = Cross(p2 - p1, q2 - p1);
            return ((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0));
        }

        private static float Cross(Vector2 a, Vector2 b) => a.x * b.y - a.y * b.x;

        public static bool Overlap(List<Vector2[]> a, List<Vector2[]> b)
        {
            foreach (Vector2[] pa in a)
            {
                foreach (Vector2[] pb in b)
                {
                    if (pa.Length == 0 || pb.Length == 0)
                    {
                        continue;
                    }
                    if (Contains(pa, pb[0]) || Contains(pb, pa[0]))
                    {
                        return true;
                    }
                    foreach ((Vector2 a1, Vector2 a2) in Edges(pa))
                    {
                        foreach ((Vector2 b1, Vector2 b2) in Edges(pb))
                        {
                            if (SegmentsCross(a1, a2, b1, b2))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        private static float PointSegment(Vector2 p, Vector2 a, Vector2 b)
        {
            Vector2 ab = b - a;
            float t = ab.sqrMagnitude < 1e-12f ? 0f : Mathf.Clamp01(Vector2.Dot(p - a, ab) / ab.sqrMagnitude);
            return (p - (a + ab * t)).magnitude;
        }

        /// <summary>The shortest distance between the outlines.</summary>
        public static float Distance(List<Vector2[]> a, List<Vector2[]> b)
        {
            float best = float.PositiveInfinity;
            foreach (Vector2[] pa in a)
            {
                foreach (Vector2[] pb in b)
                {
                    foreach (Vector2 p in pa)
                    {
                        foreach ((Vector2 b1, Vector2 b2) in Edges(pb))
                        {
                            best = Math.Min(best, PointSegment(p, b1, b2));
                        }
                    }
                    foreach (Vector2 p in pb)
                    {
                        foreach ((Vector2 a1, Vector2 a2) in Edges(pa))
                        {
                            best = Math.Min(best, PointSegment(p, a1, a2));
                        }
                    }
                }
            }
            return float.IsInfinity(best) ? 0f : best;
        }

        /// <summary>The first crossing of a ray with an outline; a ray that starts inside hits at once.</summary>
        public static bool Raycast(List<Vector2[]> paths, Vector2 origin, Vector2 dir, float maxDistance, out float distance, out Vector2 normal)
        {
            distance = float.PositiveInfinity;
            normal = Vector2.zero;
            foreach (Vector2[] path in paths)
            {
                if (path.Length == 0)
                {
                    continue;
                }
                if (Contains(path, origin))
                {
                    distance = 0f;
                    normal = -dir;
                    return true;
                }
                foreach ((Vector2 a, Vector2 b) in Edges(path))
                {
                    Vector2 edge = b - a;
                    float denominator = Cross(dir, edge);
                    if (Math.Abs(denominator) < 1e-9f)
                    {
                        continue;
                    }
                    float t = Cross(a - origin, edge) / denominator;
                    float u = Cross(a - origin, dir) / denominator;
                    if (t >= 0f && u >= 0f && u <= 1f && t < distance)
                    {
                        distance = t;
                        Vector2 n = new Vector2(edge.y, -edge.x).normalized;
                        normal = Vector2.Dot(n, dir) > 0 ? -n : n;
                    }
                }
            }
            return distance <= maxDistance;
        }
    }
}
