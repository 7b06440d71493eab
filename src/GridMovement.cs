/*
 * Each frame, snaps a Rigidbody-driven object onto a grid along the axis across its motion:
 * horizontal velocity rounds y, and otherwise vertical velocity rounds x.
 */
using UnityEngine;

public class GridMovement : MonoBehaviour
{

    public float gridSize = 0.5f;

    Transform t;
    Rigidbody rb;

    void Start()
    {
        t = GetComponent<Transform>();
        rb = GetComponent<Rigidbody>();

    }

    // Update is called once per frame
    void Update()
    {
        t = GetComponent<Transform>();
        if (rb.velocity.x != 0.0f)
        {
            t.position = new Vector2(t.position.x, t.position.y + alignToGrid(t.position.y, gridSize));
        }
        else if (rb.velocity.y != 0.0f)
        {
            t.position = new Vector2(t.position.x + alignToGrid(t.position.x, gridSize), t.position.y);
        }
    }

    float alignToGrid(float axis, float gridSize)
    {
        // The double modulo keeps the remainder in [0, gridSize) even for negative coordinates.
        // For example, -0.1 with 0.5 gives 0.4, which is past half, so the method returns +0.1 and
        // the coordinate snaps to 0.
        var closeToZero = ((axis % gridSize) + gridSize) % gridSize;

        float halfGrid = gridSize / 2;
        if (closeToZero > halfGrid)
        {
            return gridSize - closeToZero;
        }
        return -closeToZero;
    }

}
