using UnityEngine;

public class InputToAnimator : MonoBehaviour {

    private Animator animator;

	// Use this for initialization
	void Start () {
        animator = GetComponent<Animator>();
	}

    // Update is called once per frame
    void Update() {
        if (Player.player_control) {
            //Send horizontal & vertical input to the movement animator
            animator.SetFloat("horizontal_input", Input.GetAxisRaw("Horizontal"));
            animator.SetFloat("vertical_input", Input.GetAxisRaw("Vertical"));
            //Disable Y axis on direction movement animations when the player moves horizontally
            if (Mathf.Abs(Input.GetAxisRaw("Horizontal")) > 0) {
                animator.SetFloat("vertical_input", 0);
            }

            //Face left or right
            if(!animator.GetBool("facingLeft") && Input.GetAxisRaw("Horizontal") < 0) {
                animator.SetBool("facingLeft", true);
                transform.Rotate(new Vector3(0, 180, 0));
            } else if(animator.GetBool("facingLeft") && Input.GetAxisRaw("Horizontal") > 0) {
                animator.SetBool("facingLeft", false);
                transform.Rotate(new Vector3(0, 180, 0));
            }            

            //Ensures that no animation is played if no directional input is pressed
            if (Input.GetAxisRaw("Horizontal") == 0 && Input.GetAxisRaw("Vertical") == 0) {
                animator.speed = 0;
            } else {
                animator.speed = 1;
            }
        } else { //Disable movement animations when the player cannot move
            if (!Player.attacking && !Player.dead) {
                animator.speed = 0;
                animator.SetFloat("horizontal_input", 0);
                animator.SetFloat("vertical_input", 0);
            }
        }
    }
}
