/*
 * Reverses the velocity of any enemy-tagged object with a Rigidbody that collides with this block.
 */
using UnityEngine;

public class EnemyBlock : MonoBehaviour
{
    private void OnCollisionEnter(Collision collision) {
        Rigidbody enemyRB = collision.gameObject.GetComponent<Rigidbody>();
        if (collision.gameObject.CompareTag("enemy") && enemyRB != null) {
            enemyRB.velocity = -enemyRB.velocity;
        }
    }
}
