/*
 * On Awake, creates an instance of prefab under the global room's space transform, and destroys
 * that instance when this object is destroyed.
 */
using UnityEngine;

public class AIQSGEng_SpaceLink : MonoBehaviour {
    public GameObject prefab;
    [HideInInspector]
    public GameObject instance;

    void Awake() {
        instance = Instantiate(prefab, AIQSGEng.globalRoom.main.main.space);
    }

    void OnDestroy() {
        Destroy(instance);
    }
}
