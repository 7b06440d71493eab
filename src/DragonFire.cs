using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

// Class that defines the behavior of the fireballs that Dragons shoot
public class DragonFire : MonoBehaviour
{
    // Instance variables - fireColors is the array of colors that the fireball will animate with, and hasLeftSpawnBox determines if the fireball has left the spawn
    public Sprite[] fireColors;
    public bool hasLeftSpawnBox;
    private SpriteRenderer spriteRenderer;

    // Start is called before the first frame update
    void Start()
    {
        spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
        StartCoroutine(FireEffect());
    }

    // Function that animates the fire
    IEnumerator FireEffect() {
        while (true) {
            for (int i = 0; i < fireColors.Length; i++) {
                spriteRenderer.sprite = fireColors[i];
                yield return new WaitForSeconds(0.05f);
            }
            yield return null;
        }
    }

    // Destroy the fireball when it touches the player
    void OnTriggerStay(Collider collision) {
        if (collision.gameObject.CompareTag("Player")) {
            Destroy(gameObject);
        }
    }
}
