/*
 * On start, stops the save manager's time counting and shows its time string in txt.
 */
using UnityEngine;
using UnityEngine.UI;

public class AIQSGEng_GetTime : MonoBehaviour {
    public Text txt;

    void Start() {
        AIQSGEng.globalRoom.main.main.SaveMgr.is_countTime = false;
        txt.text = AIQSGEng.globalRoom.main.main.SaveMgr.GetTimeStr();
    }
}
