/*
 * Acts as the root component that holds references to the managers and the shared audio and scene
 * objects. A music change is split across an animator: BeginChangeBgm stores the new clip and
 * fires the "change" trigger. When that animation ends, the Ani_End callback calls ChangeBgm,
 * which swaps in and plays the stored clip. Start wires that callback, finds globalRoom and runs
 * RoomMgr.RoomInit.
 */
using UnityEngine;
using UnityEngine.UI;
public class AIQSGEng : MonoBehaviour
{
    public const int EngVersion = 1;
    public const int GlobalSaveVersion = 1;
    public const int SaveVersion = 1;
    /// <summary>
    /// Static and assigned in Start from the scene object named "globalRoom", so it stays null
    /// until some AIQSGEng has started.
    /// </summary>
    public static AIQSGEng_Room globalRoom;
    public AIQSGEng_RoomMgr RoomMgr;
    public AIQSGEng_AVGMgr AVGMgr;
    public AIQSGEng_MenuMgr MenuMgr;
    public AIQSGEng_SaveMgr SaveMgr;
    public AIQSGEng_QuizMgr QuizMgr;
    public Camera mainCamera;
    public AudioSource audio_bgm;
    public Animator ani_bgm;
    public Transform snds;
    public Transform space;
    public GameObject prefab_se;
    public string instanceName;

    private AudioClip buffer_bgm;

    public void BeginChangeBgm(AudioClip res)
    {
        // Asking for the clip that is already buffered returns early, so the current music is not
        // faded and restarted.
        if (buffer_bgm == res) { return; }
        buffer_bgm = res;
        ani_bgm.SetTrigger("change");
    }
    public void ChangeBgm()
    {
        audio_bgm.clip = buffer_bgm;
        audio_bgm.Play();
    }

    public void MemoryClean(System.Object args)
    {
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }
    public void Exit(System.Object args)
    {
        Application.Quit();
    }

    //functions
	// Use this for initialization
	void Start ()
    {
        ani_bgm.GetBehaviour<Ani_End>().OnAniEnd = ChangeBgm;


        //room initialize
        globalRoom = GameObject.Find("globalRoom").GetComponent<AIQSGEng_Room>();
        RoomMgr.RoomInit();

        Debug.Log("AIQSGEng 完成初始化。");
	}
}
