/*
 * Break gives each door piece the sprite at the same index in doorSprites and turns off its
 * BoxCollider. Pieces without an enabled collider are skipped, so a second call changes nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class IsBombable : MonoBehaviour
{
    public List<GameObject> doorPieces = new List<GameObject>();
    public List<Sprite> doorSprites = new List<Sprite>();

    public void Break() {
        for (int i = 0; i < doorPieces.Count; i++) {
            if (doorPieces[i].GetComponent<BoxCollider>() != null && doorPieces[i].GetComponent<BoxCollider>().enabled) {
                doorPieces[i].GetComponent<SpriteRenderer>().sprite = doorSprites[i];
                doorPieces[i].GetComponent<BoxCollider>().enabled = false;
            }
        }
    }
}
