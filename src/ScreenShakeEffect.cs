using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScreenShakeEffect : MonoBehaviour {

    public static ScreenShakeEffect instance;

    void Start () {
        //Search for existing instance.
        if (instance != null && instance != this) {
            Destroy(this);
            return;
        }

        instance = this;
    }

    //Starts the screen shake.
    public static void Shake(float duration, float radius) {
        
        instance.StartCoroutine(instance.ShakeEffect(duration, radius));
    }

    //Shakes the screen effect.
    public IEnumerator ShakeEffect(float duration, float radius) {
        for (float t = 0; t < duration; t += Time.deltaTime) {

            //Destination is a point on a sphere of radius size away from the object we're applying this to.
            transform.localPosition = Random.onUnitSphere * radius;

            yield return null;
        }

        transform.localPosition = Vector3.zero;
    }

}
