/*
 * Shows a typed message on a canvas text object when the player walks into this trigger, and hides
 * it on the next entry. The first contact of any collider finds and hides that text object; each
 * player entry then toggles it, starting or stopping Type.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TypeText : MonoBehaviour
{
    GameObject ui;
    public string text;
    public GameObject offSwitch;
    public AudioClip typeSound;

    public IEnumerator Type()
    {
        yield return new WaitForSeconds(2.5f);
        for(int i = 0; i < text.Length; i++) {
            ui.GetComponent<Text>().text += text[i];
            if (typeSound != null)
            {
                AudioSource.PlayClipAtPoint(typeSound, Camera.main.transform.position);
            }
            // Each character arrives 0.1 seconds after the last, following a 2.5 second pause.
            yield return new WaitForSeconds(.1f);
        }

    }

    void OnTriggerEnter(Collider other)
    {
        if (ui == null)
        {
            ui = GameObject.Find("/Canvas/OldManText");
            ui.SetActive(false);
        }
        //if running into old man, then type message
        if (other.gameObject.CompareTag("Player"))
        {
            if(ui.activeSelf == false)
            {
                ui.SetActive(true);
                StartCoroutine(Type());
            }
            else
            {
                // Stops typing still in progress so no more characters are appended after the text
                // is cleared.
                StopAllCoroutines();
                ui.GetComponent<Text>().text = "";
                ui.SetActive(false);
            }
            if (offSwitch != null)
            {
                offSwitch.GetComponent<BoxCollider>().enabled = true;
            }
        }
    }
}
