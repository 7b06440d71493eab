// Stand-in for the Unity engine: plain box physics (bodies, colliders, contacts, triggers, overlap tests, layers);
// a body is stopped on its side of a solid it would cross, and its velocity into a solid it touches is cancelled.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public enum ForceMode { Impulse }

    [Flags]
    public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8 }

    /// <summary>
    /// Step applies neither mass nor gravity to a body, where Unity applies gravity by default.
    /// </summary>
    public class Rigidbody : Component {
        internal Vector3 impulse = Vector3.zero;
        public Vector3 velocity = Vector3.zero;
        public RigidbodyConstraints constraints;
        /// <summary>
        /// The mode is ignored, and Step adds the force to velocity as it is, as if the mass were
        /// 1; Unity's Impulse divides by the mass.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode) => impulse += force;
    }

    public class Collider : Component {
        public bool enabled = true;
        public bool isTrigger;
    }

    public class BoxCollider : Collider { }

    public class CapsuleCollider : Collider { }

    public struct ContactPoint {
        public Vector3 normal;
    }

    public class Collision {
        internal ContactPoint contact;
        public Collider collider { get; internal set; }
        public GameObject gameObject => collider.gameObject;
        /// <summary>
        /// index is ignored, since there is only the one contact, where Unity may report several.
        /// </summary>
        public ContactPoint GetContact(int index) => contact;
    }

    public static class LayerMask {
        static readonly Dictionary<string, int> layers = new Dictionary<string, int> { ["Default"] = 0 };
        public static int NameToLayer(string layerName) {
            // An unknown name gets a new number, 8 for the first and then 9, where Unity returns
            // -1.
            if (!layers.TryGetValue(layerName, out int layer)) layers[layerName] = layer = 7 + layers.Count;
            return layer;
        }
    }

    public static class Physics {
        static Dictionary<(Collider, Collider), Vector3> touching = new Dictionary<(Collider, Collider), Vector3>();

        public static bool CheckBox(Vector3 center, Vector3 halfExtents) => OverlapBox(center, halfExtents).Length > 0;
        /// <summary>
        /// orientation is ignored and the box stays aligned to the axes, unlike Unity.
        /// </summary>
        public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask) =>
            OverlapBox(center, halfExtents).Any(c => (layerMask & (1 << c.gameObject.layer)) != 0);

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents) =>
            Colliders().Where(c => Crossing(Overlap(center, halfExtents, c.transform.position, Half(c)))).ToArray();

        internal static void Clear() => touching.Clear();

        static List<Collider> Colliders() => Engine.Live().SelectMany(g => g.Components.OfType<Collider>()).Where(c => c.enabled).ToList();

        static Rigidbody Body(Collider c) => c.gameObject.GetComponent<Rigidbody>();

        /// <summary>
        /// Every collider, a capsule too, is an axis-aligned box as large as its lossy scale, with
        /// no size, centre or rotation of its own, unlike Unity's shapes.
        /// </summary>
        static Vector3 Half(Collider c) {
            Vector3 s = c.transform.lossyScale;
            return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)) / 2f;
        }

        static Vector3 Overlap(Vector3 a, Vector3 ha, Vector3 b, Vector3 hb) =>
            new Vector3(ha.x + hb.x - Math.Abs(a.x - b.x), ha.y + hb.y - Math.Abs(a.y - b.y), ha.z + hb.z - Math.Abs(a.z - b.z));

        static bool Crossing(Vector3 o) => o.x > 1e-4f && o.y > 1e-4f && o.z > 1e-4f;

        // One step: impulses, what goes into a solid cancelled, motion, contacts and push-out, then the messages.
        internal static void Step(float dt) {
            List<Rigidbody> bodies = Engine.Live().Select(g => g.GetComponent<Rigidbody>()).Where(b => b != null).ToList();
            List<Collider> colliders = Colliders();
            Dictionary<Collider, Rigidbody> body = colliders.ToDictionary(c => c, Body);
            Dictionary<Rigidbody, Vector3> start = bodies.ToDictionary(b => b, b => b.transform.position), target = new Dictionary<Rigidbody, Vector3>();
            foreach (Rigidbody b in bodies) {
                b.velocity += b.impulse;
                b.impulse = Vector3.zero;
                target[b] = Held(b, start[b] + b.velocity * dt);
            }
            // The part of a body's velocity that still goes into a solid it touched is cancelled, as the engine's
            // contact solver does, after the messages of the step before could turn it back (EnemyBlock).
            foreach ((Collider a, Collider b) in touching.Keys) {
                if (!body.ContainsKey(a) || !body.ContainsKey(b) || a.isTrigger || b.isTrigger || (body[a] == null) == (body[b] == null)) continue;
                (Vector3 normal, Vector3 o, bool swept, _) = Contact(a, b, body, start, target);
                Rigidbody r = body[a] ?? body[b];
                Vector3 n = body[a] != null ? normal : -normal;
                float into = Vector3.Dot(r.velocity, n);
                if (!(swept || Crossing(o)) || into >= 0) continue;
                r.velocity -= n * into;
                target[r] = Held(r, start[r] + r.velocity * dt);
            }
            Dictionary<(Collider, Collider), Vector3> now = new Dictionary<(Collider, Collider), Vector3>();
            List<(Collider, Collider)> solid = new List<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++) {
                for (int j = i + 1; j < colliders.Count; j++) {
                    Collider a = colliders[i], b = colliders[j];
                    if (a.gameObject == b.gameObject || (body[a] == null && body[b] == null)) continue;
                    (Vector3 normal, Vector3 o, bool swept, _) = Contact(a, b, body, start, target);
                    if (a.isTrigger || b.isTrigger) {
                        if (Crossing(o)) now[(a, b)] = Vector3.zero;
                    } else if (swept || (o.x >= -0.01f && o.y >= -0.01f && o.z >= -0.01f)) {
                        now[(a, b)] = normal;
                        if (swept || Crossing(o)) solid.Add((a, b));
                    }
                }
            }
            // Push-out, pair by pair, each from where the pairs before left the bodies.
            foreach ((Collider a, Collider b) in solid) {
                (Vector3 normal, Vector3 o, bool swept, float depth) = Contact(a, b, body, start, target);
                if (!swept && !Crossing(o)) continue;
                float share = body[a] != null && body[b] != null ? 0.5f : 1f;
                if (body[a] != null) target[body[a]] += normal * depth * share;
                if (body[b] != null) target[body[b]] -= normal * depth * share;
            }
            foreach (Rigidbody b in bodies.OrderBy(b => Depth(b.transform))) {
                Vector3 to = Held(b, target[b]), from = b.transform.position;
                if (to.x != from.x || to.y != from.y || to.z != from.z) b.transform.position = to;
            }
            Dictionary<(Collider, Collider), Vector3> before = touching;
            touching = now;
            foreach (KeyValuePair<(Collider, Collider), Vector3> pair in now) {
                Tell(pair.Key, pair.Value, before.ContainsKey(pair.Key) ? "Stay" : "Enter");
            }
            foreach (KeyValuePair<(Collider, Collider), Vector3> pair in before) {
                if (!now.ContainsKey(pair.Key) && !pair.Key.Item1.IsGone && !pair.Key.Item2.IsGone) Tell(pair.Key, pair.Value, "Exit");
            }
        }

        // A position with the axes that the body's constraints freeze kept where the body stands.
        static Vector3 Held(Rigidbody b, Vector3 to) {
            Vector3 from = b.transform.position;
            if (b.constraints.HasFlag(RigidbodyConstraints.FreezePositionX)) to.x = from.x;
            if (b.constraints.HasFlag(RigidbodyConstraints.FreezePositionY)) to.y = from.y;
            if (b.constraints.HasFlag(RigidbodyConstraints.FreezePositionZ)) to.z = from.z;
            return to;
        }

        // How two boxes meet as they go from start to target: the overlap there on each axis, whether they crossed
        // on the way from apart, and the axis (where they came in, else of least overlap), a's normal along it on
        // the side a came from, and the depth that puts a back on that side.
        static (Vector3 normal, Vector3 overlap, bool swept, float depth) Contact(Collider a, Collider b, Dictionary<Collider, Rigidbody> body, Dictionary<Rigidbody, Vector3> start, Dictionary<Rigidbody, Vector3> target) {
            Vector3 ha = Half(a), hb = Half(b), pa = Centre(a, body[a], target), pb = Centre(b, body[b], target), o = Overlap(pa, ha, pb, hb);
            float[] h = Axes(ha + hb), d0 = Axes(Centre(a, body[a], start) - Centre(b, body[b], start)), d1 = Axes(pa - pb);
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            int axis = o.x <= o.y ? 0 : 1, entry = axis;
            for (int k = 0; k < 3; k++) {
                float move = d1[k] - d0[k], reach = h[k] - 1e-4f;
                if (Math.Abs(move) < 1e-6f) {
                    if (Math.Abs(d0[k]) >= reach) exit = float.NegativeInfinity;
                    continue;
                }
                float t1 = (-reach - d0[k]) / move, t2 = (reach - d0[k]) / move;
                if (Math.Min(t1, t2) > enter) (enter, entry) = (Math.Min(t1, t2), k);
                exit = Math.Min(exit, Math.Max(t1, t2));
            }
            bool swept = enter >= 0 && enter <= 1 && enter < exit;
            if (swept) axis = entry;
            float side = d0[axis] != 0 ? Math.Sign(d0[axis]) : d1[axis] >= 0 ? 1 : -1;
            Vector3 normal = new Vector3(axis == 0 ? side : 0, axis == 1 ? side : 0, axis == 2 ? side : 0);
            return (normal, o, swept, h[axis] - side * d1[axis]);
        }

        static float[] Axes(Vector3 v) => new[] { v.x, v.y, v.z };

        static Vector3 Centre(Collider c, Rigidbody b, Dictionary<Rigidbody, Vector3> target) =>
            b != null && target.ContainsKey(b) ? target[b] : c.transform.position;

        static int Depth(Transform t) => t.parent == null ? 0 : 1 + Depth(t.parent);

        // The moving body hears of a contact first, then what it ran into.
        static void Tell((Collider a, Collider b) pair, Vector3 normal, string phase) {
            bool trigger = pair.a.isTrigger || pair.b.isTrigger;
            if (Body(pair.a) == null) {
                pair = (pair.b, pair.a);
                normal = -normal;
            }
            Deliver(pair.a, pair.b, normal, trigger, phase);
            Deliver(pair.b, pair.a, -normal, trigger, phase);
        }

        static void Deliver(Collider self, Collider other, Vector3 normal, bool trigger, string phase) {
            object argument = trigger ? (object)other : new Collision { collider = other, contact = new ContactPoint { normal = normal } };
            foreach (MonoBehaviour b in self.gameObject.Components.OfType<MonoBehaviour>().ToList()) {
                if (!b.IsGone) Engine.Send(b, (trigger ? "OnTrigger" : "OnCollision") + phase, argument);
            }
        }
    }
}
