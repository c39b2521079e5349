/*
 * Hides handle each time this object is enabled and shows it again when the Ani_End behaviour on
 * ani reports the animation end through OnAniEnd.
 */
using UnityEngine;

public class AIQSGEng_Trigger_On_AniEnd : MonoBehaviour {
    [Tooltip("所监控的动画。")]
    public Animator ani;
    [Tooltip("所启动的对象。")]
    public GameObject handle;

    public void AniEnd() {
        handle.SetActive(true);
    }

    void OnEnable() {
        handle.SetActive(false);
        ani.GetBehaviour<Ani_End>().OnAniEnd = AniEnd;
    }
}
