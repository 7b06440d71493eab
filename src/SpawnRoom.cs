using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

// Class is for setting up a room of the dungeon
// has all vars to know how to spawn the enemies, items and locked doors of the room
public class SpawnRoom : MonoBehaviour
{
    public bool roomContainsItem; // Bool to see if room should spawn item
    public bool enemyContainsKey; // Bool to see if enemy has key
    public bool isTrapRoom; // Bool to see if room will lock shut until player wins 
    private bool setKey; // lets us know if theres already 1 enemy carrying a key
    private bool playerKilledEveryone; // Lets us know if the player has killed everyone
    private bool cameAndLeft; // lets us know if you came and left the room yet or not
    private bool hasAlreadySet;
    private bool enemyWithKeyHasDied;
    private bool placedObjects;
    private GameObject enemyWithKey;

    public AudioClip itemSpawnClip;
    public AudioClip doorOpeningClip;
    public Transform itemLocation; // Location of where item spawns 
    public GameObject item; // Item that will spawn in the room  

    public int tilesToSpawnAway = 2; // Number of spawn points away for enemies to spawn
    public List<GameObject> enemies = new List<GameObject>(); // List of enemies 
    private List<Vector3> oldPositions = new List<Vector3>();
    public List<GameObject> doorPieces = new List<GameObject>(); // List of all the doors
    public List<Sprite> lockedDoorSprites = new List<Sprite>(); // List of sprites for the locked door
    public List<Sprite> openDoorSprites = new List<Sprite>(); // List of sprites for when the door is open
    private List<GameObject> enemiesSpawned = new List<GameObject>(); // holds enemies that have spawned and are alive
    private List<GameObject> availableSpawnSpaces = new List<GameObject>(); // Locations enemies can spawn onto

    public List<RoomGuide> roomGuides = new List<RoomGuide>();

    // Update is called once per frame
    void Update()
    {
            //Checks if player is not in room and has already left the room
       if (CoroutineUtilities.PlayerIsInRoom(this) == false && cameAndLeft == true)
        {
            playerKilledEveryone = false;
            if (!placedObjects)
            {
                for (int i = 0; i < enemiesSpawned.Count; i++)
                {
                    Destroy(enemiesSpawned[i]);
                }
            }
            else
            {
                for (int i = 0; i < enemies.Count; i++)
                {
                    enemies[i].transform.position = oldPositions[i];
                    enemies[i].SetActive(false);
                }
            }
            
            availableSpawnSpaces = new List<GameObject>();
            enemiesSpawned = new List<GameObject>();
            StopAllCoroutines();
            cameAndLeft = false;
            hasAlreadySet = false;
            isTrapRoom = false;
        }
        else
        {
            if (!hasAlreadySet)
            {
                hasAlreadySet = true;
                setKey = false;
                BeginSpawningInRoom();
            }
        }
    }

    //COROUTINES
    IEnumerator SpawnEnemiesInRoom()
    {
        while (true)
        {
            if (CoroutineUtilities.PlayerIsInRoom(this) == true)
            {
                //Gets locations where enemies can spawn
                foreach (Transform t in gameObject.transform)
                {
                    if (t.tag == "floor")
                    {
                        Vector3 loc = t.position;
                        if (Mathf.Abs(loc.x - Player.location.x) > tilesToSpawnAway &&
                            Mathf.Abs(loc.y - Player.location.y) > tilesToSpawnAway &&
                            t.gameObject.GetComponent<EnemyBlock>() == null)
                        {
                            availableSpawnSpaces.Add(t.gameObject);
                        }
                    }
                }

                //Spawns each enemy of the room
                foreach (GameObject enemy in enemies)
                {
                    GameObject clone = Instantiate(enemy, GetSpawnLocation(), Quaternion.identity, gameObject.transform);
                    // Checks if theres already an enemy carrying the key
                    if (enemyContainsKey == true && setKey == false && !enemyWithKeyHasDied)
                    {
                        if (item != null)
                        {
                            enemyWithKey = clone;
                            //Spawn key here
                            GameObject key = Instantiate(item, clone.transform.position, Quaternion.identity, clone.transform);
                            key.GetComponent<BoxCollider>().enabled = false;
                            setKey = true;
                        }
                    }
                    clone.GetComponent<HasHealth>().SetSpawnRoom(this);
                    enemiesSpawned.Add(clone);
                }

                //If should spawn item, spawns item
                if (roomContainsItem == true)
                {
                    StartCoroutine(WaitToSpawnItem());
                }

                //If should lock players in room, locks player in room
                if (isTrapRoom == true)
                {
                    StartCoroutine(WaitToOpenDoor());
                }

                //Player has entered room
                cameAndLeft = true;

                yield break;

            }

            yield return null;

        }


    }

    IEnumerator SpawnPreplacedObjects()
    {
        while (true)
        {
            if (CoroutineUtilities.PlayerIsInRoom(this) == true)
            {
                placedObjects = true;
                oldPositions.Clear();
                for (int i = 0; i < enemies.Count; i++)
                {
                    oldPositions.Add(enemies[i].transform.position);
                    enemies[i].GetComponent<HasHealth>().SetSpawnRoom(this);
                    enemiesSpawned.Add(enemies[i]);
                    enemies[i].gameObject.SetActive(true);
                }
                //If should lock players in room, locks player in room
                if (isTrapRoom == true)
                {
                    StartCoroutine(WaitToOpenDoor());
                }

                //If should spawn item, spawns item
                if (roomContainsItem == true)
                {
                    StartCoroutine(WaitToSpawnItem());
                }
                //Player has entered room
                cameAndLeft = true;

                yield break;

            }

            yield return null;

        }
    }

    IEnumerator WaitToSpawnItem()
    {
        while (true)
        {
            //Waits until you kill everyone and then spawns your item
            if (enemiesSpawned.Count <= 0 && playerKilledEveryone == true)
            {
                Instantiate(item, itemLocation.position, Quaternion.identity, gameObject.transform);
                // Sound
                AudioSource.PlayClipAtPoint(itemSpawnClip, Camera.main.transform.position);
                break;
            }
            yield return null;
        }
    }

    IEnumerator WaitToOpenDoor()
    {

        AudioSource.PlayClipAtPoint(doorOpeningClip, Camera.main.transform.position);
        yield return new WaitForSeconds(.1f);
        SetDoorSprites(lockedDoorSprites, true);

        while (true)
        {
            //Waits until you kill everyone and then opens the door
            if (enemiesSpawned.Count <= 0 && playerKilledEveryone == true)
            {
                SetDoorSprites(openDoorSprites, false);
                AudioSource.PlayClipAtPoint(doorOpeningClip, Camera.main.transform.position);
                break;
            }
            yield return null;
        }

    }
    //FUNCTIONS

    void SetDoorSprites(List<Sprite> sprites, bool colliders)
    {
        for (int i = 0; i < doorPieces.Count; i++)
        {
            doorPieces[i].GetComponent<SpriteRenderer>().sprite = sprites[i];
            if (doorPieces[i].GetComponent<BoxCollider>() != null)
            {
                doorPieces[i].GetComponent<BoxCollider>().enabled = colliders;
            }
        }
    }

    //Gets a spawn location
    // I do this because we dont want two enemies getting spawned in the same spot
    Vector3 GetSpawnLocation()
    {
        int rand = Random.Range(0, availableSpawnSpaces.Count);
        Vector3 loc = availableSpawnSpaces[rand].transform.position;
        availableSpawnSpaces.RemoveAt(rand);
        return loc;
    }



    //PUBLIC FUNCTIONS
    public void RemoveEnemyFromRoom(GameObject enemy)
    {
        if (enemiesSpawned.Contains(enemy))
        {
            enemiesSpawned.Remove(enemy);
            if (placedObjects)
            {
                int index = enemies.IndexOf(enemy);
                oldPositions.RemoveAt(index);
                enemies.RemoveAt(index);
            }
            else
            {
                enemies.Remove(enemies[0]);
            }
        }

        if (enemiesSpawned.Count <= 0)
        {
            playerKilledEveryone = true;
        }
    }

    public void SetEnemyWithKeyLocation(GameObject enemy)
    {
        if (enemyContainsKey == true)
        {
            if (enemy == enemyWithKey)
            {
                //Spawn key here
                Instantiate(item, enemy.transform.position, Quaternion.identity);
                enemyWithKeyHasDied = true;
            }
        }
    }

    private void BeginSpawningInRoom()
    {
        if (placedObjects == true || (enemies.Count > 0 && (
            enemies[0].gameObject.GetComponent<BladeTrapMovement>() != null ||
            enemies[0].gameObject.GetComponent<DragonMovement>() != null)))
        {
            StartCoroutine(SpawnPreplacedObjects());
        }
        else
        {
            StartCoroutine(SpawnEnemiesInRoom());
        }
    }
}
