/*
 * Moves a grabbing enemy through a list of waypoints that the spawner fills before calling
 * ToggleMovement. ChangeDirection visits the waypoints in order at movement_speed and marks the
 * enemy as chasing once it reaches the first one. After the last waypoint it restores its saved
 * rotation, parks at the origin, clears the route and reports that it has finished. If
 * OnCollisionStay caught the player along the way, the player is carried along, and reaching the
 * end reloads the active scene. While moving, a pinching coroutine switches between two sprites.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.SceneManagement;

public class WallMasterMovement : EnemyMovement
{
    List<Vector3> nextLocations = new List<Vector3>();
    /// <summary>
    /// Read by the spawner to set how far the route moves sideways.
    /// </summary>
    public int chaseDistance = 3;
    bool hasFinishedMoving = true;

    Vector3 defaultRotation;
    private bool hasBegunChasing = false;

    Sprite[] defaultSprites;
    Coroutine pinchingAnimation;

    int currentLocationIndex = 0;
    private bool canMove;
    private bool hasCaughtPlayer;
    private bool canGrab;
    void Start()
    {
        canMove = false;

        defaultRotation = this.gameObject.transform.eulerAngles;
    }
    public override IEnumerator ChangeDirection()
    {
        while (true)
        {
            // With an empty route (0 >= 0) this reset also runs on every pass while the enemy is
            // idle, which keeps it parked at the origin with movement off.
            if (currentLocationIndex >= nextLocations.Count)
            {
                hasBegunChasing = false;
                currentLocationIndex = 0;
                if(pinchingAnimation != null)
                {
                    StopCoroutine(pinchingAnimation);
                }
                if(hasCaughtPlayer)
                {
                    // When the player was caught, the scene reload happens before the rest of the
                    // reset.
                    SceneManager.LoadScene(SceneManager.GetActiveScene().name);
                }

                this.gameObject.transform.eulerAngles = defaultRotation;
                this.gameObject.transform.position = Vector3.zero;
                
                canMove = false;
                nextLocations = new List<Vector3>();
                hasFinishedMoving = true;
                
            }
            // MoveTowards never overshoots its target, so the exact position match checked below
            // is eventually reached.
            while (nextLocations.Count > 0 && transform.position != nextLocations[currentLocationIndex] && canMove)
            {
                
                this.gameObject.transform.position = Vector3.MoveTowards(transform.position, nextLocations[currentLocationIndex], movement_speed * Time.deltaTime);

                yield return null;
            }

            

            if (nextLocations.Count > 0 && transform.position == nextLocations[currentLocationIndex])
            {
                hasBegunChasing = true;
                canGrab = !canGrab;
                currentLocationIndex++;
            }

            yield return null;
        }
    }

    IEnumerator AnimatePinching()
    {
        while (true)
        {
            // defaultSprites needs at least two entries, so AssignSprites must be called before
            // ToggleMovement starts this coroutine.
            SetSprite(defaultSprites[1]);
            yield return new WaitForSeconds(0.15f);
            SetSprite(defaultSprites[0]);
            yield return new WaitForSeconds(0.15f);
        }
    }
    private void OnCollisionStay(Collision collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            if (this.gameObject != null)
            {
                if(pinchingAnimation != null)
                {
                    StopCoroutine(pinchingAnimation);
                }

                Player.player_control = false;
                SetSprite(defaultSprites[1]);

                // The player's capsule collider is switched off and the player is parented at this
                // object's local origin, so it is carried along the remaining waypoints.
                collision.gameObject.GetComponent<CapsuleCollider>().enabled = false;
                collision.gameObject.transform.parent = this.gameObject.transform;
                collision.gameObject.transform.localPosition = Vector3.zero;

                hasCaughtPlayer = true;

            }
        }
    }
    public override void PlayAnimation()
    {

    }

    public override void StopAnimation()
    {

    }
    public bool isChasing()
    {
        return hasBegunChasing;
    }
    public void SetSprite(Sprite sprite)
    {
        this.gameObject.GetComponent<SpriteRenderer>().sprite = sprite;
    }
    public int ReturnChaseDistance()
    {
        return chaseDistance;
    }

    public void InsertLocationForWallMaster(Vector3 location)
    {
        nextLocations.Add(location);
    }
    public void ToggleMovement()
    {
        // Both flags flip together: from idle (canMove false, finished true) one call starts the
        // movement and the pinching animation.
        canMove = !canMove;

        hasFinishedMoving = !hasFinishedMoving;

        if(!hasFinishedMoving)
        {
            pinchingAnimation = StartCoroutine(AnimatePinching());
        }
    }
    public bool HasFinishedMoving()
    {
        return hasFinishedMoving;
    }

    public void AssignSprites(Sprite[] sprites)
    {
        defaultSprites = sprites;
    }
}
