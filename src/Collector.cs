/*
 * Handles each pickup this object touches according to the pickup's tag, changing the inventory,
 * health or on-screen panels, then destroys the pickup and plays a sound. The Inventory is looked
 * up once in Start. If it is missing, counters are skipped but pickups are still consumed. Weapon
 * pickups go through AddWeapon, and the triforce also starts Win, which reloads the scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

// Class to collect things and use it in the game
public class Collector : MonoBehaviour {
    public AudioClip rupee_collection_sound_clip;
    public AudioClip heart_collection_sound_clip;
    public AudioClip key_collection_sound_clip;
    public AudioClip bomb_collection_sound_clip;
    public AudioClip item_collection_sound_clip;
    private Inventory inventory;

    // Start is called before the first frame update
    void Start() {
        inventory = GetComponent<Inventory>();
        if (inventory == null) {
            Debug.LogWarning("WARNING: Gameobject with a collector has no inventory to store things in!");
        }
    }

    // Function that occurs whenever the collector touches another object
    void OnTriggerEnter(Collider coll) {
        var object_collided_with = coll.gameObject;
        // Tags are compared with ==, so an object whose tag matches none of these branches is left
        // untouched.
        if (object_collided_with.tag == "rupee") {
            if (inventory != null) {
                inventory.AddRupees(1);
            }
            Destroy(object_collided_with);
            // The sound plays after Destroy without trouble because the clips belong to the
            // collector, not to the pickup.
            AudioSource.PlayClipAtPoint(rupee_collection_sound_clip, Camera.main.transform.position);
        } else if (object_collided_with.tag == "key") {
            if (inventory != null) {
                inventory.AddKeys(1);
            }
            Destroy(object_collided_with);
            AudioSource.PlayClipAtPoint(key_collection_sound_clip, Camera.main.transform.position);
        } else if (object_collided_with.tag == "bomb") {
            if (inventory != null) {
                // A bomb pickup adds four bombs and also registers the pickup's own Weapon
                // component.
                inventory.AddBombs(4);
            }
            AddWeapon(object_collided_with, bomb_collection_sound_clip);
        } else if (object_collided_with.tag == "bow_pickup" || object_collided_with.tag == "boomerang") {
            AddWeapon(object_collided_with, item_collection_sound_clip);
        } else if (object_collided_with.tag == "heart") {
            if (GetComponent<HasHealth>() != null) {
                GetComponent<HasHealth>().AddHearts(1);
            }
            Destroy(object_collided_with);
            AudioSource.PlayClipAtPoint(heart_collection_sound_clip, Camera.main.transform.position);
        } else if (object_collided_with.tag == "map") {
            // This is an absolute hierarchy path; if no panel is found there, the map is still
            // consumed and nothing else happens.
            GameObject map_panel = GameObject.Find("/Canvas/ScorePanel/Map");
            if (map_panel != null) {
                map_panel.SetActive(true);
            }
            Destroy(object_collided_with);
            AudioSource.PlayClipAtPoint(heart_collection_sound_clip, Camera.main.transform.position);
        } else if (object_collided_with.tag == "compass") {
            GameObject compass_panel = GameObject.Find("/Canvas/ScorePanel/BossLocation");
            if (compass_panel != null) {
                compass_panel.SetActive(true);
            }
            Destroy(object_collided_with);
            AudioSource.PlayClipAtPoint(heart_collection_sound_clip, Camera.main.transform.position);
        } else if (object_collided_with.tag == "triforce") {
            if (GetComponent<HasHealth>() != null) {
                GetComponent<HasHealth>().AddHearts(Player.max_hp);
            }
            Destroy(object_collided_with);
            AudioSource.PlayClipAtPoint(item_collection_sound_clip, Camera.main.transform.position);
            // Win is started on this collector, so the reload still happens even though the
            // triforce has already been destroyed.
            StartCoroutine(Win());
        } else if (object_collided_with.tag == "heart_container") {
            if (GetComponent<HasHealth>() != null) {
                GetComponent<HasHealth>().AddHeartContainer(1);
            }
            Destroy(object_collided_with);
            AudioSource.PlayClipAtPoint(heart_collection_sound_clip, Camera.main.transform.position);
        } else if (object_collided_with.tag == "clock") {
            // The pickup is only consumed here; the stun itself comes from the Clock component's
            // own trigger.
            Destroy(object_collided_with);
            AudioSource.PlayClipAtPoint(rupee_collection_sound_clip, Camera.main.transform.position);
        }
    }

    /// <summary>
    /// Shared by the bomb, bow and boomerang pickups; the Weapon component is read before the
    /// pickup object is destroyed.
    /// </summary>
    private void AddWeapon(GameObject object_collided_with, AudioClip sound) {
        if (inventory != null) {
            inventory.AddWeapon(object_collided_with.GetComponent<Weapon>());
        }
        Destroy(object_collided_with);
        AudioSource.PlayClipAtPoint(sound, Camera.main.transform.position);
    }

    // Function to trigger a reset to the game after a win
    private IEnumerator Win() {
        yield return new WaitForSeconds(3.0f);
        // Reloading the active scene by name restarts the level from its initial state after the
        // three-second pause.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
}
