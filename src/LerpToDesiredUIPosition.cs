/*
 * Slides this UI element toward anchored x 0, or x -272 while Space has it hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LerpToDesiredUIPosition : MonoBehaviour {

    public float ease_factor = 0.1f;

    private RectTransform rt;
    private bool hidden;

    // Use this for initialization
    void Start () {
        rt = GetComponent<RectTransform>();
	}
	
	// Update is called once per frame
	void Update () {
        ProcessControls();
        Vector2 desiredPos = Vector2.zero;
        if (hidden) {
            desiredPos = new Vector2(-272.0f, 0);
        }
        // Covers ease_factor of the gap each frame: with 0.1, a 100 unit gap shrinks by 10, then
        // 9, easing in.
        rt.anchoredPosition += (desiredPos - rt.anchoredPosition) * ease_factor;
    }

    private void ProcessControls() {
        if (Input.GetKeyDown(KeyCode.Space)) {
            hidden = !hidden;
        }
    }
}
