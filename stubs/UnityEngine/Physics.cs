// A plain stand-in for the Unity engine, not Unity: 2D physics with no gravity and no solid contacts
// (bodies pass through each other), circle and axis-aligned box colliders, and the layers of
// ProjectSettings/TagManager.asset.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1f;
        public float drag;
        Vector2? target;

        public Vector2 position { get => transform.position; set => transform.position = value; }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) =>
            velocity += force / mass * (mode == ForceMode2D.Force ? Time.fixedDeltaTime : 1f);

        public void MovePosition(Vector2 position) => target = position;

        // A step moves the body by its velocity, or to the MovePosition target, then damps the velocity.
        internal void Step(float dt)
        {
            position = target ?? position + velocity * dt;
            target = null;
            velocity *= 1f / (1f + dt * drag);
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;

        // How far a point lies from the shape, zero inside it.
        internal abstract float Distance(Vector2 point);

        // Where along a ray of unit direction the shape is first met, or -1 if not within distance.
        internal abstract float Cast(Vector2 origin, Vector2 direction, float distance);

        internal bool Touches(Collider2D other)
        {
            if (other is CircleCollider2D circle)
            {
                return Distance(circle.transform.position) <= circle.radius;
            }
            if (this is CircleCollider2D)
            {
                return other.Touches(this);
            }
            Vector2 gap = transform.position - other.transform.position, size = (((BoxCollider2D)this).size + ((BoxCollider2D)other).size) / 2;
            return Math.Abs(gap.x) <= size.x && Math.Abs(gap.y) <= size.y;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override float Distance(Vector2 point) => Math.Max(0, Vector2.Distance(point, transform.position) - radius);

        internal override float Cast(Vector2 origin, Vector2 direction, float distance)
        {
            Vector2 offset = origin - (Vector2)transform.position;
            float b = offset.x * direction.x + offset.y * direction.y, c = offset.sqrMagnitude - radius * radius;
            if (c <= 0)
            {
                return 0;
            }
            float t = -b - MathF.Sqrt(Math.Max(0, b * b - c));
            return b * b < c || b > 0 || t > distance ? -1 : t;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal override float Distance(Vector2 point)
        {
            Vector2 gap = point - (Vector2)transform.position;
            return new Vector2(Math.Max(0, Math.Abs(gap.x) - size.x / 2), Math.Max(0, Math.Abs(gap.y) - size.y / 2)).magnitude;
        }

        internal override float Cast(Vector2 origin, Vector2 direction, float distance)
        {
            Vector2 low = (Vector2)transform.position - size / 2, high = (Vector2)transform.position + size / 2;
            float near = 0, far = distance;
            float[] o = { origin.x, origin.y }, d = { direction.x, direction.y }, lo = { low.x, low.y }, hi = { high.x, high.y };
            for (int axis = 0; axis < 2; axis++)
            {
                if (Math.Abs(d[axis]) < 1e-6f)
                {
                    if (o[axis] < lo[axis] || o[axis] > hi[axis])
                    {
                        return -1;
                    }
                    continue;
                }
                float t1 = (lo[axis] - o[axis]) / d[axis], t2 = (hi[axis] - o[axis]) / d[axis];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near <= far ? near : -1;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public static class Physics2D
    {
        static System.Collections.Generic.IEnumerable<Collider2D> On(int layerMask) =>
            Engine.All<Collider2D>().Where(c => c.enabled && (layerMask & 1 << c.gameObject.layer) != 0);

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask) =>
            On(layerMask).Where(c => c.Distance(point) <= radius).ToArray();

        /// <summary>
        /// The nearest collider that the ray meets; a ray that starts inside one meets it at once.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) => new RaycastHit2D
        {
            collider = On(layerMask).Select(c => (c, t: c.Cast(origin, direction.normalized, distance))).Where(h => h.t >= 0).OrderBy(h => h.t).FirstOrDefault().c
        };
    }

    public struct LayerMask
    {
        public int value;
        static string[] layers;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };

        /// <summary>
        /// The layer's number in the layers list of ProjectSettings/TagManager.asset, or -1.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            layers ??= File.ReadLines(Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "TagManager.asset"))
                .SkipWhile(line => line.Trim() != "layers:").Skip(1).TakeWhile(line => line.TrimStart().StartsWith("-"))
                .Select(line => line.Trim().Substring(1).Trim()).ToArray();
            return Array.IndexOf(layers, layerName);
        }

        // An unknown name adds nothing to the mask.
        public static int GetMask(params string[] layerNames) =>
            layerNames.Select(NameToLayer).Where(layer => layer >= 0).Aggregate(0, (mask, layer) => mask | 1 << layer);
    }
}
