/*
 * Fires an arrow in the player's facing direction at a cost of one rupee and takes control away
 * briefly while it launches; MoveObjectOverTime destroys the arrow when it arrives or leaves the
 * room.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Bow : Weapon {
    private Inventory inventory;
    public AudioClip bowSound;
    public override IEnumerator Use() {
        // Find the inventory, fit for the player testing or not
        if (inventory == null) {
            inventory = GameObject.Find("Player").GetComponent<Inventory>();
        }

        Player.player_control = false;
        if (inventory == null || inventory.GetRupees() <= 0) {
            Player.player_control = true;
            yield break;
        }
        inventory.SubtractRupees(1);
        SetTarget(15, 10);
        yield return new WaitForSeconds(0.1f);
        clone1 = Instantiate(prefab, location, rotation);
        if (bowSound != null) {
            AudioSource.PlayClipAtPoint(bowSound, Camera.main.transform.position);
        }
        // The flight always lasts 0.75 s whatever the distance, so the arrow's speed depends on
        // the range SetTarget gives.
        clone1.GetComponent<Weapon>().StartCoroutine(CoroutineUtilities.MoveObjectOverTime(clone1, location, destination, 0.75f));
        yield return new WaitForSeconds(0.2f);
        Player.player_control = true;
    }
}
