// Stand-in for the game engine's physics (UnityEngine): colliders, Physics2D.Linecast and the trigger
// pass of the loop. No physics is simulated; only trigger overlaps and line casts are computed.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>3D collider; bounds are world-space.</summary>
    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool isTrigger;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        internal override bool IsEnabled => m_Enabled;

        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        /// <summary>World AABB of a local box through TransformPoint of its 8 corners.</summary>
        internal Bounds WorldBox(Vector3 center, Vector3 size)
        {
            Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
            for (int i = 0; i < 8; i++)
            {
                Vector3 c = center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                Vector3 w = transform.TransformPoint(c);
                min = Vector3.Min(min, w);
                max = Vector3.Max(max, w);
            }
            return new Bounds((min + max) * 0.5f, max - min);
        }

        internal Mesh SiblingMesh => GetComponent<MeshFilter>()?.mesh;
    }

    /// <summary>Box collider; when added next to a mesh it takes the mesh's bounds.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override void OnAdded()
        {
            Mesh m = SiblingMesh;
            if (m == null) return;
            center = m.bounds.center;
            size = m.bounds.size;
        }

        public override Bounds bounds => WorldBox(center, size);
    }

    /// <summary>Mesh collider; takes the sibling MeshFilter's mesh when added.</summary>
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;

        internal override void OnAdded() => sharedMesh = SiblingMesh;

        public override Bounds bounds => sharedMesh == null ? base.bounds : WorldBox(sharedMesh.bounds.center, sharedMesh.bounds.size);
    }

    /// <summary>2D collider.</summary>
    public class Collider2D : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool isTrigger;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        internal override bool IsEnabled => m_Enabled;

        internal virtual Vector2[] WorldPoints() => new Vector2[0];
    }

    /// <summary>Polygon collider; points are in the object's space.</summary>
    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = new Vector2[0];

        internal override Vector2[] WorldPoints()
        {
            var w = new Vector2[points.Length];
            for (int i = 0; i < w.Length; i++) w[i] = transform.TransformPoint(points[i]);
            return w;
        }

        /// <summary>Whether a world point is inside the polygon (even-odd rule).</summary>
        public bool OverlapPoint(Vector2 point) => Physics2D.Inside(WorldPoints(), point);
    }

    /// <summary>Result of a 2D cast; collider is null when nothing was hit.</summary>
    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
    }

    /// <summary>2D queries.</summary>
    public static class Physics2D
    {
        /// <summary>First polygon collider on the segment (a start inside hits at the start), layers in mask only.</summary>
        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask)
        {
            var hit = new RaycastHit2D();
            float best = float.MaxValue;
            foreach (PolygonCollider2D c in Host.All<PolygonCollider2D>())
            {
                if (!c.enabled || !c.IsLive || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Vector2[] poly = c.WorldPoints();
                if (Inside(poly, start))
                {
                    best = 0;
                    hit = new RaycastHit2D { collider = c, point = start };
                    continue;
                }
                for (int i = 0; i < poly.Length; i++)
                {
                    if (Cross(start, end, poly[i], poly[(i + 1) % poly.Length], out float t) && t < best)
                    {
                        best = t;
                        hit = new RaycastHit2D { collider = c, point = start + (end - start) * t };
                    }
                }
            }
            return hit;
        }

        internal static bool Inside(Vector2[] poly, Vector2 p)
        {
            bool inside = false;
            for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
            {
                if ((poly[i].y > p.y) != (poly[j].y > p.y) &&
                    p.x < (poly[j].x - poly[i].x) * (p.y - poly[i].y) / (poly[j].y - poly[i].y) + poly[i].x)
                {
                    inside = !inside;
                }
            }
            return inside;
        }

        /// <summary>Segment a-b crosses segment c-d; t is the fraction along a-b.</summary>
        internal static bool Cross(Vector2 a, Vector2 b, Vector2 c, Vector2 d, out float t)
        {
            t = 0;
            Vector2 r = b - a, s = d - c;
            float den = r.x * s.y - r.y * s.x;
            if (Math.Abs(den) < 1e-12f) return false;
            Vector2 ac = c - a;
            t = (ac.x * s.y - ac.y * s.x) / den;
            float u = (ac.x * r.y - ac.y * r.x) / den;
            return t >= 0 && t <= 1 && u >= 0 && u <= 1;
        }

        /// <summary>Polygons overlap: a vertex of one inside the other, or edges crossing.</summary>
        internal static bool Overlap(Vector2[] a, Vector2[] b)
        {
            if (a.Length == 0 || b.Length == 0) return false;
            if (Inside(b, a[0]) || Inside(a, b[0])) return true;
            for (int i = 0; i < a.Length; i++)
            {
                for (int j = 0; j < b.Length; j++)
                {
                    if (Cross(a[i], a[(i + 1) % a.Length], b[j], b[(j + 1) % b.Length], out _)) return true;
                }
            }
            return false;
        }
    }

    /// <summary>The loop's trigger pass: OnTriggerEnter/Exit (3D) and OnTriggerEnter2D/Exit2D.</summary>
    internal static class Physics
    {
        internal static readonly HashSet<(Component, Component)> pairs = new HashSet<(Component, Component)>();

        internal static void TriggerPass()
        {
            var now = new HashSet<(Component, Component)>();
            var entered = new List<(Component, Component)>();

            var c3 = new List<Collider>();
            var b3 = new List<Bounds>();
            foreach (Collider c in Host.All<Collider>())
            {
                if (c.IsEnabled && c.IsLive)
                {
                    c3.Add(c);
                    b3.Add(c.bounds);
                }
            }
            for (int i = 0; i < c3.Count; i++)
            {
                if (!Listens(c3[i], Callbacks.OnTriggerEnter, Callbacks.OnTriggerExit)) continue;
                for (int j = 0; j < c3.Count; j++)
                {
                    // Here a pair forms from the overlap of world-space axis-aligned boxes alone,
                    // and neither side needs a Rigidbody. Unity differs on both points: it tests
                    // the colliders' real shapes, and it sends trigger messages only when at least
                    // one of the two objects has a Rigidbody.
                    if (i != j && (c3[i].isTrigger || c3[j].isTrigger) && b3[i].Intersects(b3[j])) Track(c3[i], c3[j], now, entered);
                }
            }

            var c2 = new List<Collider2D>();
            var p2 = new List<Vector2[]>();
            var b2 = new List<Bounds>();
            foreach (Collider2D c in Host.All<Collider2D>())
            {
                if (!c.IsEnabled || !c.IsLive) continue;
                Vector2[] w = c.WorldPoints();
                c2.Add(c);
                p2.Add(w);
                b2.Add(Box(w));
            }
            for (int i = 0; i < c2.Count; i++)
            {
                if (!Listens(c2[i], Callbacks.OnTriggerEnter2D, Callbacks.OnTriggerExit2D)) continue;
                for (int j = 0; j < c2.Count; j++)
                {
                    // The 2D pair forms from polygon overlap without any Rigidbody2D, unlike
                    // Unity, which reports 2D trigger contacts only when at least one side has a
                    // Rigidbody2D.
                    if (i != j && (c2[i].isTrigger || c2[j].isTrigger) && b2[i].Intersects(b2[j]) && Physics2D.Overlap(p2[i], p2[j]))
                    {
                        Track(c2[i], c2[j], now, entered);
                    }
                }
            }

            var exited = new List<(Component, Component)>();
            foreach (var p in pairs)
            {
                if (!now.Contains(p)) exited.Add(p);
            }
            pairs.Clear();
            pairs.UnionWith(now);

            foreach (var (a, b) in entered) Send(a, b, a is Collider ? Callbacks.OnTriggerEnter : Callbacks.OnTriggerEnter2D);
            foreach (var (a, b) in exited)
            {
                // A pair dropped because a collider went away (destroyed, disabled, inactive) ends silently.
                if (a.IsEnabled && a.IsLive && b.IsEnabled && b.IsLive)
                {
                    Send(a, b, a is Collider ? Callbacks.OnTriggerExit : Callbacks.OnTriggerExit2D);
                }
            }
        }

        static void Track(Component a, Component b, HashSet<(Component, Component)> now, List<(Component, Component)> entered)
        {
            var key = a.uid < b.uid ? (a, b) : (b, a);
            if (now.Add(key) && !pairs.Contains(key)) entered.Add(key);
        }

        static bool Listens(Component c, int enter, int exit)
        {
            foreach (Component m in c.gameObject.components)
            {
                if (m is MonoBehaviour && (Callbacks.Has(m.GetType(), enter) || Callbacks.Has(m.GetType(), exit))) return true;
            }
            return false;
        }

        static Bounds Box(Vector2[] w)
        {
            if (w.Length == 0) return new Bounds(Vector3.zero, -Vector3.one);
            Vector3 min = w[0], max = w[0];
            foreach (Vector2 p in w)
            {
                min = Vector3.Min(min, p);
                max = Vector3.Max(max, p);
            }
            return new Bounds((min + max) * 0.5f, max - min);
        }

        /// <summary>Sends the message to every MonoBehaviour of both objects.</summary>
        static void Send(Component a, Component b, int which)
        {
            foreach (Component m in a.gameObject.components.ToArray()) Host.Call(m, which, b);
            foreach (Component m in b.gameObject.components.ToArray()) Host.Call(m, which, a);
        }
    }
}
