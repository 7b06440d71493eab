/*
 * Handles health, damage, invincibility frames and knockback for both the player and enemies, with
 * isPlayer choosing between the two sets of rules. Collision and trigger callbacks decide whether
 * contact hurts, then apply knockback and start AlterHealth. AlterHealth lowers hp, plays the hit
 * sound and flickers the sprite while holding isInvincible for invincibility_time. Update destroys
 * non-player objects at zero hp, after notifying their spawn room, playing death effects and
 * rolling a random drop. In god mode Update refills the player's hp every frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HasHealth : MonoBehaviour
{
    public float hp = 3;
    public float max_hp = 3;
    public float invincibility_time = 1;
    public float knockbackForce = 50;

    public bool isPlayer = false;
    public bool isInvincible = false;
    private SpriteRenderer sr;
    private Rigidbody rb;
    private bool knocked = false;

    public SpawnRoom spawnRoom;

    public GameObject rupee;
    public GameObject heart;
    public GameObject bomb;
    public GameObject key;
    public GameObject clock;

    public GameObject death_effect;
    public AudioClip death_sound;
    public AudioClip hitSound;

    /// <summary>
    /// Holds a coroutine together with the Bouncy component that runs it, because StopCoroutine
    /// must be called on the component that started the coroutine.
    /// </summary>
    public (IEnumerator, Bouncy) bounceCoroutine;
    public bool bounced = false;

    // Start is called before the first frame update
    void Start()
    {
        // hp is reset to max_hp at start, whatever value was set in the inspector.
        hp = max_hp;
        sr = GetComponent<SpriteRenderer>();
        rb = GetComponent<Rigidbody>();
    }

    // Update is called once per frame
    void Update()
    {
        // kill object if no health
        if (!isPlayer)
        {
            if(hp <= 0)
            {
                if(spawnRoom != null)
                {
                    // Both room calls receive this object before it is destroyed.
                    spawnRoom.RemoveEnemyFromRoom(this.gameObject);
                    spawnRoom.SetEnemyWithKeyLocation(this.gameObject);

                }
                DeathEffects();
                StopAllCoroutines();
                // Unity destroys the object only at the end of the frame, so RandomDrop can still
                // read transform.position afterwards.
                Destroy(this.gameObject);
                RandomDrop();
            }
        }
        if (isPlayer && Player.god_mode)
        {
            hp = max_hp;
        }

    }
    private void OnCollisionEnter(Collision collision)
    {
        
        if(bounceCoroutine.Item1 != null && bounceCoroutine.Item2 != null)
        {
            // Any contact ends a running bounce: velocity is zeroed, the bounce coroutine is
            // stopped through its owner, and non-player objects get EnemyMovement back.
            rb.velocity = Vector3.zero;
            bounceCoroutine.Item2.StopCoroutine(bounceCoroutine.Item1);
            bounced = false;
            if(!isPlayer)
            {
                this.GetComponent<EnemyMovement>().enabled = true;
            }
        }
        
    }
    private void OnCollisionStay(Collision collision)
    {
        // This runs every physics step while touching an enemy, but the isInvincible flag set by
        // AlterHealth blocks repeated hits until the window ends.
        if (isPlayer && collision.collider.CompareTag("enemy"))
        {
            if (!isInvincible)
            {
                if (!Player.god_mode)
                {

                    // Cancels any AlterHealth, DisableControls or Stun running on this component,
                    // and removes every Sword in the scene.
                    StopAllCoroutines();

                    Sword[] playerSwords = FindObjectsOfType<Sword>();
                    foreach (Sword sword in playerSwords)
                    {
                        Destroy(sword.gameObject);
                    }
                    // Knockback runs before AlterHealth starts, because Knockback calls
                    // StopAllCoroutines for the player and would otherwise cancel the new damage
                    // coroutine.
                    Knockback(collision);
                    StartCoroutine(AlterHealth(0.5f));
                }
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (isPlayer)
        {
            if (other.CompareTag("enemy"))
            {
                if (!isInvincible)
                {
                    if (!Player.god_mode)
                    {

                        StopAllCoroutines();

                        Sword[] playerSwords = FindObjectsOfType<Sword>();
                        foreach (Sword sword in playerSwords)
                        {
                            Destroy(sword.gameObject);
                        }
                        // For a trigger that is not a Weapon, Knockback pushes with a zero vector,
                        // so the player is only stopped and loses control for 0.5 s.
                        Knockback(other);
                        StartCoroutine(AlterHealth(0.5f));
                    }
                }

            }
        }
    }
    private void OnTriggerStay(Collider other)
    {
        // if colliding with a weapon
        if (other.gameObject.GetComponent<Weapon>() != null && other.gameObject.GetComponent<Bomb>() == null && this.gameObject.layer != LayerMask.NameToLayer("CustomAqua"))
        {
            // Weapons other than boomerangs are used up on contact, and sword projectiles spawn
            // their effect first.
            if (other.gameObject.GetComponent<Boomerang>() == null)
            {
                if(other.gameObject.CompareTag("sword_projectile"))
                {
                    Sword normalSword = other.gameObject.GetComponent<Sword>();
                    normalSword.SwordEffect(normalSword.effectPrefab, normalSword.transform.position);
                }
                Destroy(other.gameObject);
            }
            else // if the weapon is a boomerang
            {
                Boomerang weapon = other.gameObject.GetComponent<Boomerang>();

                weapon.StopAllCoroutines();
                // A player-thrown boomerang that hits an enemy is pulled back to the player over
                // distance / velocity seconds; for example, 4 units at velocity 8 takes 0.5 s.
                if (!isPlayer && other.gameObject.layer != LayerMask.NameToLayer("Enemies"))      // if player threw boomerang
                {
                    //Object is pulled to target
                    var pullTime = Vector3.Distance(other.gameObject.transform.position, Player.location) / weapon.velocity; // time = dist/velocity

                    weapon.StartCoroutine(CoroutineUtilities.ReturnObjectToPlayer(other.gameObject, other.gameObject.transform.position, pullTime));

                }
                else // if target throw boomerang at player
                {
                    //Object returns to original position
                    var backTime = Vector3.Distance(other.gameObject.transform.position, other.gameObject.GetComponent<Boomerang>().start_pos) / weapon.velocity;

                    // Otherwise the boomerang flies back to its own start_pos over a time worked
                    // out the same way.
                    weapon.StartCoroutine(CoroutineUtilities.ReturnObject(other.gameObject, other.gameObject.transform.position, backTime, other.gameObject.GetComponent<Boomerang>().start_pos));
                }

            }
            if (!isInvincible)
            {
                // Damage applies when this object is not invincible and either it is an enemy, or
                // the player is not in god mode and the weapon is not tagged bow_pickup.
                if ((!Player.god_mode && !other.CompareTag("bow_pickup")) || !isPlayer)
                {
                    // A Bow hit costs a full heart and knocks the target back.
                    if (other.gameObject.GetComponent<Bow>() != null)
                    {
                        Knockback(other);
                        StartCoroutine(AlterHealth(1f));
                        

                    }
                    else if (other.gameObject.GetComponent<Boomerang>() != null)
                    {
                        // Objects named Keese or Gel lose half a heart to any boomerang, and the
                        // player loses half a heart to an enemy_boomerang. Other enemies, apart
                        // from Aquamentus and BladeTrap, are only stunned by the player's
                        // boomerang.
                        if (this.name.Contains("Keese") || this.name.Contains("Gel") || (isPlayer && other.CompareTag("enemy_boomerang")))
                        {
                            StartCoroutine(AlterHealth(0.5f));
                      
                        }
                        else if (!this.name.Contains("Aquamentus") && !this.name.Contains("BladeTrap") && (!isPlayer && other.CompareTag("boomerang")))
                        {
                            StartCoroutine(Stun(this.gameObject));
                        }

                    }
                    else
                    {
                        // Any other weapon knocks the target back and costs half a heart.
                        Knockback(other);

                        StartCoroutine(AlterHealth(0.5f));
                    }

                }
            }
        }
    }

    public void AddHearts(float num_hearts)
    {
        // Healing is capped: hp 2.5 with max 3, plus 1, gives 3.
        if(hp + num_hearts > max_hp)
        {
            hp = max_hp;
        }
        else
        {
            hp += num_hearts;
        }
    }
    public void AddHeartContainer(float num_hearts)
    {
        // Only the maximum rises; the current hp stays the same.
        max_hp += num_hearts;
    }

    public IEnumerator AlterHealth(float num)
    {
        // Checked on entry, so a second hit during the invincibility window does nothing.
        if (isInvincible)
            yield break;

        // hp is clamped at 0 and never goes negative.
        if (hp - num < 0)
            hp = 0;
        else
            hp -= num;

        if (hitSound != null)
        {
            AudioSource.PlayClipAtPoint(hitSound, Camera.main.transform.position);
        }

        isInvincible = true;

        float start_time = Time.time;
        // Each loop takes 0.1 s (two 0.05 s waits), so a 1 s window flickers about 10 times.
        while (Time.time - start_time < invincibility_time)
        {
            Color originalColor = sr.color;
            sr.color = new Color(255, 255, 255, 0.25f);
            yield return new WaitForSeconds(0.05f);

            sr.color = originalColor;
            yield return new WaitForSeconds(0.05f);
        }
        isInvincible = false;
    }

    public IEnumerator DisableControls()
    {
        Player.player_control = false;
        Player.attacking = false;
        // After 0.5 s control comes back; Player.attacking stays false.
        yield return new WaitForSeconds(0.5f);
        Player.player_control = true;
    }

    public bool isKnocked()
    {
        return knocked;
    }    

    private void RandomDrop()
    {
        GameObject drop = null;
        
        // The int overload returns 0 to 99. Rolls 0-25 give a rupee, 26-35 a heart, 36-45 a bomb,
        // 46-50 a clock, and 51 or more give nothing. A missing prefab falls through to the next
        // check: with no rupee prefab, a roll of 10 gives a heart.
        int random_drop = UnityEngine.Random.Range(0, 100);
        if (random_drop <= 25 && rupee != null)
        {
            drop = Instantiate(rupee, transform.position, Quaternion.identity);
        }
        else if (random_drop <= 35 && heart != null)
        {
            drop = Instantiate(heart, transform.position, Quaternion.identity);
        }
        else if (random_drop <= 45 && bomb != null)
        {
            drop = Instantiate(bomb, transform.position, Quaternion.identity);
        }
        else if (random_drop <= 50 && clock != null)
        {
            drop = Instantiate(clock, transform.position, Quaternion.identity);
        }


        if (drop != null)
        {
            // An uncollected drop is removed after 10 seconds.
            Destroy(drop, 10);
        }
    }

    public void SetSpawnRoom(SpawnRoom room)
    {
        spawnRoom = room;
    }

    private void Knockback(Collision collision)
    {

        if(hp <= 0)
        {
            return;
        }
        knocked = true;

        // Uses the normal of the first contact point, and dropping to Vector2 discards its z part.
        Vector2 collisionDir = collision.GetContact(0).normal;

        rb.velocity = Vector3.zero;

        rb.AddForce(collisionDir.normalized * this.knockbackForce, ForceMode.Impulse);

        if(this.isPlayer)
        {
            // For the player, any running coroutines are cancelled before a fresh 0.5 s control
            // lockout starts.
            StopAllCoroutines();
            StartCoroutine(DisableControls());
        }
        knocked = false;
    }
    public void Knockback(Collider other)
    {
        if (hp <= 0)
        {
            return;
        }
        knocked = true;

        Vector2 collisionDir = Vector3.zero;

        // The push points from the weapon's start_pos to its current position, reduced to its
        // dominant axis: (0.8, 0.6) becomes (0.8, 0). Colliders that are not weapons give no push.
        if (other.gameObject.GetComponent<Weapon>() != null)
        {
            collisionDir = (other.gameObject.transform.position - other.gameObject.GetComponent<Weapon>().start_pos).normalized;
            if(Mathf.Abs(collisionDir.x) > Mathf.Abs(collisionDir.y))
            {
                collisionDir.y = 0;
            }
            else
            {
                collisionDir.x = 0;
            }
        }

        rb.velocity = Vector3.zero;

        rb.AddForce(collisionDir * this.knockbackForce, ForceMode.Impulse);

        if (this.isPlayer)
        {
            StopAllCoroutines();
            StartCoroutine(DisableControls());
        }
        knocked = false;
    }
    IEnumerator Stun(GameObject target)
    {
        // Stun freezes the enemy's movement and animation for 1 second, then turns both back on.
        target.GetComponent<EnemyMovement>().enabled = false;
        target.GetComponent<EnemyMovement>().StopAnimation();
        yield return new WaitForSeconds(1.0f);
        target.GetComponent<EnemyMovement>().enabled = true;
        target.GetComponent<EnemyMovement>().PlayAnimation();
    }

    private void DeathEffects()
    {
        if (death_sound != null)
        {
            AudioSource.PlayClipAtPoint(death_sound, Camera.main.transform.position);
        }
        // The death sound plays even when there is no effect prefab; the effect is removed after
        // 0.5 s.
        if (death_effect == null)
        {
            return;
        }
        GameObject effect = Instantiate(death_effect, transform.position, Quaternion.identity);
        Destroy(effect, 0.5f);
    }
}
