/*
 * Moves a boomerang-throwing enemy. It walks along a random axis in a random direction for a
 * random time, flipping its sprite and updating direction, and now and then stops to throw. One
 * boomerang is created per enemy, reused for every throw and destroyed with it. Movement resumes
 * only once the boomerang reports returned, and an overlap test drops any move aimed straight into
 * a wall or water.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GoriyaMovement : EnemyMovement
{
    public Boomerang boomerang_prefab;
    private Boomerang weapon;
    private float waitTime;

    private void OnDestroy() {
        if (weapon != null) {
            Destroy(weapon.gameObject);
        }
    }

    public override IEnumerator ChangeDirection()
    {
        // create the boomerang
        if (weapon == null)
        {
            // The boomerang is spawned at the origin with its Animator paused. The call from
            // OnEnable, made before Start sets rb, may create it and then exit, and the later call
            // from Start reuses it.
            weapon = Instantiate(boomerang_prefab, Vector3.zero, Quaternion.identity);
            weapon.GetComponent<Animator>().speed = 0;
        }
        if (rb != null && weapon != null) {
            yield return new WaitForSeconds(0.2f);
            while (true)
            {
                bool firstThrowFlip = GenRandomBool();
                bool secondThrowFlip = GenRandomBool();
                // Two coin flips must both succeed, about a 25% chance per pass, and the boomerang
                // must be back. The enemy stops, EnemyUse runs as a separate coroutine, and the
                // loop waits for the return plus 0.5 seconds.
                if(firstThrowFlip && secondThrowFlip && weapon.returned)
                {
                    rb.velocity = Vector3.zero;
                    StartCoroutine(weapon.EnemyUse(this.gameObject.GetComponent<EnemyMovement>()));
                    yield return new WaitUntil(() => weapon.returned);
                    yield return new WaitForSeconds(0.5f);
                }
                else if (weapon.returned)
                    {
                    // Each move lasts a random time between 0.5 and timeUntilChangeDirection
                    // seconds, and the sign of speed picks the direction along the chosen axis.
                    waitTime = UnityEngine.Random.Range(0.5f, timeUntilChangeDirection);
                    float speed = movement_speed * Mathf.Pow(-1f, Convert.ToInt32(GenRandomBool()));
                    Vector3 velocity;
                        if (GenRandomBool()) // x-movement
                        {
                            velocity = new Vector3(speed, 0, 0);
                            animator.SetFloat("vertical_movement", 0);
                            if (speed < 0)
                            {
                                // facing_left tracks the current flip, so the 180 degree Y
                                // rotation happens only when the facing actually changes. A second
                                // rotation would undo the first.
                                if (!animator.GetBool("facing_left"))
                                {
                                    animator.SetBool("facing_left", true);
                                    animator.transform.Rotate(new Vector3(0, 180, 0));
                                }
                                animator.SetFloat("horizontal_movement", -1);
                                direction = Player.Direction.West;
                            }
                            else
                            {
                                if (animator.GetBool("facing_left"))
                                {
                                    animator.SetBool("facing_left", false);
                                    animator.transform.Rotate(new Vector3(0, 180, 0));
                                }
                                animator.SetFloat("horizontal_movement", 1);
                                direction = Player.Direction.East;
                            }
                            rb.velocity = velocity;
                        }
                        else // y-movement
                        {
                            velocity = new Vector3(0, speed, 0);
                            animator.SetFloat("horizontal_movement", 0);
                            if(speed < 0)
                            {
                                animator.SetFloat("vertical_movement", -1);
                                direction = Player.Direction.South;
                            }
                            else
                            {
                                animator.SetFloat("vertical_movement", 1);
                                direction = Player.Direction.North;
                            }
                            rb.velocity = velocity;
                        }
            
                        // detect walls and do not walk into them
                        Collider[] colliders = Physics.OverlapBox(
                            transform.position + velocity.normalized, transform.localScale / 4);
                        // Only the first overlapping collider in the cell one unit ahead is
                        // checked. If it is a wall or water, continue skips the wait and picks a
                        // new move at once, and the velocity just set stays until then.
                        if (colliders.Length != 0 && (colliders[0].CompareTag("wall") || colliders[0].CompareTag("water")))
                        {
                            continue;
                        }
                        yield return new WaitForSeconds(waitTime);
                    }
                } 
        }
    }

    public override void PlayAnimation() {
        animator.speed = 1.0f;
    }

    public override void StopAnimation() {
        // Pausing zeroes the Animator speed and clears the movement parameters. PlayAnimation
        // restores only the speed.
        animator.speed = 0.0f;
        animator.SetFloat("horizontal_movement", 0);
        animator.SetFloat("vertical_movement", 0);
    }
}
