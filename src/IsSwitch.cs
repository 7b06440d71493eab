/*
 * When triggered, the switch updates the door piece sprites and colliders, sets the door's
 * collider from opening, plays the unlock clip and disables offSwitch's collider. With
 * canBeHitByWeapons cleared, only DragonFire triggers it, which may also call StopFlashCoroutine
 * on affectedObject. Otherwise the player, or a Weapon when button is set, triggers it.
 */
using System.Collections.Generic;
using UnityEngine;

public class IsSwitch : MonoBehaviour {

    public GameObject door;
    public AudioClip doorUnlockingClip;
    public GameObject offSwitch;
    public List<GameObject> doorPieces = new List<GameObject>();
    public List<Sprite> doorSprites = new List<Sprite>();

    public bool opening = true;
    public bool canBeHitByWeapons = true;

    private bool pushed = false;
    public bool button = false;

    public bool impactsAnotherObject = false;

    public GameObject affectedObject = null;

    private void OnTriggerEnter(Collider other) {
        // pushed is set only when an Animator is present, so a switch without one fires again on
        // every trigger entry.
        if (pushed) {
            return;
        }
        if (!canBeHitByWeapons && other.gameObject.GetComponent<DragonFire>()) {
            PressButton();
            if (impactsAnotherObject && affectedObject != null && affectedObject.GetComponent<DragonMovement>()) {
                affectedObject.GetComponent<DragonMovement>().StopFlashCoroutine();
            }
        } else if (canBeHitByWeapons && (other.gameObject.CompareTag("Player") 
            || (button && other.gameObject.GetComponent<Weapon>() != null))) {
            PressButton();
        }
    }

    /// <summary>
    /// Piece i always gets doorSprites[i]; the flag only decides whether piece colliders are off
    /// (opening) or on (closing).
    /// </summary>
    public void ChangeSprites(bool opening) {
        for (int i = 0; i < doorPieces.Count; i++) {
            doorPieces[i].GetComponent<SpriteRenderer>().sprite = doorSprites[i];
            if (doorPieces[i].GetComponent<BoxCollider>() != null) {
                doorPieces[i].GetComponent<BoxCollider>().enabled = !opening;
            }
        }
    }

    private void PressButton() {
        ChangeSprites(opening);

        if (doorUnlockingClip != null) { 
            AudioSource.PlayClipAtPoint(doorUnlockingClip, Camera.main.transform.position);
        }

        // An opening switch turns the door's collider off, and a closing switch turns it on.
        door.GetComponent<BoxCollider>().enabled = !opening;
        if (offSwitch != null) {
            offSwitch.GetComponent<BoxCollider>().enabled = false;
        }

        if (GetComponent<Animator>() != null) {
            GetComponent<Animator>().SetTrigger("Pushed");
            pushed = true;
        }
    }

    public void Reset() {
        // Passing the opposite flag flips the piece colliders back.
        ChangeSprites(!opening);
        if (GetComponent<Animator>() != null) {
            GetComponent<Animator>().ResetTrigger("Pushed");
            pushed = false;
        }
    }
}
