/*
 * Moves a dragon enemy left or right at random intervals, steps through sprite frames, and now and
 * then breathes a volley of fireballs aimed at the player. PlayAnimationDefault loops the idle
 * frames. Once currentTime, advanced by Update, reaches timeUntilAttack, it plays the attack
 * frames, spawns fireballs as children, fans them out vertically and then gives them velocities. A
 * fireball that has left the dragon's trigger and enters it again damages the dragon. An optional
 * red-channel flash shows invincibility until StopFlashCoroutine ends it.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class DragonMovement : EnemyMovement
{
    [Header("Randomness")]
    public float maxTimeForDirection = 3f;
    public float minTimeForDirection = 1f;
    public int maxTimeUntilAttack = 4;
    public int minTimeUntilAttack = 2;

    [Header("Attack Mecahnics")]
    public float animationOffset = 0.25f;
    public int amountOfFireBalls = 3;
    public float fireballSpeed = 6f;
    public float timeForFireballsToLaunch = 0.2f;
    public float angleDecrement = 15f;
    public DragonFire dragonFire;
    public GameObject fireballSpawnPosition;

    [Header("Miscellaneous")]
    private float timeToChangeDirection = 2.5f;
    private int timeUntilAttack = 4;
    private bool playAnimation = true;
    private float currentTime;
    private SpriteRenderer spriteRenderer;

    [Header("Invincible Look")]
    public float flashDurationForInvinicibleLook = 1.5f;
    private Coroutine flashCoroutine;
    public bool puzzleDragon;

    [Header("Sprites")]
    public Sprite[] defaultSprites;
    public Sprite[] attackSprites;

    private Rigidbody rigb;
    public bool isInvincibleLooking;

    bool hasTurnedOff;

    private void Awake() {
        rigb = this.gameObject.GetComponent<Rigidbody>();
        // Int Range excludes its upper bound, hence the +1. With 2 and 4, the first attack waits
        // 2, 3 or 4 seconds.
        timeUntilAttack = UnityEngine.Random.Range(minTimeUntilAttack, maxTimeUntilAttack + 1);
        spriteRenderer = this.gameObject.GetComponent<SpriteRenderer>();

        if (isInvincibleLooking) {
            flashCoroutine = StartCoroutine(InvincibleFlash());
        }
    }

    private void OnEnable() {
        // On the first enable Awake has started the flash and Start, which sets rb, starts the rest.
        if (rb == null) {
            return;
        }
        StartCoroutine(ChangeDirection());
        // hasTurnedOff stops the flash from restarting on re-enable after StopFlashCoroutine has
        // ended it.
        if (isInvincibleLooking && !hasTurnedOff) {
            flashCoroutine = StartCoroutine(InvincibleFlash());
        }
        PlayAnimation();
    }

    private void Update() {
        currentTime += Time.deltaTime;
    }

    private IEnumerator InvincibleFlash() {
        while (true) {
            float initial_time = Time.time;
            // Each half of the cycle lasts half of flashDurationForInvinicibleLook. With 1.5, red
            // falls from 1 to 0 over 0.75 seconds and rises back over the next 0.75, while green
            // and blue keep their current values.
            float progress = (Time.time - initial_time) / (flashDurationForInvinicibleLook / 2);
            float spriteColour = 0f;
            while (progress < 1) {
                progress = (Time.time - initial_time) / (flashDurationForInvinicibleLook / 2);
                spriteColour = Mathf.Lerp(1, 0, progress);
                spriteRenderer.material.color = new Color(spriteColour, spriteRenderer.material.color.g, spriteRenderer.material.color.b);
                yield return null;
            }

            initial_time = Time.time;
            progress = (Time.time - initial_time) / (flashDurationForInvinicibleLook / 2);

            while (progress < 1) {
                progress = (Time.time - initial_time) / (flashDurationForInvinicibleLook / 2);
                spriteColour = Mathf.Lerp(0, 1, progress);
                spriteRenderer.material.color = new Color(spriteColour, spriteRenderer.material.color.g, spriteRenderer.material.color.b);
                yield return null;
            }
            yield return null;
        }
    }

    public override IEnumerator ChangeDirection() {
        while (true) {
            // Movement is horizontal only. Each interval picks a random duration between the min
            // and the max, and a random sign for movement_speed.
            timeToChangeDirection = UnityEngine.Random.Range(minTimeForDirection, maxTimeForDirection);
            rigb.velocity = new Vector3(Mathf.Pow(-1f, Convert.ToInt32(GenRandomBool())) * movement_speed, 0, 0);
            
            yield return new WaitForSeconds(timeToChangeDirection);
        }
    }

    private void OnCollisionEnter(Collision other) {
        int wallLayer = LayerMask.NameToLayer("Blocks");
        // Hitting something on the Blocks layer reverses the current velocity, so the dragon
        // bounces back along its path.
        if (other.gameObject.layer == wallLayer) {
            rb.velocity = -rb.velocity;
            timeToChangeDirection += 0.5f;
        }
    }

    private void OnTriggerEnter(Collider collider) {
        int fireballLayer = LayerMask.NameToLayer("Fireball");
        if (collider.gameObject.layer == fireballLayer) {
            foreach (Transform individualChild in gameObject.transform) {
                // Only fireballs parented to this dragon that have already left its trigger count.
                // A new fireball spawns inside the dragon and is marked only by OnTriggerExit, so
                // it cannot hurt the dragon on the way out.
                if ((collider.gameObject == individualChild.gameObject) && (individualChild.gameObject.GetComponent<DragonFire>().hasLeftSpawnBox)) {
                    HasHealth parentHH = gameObject.GetComponent<HasHealth>();
                    parentHH.Knockback(gameObject.GetComponent<Collider>());
                    // The hit knocks the dragon back and runs AlterHealth with 0.5 as a coroutine
                    // on this component.
                    StartCoroutine(parentHH.AlterHealth(0.5f));
                }
            }
        }
    }

    private void OnTriggerExit(Collider collider) {
        int fireballLayer = LayerMask.NameToLayer("Fireball");
        if (collider.gameObject.layer == fireballLayer) {
            foreach (Transform individualChild in gameObject.transform) {
                if (collider.gameObject == individualChild.gameObject) {
                    individualChild.gameObject.GetComponent<DragonFire>().hasLeftSpawnBox = true;
                }
            }
        }
    }

    public override void PlayAnimation() {
        StartCoroutine(PlayAnimationDefault());
    }

    public override void StopAnimation() {
        // Stops every coroutine on this component, not only the sprite loop, so direction changes,
        // the flash and any fireball spread also halt.
        StopAllCoroutines();
    }

    private IEnumerator PlayAnimationDefault() {
        while (true) {
            for (int i = 0; i < defaultSprites.Length; i++) {
                spriteRenderer.sprite = defaultSprites[i];
                yield return new WaitForSeconds(animationOffset);
            }

            // The attack check runs only after a full pass over the default frames, so an attack
            // can begin up to one cycle late. The default loop waits until the attack coroutine
            // finishes.
            if (currentTime >= timeUntilAttack) {
                yield return StartCoroutine(PlayAnimationAttack());
            }
        }
    }

    private IEnumerator PlayAnimationAttack() {
        for (int i = 0; i < attackSprites.Length; i++) {
            spriteRenderer.sprite = attackSprites[i];
            yield return new WaitForSeconds(animationOffset);
        }

        LaunchFireBalls();

        // currentTime resets only after launch, so the time spent on attack frames does not count
        // toward the next attack.
        currentTime = 0;
        timeUntilAttack = UnityEngine.Random.Range(minTimeUntilAttack, maxTimeUntilAttack + 1);
    }

    private void LaunchFireBalls() {
        List<DragonFire> currentFireballs = new List<DragonFire>();
        for (int i = 0; i < amountOfFireBalls; i++) {
            // Every fireball spawns at the same point, parented to the dragon. That parenting is
            // how the trigger handlers recognise them as this dragon's own.
            DragonFire dragonFireCreated = Instantiate(dragonFire, fireballSpawnPosition.transform.position, Quaternion.identity, this.gameObject.transform);
            currentFireballs.Add(dragonFireCreated);
        }

        StartCoroutine(AnimateFireballs(currentFireballs));
    }

    private IEnumerator AnimateFireballs(List<DragonFire> fireballs) {
        float timePassed = 0f;
        while (timePassed <= timeForFireballsToLaunch) {
            bool isGoingUpwards = false;
            
            // Index 0 stays at the spawn point. The other non-null fireballs take turns moving up
            // and down by 0.0175 units per frame, the first one upward, so a three-ball volley
            // spreads vertically for timeForFireballsToLaunch seconds.
            for (int i = 1; i < amountOfFireBalls; i++) {
                if (fireballs[i] != null) {
                    fireballs[i].gameObject.transform.position += new Vector3(0, 0.0175f, 0) * Mathf.Pow(-1, Convert.ToInt32(isGoingUpwards));
                    isGoingUpwards = !isGoingUpwards;
                }
            }

            timePassed += Time.deltaTime;
            yield return null;
        }
        GiveFireBallsVelocity(fireballs);
    }

    private void GiveFireBallsVelocity(List<DragonFire> fireballs) {
        // direction is the signed angle in degrees. Adding PI turns it into the launch angle from
        // the dragon toward the player. The side fireballs fly secondAngle to either side. With
        // angleDecrement 15 and direction 40, the offset is 5 degrees, so secondAngle is 15 - 5 =
        // 10 degrees.
        float direction = CalculateAngle();
        float angle = DetermineAngleOffset(direction) * Mathf.Deg2Rad;
        float secondAngle = (Mathf.PI / 12) - angle;
        float radians = Mathf.PI + (direction * Mathf.Deg2Rad);

        // A puzzle dragon launches only fireball 0, straight down at 3PI/2 radians, and gives the
        // other spawned fireballs no velocity.
        if (puzzleDragon) {
            radians = ((3 * Mathf.PI) / 2);
            fireballs[0].gameObject.GetComponent<Rigidbody>().velocity = GetVectorWithDesiredAngleAndMagnitude(fireballSpeed, radians);
            return;
        }
        
        // Entries 0 to 2 are indexed directly, so the list must hold at least three fireballs. The
        // null checks skip fireballs already destroyed.
        if (fireballs[0] != null) {
            fireballs[0].gameObject.GetComponent<Rigidbody>().velocity = GetVectorWithDesiredAngleAndMagnitude(fireballSpeed, radians);
        }

        if (fireballs[1] != null) {
            fireballs[1].gameObject.GetComponent<Rigidbody>().velocity = GetVectorWithDesiredAngleAndMagnitude(fireballSpeed, radians - secondAngle);
        }
            
        if (fireballs[2] != null) {
            fireballs[2].gameObject.GetComponent<Rigidbody>().velocity = GetVectorWithDesiredAngleAndMagnitude(fireballSpeed, radians + secondAngle);
        }
    }

    private Vector3 GetVectorWithDesiredAngleAndMagnitude(float magnitude, float angle) {
        return new Vector3(magnitude * Mathf.Cos(angle), magnitude * Mathf.Sin(angle), 0);
    }

    private float CalculateAngle() {
        bool isNegative = false;
        Vector3 differenceVector = fireballSpawnPosition.transform.position - Player.location;

        if (Player.location.y > fireballSpawnPosition.transform.position.y) {
            isNegative = true;
        }
        
        // Vector3.Angle is unsigned (0 to 180), so the sign is set by hand: negative when the
        // player is above the spawn point. The difference vector points from the player to the
        // dragon. For a player straight to the left the angle is 0, which gives a launch angle of
        // PI, leftward.
        return Mathf.Pow(-1f, Convert.ToInt32(isNegative)) * Vector3.Angle(Vector2.right, differenceVector);
    }

    private float DetermineAngleOffset(float direction) {
        // Rounds direction down to a multiple of angleDecrement, then scales by angleDecrement
        // squared over 90. With 15, each 15 degrees of direction adds 2.5 degrees of offset.
        return Mathf.Floor(direction / angleDecrement) * (angleDecrement / (90 / angleDecrement));
    }

    public void StopFlashCoroutine() {
        // Also restores a white tint, clears HasHealth.isInvincible and sets hasTurnedOff, so
        // OnEnable does not restart the flash.
        StopCoroutine(flashCoroutine);
        spriteRenderer.material.color = new Color(1f, 1f, 1f);
        GetComponent<HasHealth>().isInvincible = false;
        hasTurnedOff = true;
    }
}
