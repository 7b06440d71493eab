/*
 * Moves a flier in a speed cycle. It ramps from 0 to movement_speed over 3 s, holds full speed for
 * a random 5-9 s, ramps back down over 3 s, rests for 1 s, and repeats. ChangeDirection picks a
 * random straight or diagonal heading every timeUntilChangeDirection seconds. Update keeps that
 * heading and scales the velocity to the current cycle speed, also passing the speed to the
 * animator. The cycle only runs while PlayAnimation has set startAnimation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KeeseMovement : EnemyMovement
{
    private int numSecondsToStartAndStop = 3;
    private int numSecondsToBeginAgain = 1;
    private int numSecondsUntilBeginToStop;
    private float timeTrackerForSpeedChange;
    private float timeTrackerForFullSpeed;
    private float timeTrackerForDeadStop;
    private bool startAnimation;
    private bool beginSpeedUp = true;
    private float currSpeed;
    private void Awake()
    {
        // The int overload of Random.Range excludes its upper bound, so this picks 5 to 9 seconds
        // of full speed.
        numSecondsUntilBeginToStop = UnityEngine.Random.Range(5, 10);

    }
    private void Update()
    {
        if (startAnimation)
        {
            if (beginSpeedUp)
            {
                BuildSpeed();
                // The tracker can go past 1 in the frame it finishes, so it is clamped back to 1
                // before full-speed time starts counting.
                if (timeTrackerForSpeedChange >= 1.0f)
                {
                    timeTrackerForSpeedChange = 1.0f;
                    timeTrackerForFullSpeed += Time.deltaTime;
                    if (timeTrackerForFullSpeed >= numSecondsUntilBeginToStop)
                    {
                        timeTrackerForFullSpeed = 0.0f;
                        beginSpeedUp = false;
                    }
                }
            }
            else
            {
                LoseSpeed();
                // Once speed reaches zero the tracker is clamped to 0, a 1 second rest is counted,
                // and then a new full-speed length is rolled.
                if (timeTrackerForSpeedChange <= 0.0f)
                {
                    timeTrackerForSpeedChange = 0.0f;
                    timeTrackerForDeadStop += Time.deltaTime;
                    if (timeTrackerForDeadStop >= numSecondsToBeginAgain)
                    {
                        timeTrackerForDeadStop = 0.0f;
                        beginSpeedUp = true;
                        numSecondsUntilBeginToStop = UnityEngine.Random.Range(5, 10);
                    }
                }
            }

            animator.SetFloat("Speed", currSpeed);
            // Only the direction comes from the current velocity. The extra 0.5 keeps the flier
            // drifting during its rest, and a zero velocity stays zero because normalizing it
            // gives zero.
            rb.velocity = rb.velocity.normalized * (currSpeed + 0.5f);
        }

            
    }
    public override IEnumerator ChangeDirection()
    {
        if (rb != null)
        {
            while (true)
            {
                bool movesHorizontally = GenRandomBool();
                bool movesVertically = GenRandomBool();
                if (!movesHorizontally)
                {
                    // Forcing vertical movement when horizontal was not picked guarantees a
                    // non-zero heading.
                    movesVertically = true;
                }
                // (-1) raised to 0 or 1 turns a random bool into +1 or -1.
                int directionX = (int)Mathf.Pow(-1, Convert.ToInt32(GenRandomBool()));
                int directionY = (int)Mathf.Pow(-1, Convert.ToInt32(GenRandomBool()));
                Vector3 randomVelocity = new Vector3(0.0f, 0.0f, 0.0f);

                if (movesHorizontally)
                {
                    randomVelocity.x = movement_speed * directionX;

                }
                if (movesVertically)
                {
                    randomVelocity.y = movement_speed * directionY;
                }
                if (movesHorizontally && movesVertically)
                {
                    // On a diagonal each component is movement_speed * cos 45°, so diagonal speed
                    // equals straight speed; for example, speed 2 gives about (±1.41, ±1.41).
                    randomVelocity = new Vector3(directionX * movement_speed*Mathf.Cos(45*Mathf.Deg2Rad), directionY * movement_speed* Mathf.Sin(45 * Mathf.Deg2Rad), 0);
                }
                if (movesHorizontally || movesVertically)
                {
                    rb.velocity = randomVelocity;
                }

                yield return new WaitForSeconds(timeUntilChangeDirection);
            }
        }
    }
    public override void PlayAnimation()
    {
        startAnimation = true;
    }

    public override void StopAnimation()
    {
        startAnimation = false;
    }
    private void BuildSpeed()
    {
        // Lerp clamps its factor to [0, 1] and here uses the tracker value from before this
        // frame's step.
        currSpeed = Mathf.Lerp(0.0f, movement_speed, timeTrackerForSpeedChange);
        timeTrackerForSpeedChange += Time.deltaTime / numSecondsToStartAndStop;
    }
    private void LoseSpeed()
    {
        currSpeed = Mathf.Lerp(0.0f, movement_speed, timeTrackerForSpeedChange);
        timeTrackerForSpeedChange -= Time.deltaTime / numSecondsToStartAndStop;
    }
}
