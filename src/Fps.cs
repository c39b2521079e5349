/*
 * Shows the average frame rate over each window of at least updateFreq seconds, using unscaled
 * time so changes to timeScale do not skew it.
 */
using UnityEngine;
using UnityEngine.UI;

public class Fps : MonoBehaviour {
    public Text txt;
    public float updateFreq = 0.5f;

    private float cTime;
    private int cFrame;

    void Awake() {
        cTime = 0;
        cFrame = 0;
    }

    void Start() {
        txt.text = " FPS";
    }

    void Update() {
        cTime += Time.unscaledDeltaTime;
        cFrame++;
        if (cTime >= updateFreq) {
            // For example, 30 frames over 0.5 s shows 60.0 FPS; the counters then reset for the
            // next window.
            txt.text = (cFrame / cTime).ToString("0.0") + " FPS";
            cTime = 0;
            cFrame = 0;
        }
    }
}
