/*
 * A player-layer collider entering this trigger sets roomTransition's direction.
 */
using UnityEngine;

public class RoomGuide : MonoBehaviour {

    public RoomTransition roomTransition;
    public Player.Direction direction;

    private void OnTriggerEnter(Collider collider) {
        if (collider.gameObject.layer == LayerMask.NameToLayer("Player")) {
            roomTransition.SetDirection(direction);
        }
    }
}
