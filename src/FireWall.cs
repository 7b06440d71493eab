/*
 * Destroys any object on the Fireball layer that enters this object's trigger.
 */
using UnityEngine;

public class FireWall : MonoBehaviour
{
    private void OnTriggerEnter(Collider collision)
    {
        if (collision.gameObject.layer == LayerMask.NameToLayer("Fireball"))
        {
            Destroy(collision.gameObject);
        }
    }   
}
