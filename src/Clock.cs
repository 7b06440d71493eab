/*
 * Freezes every non-player HasHealth object inside the camera's room for time seconds when the
 * player touches this object. It does this by disabling each one's EnemyMovement and pausing its
 * animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// A weapon that stuns all current enemies in the room.
public class Clock : MonoBehaviour {
    public float time = 5.0f;

    private IEnumerator Stun(GameObject target) {
        if (target == null) {
            yield break;
        }
        target.GetComponent<EnemyMovement>().enabled = false;
        target.GetComponent<EnemyMovement>().StopAnimation();
        yield return new WaitForSeconds(time);
        if (target == null) {
            yield break;
        }
        target.GetComponent<EnemyMovement>().enabled = true;
        target.GetComponent<EnemyMovement>().PlayAnimation();
    }

    void OnTriggerEnter(Collider other) {
        if (other.CompareTag("Player")) {
            // Trying not to hard code here
            HasHealth[] objects = FindObjectsOfType<HasHealth>();
            for (int i = 0; i < objects.Length; i++) {
                if (objects[i].isPlayer == false && CoroutineUtilities.IsInRoom(objects[i].transform.position)) {
                    // The stun runs on the enemy itself, so it continues if the clock object is
                    // removed; the null checks in Stun cover an enemy that is destroyed during the
                    // wait.
                    objects[i].StartCoroutine(Stun(objects[i].gameObject));
                }
            }
        }
    }
}
