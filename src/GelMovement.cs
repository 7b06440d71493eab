/*
 * Moves a gel enemy one grid cell at a time. Each run picks a weighted random direction among the
 * free neighbouring cells, then walks a random number of cells with a random pause between them,
 * turning before walls. The base weights favour forward relative to the current heading, and
 * blocked directions hand their share to the free ones in proportion to their weights. Touching
 * the player while moving ends the run, reverses the heading and slides the gel back to the last
 * cell it reached before it chooses again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GelMovement : EnemyMovement
{
    [Header("Randomness")]    
    public float probabilityToTravelForward = 0.75f;
    public float probabilityToTravelLeft = 0.12f;
    public float probabilityToTravelRight = 0.12f;
    public float probabilityToTravelBackwards = 0.01f;
    /// <summary>
    /// Working copies of the inspector weights. ChooseDirection resets them and redistributes them
    /// on every choice.
    /// </summary>
    private float travelForward = 0.75f;
    private float travelLeft = 0.12f;
    private float travelRight = 0.12f;
    private float travelBackwards = 0.01f;
    private Vector3 forwardVector;
    public int maxBlocks = 5;
    public int minBlocks = 1;
    public float minTimeDelay = 0.1f;
    public float maxTimeDelay = 1f;
    
    [Header("Animation")]
    private string animatorString = "GelMove";

    [Header("Miscellaneous")]
    private float delayTimeForMovement = 0.5f;
    private int blocksToMove = 3;
    private Vector3 currentLocation;
    private Vector3 nextLocation;
    private bool wasHit;
    private bool isMoving;
    private int blocksTravelled;

    private void OnEnable() {
        // Picks one of the four axis directions with equal chance as the first heading, and
        // records the start cell as the fallback position.
        float random_direction = GenRandomFloat();
        if (random_direction < 0.25f) {
            forwardVector = Vector3.up;
        } else if (random_direction < 0.5f) {
            forwardVector = Vector3.down;
        } else if (random_direction < 0.75f) {
            forwardVector = Vector3.left;
        } else {
            forwardVector = Vector3.right;
        }
        travelForward = probabilityToTravelForward;
        travelLeft = probabilityToTravelLeft;
        travelRight = probabilityToTravelRight;
        travelBackwards = probabilityToTravelBackwards;

        currentLocation = transform.position;
        // Start, which sets rb, begins the first run. A re-enable begins a new one, unless a slide
        // back is pending: Update begins it then.
        if (rb != null && !wasHit) {
            StartCoroutine(ChangeDirection());
        }
    }
    private void Update() {
        if (wasHit) {
            // After a hit the gel slides back to currentLocation, the last cell it fully reached,
            // then restarts ChangeDirection. blocksTravelled is not reset here, so the count
            // carries into the next run.
            this.gameObject.transform.position = Vector3.MoveTowards(transform.position, currentLocation, movement_speed * Time.deltaTime);
            if (transform.position == currentLocation) {
                wasHit = false;
                blocksTravelled++;
                StartCoroutine(ChangeDirection());
            }
        }
    }

    private void PlayerHasBeenHit() {
        // Stopping the coroutines ends the run before ResetMovement, so isMoving is cleared here:
        // a touch during the slide back does not count as another hit.
        StopAllCoroutines();
        isMoving = false;
        wasHit = true;
        forwardVector = -forwardVector;
    }

    public override IEnumerator ChangeDirection() {
        while (true) {
            float draw = GenRandomFloat();
            delayTimeForMovement = UnityEngine.Random.Range(minTimeDelay, maxTimeDelay);
            // Int Range excludes its upper bound, so the +1 makes maxBlocks reachable: 1 to 5
            // cells by default.
            blocksToMove = UnityEngine.Random.Range(minBlocks, maxBlocks + 1);
            Vector3 newDirection = ChooseDirection(draw);

            // A zero vector means every neighbour is blocked or the draw matched no weight, and
            // the loop retries on the next frame.
            if (newDirection != Vector3.zero) {
                forwardVector = newDirection;
                nextLocation = forwardVector + transform.position;
                isMoving = true;
                yield return StartCoroutine(DelayedMovement());
                ResetMovement();
            }
            yield return null;
        }
    }

    public override void PlayAnimation() {
        animator.SetBool(animatorString, true);
    }

    public override void StopAnimation() {
        animator.SetBool(animatorString, false);
    }

    private void OnCollisionStay(Collision collision) {
        if (collision.gameObject.CompareTag("Player") && isMoving) {
            PlayerHasBeenHit();
        }
    }

    private Vector3 ChooseDirection(float draw) {
        ResetProbabilities();
        List<Vector3> remainingDirections = new List<Vector3>();
        float sumOfProbabilities = 0f;

        for (int i = 0; i < 360; i+=90) { // We iterate four times, once for every side of the current block
            // Rotating by 0, 90, 180 and 270 degrees about Z gives forward, left, backward and
            // right of the heading. A box with half-extents of a quarter of the scale, centred one
            // unit away, tests whether that cell is occupied.
            Vector3 currentVector = Quaternion.AngleAxis(i, Vector3.forward) * forwardVector;
            if (!Physics.CheckBox(transform.position + currentVector, transform.localScale / 4)) {
                remainingDirections.Add(currentVector);
            } else {
                // The weights of blocked directions are pooled so they can be shared among the
                // free ones.
                sumOfProbabilities += WeightOfDirection(currentVector);
            }
        }

        if (remainingDirections.Count == 0) {
            return Vector3.zero;
        }

        List<float> probabilityOffsets = new List<float>();
        float probabilitySum = 0f;
        for (int i = 0; i < remainingDirections.Count; i++) {
            // Splits the blocked weight among the free directions in proportion to their own
            // weights, each step taking its share of what is still unassigned. Say forward (0.75)
            // is blocked and left 0.12, backward 0.01 and right 0.12 are free. The offsets are
            // 0.36, 0.03 and 0.36, giving 0.48, 0.04 and 0.48.
            float offset = (sumOfProbabilities + probabilitySum) * WeightOfDirection(remainingDirections[i]);
            float remainingWeight = 0f;

            for (int j = i; j < remainingDirections.Count; j++) {
                remainingWeight += WeightOfDirection(remainingDirections[j]);
            }
            
            offset /= remainingWeight;

            probabilityOffsets.Add(offset);
            probabilitySum -= probabilityOffsets[i];
        }
        
        // The adjusted weights are stored in the travel fields, which DetermineDirection reads
        // through WeightOfDirection, so this must run before the draw.
        SetNewProbabilities(probabilityOffsets, remainingDirections);
        return DetermineDirection(draw, remainingDirections);
    }

    private IEnumerator DelayedMovement() {
        while (blocksTravelled < blocksToMove) { // We move to our next location
            while (this.transform.position != nextLocation) {
                // MoveTowards returns the target itself once it is within one step, so the inner
                // loop ends exactly on the cell.
                this.gameObject.transform.position = Vector3.MoveTowards(this.transform.position, nextLocation, movement_speed * Time.deltaTime);
                yield return null;
            }

            blocksTravelled++;
            // The wall check runs before nextLocation is computed, so any new heading from
            // EvadeIncomingWall applies to the next cell.
            EvadeIncomingWall();
            currentLocation = this.transform.position;
            nextLocation = forwardVector + this.transform.position;

            yield return new WaitForSeconds(delayTimeForMovement);
        }
    }

    private void ResetMovement() {
        isMoving = false;
        blocksTravelled = 0;
    }

    private Vector3 DetermineDirection(float draw, List<Vector3> remainingDirections) {
        List<Tuple<float, Vector3>> sortedProbabilities = new List<Tuple<float, Vector3>> ();
        
        for (int i = 0; i < remainingDirections.Count; i++) {
            Tuple<float, Vector3> curTuple = new Tuple<float, Vector3>(WeightOfDirection(remainingDirections[i]), remainingDirections[i]);
            sortedProbabilities.Add(curTuple);
        }
        
        // Weights are sorted ascending and added up in that order against the random draw. With
        // 0.04, 0.48 and 0.48, a draw of 0.3 passes 0.04 and falls under 0.52, which picks the
        // second direction.
        sortedProbabilities.Sort((Tuple<float, Vector3>x, Tuple<float, Vector3>y) => x.Item1.CompareTo(y.Item1));

        float currentlyChecked = 0f;
        for (int i = 0; i < sortedProbabilities.Count; i++) {
            currentlyChecked += sortedProbabilities[i].Item1;
            if (draw < currentlyChecked) {
                return sortedProbabilities[i].Item2;
            }
        }
        // Reached only when the draw is at or above the total weight.
        return Vector3.zero;
    }

    private void ResetProbabilities() { // Resets probabilities to their normal amounts so we can modify it again more easily.
        travelForward = probabilityToTravelForward;
        travelBackwards = probabilityToTravelBackwards;
        travelLeft = probabilityToTravelLeft;
        travelRight = probabilityToTravelRight;
    }

    private void EvadeIncomingWall() {
        // If the next cell is occupied, a new direction is chosen. If none is free,
        // blocksTravelled is set to blocksToMove, so DelayedMovement ends the run.
        if (Physics.CheckBox(transform.position + forwardVector, transform.localScale / 4)) {
            Vector3 newDirection = ChooseDirection(GenRandomFloat());
            if (newDirection != Vector3.zero) {
                forwardVector = newDirection; 
            } else {
                blocksTravelled = blocksToMove;
            }
        }
    }

    private float WeightOfDirection(Vector3 candidate) {
        // Rotating forward by -90 degrees about Z gives its right-hand side, which maps to
        // travelRight, and any vector left over counts as the left side. Vector3 == compares
        // approximately, so small float error from the rotation still matches.
        Vector3 rightVec = Quaternion.AngleAxis(-90, Vector3.forward) * forwardVector;

        if (candidate == forwardVector) {
            return travelForward;
        } else if (candidate == rightVec){
            return travelRight;
        } else if (candidate == -forwardVector) {
            return travelBackwards;
        } else {
            return travelLeft;
        }
    }

    private void SetNewProbabilities(List<float> probabilityOffsets, List <Vector3> remainingDirections) {
        // Adds each offset to the weight of the matching relative direction, using the same
        // rotations as WeightOfDirection.
        for (int i = 0; i < remainingDirections.Count; i++) {
            if (remainingDirections[i] == forwardVector) {
                travelForward += probabilityOffsets[i];
            } else if (remainingDirections[i] == Quaternion.AngleAxis(-90, Vector3.forward) * forwardVector) {
                travelRight += probabilityOffsets[i];
            } else if (remainingDirections[i] == Quaternion.AngleAxis(90, Vector3.forward) * forwardVector) {
                travelLeft += probabilityOffsets[i];
            } else {
                travelBackwards += probabilityOffsets[i];
            }
        }
    }
}
