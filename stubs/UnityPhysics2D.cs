// Stand-in for Unity's 2D physics (UnityEngine: Rigidbody2D, Collider2D and its shapes, WheelJoint2D, Physics2D,
// Collision2D, RaycastHit2D). Plain: velocity integration without gravity or response; colliders are axis-aligned
// boxes; a new overlap sends OnTriggerEnter2D (either side a trigger) or OnCollisionEnter2D to both sides.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public float mass = 1f;
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
        public Vector2 centerOfMass;
        internal Vector2 force;
        internal float torque;
        internal Vector2? moveTo;

        public void AddForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force)
        {
            if (mode == ForceMode2D.Force) force += f;
            else velocity += f / mass;
        }

        public void AddTorque(float t, ForceMode2D mode = ForceMode2D.Force)
        {
            // Angular changes here divide by mass, both for impulses and in Step for forces; Unity
            // divides torque by the body's rotational inertia.
            if (mode == ForceMode2D.Force) torque += t;
            else angularVelocity += t / mass * Mathf.Rad2Deg;
        }

        public void MovePosition(Vector2 position) => moveTo = position;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    var rb = t.gameObject.GetComponent<Rigidbody2D>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        internal virtual Vector2 Size => Vector2.one;

        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                Vector2 size = Size;
                // The box ignores the transform's rotation, so a rotated collider keeps its
                // unrotated size here, unlike Unity's bounds, which enclose the rotated shape.
                return new Bounds(transform.TransformPoint(offset), new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), 0));
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Vector2 Size => size;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override Vector2 Size => new Vector2(radius * 2, radius * 2);
    }

    public class CapsuleCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(0.5f, 1f);
        internal override Vector2 Size => size;
    }

    public class WheelJoint2D : Behaviour
    {
        public bool useMotor = true;
    }

    public class ContactPoint2D
    {
        public Collider2D collider;
    }

    public class Collision2D
    {
        public Collider2D collider;
        public Vector2 relativeVelocity;
        public ContactPoint2D[] contacts;
        public GameObject gameObject => collider.gameObject;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public float distance;
        public Transform transform => collider?.transform;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        static readonly HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();

        internal static void Reset()
        {
            touching.Clear();
            ignoredLayers.Clear();
        }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore) { ignoredLayers.Add((layer1, layer2)); ignoredLayers.Add((layer2, layer1)); }
            else { ignoredLayers.Remove((layer1, layer2)); ignoredLayers.Remove((layer2, layer1)); }
        }

        static IEnumerable<Collider2D> Colliders() => EngineHost.objects.ToArray().Where(g => g.activeInHierarchy)
            .SelectMany(g => g.components.OfType<Collider2D>()).Where(c => c.enabledValue && !c.destroyed);

        internal static void Step(float dt)
        {
            foreach (Rigidbody2D rb in EngineHost.objects.ToArray().Where(g => g.activeInHierarchy)
                         .SelectMany(g => g.components.OfType<Rigidbody2D>()).Where(r => !r.destroyed).ToArray())
            {
                if (rb.bodyType == RigidbodyType2D.Dynamic)
                {
                    rb.velocity += rb.force / rb.mass * dt;
                    rb.angularVelocity += rb.torque / rb.mass * Mathf.Rad2Deg * dt;
                }
                rb.force = Vector2.zero;
                rb.torque = 0;
                if (rb.moveTo.HasValue)
                {
                    rb.transform.position = new Vector3(rb.moveTo.Value.x, rb.moveTo.Value.y, rb.transform.position.z);
                    rb.moveTo = null;
                }
                else if (rb.bodyType != RigidbodyType2D.Static)
                {
                    rb.transform.position += (Vector3)(rb.velocity * dt);
                    if (rb.angularVelocity != 0) rb.transform.rotation = Quaternion.Euler(0, 0, rb.angularVelocity * dt) * rb.transform.rotation;
                }
            }
            Collider2D[] all = Colliders().ToArray();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < all.Length; i++)
                for (int j = i + 1; j < all.Length; j++)
                {
                    Collider2D a = all[i], b = all[j];
                    // Colliders under one root never meet here; Unity skips only colliders
                    // attached to the same Rigidbody2D, so separate bodies in one hierarchy would
                    // collide there.
                    if (a.transform.root == b.transform.root || ignoredLayers.Contains((a.gameObject.layer, b.gameObject.layer))) continue;
                    Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if (ra == null && rb == null) continue;
                    if (!a.bounds.Intersects(b.bounds)) continue;
                    now.Add((a, b));
                    if (!touching.Contains((a, b))) Contact(a, b, ra, rb);
                }
            // Pairs that stop touching are dropped with no message; Unity also sends
            // OnCollisionExit2D or OnTriggerExit2D, and the Stay messages, which this stub never
            // sends.
            touching.Clear();
            touching.UnionWith(now);
        }

        static void Contact(Collider2D a, Collider2D b, Rigidbody2D ra, Rigidbody2D rb)
        {
            if (a.isTrigger || b.isTrigger)
            {
                Send(a, ra, "OnTriggerEnter2D", b);
                Send(b, rb, "OnTriggerEnter2D", a);
                return;
            }
            Vector2 va = ra == null ? Vector2.zero : ra.velocity, vb = rb == null ? Vector2.zero : rb.velocity;
            Send(a, ra, "OnCollisionEnter2D", new Collision2D
            {
                collider = b, relativeVelocity = vb - va, contacts = new[] { new ContactPoint2D { collider = b } }
            });
            Send(b, rb, "OnCollisionEnter2D", new Collision2D
            {
                collider = a, relativeVelocity = va - vb, contacts = new[] { new ContactPoint2D { collider = a } }
            });
        }

        // To the collider's object and, when the body sits on another object, to the body's object too.
        static void Send(Collider2D self, Rigidbody2D body, string message, object arg)
        {
            if (!self.gameObject.activeInHierarchy) return;
            self.gameObject.SendMessage(message, arg);
            if (body != null && body.gameObject != self.gameObject) body.gameObject.SendMessage(message, arg);
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            Vector2 dir = direction.normalized;
            RaycastHit2D best = default;
            float bestDistance = float.MaxValue;
            foreach (Collider2D c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float? hit = RayBox(origin, dir, c.bounds);
                if (hit.HasValue && hit.Value <= distance && hit.Value < bestDistance)
                {
                    bestDistance = hit.Value;
                    best = new RaycastHit2D { collider = c, distance = hit.Value, point = origin + dir * hit.Value };
                }
            }
            return best;
        }

        static float? RayBox(Vector2 o, Vector2 d, Bounds b)
        {
            float tMin = 0, tMax = float.MaxValue;
            float[] origin = { o.x, o.y }, dir = { d.x, d.y }, min = { b.min.x, b.min.y }, max = { b.max.x, b.max.y };
            for (int i = 0; i < 2; i++)
            {
                if (Math.Abs(dir[i]) < 1e-8f)
                {
                    if (origin[i] < min[i] || origin[i] > max[i]) return null;
                    continue;
                }
                float t1 = (min[i] - origin[i]) / dir[i], t2 = (max[i] - origin[i]) / dir[i];
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
                if (tMin > tMax) return null;
            }
            return tMin;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask) =>
            Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0).Where(c =>
            {
                Bounds b = c.bounds;
                float dx = Math.Max(b.min.x - point.x, Math.Max(0, point.x - b.max.x));
                float dy = Math.Max(b.min.y - point.y, Math.Max(0, point.y - b.max.y));
                return dx * dx + dy * dy <= radius * radius;
            }).ToArray();
    }
}
