/*
 * Launches the shooting minigame. Play remembers the current room, switches to room -1, hides the
 * AIOS canvas, instantiates the minigame under QuizMgr and passes it this launcher and the stored
 * high score. The minigame reports back through RecordHighscore and Finish. Start loads the high
 * score from four bytes of globalFlags.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Quiz_CallAISTGEng : MonoBehaviour
{
    public Text txt_highscore;
    public GameObject prefab_AISTGEng;
    public CanvasGroup canvasGroup_AIOS;
    public int highscoreGlobalFlagId;
    public AIQSGEng_Event success_triggerEvent;

    GameObject handle_instance;

    uint highscore;
    int cRoomId;

    public void Play()
    {
        cRoomId = AIQSGEng.globalRoom.main.main.RoomMgr.roomId;
        // cRoomId must be saved before this change, because Finish uses it to return.
        AIQSGEng.globalRoom.main.main.RoomMgr.RoomChange(new AIQSGEng_Event.Args_RoomChange { id= -1, method= AIQSGEng_Event.Method.None });

        canvasGroup_AIOS.alpha = 0.0f;
        handle_instance = Instantiate(prefab_AISTGEng, AIQSGEng.globalRoom.main.main.QuizMgr.transform);
        var script = handle_instance.GetComponent<AISTGEng>();
        script.main = this;
        script.highScore = highscore;
        
        // Save flag 19 sets the difficulty. A value of 0 or less gives gravity and radius 0.3. A
        // value of 1 gives radius 0.3. A value of 2 gives radius 0.15 and 6 lives. A value of 3 or
        // more adds half-speed time as well.
        if(AIQSGEng.globalRoom.main.main.SaveMgr.saveData.flags[19] < 1)
        {
            script.is_gravity = true;
        }
        if (AIQSGEng.globalRoom.main.main.SaveMgr.saveData.flags[19] > 1)
        {
            script.playerHitPointRadius = 0.15f;
            script.initLife = 6;
        }
        else
        {
            script.playerHitPointRadius = 0.3f;
        }
        if(AIQSGEng.globalRoom.main.main.SaveMgr.saveData.flags[19] > 2)
        {
            // Time.timeScale is global and scales deltaTime for every component.
            Time.timeScale = 0.5f;
        }
    }

    /// <summary>
    /// Stores the score as 4 bytes from highscoreGlobalFlagId onward in globalFlags, the same
    /// layout that Start reads back, keeps it for the next Play and writes the global save.
    /// </summary>
    public void RecordHighscore(uint score)
    {
        // BitConverter uses the machine's byte order, the same order Start reads with.
        System.Array.Copy(BitConverter.GetBytes(score), 0, AIQSGEng.globalRoom.main.main.MenuMgr.globalSaveData.globalFlags, highscoreGlobalFlagId, 4);
        highscore = score;
        // For example, 1234567 formats as "001234567", then "001'234567", then "001'234'567".
        txt_highscore.text = highscore.ToString("000000000").Insert(3, "'").Insert(7, "'");
        AIQSGEng.globalRoom.main.main.MenuMgr.GlobalSave();
        
        // The success event runs on every call.
        success_triggerEvent.Run();
    }

    public void Finish()
    {
        AIQSGEng.globalRoom.main.main.RoomMgr.RoomChange(new AIQSGEng_Event.Args_RoomChange { id = cRoomId, method = AIQSGEng_Event.Method.None });
        canvasGroup_AIOS.alpha = 1.0f;
    }

    void Awake()
    {
        highscore = 0;
    }

    void Start()
    {
        // globalFlags needs at least four bytes from highscoreGlobalFlagId. This value replaces
        // the zero set in Awake.
        highscore = BitConverter.ToUInt32(AIQSGEng.globalRoom.main.main.MenuMgr.globalSaveData.globalFlags, highscoreGlobalFlagId);

        txt_highscore.text = highscore.ToString("000000000").Insert(3, "'").Insert(7, "'");
    }
}
