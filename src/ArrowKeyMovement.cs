using UnityEngine;

/* ArrowKeyMovement enables game object to move left, right, up, and down
 */

public class ArrowKeyMovement : MonoBehaviour {
    // Instance variables
    private Rigidbody rb;
    private HasHealth hh;
    public float movement_speed = 4.0f; 

    // Start is called before the first frame update
    void Start() {
        rb = GetComponent<Rigidbody>();
        hh = GetComponent<HasHealth>();
    }

    // Update is called once per frame
    void Update() {
        if (Player.player_control) {
            Vector2 input = GetInput();
            if (!hh.bounced || (input != Vector2.zero)) {
                rb.velocity = (input * movement_speed);
            }
        } else if (!hh.isKnocked()) {
            rb.velocity = Vector3.zero;
        }
    }

    // Get a normalized Vector2 from the user!
    private Vector2 GetInput() {
        float x = Input.GetAxisRaw("Horizontal");
        float y = Input.GetAxisRaw("Vertical");
        if (Mathf.Abs(x) > 0) {
            y = 0;
        }

        if (x > 0) {
                Player.direction = Player.Direction.East;
        } else if (x < 0) {
            Player.direction = Player.Direction.West;
        } else if (y > 0) {
            Player.direction = Player.Direction.North;
        } else if (y < 0) {
            Player.direction = Player.Direction.South;
        }
        return new Vector2(x, y);
    }
}
