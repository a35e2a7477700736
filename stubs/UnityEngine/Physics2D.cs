// Stand-in of the Unity engine (UnityEngine): 2D physics (box and circle colliders, overlap contacts with trigger / collision messages, Rigidbody2D motion, moving bodies stopped by solid colliders) and the 3D Collider / BoxCollider.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Overlaps are tested as axis-aligned boxes and circles, so collider rotation is ignored. Each
    /// Step first integrates the bodies, then pushes moving solid bodies out of solid colliders
    /// that have no moving body. The touching set kept between steps turns each pair into Enter,
    /// Stay or Exit messages, sent to both objects and to the objects of their attached bodies.
    /// </summary>
    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        public Rigidbody2D attachedRigidbody => go.GetComponentInParent<Rigidbody2D>();

        internal Vector2 WorldCenter
        {
            get { var s = transform.lossyScale; Vector2 p = transform.position; return p + new Vector2(offset.x * s.x, offset.y * s.y); }
        }
        /// Half extents of the box around the shape, in world units.
        internal virtual Vector2 HalfSize => Vector2.zero;
        internal virtual bool IsCircle => false;
        public bool OverlapPoint(Vector2 point) => Physics2D.Overlaps(this, point, 0f);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Vector2 HalfSize { get { var s = transform.lossyScale; return new Vector2(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y)) / 2f; } }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal float WorldRadius { get { var s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }
        internal override Vector2 HalfSize => new Vector2(WorldRadius, WorldRadius);
        internal override bool IsCircle => true;
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Rigidbody2D rigidbody => collider.attachedRigidbody;
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    public enum ForceMode2D { Force, Impulse }

    /// Moves its object by velocity each physics step; gravity (Physics2D.gravity * gravityScale) unless kinematic. Solid colliders of unmoved objects stop it; no other collision response.
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public bool isKinematic;
        public float gravityScale = 1f;
        public float mass = 1f;

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) =>
            velocity += force / mass * (mode == ForceMode2D.Force ? Time.deltaTime : 1f);
        /// <summary>
        /// This moves the transform at once, whereas Unity's Rigidbody2D.MovePosition moves the
        /// body during the next physics update.
        /// </summary>
        public void MovePosition(Vector2 position) => transform.position = new Vector3(position.x, position.y, transform.position.z);

        /// <summary>
        /// angularVelocity is never applied here, so bodies never rotate, unlike Unity.
        /// </summary>
        internal void Integrate(float dt)
        {
            if (isKinematic) return;
            velocity += Physics2D.gravity * gravityScale * dt;
            if (velocity != Vector2.zero) transform.position += (Vector3)(velocity * dt);
        }
    }

    public struct LayerMask
    {
        public int value { get; set; }
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int bits) => new LayerMask { value = bits };
    }

    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;
        public static Vector2 gravity = new Vector2(0f, -9.81f);

        static readonly bool[,] ignored = new bool[32, 32];
        static readonly HashSet<Tuple<Collider2D, Collider2D>> touching = new HashSet<Tuple<Collider2D, Collider2D>>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) => ignored[layer1, layer2] = ignored[layer2, layer1] = ignore;
        public static bool GetIgnoreLayerCollision(int layer1, int layer2) => ignored[layer1, layer2];

        static List<Collider2D> Live() => Engine.components.OfType<Collider2D>().Where(c => !c.destroyed && c.isActiveAndEnabled).ToList();

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers) =>
            Live().Where(c => (layerMask & (1 << c.go.layer)) != 0 && Overlaps(c, point, radius)).ToArray();
        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers) =>
            OverlapCircleAll(point, radius, layerMask).FirstOrDefault();

        /// Does the collider overlap a circle (or point when radius is 0)?
        internal static bool Overlaps(Collider2D c, Vector2 p, float radius)
        {
            Vector2 center = c.WorldCenter, h = c.HalfSize;
            if (c.IsCircle) return (center - p).sqrMagnitude <= (h.x + radius) * (h.x + radius);
            var closest = new Vector2(Mathf.Clamp(p.x, center.x - h.x, center.x + h.x), Mathf.Clamp(p.y, center.y - h.y, center.y + h.y));
            return (closest - p).sqrMagnitude <= radius * radius;
        }

        static bool Touching(Collider2D a, Collider2D b)
        {
            if (b.IsCircle) return Overlaps(a, b.WorldCenter, b.HalfSize.x);
            if (a.IsCircle) return Overlaps(b, a.WorldCenter, a.HalfSize.x);
            Vector2 ca = a.WorldCenter, cb = b.WorldCenter, ha = a.HalfSize, hb = b.HalfSize;
            return Math.Abs(ca.x - cb.x) <= ha.x + hb.x && Math.Abs(ca.y - cb.y) <= ha.y + hb.y;
        }

        /// Moves the bodies, pushes them out of the solid colliders they touch, then sends Enter / Stay / Exit messages for the pairs that start, keep or stop overlapping.
        internal static void Step(float dt)
        {
            foreach (var rb in Engine.components.OfType<Rigidbody2D>().Where(r => !r.destroyed && r.go.activeInHierarchy).ToList()) rb.Integrate(dt);

            var live = Live();
            var now = new List<Tuple<Collider2D, Collider2D>>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider2D a = live[i], b = live[j];
                    // Pairs are listed even when neither collider has a Rigidbody2D, whereas Unity
                    // sends no trigger or collision messages for such a pair.
                    if (a.go != b.go && !ignored[a.go.layer, b.go.layer] && Touching(a, b)) now.Add(Tuple.Create(a, b));
                }
            foreach (var p in now)
                if (!p.Item1.isTrigger && !p.Item2.isTrigger && Moving(p.Item1) != Moving(p.Item2))
                    if (Moving(p.Item1)) PushOut(p.Item1, p.Item2); else PushOut(p.Item2, p.Item1);
            var nowSet = new HashSet<Tuple<Collider2D, Collider2D>>(now);
            var ended = touching.Where(p => !nowSet.Contains(p)).ToList();
            foreach (var p in now)
                Contact(p.Item1, p.Item2, touching.Add(p) ? "Enter" : "Stay");
            foreach (var p in ended)
            {
                touching.Remove(p);
                if (Object.Alive(p.Item1) && Object.Alive(p.Item2)) Contact(p.Item1, p.Item2, "Exit");
            }
        }

        static bool Moving(Collider2D c) => c.attachedRigidbody != null && !c.attachedRigidbody.isKinematic;

        /// A moving body's solid collider leaves a solid one that is not moved by physics the shorter way out, and stops going into it.
        static void PushOut(Collider2D a, Collider2D b)
        {
            Rigidbody2D rb = a.attachedRigidbody;
            Vector2 d = a.WorldCenter - b.WorldCenter, depth = a.HalfSize + b.HalfSize - new Vector2(Math.Abs(d.x), Math.Abs(d.y));
            if (depth.x < depth.y)
            {
                float side = d.x < 0f ? -1f : 1f;
                rb.transform.position += new Vector3(side * depth.x, 0f, 0f);
                if (rb.velocity.x * side < 0f) rb.velocity = new Vector2(0f, rb.velocity.y);
            }
            else
            {
                float side = d.y < 0f ? -1f : 1f;
                rb.transform.position += new Vector3(0f, side * depth.y, 0f);
                if (rb.velocity.y * side < 0f) rb.velocity = new Vector2(rb.velocity.x, 0f);
            }
        }

        static void Contact(Collider2D a, Collider2D b, string phase)
        {
            bool trigger = a.isTrigger || b.isTrigger;
            Notify(a, b, trigger, phase);
            Notify(b, a, trigger, phase);
        }

        static void Notify(Collider2D self, Collider2D other, bool trigger, string phase)
        {
            if (!Object.Alive(self) || !Object.Alive(other)) return;
            string message = (trigger ? "OnTrigger" : "OnCollision") + phase + "2D";
            object arg = trigger ? (object)other : new Collision2D { collider = other };
            Messages.SendToObject(self.go, message, arg);
            var rb = self.attachedRigidbody;
            if (rb != null && rb.go != self.go) Messages.SendToObject(rb.go, message, arg);
        }

        internal static void Clear()
        {
            touching.Clear();
            Array.Clear(ignored, 0, ignored.Length);
        }
    }

    /// 3D colliders: only switched on and off, and hit by the mouse (OnMouseDown).
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal bool ContainsXY(Vector2 p)
        {
            var s = transform.lossyScale;
            Vector3 c = transform.position + Vector3.Scale(center, s);
            return Math.Abs(p.x - c.x) <= Math.Abs(size.x * s.x) / 2f && Math.Abs(p.y - c.y) <= Math.Abs(size.y * s.y) / 2f;
        }
    }
}
