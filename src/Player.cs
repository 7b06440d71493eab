/*
 * Publishes the player's health, position, facing, inventory and state flags as statics that other
 * scripts read, refreshing hp, max_hp and location from this object each frame. Update clears
 * finished attack and death animation flags and starts Death once hp reaches 0. While
 * player_control is set, Update handles the X and Z weapon keys, Space cycling, the 1 key stat
 * toggle and the 4 key scene switch. Death ends by reloading the scene, where Start turns control
 * back on and clears dead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Player : MonoBehaviour {

    public enum Direction {
        North,
        East,
        South,
        West
    }

    /// <summary>
    /// Statics are shared by every Player instance and read directly by IsPushable and
    /// RoomTransition.
    /// </summary>
    public static Vector3 location;
    public static Direction direction;
    public static float hp;
    public static float max_hp;
    /// <summary>
    /// Health saved when the 1 key turns god mode on, and written back when it turns off.
    /// </summary>
    private float tempHP;

    //Effects
    public GameObject death_effect;

    //Sounds
    public AudioClip death_sound;

    //States
    public static bool player_control = true;
    public static bool attacking = false;
    public static bool god_mode = false;
    public static bool dead = false;

    //Animator
    private Animator anim;
    private Animator fadeAnim;

    //Inventory
    public static Inventory inventory;

    //======================================================================
    // Start
    //======================================================================
    private void Start() {
        player_control = true;
        dead = false;
        hp = GetComponent<HasHealth>().hp;
        max_hp = GetComponent<HasHealth>().max_hp;
        location = GetComponent<Transform>().position;
        direction = Direction.South;
        inventory = GetComponent<Inventory>();
        anim = GetComponent<Animator>();
    }

    //======================================================================
    // Update
    //======================================================================
    private void Update() {
        if(fadeAnim == null) {
            // Looked up by the object name CameraFade on the first Update.
            fadeAnim = GameObject.Find("CameraFade").GetComponent<Animator>();
        }

        //Get hp
        hp = GetComponent<HasHealth>().hp;
        max_hp = GetComponent<HasHealth>().max_hp;

        //Keep track of location
        location = GetComponent<Transform>().position;

        //Turn off attack animation
        if(!attacking && anim.GetBool("Attack")) {
            anim.SetBool("Attack", false);
        }

        //Turn off dead animation
        if (anim.GetCurrentAnimatorStateInfo(0).IsName("dead") && anim.GetBool("Dead")) {
            anim.SetBool("Dead", false);
        }
        if (fadeAnim.GetCurrentAnimatorStateInfo(0).IsName("red") && fadeAnim.GetBool("Dead")) {
            fadeAnim.SetBool("Dead", false);
        }
        // Control is taken away and the animator runs at normal speed, because InputToAnimator
        // freezes speed at 0 when there is no input.
        if (dead && player_control) {
            player_control = false;
            anim.speed = 1;
        }

        //Player death
        if(hp <= 0 && !dead) {
            player_control = false;
            dead = true;
            GetComponent<Collider>().enabled = false;
            StartCoroutine(Death());
        }

        //Player controls
        if (player_control) {
            if (Input.GetKeyDown(KeyCode.X)) {
                if (inventory.weaponA != null) {
                    StartCoroutine(inventory.weaponA.Use());
                }
            }
            //Cheating codes

            //Max / reset stats
            if (Input.GetKeyDown(KeyCode.Alpha1)) {
                // Turning god mode on saves hp and maxes the inventory. Turning it off restores
                // both, which relies on MaxStats having run first.
                god_mode = !god_mode;
                if (god_mode) {
                    tempHP = GetComponent<HasHealth>().hp;
                    inventory.MaxStats();
                } else {
                    GetComponent<HasHealth>().hp = tempHP;
                    inventory.RevertStats();
                }
            }

            //Use sub weapon
            if (Input.GetKeyDown(KeyCode.Z)) {
                if (inventory.weaponB != null) {
                    StartCoroutine(inventory.weaponB.Use());
                }
            }

            //Cycle weapons
            if(Input.GetKeyDown(KeyCode.Space)) {
                inventory.CycleWeapon();
            }

            //Hasn't changed
            if(transform.hasChanged) {
                // Clearing this each controlled frame lets IsPushable tell whether the player
                // moved during its wait.
                transform.hasChanged = false;
            }

            //To use the custom level
            if (Input.GetKeyDown(KeyCode.Alpha4)) {
                // Swaps between "Zelda" and "CustomLevel"; from any other scene it loads "Zelda".
                if (SceneManager.GetActiveScene().name == "Zelda") {
                    SceneManager.LoadScene("CustomLevel");
                } else {
                    SceneManager.LoadScene("Zelda");
                }
            }
        }

    }

    public Inventory GiveInventory() {
        return inventory;
    }


    //======================================================================
    // Coroutines
    //======================================================================
    private IEnumerator Death() {
        // Stops the camera's music and starts the fade and death animations, then waits 1 second.
        // It shows death_effect for 1.5 seconds, then reloads the active scene, 2.5 seconds in
        // all.
        Camera.main.GetComponent<AudioSource>().Stop();

        //Death sound
        if(death_sound != null) {
            AudioSource.PlayClipAtPoint(death_sound, Camera.main.transform.position);
        }
        if(fadeAnim != null) {
            fadeAnim.SetBool("Dead", true);
        }
        if (anim != null) {
            anim.SetBool("Dead", true);
            anim.SetFloat("horizontal_input", 0);
            anim.SetFloat("vertical_input", 0);
            anim.speed = 1;
        }
        yield return new WaitForSeconds(1.0f);

        //Play death effect
        GameObject effect = Instantiate(death_effect, transform.position, Quaternion.identity);

        yield return new WaitForSeconds(1.5f);
        Destroy(effect);
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
}
