// Stand-in for Unity's 2D colliders and trigger messages (unscaled, unrotated shapes at transform.position).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        /// <summary>
        /// Unity lets offset be set; here it has no setter, so every collider in this stub sits
        /// exactly at its transform.position.
        /// </summary>
        public Vector2 offset { get; }

        internal Vector2 Origin => (Vector2)transform.position + offset;

        public bool OverlapPoint(Vector2 point) => this is CircleCollider2D circle
            ? Vector2.Distance(point, circle.Origin) <= circle.radius
            : Physics2D.Inside(point, ((IPolygon)this).WorldPoints());

        public bool IsTouching(Collider2D collider) => Physics2D.Overlap(this, collider);
    }

    internal interface IPolygon
    {
        Vector2[] WorldPoints();
    }

    public class CircleCollider2D : Collider2D
    {
        /// <summary>
        /// The radius is fixed at Unity's default of 0.5 here because it has no setter, whereas
        /// Unity's radius can be set.
        /// </summary>
        public float radius { get; } = 0.5f;
    }

    public class BoxCollider2D : Collider2D, IPolygon
    {
        public Vector2 size { get; set; } = Vector2.one;

        Vector2[] IPolygon.WorldPoints()
        {
            var o = Origin;
            var h = size / 2;
            return new[] { o + new Vector2(-h.x, -h.y), o + new Vector2(h.x, -h.y), o + new Vector2(h.x, h.y), o + new Vector2(-h.x, h.y) };
        }
    }

    public class PolygonCollider2D : Collider2D, IPolygon
    {
        public Vector2[] points { get; set; } = new Vector2[0];

        Vector2[] IPolygon.WorldPoints() => points.Select(p => p + Origin).ToArray();
    }

    // Each frame: OnTriggerEnter2D/OnTriggerExit2D to both sides when an overlap with a trigger starts or ends.
    public static class Physics2D
    {
        private static HashSet<(Collider2D, Collider2D)> _contacts = new HashSet<(Collider2D, Collider2D)>();

        /// <summary>
        /// Unity sends trigger messages only when at least one of the two colliders has a
        /// Rigidbody2D, and it also sends OnTriggerStay2D while they overlap; this stub checks for
        /// no Rigidbody2D and sends only the enter and exit messages.
        /// </summary>
        internal static void Tick()
        {
            var colliders = Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled).ToArray();
            var contacts = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    var a = colliders[i];
                    var b = colliders[j];
                    if ((a.isTrigger || b.isTrigger) && a._gameObject != b._gameObject && Overlap(a, b))
                    {
                        contacts.Add((a, b));
                    }
                }
            }
            var previous = _contacts;
            _contacts = contacts;
            foreach (var (a, b) in contacts.Where(c => !previous.Contains(c)).ToArray())
            {
                Notify(a, b, "OnTriggerEnter2D");
            }
            foreach (var (a, b) in previous.Where(c => !contacts.Contains(c)).ToArray())
            {
                Notify(a, b, "OnTriggerExit2D");
            }
        }

        internal static void Reset() => _contacts.Clear();

        private static void Notify(Collider2D a, Collider2D b, string message)
        {
            if (!a._destroyed)
            {
                Engine.SendToObject(a._gameObject, message, b);
            }
            if (!b._destroyed)
            {
                Engine.SendToObject(b._gameObject, message, a);
            }
        }

        internal static bool Overlap(Collider2D a, Collider2D b)
        {
            if (a is CircleCollider2D ca && b is CircleCollider2D cb)
            {
                return Vector2.Distance(ca.Origin, cb.Origin) <= ca.radius + cb.radius;
            }
            if (a is CircleCollider2D circle)
            {
                return CircleTouchesPolygon(circle, ((IPolygon)b).WorldPoints());
            }
            if (b is CircleCollider2D circle2)
            {
                return CircleTouchesPolygon(circle2, ((IPolygon)a).WorldPoints());
            }
            var pa = ((IPolygon)a).WorldPoints();
            var pb = ((IPolygon)b).WorldPoints();
            return pa.Any(p => Inside(p, pb)) || pb.Any(p => Inside(p, pa)) || Edges(pa).Any(e => Edges(pb).Any(f => Cross(e.Item1, e.Item2, f.Item1, f.Item2)));
        }

        private static bool CircleTouchesPolygon(CircleCollider2D circle, Vector2[] polygon)
        {
            var c = circle.Origin;
            return Inside(c, polygon) || Edges(polygon).Any(e => DistanceToSegment(c, e.Item1, e.Item2) <= circle.radius);
        }

        internal static bool Inside(Vector2 p, Vector2[] polygon)
        {
            bool inside = false;
            for (int i = 0, j = polygon.Length - 1; i < polygon.Length; j = i++)
            {
                var a = polygon[i];
                var b = polygon[j];
                if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x)
                {
                    inside = !inside;
                }
            }
            return inside;
        }

        private static IEnumerable<(Vector2, Vector2)> Edges(Vector2[] polygon) =>
            polygon.Select((p, i) => (p, polygon[(i + 1) % polygon.Length]));

        private static float DistanceToSegment(Vector2 p, Vector2 a, Vector2 b)
        {
            var ab = b - a;
            float t = ab.sqrMagnitude == 0 ? 0 : Mathf.Clamp01(Vector2.Dot(p - a, ab) / ab.sqrMagnitude);
            return Vector2.Distance(p, a + ab * t);
        }

        private static bool Cross(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
        {
            float Side(Vector2 p, Vector2 q, Vector2 r) => (q.x - p.x) * (r.y - p.y) - (q.y - p.y) * (r.x - p.x);
            return Side(a, b, c) * Side(a, b, d) < 0 && Side(c, d, a) * Side(c, d, b) < 0;
        }
    }
}
