/*
 * Drives a physics ball from the horizontal and vertical input axes, and passes each collision it
 * enters to every delegate in collision_callbacks, in list order.
 */
using System.Collections.Generic;
using UnityEngine;

public class EECS494FunBallController : MonoBehaviour
{
    public delegate void VoidFunctionCollisionParam(Collision coll);
    public List<VoidFunctionCollisionParam> collision_callbacks = new List<VoidFunctionCollisionParam>();
    Rigidbody rb;
    public float acceleration = 1f;

    void Awake()
    {
        rb = GetComponent<Rigidbody>();
    }

    void Start()
    {
        GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionZ;
    }

    // Update is called once per frame
    void Update()
    {
        // Input adds to the velocity, scaled by deltaTime. Holding an axis at 1 with acceleration
        // 1 adds one unit per second.
        rb.velocity += new Vector3(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical")) * this.acceleration * Time.deltaTime;
    }

    void OnCollisionEnter(Collision collision)
    {
        foreach (VoidFunctionCollisionParam cb in collision_callbacks)
        {
            cb(collision);
        }
    }
}
