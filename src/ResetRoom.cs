/*
 * Entering this trigger calls Reset on every IsPushable and IsSwitch found on the listed objects.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResetRoom : MonoBehaviour
{
    public List<GameObject> list;

    private void OnTriggerEnter(Collider other) {
        for (int i = 0; i < list.Count; i++) {
            if (list[i].GetComponent<IsPushable>() != null) {
                list[i].GetComponent<IsPushable>().Reset();
            }
            if (list[i].GetComponent<IsSwitch>() != null) {
                list[i].GetComponent<IsSwitch>().Reset();
            }
        }
    }
}
