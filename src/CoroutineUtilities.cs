/*
 * Static helpers for timed movement, room bounds and bomb damage, written as coroutines that a
 * caller must start on some MonoBehaviour. Weapons start MoveObjectOverTime on the clone itself,
 * so the movement stops when the clone is destroyed. When a boomerang finishes its flight or
 * leaves the room, that coroutine hands it on to ReturnObjectToPlayer or ReturnObject. IsInRoom,
 * measured from the main camera's centre, decides when projectiles have left the room.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/* Functions to move objects over time - useful for weapons and enemies
 */

public class CoroutineUtilities
{
    // Give a destinatin and time for an object to move to that destination
    public static IEnumerator MoveObjectOverTime(GameObject target, Vector3 initial_pos, Vector3 dest_pos, float duration_sec, bool enemy=false) {
        float initial_time = Time.time;
        // Progress starts at 0. If duration_sec is 0, this is 0/0, which is NaN and fails the loop
        // test, so the object jumps straight to dest_pos.
        float progress = (Time.time - initial_time) / duration_sec;

        while (progress < 1.0f && target != null) {
            progress = (Time.time - initial_time) / duration_sec;
            // Vector3.Lerp clamps progress to 1, so the last frame does not overshoot the
            // destination.
            Vector3 pos = Vector3.Lerp(initial_pos, dest_pos, progress);
            target.transform.position = pos;
            if (target.GetComponent<Weapon>() != null && !IsInRoom(target.transform.position)) {
                if (target.CompareTag("boomerang") || target.CompareTag("enemy_boomerang")) {
                    // The return lasts as long as the outward trip so far: leaving the room 0.7 s
                    // into a 1.4 s throw gives a 0.7 s return from the current spot.
                    target.GetComponent<Weapon>().StartCoroutine(enemy ? ReturnObject(
                        target, 
                        target.transform.position, 
                        progress * duration_sec, 
                        initial_pos
                    ) : ReturnObjectToPlayer(
                        target, 
                        target.transform.position, 
                        progress * duration_sec
                    ));
                    yield break;
                } else if (target.CompareTag("sword_projectile")) {
                    Sword sword = target.GetComponent<Sword>();
                    sword.SwordEffect(sword.effectPrefab, sword.transform.position);
                }
                // Only weapons other than boomerangs reach this point; the loop ends on the next
                // frame because target then reads as null.
                GameObject.Destroy(target);
            }
            yield return null; // wait until next frame
        }

        if (target != null) {
            target.transform.position = dest_pos;
            // Effects and weapons other than boomerangs are removed on arrival; any other object
            // is left at dest_pos.
            if (target.CompareTag("effect") || (!target.CompareTag("boomerang") && !target.CompareTag("enemy_boomerang") && target.GetComponent<Weapon>() != null)) {
                if (target.CompareTag("sword_projectile")) {
                    Sword sword = target.GetComponent<Sword>();
                    sword.SwordEffect(sword.effectPrefab, sword.transform.position);
                }
                GameObject.Destroy(target);
            } else if (target.CompareTag("boomerang") || target.CompareTag("enemy_boomerang")) {
                // By this point progress is at least 1, so the return takes about as long as the
                // full outward trip.
                target.GetComponent<Weapon>().StartCoroutine(enemy ? ReturnObject(
                    target, 
                    target.transform.position, 
                    progress * duration_sec, 
                    initial_pos
                ) : ReturnObjectToPlayer(
                    target, 
                    target.transform.position, 
                    progress * duration_sec
                ));
            }
        }
    }

    // This helper function is useful to utilize throughout
    public static bool IsInRoom(Vector2 location) {
        // A point is inside only when x lies strictly within 6 units either side of the screen
        // centre in world space, and y lies strictly between 5 below and 2 above it. With the
        // centre at (0, 0), (5.9, 1.9) is inside and (0, 2) is not.
        Vector2 camera_center = Camera.main.ScreenToWorldPoint(new Vector2(Screen.width / 2, Screen.height / 2));
        if (location.x >= camera_center.x + 6 || location.x <= camera_center.x - 6f || location.y >= camera_center.y + 2 || location.y <= camera_center.y - 5) {
            return false;
        } else {
            return true;
        }
    }

    // Function that sees if the player is in a spawn room when it is generated (for Draco bats, for example)
    public static bool PlayerIsInRoom(SpawnRoom room) {
        Vector3 roomLocation = room.transform.position;
        // Rearranged, the player is inside when x is from room.x + 0.25 to room.x + 15 and y is
        // from room.y + 0.3 to room.y + 9.95, bounds included; for a room at (0, 0), a player at
        // (7, 5) counts as inside.
        if (Player.location.x - 8 > roomLocation.x + 7 || Player.location.x - 7.25f < roomLocation.x - 7 || Player.location.y - 5.95f > roomLocation.y + 4 || Player.location.y - 4.8f < roomLocation.y - 4.5f) {
            return false;
        } else {
            return true;
        }
    }

    public static IEnumerator AnimateAttack(Animator animator) {
        animator.speed = 0.6f;
        animator.SetBool("Attack", true);
        yield return new WaitForSeconds(0.3f);
        animator.SetBool("Attack", false);
        animator.speed = 0f;
    }

    // Function to give the player the weapon back
    public static IEnumerator ReturnObjectToPlayer(GameObject target, Vector3 initial_pos, float duration_sec) {
        float initial_time = Time.time;
        float progress = (Time.time - initial_time) / duration_sec;
        Vector3 dest_pos = Player.location;
        while (progress < 1.0f) {
            // The destination is read again every frame, so the object homes in on a moving
            // player.
            dest_pos = Player.location;
            progress = (Time.time - initial_time) / duration_sec;
            Vector3 pos = Vector3.Lerp(initial_pos, dest_pos, progress);
            target.transform.position = pos;
            yield return null; // wait until next frame
        }
        target.transform.position = Player.location;
        GameObject.Destroy(target);
    }

    // Function to move an object to an enemy
    public static IEnumerator ReturnObject(GameObject target, Vector3 initial_pos, float duration_sec, Vector3 target_pos) {
        float initial_time = Time.time;
        float progress = (Time.time - initial_time) / duration_sec;
        while (progress < 1.0f) {
            progress = (Time.time - initial_time) / duration_sec;
            // Unlike the player version, the end point stays fixed; Boomerang passes its launch
            // point here.
            Vector3 pos = Vector3.Lerp(initial_pos, target_pos, progress);
            target.transform.position = pos;
            yield return null; // wait until next frame
        }
        target.transform.position = target_pos;
        GameObject.Destroy(target);
    }

    // How the bomb function works after the bomb is deposited
    public static IEnumerator Bomb(GameObject target, float radius, AudioClip explosion) {
        yield return new WaitForSeconds(1.0f);
        // Play the following audio clip for the corresponding bomb explosion
        if (explosion != null) {
            AudioSource.PlayClipAtPoint(explosion, Camera.main.transform.position);
        }
        // First, find all objects within the radius that the bomb should destroy
        HasHealth[] hit_objects = GameObject.FindObjectsOfType<HasHealth>();
        for (int i = 0; i < hit_objects.Length; i++) {
            var hit = hit_objects[i];
            // Damages every HasHealth in range except the player and objects on the CustomAqua
            // layer, and runs AlterHealth on the object that was hit.
            if (hit.gameObject.layer != LayerMask.NameToLayer("CustomAqua") && 
                hit.isPlayer == false &&
                Vector3.Distance(target.transform.position, hit.transform.position) <= radius) {
                hit.StartCoroutine(hit.AlterHealth(0.5f));
            }
        }

        // Find all breakable objects within the radius
        IsBombable[] hidden_objects = GameObject.FindObjectsOfType<IsBombable>();
        for (int i = 0; i < hidden_objects.Length; i++) {
            var hidden_obj = hidden_objects[i];
            if (Vector3.Distance(target.transform.position, hidden_obj.transform.position) <= radius) {
                // IsBombable objects within the same radius are broken too; both scans measure
                // from the bomb's position at the moment it explodes.
                hidden_obj.Break();
            }
        }
    }
}
