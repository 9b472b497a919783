// Stand-in for Unity: plain 2D physics. Box and circle colliders, trigger enter and exit between
// overlapping colliders when one is a trigger and one has a Rigidbody2D, and bodies pushed by
// AddForce. Nothing blocks movement.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    public partial class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        internal virtual Vector2 HalfSize { get { return Vector2.zero; } }

        internal Vector2 Center
        {
            get { var p = transform.position; return new Vector2(p.x + offset.x, p.y + offset.y); }
        }

        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }

        internal bool Overlaps(Collider2D other)
        {
            var a = Center; var b = other.Center;
            if (this is CircleCollider2D ca && other is CircleCollider2D cb)
                return Vector2.Distance(a, b) < ca.radius + cb.radius;
            var ha = HalfSize; var hb = other.HalfSize;
            // Boxes are never rotated here, and a circle meeting a box is tested as a square.
            // Unity tests each shape as it stands.
            return Mathf.Abs(a.x - b.x) < ha.x + hb.x && Mathf.Abs(a.y - b.y) < ha.y + hb.y;
        }
    }

    public partial class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override Vector2 HalfSize
        {
            get { var s = transform.lossyScale; return new Vector2(Mathf.Abs(size.x * s.x) / 2, Mathf.Abs(size.y * s.y) / 2); }
        }
    }

    public partial class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        /// <summary>
        /// Unlike Unity, the radius is not scaled by the transform.
        /// </summary>
        internal override Vector2 HalfSize { get { return new Vector2(radius, radius); } }
    }

    public partial class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1f;
        /// <summary>
        /// Unity's default linear drag is 0, not 5.
        /// </summary>
        public float drag = 5f;
        public bool isKinematic;

        public void AddForce(Vector2 force) { AddForce(force, ForceMode2D.Force); }

        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            // isKinematic is not checked, so forces still move a kinematic body. Unity ignores
            // forces on a kinematic body.
            velocity += mode == ForceMode2D.Force ? force / mass * Time.fixedDeltaTime : force / mass;
        }

        internal void Step()
        {
            if (velocity.sqrMagnitude == 0) return;
            // No gravity is applied, unlike Unity, where a body's default gravity scale is 1.
            transform.position += (Vector3)(velocity * Time.fixedDeltaTime);
            velocity = velocity * Mathf.Clamp01(1 - drag * Time.fixedDeltaTime);
            if (velocity.sqrMagnitude < 1e-4f) velocity = Vector2.zero;
        }
    }

    static class Physics2DWorld
    {
        static readonly List<Collider2D> colliders = new List<Collider2D>();
        static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        internal static void Add(Collider2D c) { colliders.Add(c); }
        internal static void Clear() { colliders.Clear(); touching.Clear(); }

        static bool Live(Collider2D c) { return !c.destroyed && c.enabledValue && c.gameObject.activeInHierarchy; }

        internal static void Step()
        {
            colliders.RemoveAll(c => c.destroyed);
            var bodies = new List<Collider2D>();
            foreach (var c in colliders)
            {
                var rb = c.GetComponent<Rigidbody2D>();
                if (rb != null && Live(c)) { rb.Step(); bodies.Add(c); }
            }
            var now = new HashSet<(Collider2D, Collider2D)>();
            foreach (var a in bodies)
                foreach (var b in colliders)
                {
                    if (a == b || !Live(b) || !(a.isTrigger || b.isTrigger)) continue;
                    if (b.GetComponent<Rigidbody2D>() != null && now.Contains((b, a))) continue;
                    if (a.Overlaps(b)) now.Add((a, b));
                }
            foreach (var pair in now)
                if (!touching.Contains(pair) && !touching.Contains((pair.Item2, pair.Item1))) Send(pair, "OnTriggerEnter2D");
            foreach (var pair in touching)
                if (!now.Contains(pair) && !now.Contains((pair.Item2, pair.Item1)) && !pair.Item1.destroyed && !pair.Item2.destroyed) Send(pair, "OnTriggerExit2D");
            touching.Clear();
            touching.UnionWith(now);
        }

        static void Send((Collider2D a, Collider2D b) pair, string message)
        {
            SendTo(pair.a, pair.b, message);
            SendTo(pair.b, pair.a, message);
        }

        static void SendTo(Collider2D self, Collider2D other, string message)
        {
            if (self.destroyed || other.destroyed) return;
            foreach (var c in self.gameObject.components.ToArray())
                if (c is MonoBehaviour m && !m.destroyed && m.started) Engine.Call(m, message, other);
        }
    }
}
