/*
 * Plays a one-shot sound. Set assigns the clip and whether it is a voice line. Start applies the
 * vocal or sound-effect volume from global save data and plays, and Update destroys the object
 * once playback stops. Set must run before Start, since Start reads main.
 */
using UnityEngine;

public class Se : MonoBehaviour {
    public AudioSource audioSource;
    public AIQSGEng main;
    public bool is_vocal;

    public void Set(AIQSGEng main, bool is_vocal, AudioClip audioClip) {
        this.main = main;
        this.is_vocal = is_vocal;
        audioSource.clip = audioClip;
    }

    void Start() {
        if (is_vocal) {
            audioSource.volume = main.MenuMgr.globalSaveData.vocalVol;
        } else {
            audioSource.volume = main.MenuMgr.globalSaveData.seVol;
        }
        audioSource.Play();
    }

    void Update() {
        if (!audioSource.isPlaying) {
            Destroy(gameObject);
        }
    }
}
