using UnityEngine;
using UnityEngine.SceneManagement; //Necessary for load scenes

public class ScreenResolution : MonoBehaviour {

    // Use this for initialization
    void Start () {
        Screen.SetResolution(1024, 960, false);
	}
	
	// Update is called once per frame
	void Update () {
        if (Input.GetKeyDown(KeyCode.Alpha4)) {
            SceneManager.LoadScene((SceneManager.GetActiveScene().buildIndex + 1) % SceneManager.sceneCountInBuildSettings);
        }
    }
}
