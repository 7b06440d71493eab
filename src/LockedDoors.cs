using System.Collections.Generic;
using UnityEngine;

public class LockedDoors : MonoBehaviour
{
    public List<GameObject> doorPieces = new List<GameObject>();
    public List<Sprite> doorSprites = new List<Sprite>();
    public AudioClip doorUnlockingClip;

    private void Start() {
        gameObject.GetComponent<BoxCollider>().enabled = true;
    }

    private void OnCollisionStay(Collision collisionInfo) {
        GameObject other = collisionInfo.gameObject;

        if(other.CompareTag("Player")) {

            //The door can only be unlocked if the player has a key
            Inventory playerInventory = other.GetComponent<Player>().GiveInventory();
            if (playerInventory.GetKeys() > 0) {

                //Remvoe a key from the player's inventory
                playerInventory.SubtractKeys(1);

                //Change the sprites to the open sprites
                ChangeSprites();

                //Play the door opening
                AudioSource.PlayClipAtPoint(doorUnlockingClip, Camera.main.transform.position);

                //Open door
                gameObject.GetComponent<BoxCollider>().enabled = false;
            }
        }
    }

    public void ChangeSprites() {
        for (int i = 0; i < doorPieces.Count; i++) {
            doorPieces[i].GetComponent<SpriteRenderer>().sprite = doorSprites[i];
            if (doorPieces[i].GetComponent<BoxCollider>() != null) {
                doorPieces[i].GetComponent<BoxCollider>().enabled = false;
            }
        }
    }
}
