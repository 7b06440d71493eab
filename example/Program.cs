/*
 * Main registers Scenes.BuildOrder, queues scene 0 and runs one frame so the queued load actually
 * happens. It then turns each input line into key holds and frame steps through Engine, and prints
 * Status after every accepted command. Status reads the game back only through the scene: it finds
 * objects by name, by /Canvas/ScorePanel paths and by component type. Renaming an object in Scenes
 * therefore changes what it reports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The start: it does the engine's part for the game. It lists the two scenes in build order, loads the
// first, runs frames of 1/60 s and reads typed commands from standard input, one a line:
//   left|right|up|down [N]   hold that arrow for N frames (default 1)
//   x|z|space|1|4            press that key for one frame
//   wait N                   run N frames with no key
// After each command it prints one line of what the screen would show.
public static class Program {
    static readonly Dictionary<string, KeyCode> keys = new Dictionary<string, KeyCode> {
        ["left"] = KeyCode.LeftArrow, ["right"] = KeyCode.RightArrow, ["up"] = KeyCode.UpArrow, ["down"] = KeyCode.DownArrow,
        ["x"] = KeyCode.X, ["z"] = KeyCode.Z, ["space"] = KeyCode.Space, ["1"] = KeyCode.Alpha1, ["4"] = KeyCode.Alpha4,
    };

    public static void Main() {
        Engine.SetScenes(Scenes.BuildOrder);
        SceneManager.LoadScene(0);
        // LoadScene only records the index. This frame runs the load, which builds the scene and
        // queues Start, so the first Status already sees the built objects.
        Engine.Frame();
        Console.WriteLine(Status());
        for (string line; (line = Console.ReadLine()) != null;) {
            string[] words = line.Trim().ToLowerInvariant().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with # are skipped without printing a status.
            if (words.Length == 0 || words[0].StartsWith("#")) continue;
            // A missing or non-numeric count gives 1. A zero or negative count makes Run do
            // nothing, so the command only prints the status.
            int frames = words.Length > 1 && int.TryParse(words[1], out int n) ? n : 1;
            if (words[0] == "wait") {
                Run(frames);
            } else if (keys.TryGetValue(words[0], out KeyCode key)) {
                Engine.Hold(key);
                // Only arrow keys honour the count: "x 5" still runs one frame. Hold marks a key
                // as newly pressed only if it was not already held, so GetKeyDown is true on the
                // first of these frames.
                Run(key.ToString().EndsWith("Arrow") ? frames : 1);
                Engine.Release(key);
            } else {
                Console.WriteLine("unknown command: " + line.Trim());
                continue;
            }
            Console.WriteLine(Status());
        }
    }

    static void Run(int frames) {
        for (int i = 0; i < frames; i++) Engine.Frame();
    }

    /// <summary>
    /// Positions print x and y with up to two decimals, e.g. (23.5, 61); z is dropped.
    /// </summary>
    static string At(Vector3 v) => $"({v.x:0.##}, {v.y:0.##})";

    static string Listed<T>(Func<T, bool> which, Func<T, string> state) where T : Component =>
        string.Concat(UnityEngine.Object.FindObjectsOfType<T>().Where(which).Select(c => $" {c.name} {state(c)}"));

    /// <summary>
    /// Gives null when the object is missing or inactive in the hierarchy, so Status can test the
    /// result as a flag.
    /// </summary>
    static GameObject Shown(string path) => GameObject.Find(path) is GameObject g && g.activeInHierarchy ? g : null;

    public static string Status() {
        GameObject player = GameObject.Find("Player");
        HasHealth health = player?.GetComponent<HasHealth>();
        // A counter whose object is missing prints as -.
        string Counter(string name) => GameObject.Find("/Canvas/ScorePanel/" + name)?.GetComponent<Text>().text ?? "-";
        GameObject hearts = GameObject.Find("/Canvas/ScorePanel/Hearts");
        // One value per child of Hearts, read from that child's Animator float hp_in_heart, e.g.
        // "1 1 0.5".
        string heartList = hearts == null ? "" : string.Join(" ", hearts.transform.Cast<Transform>().Select(h => h.GetComponent<Animator>().GetFloat("hp_in_heart").ToString("0.#")));
        GameObject b = GameObject.Find("/Canvas/ScorePanel/B");
        // The B slot shows the name of the first child that is itself active, or - when none is.
        string icon = b?.transform.Cast<Transform>().FirstOrDefault(t => t.gameObject.activeSelf)?.name ?? "-";
        GameObject text = Shown("/Canvas/OldManText");
        string enemies = string.Join(", ", UnityEngine.Object.FindObjectsOfType<HasHealth>().Where(h => !h.isPlayer)
            .Select(h => $"{h.name} {At(h.transform.position)} hp {h.hp:0.#}"));
        // Doors are the BoxColliders named ...Door or CrackedWall, shown shut while the collider
        // is enabled. Hands standing exactly at the origin are left out. The hud x value is the
        // ScorePanel's anchoredPosition.x.
        return $"[{SceneManager.GetActiveScene().name} t={Time.time:0.00}]"
            + (player == null ? " player gone" : $" player {At(player.transform.position)} {Player.direction} hp {health.hp:0.#}/{health.max_hp:0.#}")
            + $" | rupees {Counter("Rupees")} keys {Counter("Keys")} bombs {Counter("Bombs")} | hearts {heartList} | B {icon}"
            + $" | hud x {GameObject.Find("/Canvas/ScorePanel")?.GetComponent<RectTransform>().anchoredPosition.x:0.#}"
            + $" | map {(Shown("/Canvas/ScorePanel/Map") ? "on" : "off")} compass {(Shown("/Canvas/ScorePanel/BossLocation") ? "on" : "off")}"
            + $" | text {(text ? "\"" + text.GetComponent<Text>().text + "\"" : "off")} | camera {At(Camera.main.transform.position)}"
            + $" | doors{Listed<BoxCollider>(c => c.name.EndsWith("Door") || c.name == "CrackedWall", c => c.enabled ? "shut" : "open")}"
            + $" | blocks{Listed<IsPushable>(b => true, b => At(b.transform.position))} | hands{Listed<WallMasterMovement>(h => h.transform.position != Vector3.zero, h => At(h.transform.position))}"
            + $" | enemies: {(enemies == "" ? "none" : enemies)}";
    }
}
