using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Wall master movement uses this script to manage spawning wall masters that desintegrate into eachother
/// </summary>
public class SpawnerManager : MonoBehaviour
{
    public WallMasterMovement enemy;
    public int enemyQuantity;

    private List<WallMasterMovement> totalEnemies = new List<WallMasterMovement>();

    public float timeToSpawnCloser = .1f;

    private WallMasterMovement previousEnemy;
    private int previousEnemyIndex;
    private float timeCount;
    private bool beginCount;
   

    //Spawns in enemies on awake
    void Awake()
    {
        for (int i = 0; i < enemyQuantity; i++)
        {
            WallMasterMovement clone = Instantiate(enemy, Vector3.zero, Quaternion.identity);
            totalEnemies.Add(clone);
        }
        previousEnemy = totalEnemies[0];
    }

    void Update()
    {
        if (NumNull() == totalEnemies.Count)
        {
            gameObject.SetActive(false);
        }
        //Starts counting up for when to check if a wall master should spawn closer
        if (beginCount == true)
        {
            timeCount += Time.deltaTime;
            if (timeToSpawnCloser <= timeCount)
            {
                ToggleTimer();
                timeCount = 0;
            }
        }
        //Starts new count for a wall master to spawn closer
        else if (beginCount == false && previousEnemy.isChasing() == true)
        {
            ToggleTimer();
        }
    }



    //PUBLIC FUNCTIONS
    //Changes vars for referencing a previously spawned enemy
    public void NewEnemySpawned(WallMasterMovement enemy)
    {
        previousEnemy = enemy;
        previousEnemyIndex = totalEnemies.FindIndex(x => x.Equals(enemy));
    }
    //Checks if a previous wall master has begun chasing the player (has elapsed time to begin chasing)
    public bool PreviousEnemyHasBeganChasing()
    {
        if (previousEnemy == null)
        {
            return true;
        }
        return previousEnemy.isChasing();
    }

    //Lets us know if all wall masters are back to the starting location of the wall master manager
    public bool AllEnemiesBackToStart()
    {
        for (int i = 0; i < totalEnemies.Count; i++)
        {
            if (totalEnemies[i] != null)
            {
                if (totalEnemies[i].gameObject.transform.position != Vector3.zero)
                {
                    return false;
                }
            }
        }
        return true;
    }

    //Lets us know that every critter is spawned
    public bool AllEnemiesRemainingSpawned()
    {
        for (int i = 0; i < totalEnemies.Count; i++)
        {
            if (totalEnemies[i] != null)
            {
                if (totalEnemies[i].gameObject.transform.position == Vector3.zero)
                {
                    return false;
                }
            }

        }
        return true;
    }

    //Gets the critter that has had the most time pass since it began chasing
    public WallMasterMovement GetCurrentEnemyReady()
    {
        return GetCurrentEnemy();
    }

    //Gets the current enemy to be spawned out of total enemies
    // Kind of a complicated algorithm
    // The previous enemy to spawn is linked to the enemy manager, so once we get a new one, we spawn it
    // In a way, its the same as a queue
    // First in line spawns, basically
    // The only reason its complicated, is because we do not want to spawn one that has already spawned
    // So we have to loop around enemies, skipping ones that are null until we find one not null
    WallMasterMovement GetCurrentEnemy()
    {
        int newIndex = (int)PositiveMod(previousEnemyIndex + 1, totalEnemies.Count); //Starts our search at the final positional index
        while (totalEnemies[newIndex] == null) // if current enemy is null, get another one
        {
            newIndex = (int)PositiveMod(newIndex + 1, totalEnemies.Count);
        }
        return totalEnemies[newIndex];
    }
    
    public List<WallMasterMovement> GiveEnemyList()
    {
        return totalEnemies;
    }

    public bool CheckForAllNull()
    {
        for (int i = 0; i < totalEnemies.Count; i++)
        {
            if (totalEnemies[i] != null)
            {
                return false;
            }
        }
        return true;
    }

    private int NumNull()
    {
        int count = 0;
        for (int i = 0; i < totalEnemies.Count; i++)
        {
            if (totalEnemies[i] == null)
            {
                count++;
            }
        }
        return count;
    }

    // Wanted to use %, but negatives in C# are really odd, so used this instead
    float PositiveMod(float a, float b) 
    { 
        return (a - (b * Mathf.Floor(a / b)));
    }

    public bool MoreThanOne()
    {
        return (totalEnemies.Count - NumNull()) > 1;
    }

    public void ToggleTimer()
    {
        beginCount = !beginCount;
    }

    public bool IsTimerOn()
    {
        return beginCount;
    }
}
