using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Weapon : MonoBehaviour
{
    // The default weapon template
    public GameObject prefab;
    protected GameObject clone1;
    protected Vector3 location;
    protected Vector3 destination;
    protected Quaternion rotation;
    public Vector3 start_pos;

    //Adds prefab and sets the start position
    void Start()
    {
        if (prefab == null)
        {
            prefab = gameObject;
        }
        start_pos = transform.position;
    }


    // This is for players use
    public virtual IEnumerator Use()
    {
        Player.player_control = false; //Sets players controls false so the player cannot mess with it in the middle of an attack
        SetTarget(15f, 10f);
        // Instantiates the prefab for the weapon so it can visually show
        yield return new WaitForSeconds(.05f);
        clone1 = Instantiate(prefab, location, rotation);
        yield return new WaitForSeconds(.1f);


        Destroy(clone1); //destroys the weapon after its done showing
        Player.player_control = true; //sets player control true again
    }

    // This is for the enemies to use
    public virtual IEnumerator EnemyUse(EnemyMovement enemy)
    {
        location = this.GetComponent<Transform>().position;
        // Instantiates the prefab for the weapon, so it can visually show
        yield return new WaitForSeconds(.05f);
        clone1 = Instantiate(prefab, location, rotation);
        yield return new WaitForSeconds(.1f);
        Destroy(clone1); //destroys the weapon after its done showing
    }

    //A function that primarily sets the locations for the weapon
    //Based on which direction youre facing, the weapon spawns in a different location
    protected virtual void SetTarget(float x, float y)
    {
        location = new Vector3(Player.location.x, Player.location.y, Player.location.z); // the starting point of our projectile
        destination = location; //the ending point of our projectile
        rotation = Quaternion.Euler(0, 0, 0);
        // North
        if (Player.direction == Player.Direction.North)
        {
            location.y += 0.6f;
            location.x -= 0.1f;
            destination.y = destination.y + y;
        }
        // South
        else if (Player.direction == Player.Direction.South)
        {
            location.y -= 0.6f;
            destination.y = destination.y - y;
            rotation = Quaternion.Euler(0, 0, 180);
        }
        // East
        else if (Player.direction == Player.Direction.East)
        {
            location.x += 0.6f;
            location.y -= 0.1f;
            destination.x = destination.x + x;
            rotation = Quaternion.Euler(0, 0, -90);
        }
        // West
        else
        {
            location.x -= 0.6f;
            location.y -= 0.1f;
            destination.x = destination.x - x;
            rotation = Quaternion.Euler(0, 0, 90);
        }
    }
}
