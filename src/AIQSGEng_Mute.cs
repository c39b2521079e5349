/*
 * Stops the BGM while this object exists. On destroy, it switches back to the menu manager's
 * buffered previous BGM if ani_bgm is set.
 */
using UnityEngine;

public class AIQSGEng_Mute : MonoBehaviour {

    void Awake() {
        AIQSGEng.globalRoom.main.main.BeginChangeBgm(null);
    }

    void OnDestroy() {
        if (AIQSGEng.globalRoom.main.main.ani_bgm != null) {
            AIQSGEng.globalRoom.main.main.BeginChangeBgm(AIQSGEng.globalRoom.main.main.MenuMgr.buffer_prevBgm);
        }
    }
}
