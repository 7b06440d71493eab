/*
 * Moves an enemy along one axis at a time. Every timeUntilChangeDirection seconds it picks x or y
 * and a random sign and sets velocity to plus or minus movement_speed on that axis. The
 * StalfosMove animator bool is switched on and off to start and stop the walk animation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StalfosMovement : EnemyMovement
{
    private string animatorString = "StalfosMove";
    public override IEnumerator ChangeDirection()
    {
        if (rb != null)
        {
            while (true)
            {
                // The sign comes from (-1) raised to 0 or 1, so a speed of 1.5 gives 1.5 or -1.5.
                float newSpeed = movement_speed * Mathf.Pow(-1, Convert.ToInt32(GenRandomBool()));
                if (GenRandomBool())
                {
                    rb.velocity = new Vector3(newSpeed, 0.0f, 0.0f);
                }
                else
                {
                    rb.velocity = new Vector3(0.0f, newSpeed, 0.0f);
                }
                yield return new WaitForSeconds(timeUntilChangeDirection);
            }
        }
    }
    public override void PlayAnimation()
    {
        animator.SetBool(animatorString, true);
    }

    public override void StopAnimation()
    {
        animator.SetBool(animatorString, false);
    }
}
