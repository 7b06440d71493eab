// Stand-in for the Unity engine: objects, game objects, components, behaviours and transforms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public class Object {
        string objectName = "";
        internal bool destroyed;
        internal virtual bool IsGone => destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        static bool Missing(Object o) => ReferenceEquals(o, null) || o.IsGone;
        public static bool operator ==(Object a, Object b) => Missing(a) || Missing(b) ? Missing(a) && Missing(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Missing(o);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();
        /// <summary>
        /// Gives the bare name, where Unity appends the type in brackets.
        /// </summary>
        public override string ToString() => name;

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Engine.Clone(original, null, null, parent);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Engine.Clone(original, position, rotation, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            Engine.Clone(original, position, rotation, parent);

        public static void Destroy(Object obj, float t = 0f) => Engine.ScheduleDestroy(obj, t);

        /// <summary>
        /// Searches components only, so asking for GameObject finds nothing here, unlike Unity.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.Live().SelectMany(g => g.Components).OfType<T>().ToArray();
        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
    }

    public class GameObject : Object {
        internal readonly List<Component> Components = new List<Component>();
        internal bool isAsset, active = true;

        public string tag = "Untagged";
        public int layer;
        public Transform transform => (Transform)Components[0];
        public GameObject gameObject => this;

        public GameObject(string name) {
            this.name = name;
            Components.Add(new Transform { gameObject = this });
            Engine.Register(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal bool IsAsset => transform.root.gameObject.isAsset;

        public void SetActive(bool value) {
            if (value == active) return;
            bool was = activeInHierarchy;
            active = value;
            Engine.ActiveChanged(this, was);
        }

        public bool CompareTag(string t) => tag == t;

        public T GetComponent<T>() {
            foreach (Component c in Components) {
                if (c is T t) return t;
            }
            return default;
        }

        public T AddComponent<T>() where T : Component, new() {
            T c = new T { gameObject = this };
            if (c is Transform t) {
                Transform old = transform;
                t.CopyPlacement(old);
                Components[0] = t;
            } else {
                Components.Add(c);
                Engine.ComponentAdded(c);
            }
            return c;
        }

        public static GameObject Find(string path) {
            if (path.Contains('/')) {
                string[] parts = path.Trim('/').Split('/');
                GameObject found = Engine.Live(false).FirstOrDefault(g => g.transform.parent == null && g.name == parts[0]);
                for (int i = 1; i < parts.Length && found != null; i++) {
                    found = found.transform.Children.Select(c => c.gameObject).FirstOrDefault(g => g.name == parts[i]);
                }
                return found;
            }
            return Engine.Live().FirstOrDefault(g => g.name == path);
        }
    }

    public class Component : Object {
        GameObject owner;
        public GameObject gameObject { get => owner; internal set => owner = value; }
        internal override bool IsGone => destroyed || owner.destroyed;
        public Transform transform => owner.transform;
        public override string name { get => owner.name; set => owner.name = value; }
        public string tag { get => owner.tag; set => owner.tag = value; }
        public bool CompareTag(string t) => owner.tag == t;
        public T GetComponent<T>() => owner.GetComponent<T>();

        // The engine's own components copy their settings into a clone.
        internal virtual Component CloneSettings() => (Component)MemberwiseClone();
    }

    public class Behaviour : Component {
        internal bool isEnabled = true;
        public bool enabled {
            get => isEnabled;
            set {
                if (value == isEnabled) return;
                isEnabled = value;
                Engine.EnabledChanged(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour {
        internal bool awoken, started, startQueued;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutines(c => c.Owner == this && c.Root == routine);
        public void StopCoroutine(Coroutine routine) {
            if (routine != null) Engine.StopCoroutines(c => c == routine);
        }
        public void StopAllCoroutines() => Engine.StopCoroutines(c => c.Owner == this);
    }

    /// <summary>
    /// Ignores the header text, which Unity keeps in a header field.
    /// </summary>
    public class HeaderAttribute : Attribute {
        public HeaderAttribute(string header) { }
    }

    public class Transform : Component, IEnumerable {
        Transform parentTransform;
        internal List<Transform> Children = new List<Transform>();
        Vector3 local = Vector3.zero, scale = Vector3.one;
        Quaternion turn = Quaternion.identity;
        public bool hasChanged;

        public Transform parent {
            get => parentTransform;
            // Keeps world position and rotation but not local scale, so the world scale follows
            // the new parent; Unity also adjusts localScale to keep the world scale.
            set {
                Vector3 p = position;
                Quaternion r = rotation;
                parentTransform?.Children.Remove(this);
                parentTransform = value;
                value?.Children.Add(this);
                position = p;
                rotation = r;
            }
        }

        internal void Attach(Transform p) {
            parentTransform = p;
            p.Children.Add(this);
        }

        public Transform root => parentTransform == null ? this : parentTransform.root;

        public Vector3 localPosition { get => local; set { if (!Same(local, value)) hasChanged = true; local = value; } }
        public Quaternion localRotation { get => turn; set { if (turn.x != value.x || turn.y != value.y || turn.z != value.z || turn.w != value.w) hasChanged = true; turn = value; } }
        public Vector3 localScale { get => scale; set { if (!Same(scale, value)) hasChanged = true; scale = value; } }

        public Vector3 lossyScale => parentTransform == null ? scale : Mul(parentTransform.lossyScale, scale);

        public Vector3 position {
            get => parentTransform == null ? local : parentTransform.position + parentTransform.rotation * Mul(parentTransform.lossyScale, local);
            set {
                if (parentTransform == null) { localPosition = value; return; }
                Vector3 s = parentTransform.lossyScale, d = Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position);
                localPosition = new Vector3(Div(d.x, s.x), Div(d.y, s.y), Div(d.z, s.z));
            }
        }

        public Quaternion rotation {
            get => parentTransform == null ? turn : parentTransform.rotation * turn;
            set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

        public void Rotate(Vector3 eulers) => localRotation = turn * Quaternion.Euler(eulers);

        public IEnumerator GetEnumerator() => Children.ToList().GetEnumerator();

        internal void CopyPlacement(Transform other) {
            parentTransform = other.parentTransform;
            if (parentTransform != null) parentTransform.Children[parentTransform.Children.IndexOf(other)] = this;
            Children.AddRange(other.Children);
            foreach (Transform c in Children) c.parentTransform = this;
            local = other.local; scale = other.scale; turn = other.turn;
        }

        internal override Component CloneSettings() {
            Transform t = (Transform)base.CloneSettings();
            t.Children = new List<Transform>();
            t.parentTransform = null;
            return t;
        }

        static bool Same(Vector3 a, Vector3 b) => a.x == b.x && a.y == b.y && a.z == b.z;
        static Vector3 Mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        static float Div(float a, float b) => b == 0 ? 0 : a / b;
    }

    /// <summary>
    /// anchoredPosition is a plain field that moves nothing, while in Unity setting it moves the
    /// transform.
    /// </summary>
    public class RectTransform : Transform {
        public Vector2 anchoredPosition;
    }
}
