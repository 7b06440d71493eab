/*
 * Runs a trap that waits at its spawn point, charges along one axis when the player lines up with
 * it, and glides back at half speed after hitting anything other than the player. ChangeDirection
 * checks every frame but only launches while the trap sits at its start position. Update handles
 * the return trip and clears isRetreating on arrival.
 */
using System.Collections;
using System;
using UnityEngine;

public class BladeTrapMovement : EnemyMovement
{
    private Vector3 startPosition;
    private float retreatingMovementSpeed;
    private bool isRetreating;

    private void Awake() {
        startPosition = transform.position;
        // movement_speed is read once here, so the retreat speed is fixed at half of its value at
        // Awake.
        retreatingMovementSpeed = this.movement_speed / 2;
    }

    private void Update() {
        if (isRetreating) {
            this.gameObject.transform.position = Vector3.MoveTowards(transform.position, startPosition, retreatingMovementSpeed * Time.deltaTime);
            if (transform.position == startPosition) {
                isRetreating = false;
            }
        }
    }

    public override IEnumerator ChangeDirection() {
        while (true) {
            // A trap that is charging or retreating ignores the player, because a charge only
            // starts from the start position.
            if ((gameObject.transform.position == startPosition) && (rb != null)) {
                float xDifference = startPosition.x - Player.location.x;
                float yDifference = startPosition.y - Player.location.y;

                // Within one unit of alignment the trap charges toward the player. Pow(-1, 1) is
                // -1, so a player below (yDifference >= 0) gives a y velocity of -movement_speed.
                // If both axes are within one unit, the x charge set below wins.
                if (Mathf.Abs(xDifference) < 1) {
                    rb.velocity = new Vector3(0, Mathf.Pow(-1, Convert.ToInt32(yDifference >= 0)) * this.movement_speed, 0);
                }
                
                if (Mathf.Abs(yDifference) < 1) {
                    rb.velocity = new Vector3(Mathf.Pow(-1, Convert.ToInt32(xDifference >= 0)) * this.movement_speed, 0, 0);
                }
            }

            yield return null;
        }
    }

    public override void PlayAnimation() {
        // Nothing to do here
    }

    public override void StopAnimation() {
        // Nothing to do here
    }

    private void OnCollisionEnter(Collision collision) {
        // Any collision except with the player zeroes the velocity, and Update then moves the trap
        // back to its start.
        if (!collision.gameObject.CompareTag("Player")) {
            RetreatToOriginalPosition();
            isRetreating = true;
        }
    }

    private void RetreatToOriginalPosition() {
        if (!isRetreating) {
            rb.velocity = Vector3.zero;
        }
    }
}
