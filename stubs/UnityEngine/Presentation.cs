// Stand-in for the Unity engine: what the scripts show and play (animator, sprites, sound, camera, screen, UI text, log).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    /// <summary>
    /// A trigger stays true until ResetTrigger in this stub, unlike Unity, where a transition that
    /// uses it clears it.
    /// </summary>
    public class Animator : Behaviour {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        public float speed = 1f;
        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && v is bool b && b;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public float GetFloat(string name) => parameters.TryGetValue(name, out object v) && v is float f ? f : 0f;
        public void SetTrigger(string name) => parameters[name] = true;
        public void ResetTrigger(string name) => parameters[name] = false;
        /// <summary>
        /// This stub always hands back a default state whose IsName gives false, unlike Unity,
        /// which reports the layer's current state.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo();

        internal override Component CloneSettings() {
            Animator a = (Animator)base.CloneSettings();
            a.parameters = new Dictionary<string, object>(parameters);
            return a;
        }
    }

    public struct AnimatorStateInfo {
        public bool IsName(string name) => false;
    }

    public class Sprite : Object {
        public Sprite(string name) { this.name = name; }
    }

    public class Material : Object {
        public Color color = Color.white;
    }

    public class SpriteRenderer : Component {
        public Sprite sprite;
        public Color color = Color.white;
        public Material material = new Material();

        internal override Component CloneSettings() {
            SpriteRenderer r = (SpriteRenderer)base.CloneSettings();
            r.material = new Material { color = material.color };
            return r;
        }
    }

    public class AudioClip : Object {
        public float length { get; }
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
    }

    public class AudioSource : Behaviour {
        public AudioClip clip;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop in this stub, unlike Unity, where it turns false once
        /// the clip has finished.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) {
            Debug.Log("sound: " + clip.name);
            GameObject one = new GameObject("One shot audio");
            one.transform.position = position;
            AudioSource source = one.AddComponent<AudioSource>();
            source.clip = clip;
            source.Play();
            Object.Destroy(one, clip.length);
        }
    }

    public class Camera : Behaviour {
        public static Camera main => Engine.Live().Where(g => g.CompareTag("MainCamera")).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        // The room's width spans the screen's width.
        public Vector3 ScreenToWorldPoint(Vector3 position) {
            float unit = 16f / Screen.width;
            Vector3 at = transform.position;
            return new Vector3(at.x + (position.x - Screen.width / 2f) * unit, at.y + (position.y - Screen.height / 2f) * unit, at.z + position.z);
        }
    }

    public static class Screen {
        public static int width { get; private set; } = 800;
        public static int height { get; private set; } = 600;
        /// <summary>
        /// The fullscreen argument is ignored here, unlike Unity, which switches the window to or
        /// from fullscreen.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen) {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class Resources {
        public static T[] FindObjectsOfTypeAll<T>() where T : Object =>
            Engine.All().SelectMany(g => new Object[] { g }.Concat(g.Components)).OfType<T>().ToArray();
    }

    public static class Debug {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine(message);
    }
}

namespace UnityEngine.UI {
    public class Text : Behaviour {
        public string text = "";
    }
}

namespace UnityEngine.Events {
    public class UnityEvent { }
}

namespace UnityEngine.EventSystems {
    public class EventSystem { }
}
