using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// A weapon that causes objects to move away from it.
public class Bouncy : MonoBehaviour {
    private Animator anim;
    public float speed = 20.0f;
    private Vector3 ray;
    public AudioClip slime_sound;

    // Start is called before the first frame update
    void Start() {
        anim = GetComponent<Animator>();
        ray = transform.localRotation * Vector3.up;
    }

    // Function that occurs whenever the bumper collides with another object
    void OnCollisionEnter(Collision collision) {
        var body = collision.gameObject.GetComponent<Rigidbody>();
        var character = collision.gameObject.GetComponent<HasHealth>();
        if (body != null && character != null && collision.gameObject.tag != "wall") {
            StartCoroutine(Animate());
            collision.gameObject.transform.position = transform.position + ray;
            body.velocity = Vector3.zero;
            if (character.bounceCoroutine.Item1 != null && character.bounceCoroutine.Item2 != null) {
                character.bounceCoroutine.Item2.StopCoroutine(character.bounceCoroutine.Item1);
            }
            character.bounceCoroutine.Item1 = PushOverTime(0.2f, body);
            character.bounceCoroutine.Item2 = this;
            if (collision.gameObject.GetComponent<EnemyMovement>() != null) {
                collision.gameObject.GetComponent<EnemyMovement>().enabled = false;
                character.bounceCoroutine.Item1 = PushOverTime(0.2f, body, true);
            }
            character.bounced = true;
            StartCoroutine(StopInfiniteBounce(character, body));
            StartCoroutine(character.bounceCoroutine.Item1);
        }
    }

    void OnTriggerEnter(Collider other) {
        var weapon = other.GetComponent<Weapon>();
        if (weapon != null && !other.CompareTag("sword")) {
            StartCoroutine(Animate());
            weapon.StopAllCoroutines();
            Vector3 eulerAngles = new Vector3(transform.eulerAngles.x, weapon.transform.eulerAngles.y, transform.eulerAngles.z);
            weapon.transform.rotation = Quaternion.Euler(eulerAngles);
            Destroy(weapon.gameObject, 1.5f);
            weapon.StartCoroutine(CoroutineUtilities.MoveObjectOverTime(weapon.gameObject, transform.position + ray, weapon.transform.position + (ray * speed), 0.75f));
        }
    }

    // Function to handle the animation of the bumper
    private IEnumerator Animate() {
        IEnumerable<GameObject> objects = Resources.FindObjectsOfTypeAll<GameObject>().Where(obj => obj.name == "One shot audio");
        if (slime_sound != null && Vector3.Distance(transform.position, Camera.main.transform.position) < 14 && objects.Count() <= 5) {
            AudioSource.PlayClipAtPoint(slime_sound, Camera.main.transform.position);
        }
        anim.SetBool("Hit", true);
        yield return new WaitForSeconds(0.75f);
        anim.SetBool("Hit", false);
    }

    // Function to move a gameobject (usually player) when it first collides and gradually decrease motion over the time period (how long it stays in invincibility for)
    private IEnumerator PushOverTime(float duration, Rigidbody rb, bool isEnemy = false) {
        float initial_time = Time.time;
        float progress = (Time.time - initial_time) / duration;
        while (progress < 1.0f) {
            // This deals with the rare cases in which objects are destroyed while still in motion
            if (rb == null) {
                yield break;
            }
            progress = (Time.time - initial_time) / duration;
            Vector3 force;
            if (isEnemy) {
                force = Vector3.Lerp((ray * speed) / 10, Vector3.zero, progress);
            } else {
                force = Vector3.Lerp(ray * speed, Vector3.zero, progress);
            }
            rb.AddForce(force, ForceMode.Impulse);
            yield return null;
        }
        if (rb != null && rb.gameObject.GetComponent<EnemyMovement>() != null) {
            rb.gameObject.GetComponent<EnemyMovement>().enabled = true;
        }
        if (rb != null) {
            rb.GetComponent<HasHealth>().bounced = false;
        }
    }

    // Function to stop infinite bouncing
    //  given there might be cases in which hit GameObjects don't collide with the bumper
    //  properly, i.e. a GameObject rebounds)
    private IEnumerator StopInfiniteBounce(HasHealth hh, Rigidbody rb)
    {
        if (rb == null) {
            yield break;
        }
        yield return new WaitForSeconds(3.0f);
        if (rb != null) {
            rb.velocity = Vector3.zero;
        }
        if (hh.bounceCoroutine.Item1 != null && hh.bounceCoroutine.Item2 != null) {
            hh.bounceCoroutine.Item2.StopCoroutine(hh.bounceCoroutine.Item1);
        }
        if (rb != null && rb.gameObject.GetComponent<EnemyMovement>() != null) {
            rb.gameObject.GetComponent<EnemyMovement>().enabled = true;
        }
        if (rb != null) {
            rb.GetComponent<HasHealth>().bounced = false;
        }
    }
}
