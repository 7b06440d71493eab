/*
 * Drops a bomb one unit in front of the player, spending one bomb from the inventory, and one
 * second later damages nearby enemies and shows a ring of dust. Use refuses while no bombs are
 * left or while clone1 still exists, so only one bomb is out at a time. SetTarget places it from
 * Player.location and Player.direction, the damage runs as CoroutineUtilities.Bomb on the clone,
 * and ShowBlast removes the clone and spawns the dust.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Bomb : Weapon {
    /// <summary>
    /// Blast reach in world units, compared with the inclusive 3D distance from the bomb to each
    /// target.
    /// </summary>
    public float radius = 1.5f;
    public GameObject dust;
    public AudioClip bombSound;
    public AudioClip explosion;
    private Inventory inventory;

    public override IEnumerator Use() {
        // Find the inventory, fit for the player testing or not
        if (inventory == null) {
            inventory = GameObject.Find("Player").GetComponent<Inventory>();
        }

        Player.player_control = false;
        // A non-null clone1 means ShowBlast has not yet destroyed the previous bomb; Unity reports
        // destroyed objects as null, so the next bomb is allowed once the old one is gone.
        if (inventory == null || inventory.GetBombs() <= 0 || clone1 != null) {
            Player.player_control = true;
            yield break;
        }

        SetTarget(1, 1);
        inventory.SubtractBombs(1);
        yield return new WaitForSeconds(0.05f);
        Player.player_control = true;
        clone1 = Instantiate(prefab, location, rotation);
        if (bombSound != null) {
            AudioSource.PlayClipAtPoint(bombSound, Camera.main.transform.position);
        }
        // The explosion is started on the clone's Weapon, so its timer belongs to the bomb object;
        // it waits the same one second as the wait below.
        clone1.GetComponent<Weapon>().StartCoroutine(CoroutineUtilities.Bomb(clone1, radius, explosion));
        yield return new WaitForSeconds(1.0f);
        ShowBlast();
    }

    // This is where the bomb will deposit
    protected override void SetTarget(float x, float y) {
        // With both offsets 1, as Use passes them, the bomb is placed exactly one tile ahead and
        // location and destination are the same point.
        location = new Vector3(Player.location.x, Player.location.y, Player.location.z);
        destination = location;
        rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
        if (Player.direction == Player.Direction.North) {
            location.y += 1;
            destination.y += y;
        } else if (Player.direction == Player.Direction.South) {
            location.y -= 1;
            destination.y -= y;
        } else if (Player.direction == Player.Direction.East) {
            location.x += 1;
            destination.x += x;
        } else {
            location.x -= 1;
            destination.x -= x;
        }
    }

    // Plays the dust animation when the bomb finishes by creating a new object and destroying in 
    private void ShowBlast() {
        Destroy(clone1);
        // Seven puffs are spawned: one at the centre, one each a full unit to the left and right,
        // and a pair half a unit either side of centre, one unit above and one unit below.
        GameObject dust1 = Instantiate(dust, new Vector2(location.x - 0.5f, location.y + 1), rotation);
        GameObject dust2 = Instantiate(dust, new Vector2(location.x + 0.5f, location.y + 1), rotation);
        GameObject dust3 = Instantiate(dust, new Vector2(location.x + 1, location.y), rotation);
        GameObject dust4 = Instantiate(dust, new Vector2(location.x - 1, location.y), rotation);
        GameObject dust5 = Instantiate(dust, new Vector2(location.x, location.y), rotation);
        GameObject dust6 = Instantiate(dust, new Vector2(location.x + 0.5f, location.y - 1), rotation);
        GameObject dust7 = Instantiate(dust, new Vector2(location.x - 0.5f, location.y - 1), rotation);
        
        Destroy(dust1, 0.2f);
        Destroy(dust2, 0.2f);
        Destroy(dust3, 0.2f);
        Destroy(dust4, 0.2f);
        Destroy(dust5, 0.2f);
        Destroy(dust6, 0.2f);
        Destroy(dust7, 0.2f);
    }
}
