/*
 * Moves the player between rooms when they enter this trigger. In scroll mode it pans the main
 * camera 16 by 11 units, steps the player 2.5 units and shifts the map marker. In fade mode it
 * fades, teleports the player and camera to fixed coordinates for entering or exiting, then fades
 * back. Both paths turn player_control off for the move and on afterwards. direction comes from
 * the inspector or from RoomGuide through SetDirection.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RoomTransition : MonoBehaviour {

    public bool fadeScreen;
    public bool exiting;
    public AudioClip transitionSound;

    private GameObject mapLocation;


    //To know what direction to move, link this object to whatever object transitions the player.
    //This way, if we switch the camera to transition the rooms, it's the same simple script
    public Player.Direction direction;

    /// <summary>
    /// Any collider starts a coroutine; the Player tag check happens inside it.
    /// </summary>
    private void OnTriggerEnter(Collider other) {
        if (fadeScreen) {
            StartCoroutine(FadeScreen(other));
        } else {
            StartCoroutine(MoveScreen(other));
        }
    }

    private IEnumerator MoveScreen(Collider other) {

        if (mapLocation == null) {
            mapLocation = GameObject.Find("/Canvas/ScorePanel/MapLocation");
        }

        if (other.gameObject.CompareTag("Player")) {
            //Disable player control
            Player.player_control = false;

            //Get the player
            Player player = other.gameObject.GetComponent<Player>();

            //Move the camera
            Vector3 destination = FindDestinationFromDirection(Camera.main.gameObject, 16, 11);
            // Yielding the helper waits for the camera move to finish before the player is moved.
            yield return CoroutineUtilities.MoveObjectOverTime(Camera.main.gameObject, Camera.main.gameObject.transform.position, destination, 2.5f);

            //Move the player
            destination = FindDestinationFromDirection(player.gameObject, 2.5f, 2.5f);
            //Change the map icon location
            int offset = 26;
            // The marker shifts 26 UI units per horizontal room and 17 per vertical one. Moving
            // north gives dir (0, 1), so it rises by 17.
            Vector2 dir = (destination - Player.location).normalized;
            if (Mathf.Abs(dir.y) > Mathf.Abs(dir.x)) {
                offset = 17;
            }
            dir *= offset;
            mapLocation.GetComponent<RectTransform>().anchoredPosition += dir; 
            yield return CoroutineUtilities.MoveObjectOverTime(player.gameObject, Player.location, destination, 0.3f);


            Player.player_control = true;
        }
    }

    /// <summary>
    /// Offsets the camera's position, or the player's last recorded position for any other object,
    /// by yMove north or south and xMove east or west. A camera at (7.5, 5, -10) going East with 16
    /// ends at (23.5, 5, -10).
    /// </summary>
    public Vector3 FindDestinationFromDirection(GameObject objectToMove, float xMove, float yMove) {
        Vector3 currPosition = Vector3.zero;
        if (objectToMove.CompareTag("MainCamera")) {

            currPosition = Camera.main.gameObject.transform.position;
        } else {
            currPosition = Player.location;
        }

        if (direction == Player.Direction.North) {
            return new Vector3(currPosition.x, currPosition.y + yMove, currPosition.z);
        } else if (direction == Player.Direction.South) {
            return new Vector3(currPosition.x, currPosition.y - yMove, currPosition.z);
        } else if (direction == Player.Direction.West) {
            return new Vector3(currPosition.x - xMove, currPosition.y, currPosition.z);
        } else if (direction == Player.Direction.East) {
            return new Vector3(currPosition.x + xMove, currPosition.y, currPosition.z);
        }
        return currPosition;
    }

    private IEnumerator FadeScreen(Collider other) {

        if (mapLocation == null) {
            mapLocation = GameObject.Find("/Canvas/ScorePanel/MapLocation");
        }

        if (other.gameObject.CompareTag("Player")) {
            Animator animator = GameObject.Find("CameraFade").GetComponent<Animator>();
            if(animator == null) {
                // With no Animator on CameraFade the transition stops before control is taken
                // away.
                yield break;
            }

            //Play the shuffling of the map as the screen fades
            if (transitionSound != null) {
                AudioSource.PlayClipAtPoint(transitionSound, Camera.main.transform.position);
            }

            Player.player_control = false;

            animator.SetBool("Fade", true);

            // The teleport happens 1 second after Fade is set, and control returns 1 second after
            // it is cleared.
            yield return new WaitForSeconds(1.0f);

            Player player = other.gameObject.GetComponent<Player>();
            Vector3 destination = new Vector3(19, 84, 0);
            Vector3 destinationCam = new Vector3(23.5f, 81, -10);

            // Entering hides the map marker; exiting uses the second pair of coordinates and shows
            // it again.
            mapLocation.SetActive(false);
            if (exiting) {
                destination = new Vector3(22, 58, 0);
                destinationCam = new Vector3(23.5f, 61, -10);
                mapLocation.SetActive(true);
            }

            player.transform.position = destination;
            Camera.main.transform.position = destinationCam;

            animator.SetBool("Fade", false);

            yield return new WaitForSeconds(1.0f);
            Player.player_control = true;
        }
    }

    public void SetDirection(Player.Direction directionIn) {
        direction = directionIn;
    }
}
