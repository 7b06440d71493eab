/*
 * Moves wall-grabbing enemies out of the wall toward the player, working through a shared
 * SpawnerManager that hands out the current ready WallMasterMovement. Start picks a default
 * direction from the spawner's side and starts a coroutine that polls every frame. While the
 * player is inside this object's trigger and the manager's conditions allow it, BeginMovement
 * turns the ready enemy, gives it sprites and places it a few tiles from the player. It then
 * queues three waypoints and toggles the enemy's movement before reporting the spawn back to the
 * manager. The shouldSpawn flag is shared between the trigger callbacks and the polling coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemySpawner : MonoBehaviour
{

    /// <summary>
    /// The wall side this spawner sits on; it decides sprite flipping and which axis the enemy's
    /// start and route are built on.
    /// </summary>
    public Player.Direction spawnLocation;

    public SpawnerManager spawnerManager;

    public Player.Direction defaultDirection;

    public Transform enemySpawnLocation;

    public Sprite[] defaultSprites;
    public Sprite[] flippedSprites;

    /// <summary>
    /// Set only by the Player-tagged trigger enter and exit below, so spawning happens only while
    /// the player stands in this trigger.
    /// </summary>
    private bool shouldSpawn = false;
    // Start is called before the first frame update
    void Start()
    {
        // North and South spawners get East as their default direction; every other side gets
        // South.
        if (spawnLocation == Player.Direction.North || spawnLocation == Player.Direction.South)
        {
            defaultDirection = Player.Direction.East;
        }
        else
        {
            defaultDirection = Player.Direction.South;
        }

        // The coroutine never ends on its own, so it polls for the whole lifetime of this
        // component.
        StartCoroutine(WaitToSpawn());
    }

    private void OrientSprites()
    {
        if(spawnLocation == Player.Direction.North)
        {
            // The 180 degrees is added to the enemy's current rotation rather than set outright;
            // the enemy restores its saved rotation when it finishes its route.
            spawnerManager.GetCurrentEnemyReady().gameObject.transform.eulerAngles += new Vector3(0, 0, 180);
        }
    }
    private void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.CompareTag("Player"))
        {
            shouldSpawn = true;
        }
    }
    private void OnTriggerExit(Collider other)
    {
        if(other.gameObject.CompareTag("Player"))
        {
            shouldSpawn = false;
        }
    }
    private IEnumerator WaitToSpawn()
    {
        while(true)
        {
            // First spawn path: while the manager still has enemies left to release, spawn once
            // the previous enemy has started chasing or all enemies are back at the start.
            if(!spawnerManager.AllEnemiesRemainingSpawned())
            {
                if((spawnerManager.PreviousEnemyHasBeganChasing() && shouldSpawn) || (spawnerManager.AllEnemiesBackToStart() && shouldSpawn))
                {
                    if(spawnerManager.GetCurrentEnemyReady() != null)
                    {
                        BeginMovement();
                        // Yielding and continuing here keeps the second path below from also
                        // spawning in the same frame.
                        yield return null;
                        continue;
                    }
                }
            }
            if(spawnerManager.GetCurrentEnemyReady() != null)
            {
                // Second path: when the manager does not report more than one enemy, the current
                // enemy is sent again once it has finished its previous route.
                if(!spawnerManager.MoreThanOne())
                {
                    if(spawnerManager.GetCurrentEnemyReady().HasFinishedMoving() && shouldSpawn)
                    {
                        BeginMovement();
                    }
                }
            }
            

            yield return null;
        }
    }
    private void BeginMovement()
    {
 
        bool isLeadingEnemy = false;

        OrientSprites();
        

        // The enemy leads when the player faces North and this spawner is on the East or West
        // wall, or faces West and this spawner is on the North or South wall; every other
        // combination trails.
        if (((Player.direction == Player.Direction.North && (spawnLocation == Player.Direction.East || spawnLocation == Player.Direction.West)) || 
            (Player.direction == Player.Direction.West && (spawnLocation == Player.Direction.North || spawnLocation == Player.Direction.South))))
        {
            isLeadingEnemy = true;
            ConfigureLeadingEnemy();
        }
        else
        {
            ConfigureTrailingEnemy();
        }

        // The enemy starts 2 tiles from the player while the manager's timer is on, and 3 tiles
        // otherwise.
        if(spawnerManager.IsTimerOn())
        {
            StartMovingEnemy(isLeadingEnemy, 2);
        }
        else
        {
            StartMovingEnemy(isLeadingEnemy, 3);
        }
        
        
    }
    private void ConfigureTrailingEnemy()
    {
        WallMasterMovement enemy = spawnerManager.GetCurrentEnemyReady();
        enemy.AssignSprites(defaultSprites);
        enemy.SetSprite(defaultSprites[0]);

    }
    private void ConfigureLeadingEnemy()
    {
        WallMasterMovement enemy = spawnerManager.GetCurrentEnemyReady();

        if (spawnLocation == Player.Direction.East || spawnLocation == Player.Direction.West)
        {
            enemy.AssignSprites(defaultSprites);
            // A leading enemy on an East or West wall is rotated 180 degrees here; OrientSprites
            // rotates only for the North side, so the two turns never add up.
            enemy.gameObject.transform.eulerAngles += new Vector3(0, 0, 180);
        }
        else
        {
            enemy.AssignSprites(flippedSprites);
            enemy.SetSprite(flippedSprites[0]);

        }
    }

    private void StartMovingEnemy(bool isLeadingEnemy, int numTiles)
    {
        
        WallMasterMovement enemy = spawnerManager.GetCurrentEnemyReady();

        Vector3 spawnersPos = enemySpawnLocation.position;
        // (-1) raised to 0 or 1 gives the sign: a leading enemy gets movementSignZ -1 and
        // movementSignX +1, and a trailing enemy gets the reverse.
        int movementSignZ = (int)Mathf.Pow(-1, Convert.ToInt32(isLeadingEnemy));
        int movementSignX = (int)Mathf.Pow(-1, Convert.ToInt32(!isLeadingEnemy));
        

        // These come from the spawner's own transform, while spawnersPos comes from
        // enemySpawnLocation; the waypoints below mix the two.
        float prevPositionX = this.gameObject.transform.position.x;
        float prevPositionY = this.gameObject.transform.position.y;

        Vector3 startingPosition;


        if (spawnLocation == Player.Direction.North || spawnLocation == Player.Direction.South)
        {
            // Example: a trailing North spawner with the timer off has sign +1 and 3 tiles, so the
            // enemy starts at player x + 3. It first moves to this object's y, then shifts x by
            // -chaseDistance (3 by default, giving player x), and finally returns to
            // enemySpawnLocation's y.
            startingPosition = SetStartingPositionForNorthAndSouth(movementSignZ, numTiles, spawnersPos, enemy);


            enemy.InsertLocationForWallMaster(new Vector3(startingPosition.x, prevPositionY, startingPosition.z));
            enemy.InsertLocationForWallMaster(new Vector3(startingPosition.x + -movementSignZ * enemy.ReturnChaseDistance(), prevPositionY, startingPosition.z));
            enemy.InsertLocationForWallMaster(new Vector3(startingPosition.x + -movementSignZ * enemy.ReturnChaseDistance(), spawnersPos.y, startingPosition.z));
            
            FinishMoving(enemy);
        }
        else
        {
            // For East and West the route is built on the other axis. A leading enemy (sign +1)
            // starts 2 or 3 tiles above the player's y, moves to this object's x, steps y by
            // -chaseDistance, and then goes back to the spawn point's x.
            startingPosition = SetStartingPositionForEastAndWest(movementSignX, numTiles, spawnersPos, enemy);

            enemy.InsertLocationForWallMaster(new Vector3(prevPositionX, startingPosition.y, startingPosition.z));
            enemy.InsertLocationForWallMaster(new Vector3(prevPositionX, startingPosition.y + -movementSignX * enemy.ReturnChaseDistance(), startingPosition.z));
            enemy.InsertLocationForWallMaster(new Vector3(spawnersPos.x, startingPosition.y + -movementSignX * enemy.ReturnChaseDistance(), startingPosition.z));
            
            FinishMoving(enemy);
        }
    }
    void FinishMoving(WallMasterMovement enemy)
    {
        // An idle enemy has canMove false and hasFinishedMoving true, so this single toggle starts
        // it moving. The manager is only told about the spawn after the route is queued.
        enemy.ToggleMovement();
        spawnerManager.NewEnemySpawned(enemy);
    }
    private Vector3 SetStartingPositionForNorthAndSouth(int directionSign, int numTiles, Vector3 spawnersPos, WallMasterMovement enemy)
    {

        // The enemy is moved at once, and the returned vector is the position just set, which the
        // caller uses for the waypoints.
        enemy.gameObject.transform.position = new Vector3(Player.location.x + (directionSign * numTiles), spawnersPos.y, spawnersPos.z);


        return enemy.gameObject.transform.position;
    }
    private Vector3 SetStartingPositionForEastAndWest(int directionSign, int numTiles, Vector3 spawnersPos, WallMasterMovement enemy)
    {



        enemy.gameObject.transform.position = new Vector3(spawnersPos.x, Player.location.y + (directionSign * numTiles), spawnersPos.z);

        


        return enemy.gameObject.transform.position;
    }
}
