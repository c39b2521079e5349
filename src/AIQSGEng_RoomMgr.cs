/*
 * Switches the visible room, background music and sound effects, and gathers the game's event
 * handlers into one table. Start fills EventCommands in a fixed order, so an entry's position in
 * the array is what identifies its handler. RoomChange creates the next room as a child of this
 * object while the old room plays its hide animation. The new room's animation-end behaviours call
 * RoomDestroy, which removes the oldest child. roomId and bgmId start at -1, meaning no room and
 * no music yet.
 */
using UnityEngine;

public class AIQSGEng_RoomMgr : MonoBehaviour
{
    //main
    public AIQSGEng main;
    //初始房间
    [Tooltip("当所有管理器就绪时，所载入的第一个场景（切换效果：无）。")]
    public int initRoom;
    //所有房间
    [Tooltip("所用的房间。")]
    public GameObject[] rooms;
    [Tooltip("空房间")]
    public GameObject empty_room;
    //房间切换音效
    [Tooltip("切换房间音效。")]
    public AudioClip res_roomChange;

    //BGM相关
    [System.Serializable]
    public class BgmInfo
    {
        [Tooltip("BGM源。")]
        public AudioClip res;
        [Tooltip("BGM名称。")]
        public string name;
        [Tooltip("BGM作者。")]
        public string artist;
        [Tooltip("在鉴赏画面显示的图片。")]
        public Sprite res_img;
    }
    public BgmInfo[] bgmInfo;
    public GameObject prefab_bgmTip;

    //当前房间号
    [HideInInspector]
    public int roomId;
    //当前背景音乐
    [HideInInspector]
    public int bgmId;

    //事件指令执行器
    public delegate void EventCommand(object args);
    /// <summary>
    /// Handlers take a single object and cast it to their own argument type; the ones in this file
    /// throw InvalidCastException if given the wrong Args class.
    /// </summary>
    public EventCommand[] EventCommands;
    //触发器正在刷新回调
    public delegate void TriggerUpdateCallback();
    public event TriggerUpdateCallback OnTriggerUpdate;

    //当前房间所在脚本
    AIQSGEng_Room cRoom;

    #region 初始化

    private void Awake()
    {
        // -1 means nothing is loaded, so the first Bgm call with any real id counts as a change
        // and shows the tip.
        roomId = -1;
        bgmId = -1;
    }

    private void Start()
    {
        EventCommands =
            new EventCommand[] {
                RoomChange,
                main.SaveMgr.FlagSet,
                main.SaveMgr.FlagChange,
                main.MenuMgr.GlobalFlagSet,
                main.MenuMgr.GlobalFlagChange,
                main.SaveMgr.ItemAdd,
                main.SaveMgr.ItemDelete,
                main.SaveMgr.DocumentAdd,
                main.SaveMgr.DocumentDelete,
                main.SaveMgr.ImageAdd,
                main.SaveMgr.ImageDelete,
                main.SaveMgr.PartyAdd,
                main.SaveMgr.PartyDelete,
                main.SaveMgr.MissionStart,
                main.SaveMgr.MissionEnd,
                Bgm,
                Se,
                main.AVGMgr.AVGLoad,
                main.QuizMgr.QuizLoad,
                main.SaveMgr.SaveSlotsShow,
                main.MenuMgr.GalleryShow,
                main.MemoryClean,
                main.Exit,
                main.SaveMgr.FlagResetAll
            };
    }
    //房间初始化
    public void RoomInit()
    {
        RoomChange(new AIQSGEng_Event.Args_RoomChange { id = initRoom });
    }

    #endregion

    //刷新触发器
    public void TriggerUpdate()
    {
        if (OnTriggerUpdate != null)
        {
            OnTriggerUpdate();
        }
    }

    //载入房间
    public void RoomChange(object args)
    {
        AIQSGEng_Event.Args_RoomChange _args = (AIQSGEng_Event.Args_RoomChange)args;
        roomId = _args.id;
        // Entering initRoom stops the play-time counter, resets the saved time to zero and
        // refreshes its label; any other room restarts the counter.
        if (_args.id == initRoom)
        {
            main.SaveMgr.is_countTime = false;
            main.SaveMgr.saveData.time = new System.TimeSpan();
            main.SaveMgr.txt_time.text = main.SaveMgr.GetTimeStr();
            main.MenuMgr.ToolsChange(true);
        }
        else
        {
            main.SaveMgr.is_countTime = true;
            main.MenuMgr.ToolsChange(false);
        }
        //隐藏当前房间
        if (cRoom != null)
        {
            cRoom.triggerDisabled = true;
            // The hide animation reads its direction from x and y, e.g. Left sets x=-1, y=0 before
            // rollHide; None plays nothing.
            switch (_args.method)
            {
                case AIQSGEng_Event.Method.None:
                    break;
                case AIQSGEng_Event.Method.Fade:
                    cRoom.ani.SetFloat("x", 0);
                    cRoom.ani.SetFloat("y", 0);
                    cRoom.ani.Play("fadeHide");
                    break;
                case AIQSGEng_Event.Method.Left:
                    cRoom.ani.SetFloat("x", -1);
                    cRoom.ani.SetFloat("y", 0);
                    cRoom.ani.Play("rollHide");
                    break;
                case AIQSGEng_Event.Method.Right:
                    cRoom.ani.SetFloat("x", 1);
                    cRoom.ani.SetFloat("y", 0);
                    cRoom.ani.Play("rollHide");
                    break;
                case AIQSGEng_Event.Method.Up:
                    cRoom.ani.SetFloat("x", 0);
                    cRoom.ani.SetFloat("y", 1);
                    cRoom.ani.Play("rollHide");
                    break;
                case AIQSGEng_Event.Method.Down:
                    cRoom.ani.SetFloat("x", 0);
                    cRoom.ani.SetFloat("y", -1);
                    cRoom.ani.Play("rollHide");
                    break;
            }
        }
        //生成新房间
        if (roomId == -1)
        {
            cRoom = Instantiate(empty_room, transform).GetComponent<AIQSGEng_Room>();
        }
        else
        {
            cRoom = Instantiate(rooms[roomId], transform).GetComponent<AIQSGEng_Room>();
        }
        cRoom.main = this;
        // Each Ani_End on the new room's animator gets RoomDestroy, so the previous room is
        // removed when that animation finishes.
        Ani_End[] aniEnd = cRoom.ani.GetBehaviours<Ani_End>();
        for (int i = 0; i < aniEnd.Length; i++)
        {
            //注册给毁灭者
            aniEnd[i].OnAniEnd = RoomDestroy;
        }
        // The show animation is picked by a bool (none or fade) or by one direction axis. Unlike
        // the hide branch, the other axis is not reset here.
        switch (_args.method)
        {
            case AIQSGEng_Event.Method.None:
                cRoom.ani.SetBool("none", true);
                break;
            case AIQSGEng_Event.Method.Fade:
                cRoom.ani.SetBool("fade", true);
                break;
            case AIQSGEng_Event.Method.Left:
                cRoom.ani.SetFloat("x", -1);

                break;
            case AIQSGEng_Event.Method.Right:
                cRoom.ani.SetFloat("x", 1);
                break;
            case AIQSGEng_Event.Method.Up:
                cRoom.ani.SetFloat("y", 1);
                break;
            case AIQSGEng_Event.Method.Down:
                cRoom.ani.SetFloat("y", -1);
                break;
        }
        //非主界面播放音效
        if (_args.id != initRoom)
        {
            Instantiate(main.prefab_se, main.snds).GetComponent<Se>().Set(main, false, res_roomChange);
        }
    }
    public void RoomDestroy()
    {
        // Only acts when an old and a new room are both present. A parented Instantiate adds the
        // new room as the last child, so child 0 is the older room.
        if (transform.childCount > 1)
        {
            Destroy(transform.GetChild(0).gameObject);
        }
    }
    //BGM控制 -1 fadeout 非-1 fadein
    public void Bgm(object args)
    {
        AIQSGEng_Event.Args_Id _args = (AIQSGEng_Event.Args_Id)args;
        // -1 fades the music out and clears the remembered track; any other id must index bgmInfo.
        if (_args.id == -1)
        {
            main.BeginChangeBgm(null);
            main.MenuMgr.buffer_prevBgm = null;
        }
        else
        {
            main.BeginChangeBgm(bgmInfo[_args.id].res);
            main.MenuMgr.buffer_prevBgm = bgmInfo[_args.id].res;
            // The title tip appears only when the track changes, so replaying the current id does
            // not show it again.
            if (_args.id != bgmId)
            {
                Instantiate
                (
                    prefab_bgmTip,
                    main.AVGMgr.transform
                ).GetComponent<BgmTip>().Set
                (
                    bgmInfo[_args.id].res_img, bgmInfo[_args.id].name, bgmInfo[_args.id].artist
                );
            }
        }
        // Updated last, so the check above compares against the previous track.
        bgmId = _args.id;
    }
    //声音控制
    public void Se(object args)
    {
        // Spawns a sound-effect object under main.snds that plays the clip carried in the args.
        Instantiate(main.prefab_se, main.snds).GetComponent<Se>().Set
        (
            main,
            false,
            ((AIQSGEng_Event.ArgsEx_Res_Snd)args).res
        );
    }
}
