/*
 * When the player collides with this block, Push waits waitTime seconds, then moves the block one
 * unit in the player's facing direction. It moves only if the player is still near where they
 * started, faces the same way and has not moved. With one_time set, a block that has moved once
 * ignores later collisions. Reset puts the block back at the position saved in Start and allows
 * pushing again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IsPushable : MonoBehaviour {
    
    public float waitTime = 0.5f;
    public bool one_time = true;

    private bool pushed;
    private Vector3 initial_pos;

    private void OnCollisionEnter(Collision collision) {
        if (collision.gameObject.CompareTag("Player")) {
            // A push that does not move the block leaves pushed false, so the player can retry
            // even on a one-time block.
            if (!pushed || !one_time) {
                StartCoroutine(Push(collision.gameObject));
            }
        }
    }

    private void Start() {
        initial_pos = transform.position;
    }

    private IEnumerator Push(GameObject hit) {
        Vector3 initial_player_pos = hit.transform.position;
        Player.Direction initial_dir = Player.direction;
        float initial_time = Time.time;

        //Used to see if the player is still pushing against this object
        float progress = Time.time - initial_time;
        // Yields one frame at a time until waitTime has passed since the collision.
        while (progress < waitTime) {
            progress = Time.time - initial_time;
            yield return null;
        }

        // Requires the player to be within 1 unit of the start, facing the same way, and the
        // Player's transform not marked changed since Player last cleared hasChanged.
        if (Vector3.Distance(initial_player_pos, Player.location) <= 1 && Player.direction == initial_dir && !FindObjectOfType<Player>().transform.hasChanged) {
            if (Player.direction == Player.Direction.North) {
                Vector3 up = new Vector3(0, 1, 0);
                // The target cell is checked with a box whose half extents are a quarter of the
                // block's scale, against layer mask 15. The block moves only if nothing overlaps.
                if (!Physics.CheckBox(transform.position + up, transform.localScale / 4, Quaternion.identity, 15)) {
                    transform.position += up;
                    pushed = true;
                }
            } else if (Player.direction == Player.Direction.South) {
                Vector3 down = new Vector3(0, -1, 0);
                if (!Physics.CheckBox(transform.position + down, transform.localScale / 4, Quaternion.identity, 15)) {
                    transform.position += down;
                    pushed = true;
                }
            } else if (Player.direction == Player.Direction.East) {
                Vector3 right = new Vector3(1, 0, 0);
                if (!Physics.CheckBox(transform.position + right, transform.localScale / 4, Quaternion.identity, 15)) {
                    transform.position += right;
                    pushed = true;
                }
            } else if (Player.direction == Player.Direction.West) {
                Vector3 left = new Vector3(-1, 0, 0);
                if (!Physics.CheckBox(transform.position + left, transform.localScale / 4, Quaternion.identity, 15)) {
                    transform.position += left;
                    pushed = true;
                }
            }
        }
    }

    public void Reset() {
        transform.position = initial_pos;
        pushed = false;
    }
}
