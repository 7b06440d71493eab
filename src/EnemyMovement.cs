/*
 * Base for enemy movers. Start caches the Rigidbody and Animator, starts the subclass animation
 * and launches ChangeDirection. Disabling zeroes velocity and stops all coroutines, and enabling
 * restarts ChangeDirection. On the first enable this runs before Start, so overrides must cope
 * with rb being unset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class EnemyMovement : MonoBehaviour
{
    public float movement_speed = 3f;
    public float timeUntilChangeDirection = 1f;
    public Player.Direction direction = Player.Direction.South;
    protected Rigidbody rb;
    protected Animator animator;
    private void Start()
    {
        rb = this.gameObject.GetComponent<Rigidbody>();
        animator = this.gameObject.GetComponent<Animator>();
        PlayAnimation();
        StartCoroutine(ChangeDirection());
    }

    public abstract IEnumerator ChangeDirection();

    public bool GenRandomBool() {
        // Random.value lies between 0 and 1, so this is true about half the time.
        return Random.value > 0.5f;
    }

    public float GenRandomFloat() {
        return Random.value;
    }

    public abstract void PlayAnimation();
    public abstract void StopAnimation();

    public void OnDisable() {   
        if (rb != null) {
            rb.velocity = Vector3.zero;
        }
        StopAllCoroutines();
    }
    public void OnEnable() {
        StartCoroutine(ChangeDirection());
    }
}
