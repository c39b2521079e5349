/*
 * Links a room to its room manager and animator, and carries the flag that AIQSGEng_Trigger checks
 * first.
 */
using UnityEngine;

public class AIQSGEng_Room : MonoBehaviour {
    public AIQSGEng_RoomMgr main;
    public Animator ani;
    public bool triggerDisabled;
}
