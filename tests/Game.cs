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
        PlayerObject.GetComponent<Rigidbody>().velocity = Vector3.zero;
        Run(1);
    }

    // A copy of an enemy that the scene holds, as a prefab asset or placed, put at a place.
    public static GameObject Spawn(string name, float x, float y) {
        GameObject prefab = Resources.FindObjectsOfTypeAll<GameObject>().Last(g => g.name == name && g.GetComponent<HasHealth>() != null);
        GameObject enemy = Object.Instantiate(prefab, new Vector3(x, y, 0), Quaternion.identity);
        enemy.SetActive(true);
        return enemy;
    }

    // A started enemy that stands still where it is put.
    public static GameObject Still(string name, float x, float y) {
        GameObject enemy = Spawn(name, x, y);
        Run(1);
        enemy.GetComponent<EnemyMovement>().enabled = false;
        enemy.transform.position = new Vector3(x, y, 0);
        return enemy;
    }

    // Shows the camera a room, as a scroll would.
    public static void Look(float x, float y) => Camera.main.transform.position = new Vector3(x, y, -10);

    public static void Face(KeyCode arrow, float x, float y) {
        Hold(arrow, 1);
        Place(x, y);
    }

    // The most objects with that in their name seen at once over the next seconds.
    public static int Peak(string namePart, float seconds) {
        int most = 0;
        for (int i = 0; i < seconds * 60; i++) {
            Run(1);
            most = System.Math.Max(most, Count(namePart));
        }
        return most;
    }

    public static GameObject Find(string name) => GameObject.Find(name);
    public static T[] All<T>() where T : Object => Object.FindObjectsOfType<T>();
    public static int Count(string namePart) => All<Transform>().Count(t => t.name.Contains(namePart));
}
