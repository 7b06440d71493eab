using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The one helper of the tests: loads a scene as the start builds it and drives it with keys and frames.
static class Game {
    public static void Load(int scene = 0, int seed = 1) {
        Random.InitState(seed);
        Player.god_mode = false;
        Engine.SetScenes(Scenes.BuildOrder);
        SceneManager.LoadScene(scene);
        Run(1);
    }

    public static void Run(int frames) {
        for (int i = 0; i < frames; i++) Engine.Frame();
    }

    public static void Seconds(float s) => Run((int)System.Math.Ceiling(s * 60));

    public static void Hold(KeyCode key, int frames) {
        Engine.Hold(key);
        Run(frames);
        Engine.Release(key);
    }

    public static void Press(KeyCode key) => Hold(key, 1);

    public static GameObject PlayerObject => GameObject.Find("Player");
    public static HasHealth Health => PlayerObject.GetComponent<HasHealth>();
    public static Inventory Inventory => PlayerObject.GetComponent<Inventory>();

    // Puts the player at a place and lets a frame pass so that the scripts see it there.
    public static void Place(float x, float y) {
        PlayerObject.transform.position = new Vector3(x, y, 0);
        Run(1);
    }

    public static GameObject Find(string name) => GameObject.Find(name);
    public static T[] All<T>() where T : Object => Object.FindObjectsOfType<T>();
    public static int Count(string namePart) => All<Transform>().Count(t => t.name.Contains(namePart));
}
