/*
 * Destroys the assigned self object when Click is called.
 */
using UnityEngine;

public class DestroySelf : MonoBehaviour {
    public GameObject self;

    public void Click() {
        Destroy(self);
    }
}
