/*
 * Throws a boomerang along the thrower's facing and lets it fly back, for the player through Use
 * and for enemies through EnemyUse. The returned flag gates both: each throw clears it, and a new
 * throw is refused until it is set again partway through the flight. The flight and the return are
 * driven by CoroutineUtilities.MoveObjectOverTime on the clone. A Boomerang that is not on the
 * Enemies layer also collects any rupee it touches.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Boomerang : Weapon {
    public float velocity = 10f;
    public bool returned = true;
    public AudioClip boomerangSound;
    /// <summary>
    /// True from the moment SpinSound plays the clip until its 0.18 s pause ends, which keeps
    /// Update from starting overlapping plays.
    /// </summary>
    private bool playingSound;
    public AudioClip rupee_collection_sound_clip;
    private Inventory inventory;


    private void Start() {
        returned = true;
        playingSound = false;
        start_pos = transform.position;
        inventory = Player.inventory;
    }

    private void Update() {
        if (!playingSound) {
            GetComponent<Weapon>().StartCoroutine(SpinSound());
        }
    }

    public override IEnumerator Use() {
        if (!returned) {
            yield break;
        }
        Player.player_control = false;
        returned = false;
        SetTarget(15, 10);
        yield return new WaitForSeconds(0.1f);
        clone1 = Instantiate(prefab, location, rotation);
        // Flight time comes from distance and speed: a 14-unit throw at velocity 10 lasts 1.4 s.
        float time = Vector3.Distance(location, destination) / velocity;
        clone1.GetComponent<Weapon>().StartCoroutine(CoroutineUtilities.MoveObjectOverTime(clone1, location, destination, time));
        yield return new WaitForSeconds(0.25f);
        Player.player_control = true;
        // returned is set while the clone is still out, because the outward trip alone takes the
        // full time.
        yield return new WaitForSeconds(time / 2);
        returned = true;
    }

    public override IEnumerator EnemyUse(EnemyMovement enemy) {
        if (!returned) {
            yield break;
        }
        returned = false;
        SetTargetEnemy(15, 10, enemy);
        yield return new WaitForSeconds(0.1f);
        clone1 = Instantiate(prefab, location, rotation);
        start_pos = location;
        float time = Vector3.Distance(location, destination) / velocity;
        // The true flag makes the return go back to the launch point instead of to the player.
        clone1.GetComponent<Weapon>().StartCoroutine(CoroutineUtilities.MoveObjectOverTime(clone1, location, destination, time, true));
        yield return new WaitForSeconds(time / 2);
        returned = true;
    }

    private IEnumerator SpinSound() {
        if (boomerangSound == null) {
            yield break;
        }
        playingSound = true;
        AudioSource.PlayClipAtPoint(boomerangSound, Camera.main.transform.position);
        yield return new WaitForSeconds(0.18f);
        playingSound = false;
    }

    /// <summary>
    /// Starts one unit in front of the enemy and aims x units sideways or y units up or down,
    /// rotating the sprite to match. For an enemy at (0, 0) facing East with x = 15, location is
    /// (1, 0), destination is (15, 0) and rotation is -90 degrees.
    /// </summary>
    private void SetTargetEnemy(float x, float y, EnemyMovement enemy) {
        location = enemy.GetComponent<Transform>().position;
        destination = location;
        rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
        if (enemy.direction == Player.Direction.North) {
            location.y += 1;
            destination.y += y;
        } else if (enemy.direction == Player.Direction.South) {
            location.y -= 1;
            destination.y -= y;
            rotation = Quaternion.Euler(0.0f, 0.0f, 180.0f);
        } else if (enemy.direction == Player.Direction.East) {
            location.x += 1;
            destination.x += x;
            rotation = Quaternion.Euler(0.0f, 0.0f, -90.0f);
        } else {
            location.x -= 1;
            destination.x -= x;
            rotation = Quaternion.Euler(0.0f, 0.0f, 90.0f);
        }
    }

    // Function to increment the rupee count when a rupee is collected
    void OnTriggerEnter(Collider other) {
        // The rupee is destroyed even when no inventory was found, so it is consumed without being
        // counted.
        if (other.CompareTag("rupee") && gameObject.layer != LayerMask.NameToLayer("Enemies")) {
            if (inventory != null) {
                inventory.AddRupees(1);
            }
            Destroy(other.gameObject);
            if (rupee_collection_sound_clip != null) {
                AudioSource.PlayClipAtPoint(rupee_collection_sound_clip, Camera.main.transform.position);
            }
        }
    }
}
