// Stand-in for the Unity engine: plain box physics (bodies, colliders, contacts, triggers, overlap tests, layers).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public enum ForceMode { Impulse }

    [Flags]
    public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8 }

    public class Rigidbody : Component {
        internal Vector3 impulse = Vector3.zero;
        public Vector3 velocity = Vector3.zero;
        public RigidbodyConstraints constraints;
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
        public ContactPoint GetContact(int index) => contact;
    }

    public static class LayerMask {
        static readonly Dictionary<string, int> layers = new Dictionary<string, int> { ["Default"] = 0 };
        public static int NameToLayer(string layerName) {
            if (!layers.TryGetValue(layerName, out int layer)) layers[layerName] = layer = 7 + layers.Count;
            return layer;
        }
    }

    public static class Physics {
        static Dictionary<(Collider, Collider), Vector3> touching = new Dictionary<(Collider, Collider), Vector3>();

        public static bool CheckBox(Vector3 center, Vector3 halfExtents) => OverlapBox(center, halfExtents).Length > 0;
        public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask) =>
            OverlapBox(center, halfExtents).Any(c => (layerMask & (1 << c.gameObject.layer)) != 0);

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents) =>
            Colliders().Where(c => Crossing(Overlap(center, halfExtents, c.transform.position, Half(c)))).ToArray();

        internal static void Clear() => touching.Clear();

        static List<Collider> Colliders() => Engine.Live().SelectMany(g => g.Components.OfType<Collider>()).Where(c => c.enabled).ToList();

        static Rigidbody Body(Collider c) => c.gameObject.GetComponent<Rigidbody>();

        static Vector3 Half(Collider c) {
            Vector3 s = c.transform.lossyScale;
            return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)) / 2f;
        }

        static Vector3 Overlap(Vector3 a, Vector3 ha, Vector3 b, Vector3 hb) =>
            new Vector3(ha.x + hb.x - Math.Abs(a.x - b.x), ha.y + hb.y - Math.Abs(a.y - b.y), ha.z + hb.z - Math.Abs(a.z - b.z));

        static bool Crossing(Vector3 o) => o.x > 1e-4f && o.y > 1e-4f && o.z > 1e-4f;

        // One step: impulses, motion, contacts and push-out, then the messages.
        internal static void Step(float dt) {
            List<Rigidbody> bodies = Engine.Live().Select(g => g.GetComponent<Rigidbody>()).Where(b => b != null).ToList();
            Dictionary<Rigidbody, Vector3> target = new Dictionary<Rigidbody, Vector3>();
            foreach (Rigidbody b in bodies) {
                b.velocity += b.impulse;
                b.impulse = Vector3.zero;
                target[b] = b.transform.position + b.velocity * dt;
            }
            List<Collider> colliders = Colliders();
            Dictionary<Collider, Rigidbody> body = colliders.ToDictionary(c => c, Body);
            Dictionary<(Collider, Collider), Vector3> now = new Dictionary<(Collider, Collider), Vector3>();
            List<(Collider, Collider)> solid = new List<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++) {
                for (int j = i + 1; j < colliders.Count; j++) {
                    Collider a = colliders[i], b = colliders[j];
                    if (a.gameObject == b.gameObject || (body[a] == null && body[b] == null)) continue;
                    (Vector3 normal, Vector3 o, _) = Contact(a, b, body, target);
                    if (a.isTrigger || b.isTrigger) {
                        if (Crossing(o)) now[(a, b)] = Vector3.zero;
                    } else if (o.x >= -0.01f && o.y >= -0.01f && o.z >= -0.01f) {
                        now[(a, b)] = normal;
                        if (Crossing(o)) solid.Add((a, b));
                    }
                }
            }
            // Push-out, pair by pair, each from where the pairs before left the bodies.
            foreach ((Collider a, Collider b) in solid) {
                (Vector3 normal, Vector3 o, float depth) = Contact(a, b, body, target);
                if (!Crossing(o)) continue;
                float share = body[a] != null && body[b] != null ? 0.5f : 1f;
                if (body[a] != null) target[body[a]] += normal * depth * share;
                if (body[b] != null) target[body[b]] -= normal * depth * share;
            }
            foreach (Rigidbody b in bodies.OrderBy(b => Depth(b.transform))) {
                Vector3 to = target[b], from = b.transform.position;
                if (b.constraints.HasFlag(RigidbodyConstraints.FreezePositionX)) to.x = from.x;
                if (b.constraints.HasFlag(RigidbodyConstraints.FreezePositionY)) to.y = from.y;
                if (b.constraints.HasFlag(RigidbodyConstraints.FreezePositionZ)) to.z = from.z;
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

        // How two boxes meet: the overlap on each axis, and the axis of least overlap with a's normal along it.
        static (Vector3 normal, Vector3 overlap, float depth) Contact(Collider a, Collider b, Dictionary<Collider, Rigidbody> body, Dictionary<Rigidbody, Vector3> target) {
            Vector3 pa = Centre(a, body[a], target), pb = Centre(b, body[b], target), d = pa - pb, o = Overlap(pa, Half(a), pb, Half(b));
            return o.x <= o.y ? (new Vector3(d.x >= 0 ? 1 : -1, 0, 0), o, o.x) : (new Vector3(0, d.y >= 0 ? 1 : -1, 0), o, o.y);
        }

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
