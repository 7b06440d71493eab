using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Sword : Weapon
{
    private Animator animator; //refers to attack animations
    private GameObject clone2;
    public GameObject prefab2;
    public AudioClip swordSound;
    public AudioClip  projectileSound;
    public GameObject effectPrefab;

    //attack function that create two copies of the sword. one for slashing and one to fly out if player's hp is max
    public override IEnumerator Use()
    {
        //Sets the animator if it hasnt been set yet
        if (animator == null)
        {
            animator = GameObject.Find("Player").GetComponent<Animator>();
        }
        
        Player.player_control = false; //Sets players controls false so the player cannot mess with it in the middle of an attack
        SetTarget(15f, 10f);
        yield return new WaitForSeconds(.05f); //wait
        
        clone1 = Instantiate(prefab, location, rotation);
        if (swordSound != null)
        {
            AudioSource.PlayClipAtPoint(swordSound, Camera.main.transform.position);
        }


        //Animate the attack
        if (animator != null)
        {
            Player.attacking = true;
            clone1.GetComponent<Weapon>().StartCoroutine(CoroutineUtilities.AnimateAttack(animator));
        }

        yield return new WaitForSeconds(.1f); //wait

        if (Player.hp == Player.max_hp)
        {
            clone2 = Instantiate(prefab2, location, rotation);
            if (projectileSound != null)
            {
                AudioSource.PlayClipAtPoint(projectileSound, Camera.main.transform.position);
            }
            clone2.GetComponent<Weapon>().StartCoroutine(CoroutineUtilities.MoveObjectOverTime(clone2,location, destination, .75f, false)); //second clone of sword is moving to a location
        }
        yield return new WaitForSeconds(.2f); //wait

        Destroy(clone1); //destroys the sword
        Player.player_control = true; //sets player control true again
        Player.attacking = false;
    }

    //Effect that triggers when sword hits something.
    //Changed sword sprite to instantiate 4 copies of the sprite to fly a set direction
    public void SwordEffect(GameObject target, Vector3 initial_pos) {
        float dist = 1.5f;
        GameObject clone1a = Instantiate(target, initial_pos, Quaternion.identity);
        GameObject clone1b = Instantiate(target, initial_pos, Quaternion.Euler(0f, 0f, -90f));
        GameObject clone1c = Instantiate(target, initial_pos, Quaternion.Euler(0f, 0f, 180f));
        GameObject clone1d = Instantiate(target, initial_pos, Quaternion.Euler(0f, 0f, 90f));
        clone1a.GetComponent<IsEffect>().StartCoroutine(CoroutineUtilities.MoveObjectOverTime(clone1a, initial_pos, new Vector3(initial_pos.x - dist, initial_pos.y - dist), .1f, false));
        clone1b.GetComponent<IsEffect>().StartCoroutine(CoroutineUtilities.MoveObjectOverTime(clone1b, initial_pos, new Vector3(initial_pos.x - dist, initial_pos.y + dist), .1f, false));
        clone1c.GetComponent<IsEffect>().StartCoroutine(CoroutineUtilities.MoveObjectOverTime(clone1c, initial_pos, new Vector3(initial_pos.x + dist, initial_pos.y + dist), .1f, false));
        clone1d.GetComponent<IsEffect>().StartCoroutine(CoroutineUtilities.MoveObjectOverTime(clone1d, initial_pos, new Vector3(initial_pos.x + dist, initial_pos.y - dist), .1f, false));
    }
}
