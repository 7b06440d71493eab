// Stand-in for the Unity engine: the host's loop (scenes, life, messages, frames, coroutines, clones),
// physics at the engine's fixed step of 0.02 s,
// with Time, Input, KeyCode, the yield instructions and SceneManager.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public static class Engine {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, double due)> destroyQueue = new List<(Object, double)>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static int holdLife, pendingScene = -1;
        internal static int activeScene = -1, frame;
        internal static double now, physicsTime;
        const float FixedStep = 0.02f; // physics runs at the engine's fixed step, as many steps as are due
        internal static float delta;
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();

        // Host calls: the scenes in build order, a frame, keys, prefab assets.
        public static void SetScenes(params (string name, Action build)[] list) {
            scenes.Clear();
            scenes.AddRange(list);
        }

        public static GameObject Asset(string name) {
            GameObject g = new GameObject(name);
            MadeAsset(g);
            return g;
        }

        public static void Hold(KeyCode key) {
            if (held.Add(key)) pressed.Add(key);
        }

        public static void Release(KeyCode key) => held.Remove(key);

        public static void Frame(float deltaTime = 1f / 60f) {
            if (pendingScene >= 0) LoadNow();
            now += deltaTime;
            delta = deltaTime;
            frame++;
            down.Clear();
            down.UnionWith(pressed);
            pressed.Clear();
            List<MonoBehaviour> starting = startQueue.ToList();
            startQueue.Clear();
            foreach (MonoBehaviour b in starting) {
                b.startQueued = false;
                if (!b.IsGone && !b.started && b.enabled && b.gameObject.activeInHierarchy) {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            for (; physicsTime + FixedStep <= now + 1e-9; physicsTime += FixedStep) Physics.Step(FixedStep);
            foreach (MonoBehaviour b in Behaviours()) {
                if (b.started && b.enabled && !b.IsGone && b.gameObject.activeInHierarchy) Send(b, "Update");
            }
            foreach (Coroutine c in coroutines.ToList()) {
                if (!c.done && c.Ready()) Advance(c);
            }
            coroutines.RemoveAll(c => c.done);
            for (var due = Due(); due.Count > 0; due = Due()) {
                foreach (Object o in due) DestroyNow(o);
            }
            down.Clear();
        }

        // Scenes
        internal static int SceneCount => scenes.Count;
        internal static string SceneName(int i) => i >= 0 && i < scenes.Count ? scenes[i].name : "";

        internal static void Load(int index) {
            // A scene missing from the build throws here, whereas Unity's SceneManager.LoadScene
            // logs an error instead of throwing.
            if (index < 0 || index >= scenes.Count) throw new ArgumentException("Scene " + index + " is not in the build");
            pendingScene = index;
        }

        internal static void Load(string name) => Load(scenes.FindIndex(s => s.name == name));

        static void LoadNow() {
            foreach (GameObject g in Live(false).Where(g => g.transform.parent == null)) DestroyNow(g);
            objects.Clear(); // the builder makes the scene's prefab assets anew
            coroutines.Clear();
            startQueue.Clear();
            destroyQueue.Clear();
            Physics.Clear();
            physicsTime = now;
            activeScene = pendingScene;
            pendingScene = -1;
            holdLife++;
            try {
                scenes[activeScene].build();
            } finally {
                holdLife--;
            }
            foreach (GameObject g in Live()) WakeObject(g);
        }

        // Objects and life
        internal static void Register(GameObject g) => objects.Add(g);

        internal static IEnumerable<GameObject> Live(bool activeOnly = true) =>
            objects.Where(g => !g.destroyed && !g.IsAsset && (!activeOnly || g.activeInHierarchy)).ToList();

        internal static IEnumerable<GameObject> All() => objects.Where(g => !g.destroyed).ToList();

        static IEnumerable<MonoBehaviour> Behaviours() => Live().SelectMany(g => g.Components.OfType<MonoBehaviour>().ToList()).ToList();

        static IEnumerable<GameObject> Tree(GameObject g) =>
            new[] { g }.Concat(g.transform.Children.ToList().SelectMany(c => Tree(c.gameObject)));

        internal static void MadeAsset(GameObject g) => g.transform.root.gameObject.isAsset = true;

        static bool Alive(GameObject g) => holdLife == 0 && !g.IsAsset && !g.destroyed && g.activeInHierarchy;

        static void Wake(MonoBehaviour b) {
            if (!b.awoken) {
                b.awoken = true;
                Send(b, "Awake");
            }
            if (b.enabled && !b.IsGone && b.gameObject.activeInHierarchy) {
                Send(b, "OnEnable");
                if (!b.started && !b.startQueued) {
                    b.startQueued = true;
                    startQueue.Add(b);
                }
            }
        }

        static void WakeObject(GameObject g) {
            foreach (MonoBehaviour b in g.Components.OfType<MonoBehaviour>().ToList()) {
                if (!b.IsGone && g.activeInHierarchy) Wake(b);
            }
        }

        internal static void ComponentAdded(Component c) {
            if (c is MonoBehaviour b && Alive(c.gameObject)) Wake(b);
        }

        internal static void EnabledChanged(Behaviour c) {
            if (!(c is MonoBehaviour b) || !Alive(c.gameObject)) return;
            if (b.enabled) Wake(b);
            else if (b.awoken) Send(b, "OnDisable");
        }

        internal static void ActiveChanged(GameObject g, bool wasActive) {
            if (holdLife > 0 || g.IsAsset || g.destroyed || wasActive == g.activeInHierarchy) return;
            foreach (GameObject t in Tree(g).Where(t => t.active).ToList()) {
                if (g.activeInHierarchy) {
                    WakeObject(t);
                    continue;
                }
                foreach (MonoBehaviour b in t.Components.OfType<MonoBehaviour>().ToList()) {
                    if (b.enabled && b.awoken) Send(b, "OnDisable");
                    StopCoroutines(c => c.Owner == b);
                }
            }
        }

        internal static void ScheduleDestroy(Object obj, float t) {
            if (!ReferenceEquals(obj, null)) destroyQueue.Add((obj, now + t));
        }

        static List<Object> Due() {
            List<Object> due = destroyQueue.Where(d => d.due <= now + 1e-9).Select(d => d.obj).ToList();
            destroyQueue.RemoveAll(d => d.due <= now + 1e-9);
            return due;
        }

        static void DestroyNow(Object o) {
            if (o.IsGone) return;
            // A Transform passed here matches neither branch and is silently ignored, whereas
            // Unity logs an error refusing to destroy a Transform.
            if (o is GameObject g) {
                List<GameObject> tree = Tree(g).ToList();
                foreach (GameObject t in tree) {
                    foreach (MonoBehaviour b in t.Components.OfType<MonoBehaviour>().ToList()) {
                        if (b.awoken && b.enabled && t.activeInHierarchy) Send(b, "OnDisable");
                        if (b.awoken) Send(b, "OnDestroy");
                        StopCoroutines(c => c.Owner == b);
                    }
                }
                foreach (GameObject t in tree) t.destroyed = true;
                g.transform.parent?.Children.Remove(g.transform);
                objects.RemoveAll(x => x.destroyed);
            } else if (o is Component c && !(c is Transform)) {
                if (c is MonoBehaviour b) {
                    if (b.awoken && b.enabled && b.gameObject.activeInHierarchy) Send(b, "OnDisable");
                    if (b.awoken) Send(b, "OnDestroy");
                    StopCoroutines(r => r.Owner == b);
                }
                c.gameObject.Components.Remove(c);
                c.destroyed = true;
            }
        }

        // Messages by name, at any visibility; the most derived declaration wins.
        internal static void Send(MonoBehaviour b, string message, object argument = null) {
            MethodInfo m = Message(b.GetType(), message);
            if (m == null) return;
            try {
                m.Invoke(b, m.GetParameters().Length == 1 ? new[] { argument } : null);
            } catch (TargetInvocationException e) {
                Report(e.InnerException);
            }
        }

        static MethodInfo Message(Type type, string message) {
            if (messages.TryGetValue((type, message), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType) {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == message && m.GetParameters().Length <= 1);
            }
            return messages[(type, message)] = found;
        }

        static void Report(Exception e) => Console.Error.WriteLine(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);

        // Coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
            if (owner.IsGone || owner.gameObject.IsAsset || !owner.gameObject.activeInHierarchy) {
                Console.Error.WriteLine("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { Owner = owner, Root = routine };
            c.stack.Push(routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c) {
            while (!c.done) {
                IEnumerator top = c.stack.Peek();
                bool more;
                try {
                    more = top.MoveNext();
                } catch (Exception e) {
                    Report(e);
                    c.done = true;
                    return;
                }
                if (c.done) return;
                if (!more) {
                    c.stack.Pop();
                    c.done = c.stack.Count == 0;
                    continue;
                }
                if (top.Current is IEnumerator nested) {
                    c.stack.Push(nested);
                    continue;
                }
                c.Wait(top.Current);
                return;
            }
        }

        internal static void StopCoroutines(Func<Coroutine, bool> which) {
            foreach (Coroutine c in coroutines.Where(which).ToList()) c.done = true;
        }

        // Clones
        internal static T Clone<T>(T original, Vector3? position, Quaternion? rotation, Transform parent) where T : Object {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject
                ?? throw new ArgumentException("The Object you want to instantiate is null.");
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy;
            holdLife++;
            try {
                copy = CopyTree(source, map);
                copy.name = source.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in map) {
                    if (pair.Key is MonoBehaviour from) CopyFields(from, (MonoBehaviour)pair.Value, map);
                }
                if (parent != null) copy.transform.Attach(parent);
                if (position.HasValue) {
                    copy.transform.position = position.Value;
                    copy.transform.rotation = rotation.Value;
                }
            } finally {
                holdLife--;
            }
            if (Alive(copy)) {
                foreach (GameObject g in Tree(copy).ToList()) WakeObject(g);
            }
            return original is GameObject ? copy as T : (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map) {
            GameObject copy = new GameObject(source.name) { tag = source.tag, layer = source.layer, active = source.active };
            map[source] = copy;
            copy.Components.Clear();
            foreach (Component c in source.Components) {
                Component n = c is MonoBehaviour ? (Component)Activator.CreateInstance(c.GetType()) : c.CloneSettings();
                n.gameObject = copy;
                if (n is Behaviour nb) nb.isEnabled = ((Behaviour)c).isEnabled;
                if (n is MonoBehaviour mb) mb.awoken = mb.started = mb.startQueued = false;
                copy.Components.Add(n);
                map[c] = n;
            }
            foreach (Transform child in source.transform.Children) CopyTree(child.gameObject, map).transform.Attach(copy.transform);
            return copy;
        }

        static void CopyFields(MonoBehaviour from, MonoBehaviour to, Dictionary<Object, Object> map) {
            for (Type t = from.GetType(); t != typeof(MonoBehaviour); t = t.BaseType) {
                // Only public fields are copied to the clone; Unity's Instantiate also copies
                // private fields marked [SerializeField].
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)) {
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map) {
            if (value is Object o && map.TryGetValue(o, out Object mapped)) return mapped;
            if (value is Array array) {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType) {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }
    }

    public sealed class Coroutine {
        internal MonoBehaviour Owner;
        internal IEnumerator Root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        object waitingFor;
        int since;
        double until;

        internal void Wait(object instruction) {
            waitingFor = instruction;
            since = Engine.frame;
            if (instruction is WaitForSeconds w) until = Engine.now + w.seconds;
        }

        internal bool Ready() {
            if (waitingFor is Coroutine other) return other.done;
            if (Engine.frame <= since) return false;
            if (waitingFor is WaitForSeconds) return Engine.now >= until - 1e-6;
            if (waitingFor is WaitUntil w) return w.predicate();
            return true;
        }
    }

    public class WaitForSeconds {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitUntil {
        internal readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
    }

    public static class Time {
        public static float time => (float)Engine.now;
        public static float deltaTime => Engine.delta;
    }

    /// <summary>
    /// Only these keys exist here; Unity's KeyCode lists every key.
    /// </summary>
    public enum KeyCode { None, Space, X, Z, Alpha1, Alpha4, UpArrow, DownArrow, RightArrow, LeftArrow }

    public static class Input {
        public static float GetAxisRaw(string axis) => axis == "Horizontal" ? Key(KeyCode.RightArrow) - Key(KeyCode.LeftArrow)
            : axis == "Vertical" ? Key(KeyCode.UpArrow) - Key(KeyCode.DownArrow)
            : throw new ArgumentException("Input Axis " + axis + " is not setup.");
        /// <summary>
        /// GetAxis returns the raw -1, 0 or 1 here, whereas in Unity keyboard input eases toward
        /// that value over several frames.
        /// </summary>
        public static float GetAxis(string axis) => GetAxisRaw(axis);
        public static bool GetKeyDown(KeyCode key) => Engine.down.Contains(key);
        static float Key(KeyCode key) => Engine.held.Contains(key) ? 1f : 0f;
    }
}

namespace UnityEngine.SceneManagement {
    public struct Scene {
        public string name => Engine.SceneName(buildIndex);
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager {
        public static int sceneCountInBuildSettings => Engine.SceneCount;
        public static Scene GetActiveScene() => new Scene { buildIndex = Engine.activeScene };
        public static void LoadScene(string sceneName) => Engine.Load(sceneName);
        public static void LoadScene(int sceneBuildIndex) => Engine.Load(sceneBuildIndex);
    }
}
