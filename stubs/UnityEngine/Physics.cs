// Stand-in for the Unity engine: colliders as axis-aligned boxes, rays and casts against them, and
// rigid bodies that fall, move by their velocity and stop at solid colliders. No physics engine.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public class PhysicsMaterial : Object { }

    public struct LayerMask
    {
        int value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
        public static implicit operator int(LayerMask mask) => mask.value;
        public static int NameToLayer(string layerName) => Array.IndexOf(Host.layers, layerName);
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public PhysicsMaterial material;
        public LayerMask excludeLayers;

        internal abstract (Vector3 min, Vector3 max) Bounds();

        internal (Vector3, Vector3) Box(Vector3 center, Vector3 half)
        {
            Vector3 c = transform.position + Vector3.Scale(transform.LossyScale, center);
            half = new Vector3(Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z));
            return (c - half, c + half);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        public Vector3 center;
        internal override (Vector3 min, Vector3 max) Bounds() => Box(center, Vector3.Scale(transform.LossyScale, size) / 2);
    }

    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f;
        public float height = 2f;
        public Vector3 center;
        // The radius scales with the larger of x and z, the height with y.
        internal override (Vector3 min, Vector3 max) Bounds()
        {
            Vector3 scale = transform.LossyScale;
            float r = radius * Math.Max(Math.Abs(scale.x), Math.Abs(scale.z));
            return Box(center, new Vector3(r, Math.Max(height * Math.Abs(scale.y) / 2, r), r));
        }
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        FreezePositionZ = 8, FreezeRotationZ = 64, FreezeRotation = 112, FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        public Vector3 linearVelocity;
        public bool isKinematic;
        public RigidbodyConstraints constraints;
    }

    public class Collision
    {
        public GameObject gameObject { get; internal set; }
    }

    public static class Physics
    {
        static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);
        const float Touching = 1e-3f, Apart = 1e-4f;

        static IEnumerable<Collider> Colliders() => Host.Scene().SelectMany(g => g.GetComponents<Collider>()).Where(c => c.enabled);

        /// <summary>
        /// Tests every layer and skips triggers, unlike Unity's Raycast: its default mask leaves
        /// out the Ignore Raycast layer, and under the default query setting it hits triggers.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) =>
            Cast(ray.origin, ray.direction, Vector3.zero, out hitInfo, float.PositiveInfinity, ~0);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) =>
            Cast(origin, direction, Vector3.zero, out hitInfo, maxDistance, ~0);

        // The capsule is swept as the box around its two end spheres.
        public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            Vector3 d = point1 - point2, half = new Vector3(Math.Abs(d.x) / 2 + radius, Math.Abs(d.y) / 2 + radius, Math.Abs(d.z) / 2 + radius);
            return Cast((point1 + point2) / 2, direction, half, out hitInfo, maxDistance, layerMask);
        }

        // The nearest solid collider in the mask that a box of this half size meets along the
        // direction, leaving out those that already hold it at the start.
        static bool Cast(Vector3 origin, Vector3 direction, Vector3 half, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            Vector3 d = direction.normalized;
            float best = maxDistance;
            foreach (var c in Colliders())
            {
                if (c.isTrigger || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                var (min, max) = c.Bounds();
                min -= half;
                max += half;
                if (Enumerable.Range(0, 3).All(i => origin[i] > min[i] && origin[i] < max[i])) continue;
                float enter = 0, exit = float.PositiveInfinity;
                for (int i = 0; i < 3 && enter <= exit; i++)
                {
                    if (Math.Abs(d[i]) < 1e-9f)
                    {
                        if (origin[i] < min[i] || origin[i] > max[i]) enter = float.PositiveInfinity;
                        continue;
                    }
                    float a = (min[i] - origin[i]) / d[i], b = (max[i] - origin[i]) / d[i];
                    enter = Math.Max(enter, Math.Min(a, b));
                    exit = Math.Min(exit, Math.Max(a, b));
                }
                if (enter <= exit && enter <= best)
                {
                    best = enter;
                    hitInfo = new RaycastHit { point = origin + d * enter, collider = c };
                }
            }
            return hitInfo.collider != null;
        }

        /// <summary>
        /// Only excludeLayers keeps two colliders apart here; Unity also applies the layer
        /// collision matrix from its physics settings, which this stub never reads.
        /// </summary>
        static bool Meet(Collider a, Collider b) =>
            a.gameObject != b.gameObject && (a.excludeLayers & (1 << b.gameObject.layer)) == 0 && (b.excludeLayers & (1 << a.gameObject.layer)) == 0;

        static bool Overlap((Vector3 min, Vector3 max) a, (Vector3 min, Vector3 max) b, int axis, float margin) =>
            a.min[axis] < b.max[axis] + margin && a.max[axis] > b.min[axis] - margin;

        // One fixed step: bodies move axis by axis up to the first solid collider, then the
        // contacts that ended, then those that began, send their messages to both objects.
        internal static void Step(float dt)
        {
            var colliders = Colliders().ToList();
            foreach (var body in Host.Scene().SelectMany(g => g.GetComponents<Rigidbody>()).ToList())
            {
                if (body.isKinematic) continue;
                // Gravity acts on every non-kinematic body, since this stub's Rigidbody has no
                // useGravity, mass or drag, unlike Unity's.
                Vector3 velocity = body.linearVelocity + gravity * dt;
                var own = colliders.Where(c => c.gameObject == body.gameObject && !c.isTrigger).ToList();
                // Only the position constraints are read, and rotation is never simulated, so the
                // FreezeRotation flags change nothing here.
                for (int axis = 0; axis < 3; axis++)
                {
                    if (((int)body.constraints & (2 << axis)) != 0)
                    {
                        velocity[axis] = 0;
                        continue;
                    }
                    float move = velocity[axis] * dt;
                    foreach (var c in own)
                        foreach (var other in colliders.Where(o => !o.isTrigger && Meet(c, o)))
                        {
                            var a = c.Bounds();
                            var b = other.Bounds();
                            if (!Enumerable.Range(0, 3).All(i => i == axis || Overlap(a, b, i, -Apart))) continue;
                            float gap = move > 0 ? b.min[axis] - a.max[axis] : b.max[axis] - a.min[axis];
                            if (move > 0 && gap > -Apart && move > gap || move < 0 && gap < Apart && move < gap)
                            {
                                move = move > 0 ? Math.Max(gap, 0) : Math.Min(gap, 0);
                                velocity[axis] = 0;
                            }
                        }
                    Vector3 position = body.transform.position;
                    position[axis] += move;
                    body.transform.position = position;
                }
                body.linearVelocity = velocity;
            }

            var touching = new HashSet<(Collider, Collider)>();
            foreach (var a in colliders.Where(c => c.GetComponent<Rigidbody>() != null))
                foreach (var b in colliders)
                    if (Meet(a, b) && !touching.Contains((b, a)) && Enumerable.Range(0, 3).All(i => Overlap(a.Bounds(), b.Bounds(), i, Touching)))
                        touching.Add((a, b));
            // A body leaves before it arrives: the contacts that ended send Exit before the new ones Enter.
            var old = Host.contacts;
            Host.contacts = touching;
            foreach (var pair in old)
                if (!touching.Contains(pair) && !touching.Contains((pair.Item2, pair.Item1)) && colliders.Contains(pair.Item1) && colliders.Contains(pair.Item2)) Message(pair, "Exit");
            // Only Enter and Exit are sent; unlike Unity, a contact that lasts gets no
            // OnCollisionStay or OnTriggerStay.
            foreach (var pair in touching)
                if (!old.Contains(pair) && !old.Contains((pair.Item2, pair.Item1))) Message(pair, "Enter");
        }

        static void Message((Collider a, Collider b) pair, string when)
        {
            if (pair.a.isTrigger || pair.b.isTrigger)
            {
                Host.Send(pair.a.gameObject, "OnTrigger" + when, pair.b);
                Host.Send(pair.b.gameObject, "OnTrigger" + when, pair.a);
            }
            else
            {
                Host.Send(pair.a.gameObject, "OnCollision" + when, new Collision { gameObject = pair.b.gameObject });
                Host.Send(pair.b.gameObject, "OnCollision" + when, new Collision { gameObject = pair.a.gameObject });
            }
        }
    }
}
