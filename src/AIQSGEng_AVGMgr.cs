/*
 * Plays one story segment, an AIQSGEng_AVGPart prefab, on top of two text animators: a default one
 * and a full-black one. AVGLoad instantiates the part, enables the animator that matches the
 * part's fullBlack flag and shows the click button. When either animator's animation ends, its
 * Ani_End callback calls AVGPartRun, which runs the part until it stops and copies its text buffer
 * into the matching Text. The handlers listed in AVGPartCommands change the background, the front
 * images, the sounds and the active animator. AVGUnload destroys the part and resets everything to
 * empty.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class AIQSGEng_AVGMgr : MonoBehaviour
{
    /// <summary>
    /// Every handler shares this signature and casts args to its own expected type, so passing the
    /// wrong type throws InvalidCastException.
    /// </summary>
    public delegate void AVGPartCommand(System.Object args);
    //component

    //component - install
    public AIQSGEng main;
    public GameObject handle_btn;
    public Animator ani_default;
    public Animator ani_fullBlack;
    public Text txt_default;
    public Text txt_fullBlack;
    public Image img_backGround;
    /// <summary>
    /// Needs at least three entries, because AVGUnload clears indices 0 to 2 and Front indexes the
    /// array by the part's id.
    /// </summary>
    public Image[] img_front;
    public GameObject prefab_dlg_user_yesNo;
    [Tooltip("按下跳过按钮时显示的文字。")]
    public string[] str_skip;

    //properties
    [HideInInspector]
    public AIQSGEng_AVGPart cPart;
    /// <summary>
    /// Filled in Start, so the list order fixes each handler's position, with Text at 0 and
    /// FullBlack at 7.
    /// </summary>
    public AVGPartCommand[] AVGPartCommands;
    /// <summary>
    /// Used as a stack: CustomGameObjectUnload destroys only the most recently loaded object.
    /// </summary>
    private List<GameObject> handle_customGameObject;

    //functions
    private void Awake()
    {
        handle_customGameObject = new List<GameObject>();
    }

    //event receiver
    public void AVGLoad(System.Object args)
    {
        AIQSGEng_Event.ArgsEx_GameObject cArgs = (AIQSGEng_Event.ArgsEx_GameObject)args;
        // The part is parented under this manager, and main is set so the part can call back into
        // it.
        cPart = Instantiate(cArgs.gameObject, transform).GetComponent<AIQSGEng_AVGPart>();
        cPart.main = this;
        if (cPart.fullBlack)
        { ani_fullBlack.SetBool("enable", true); }
        else
        { ani_default.SetBool("enable", true); }
        handle_btn.SetActive(true);
    }
    public void AVGUnload()
    {
        // With nothing loaded this does nothing, so a second unload is harmless.
        if (cPart == null) { return; }
        handle_btn.SetActive(false);
        if (cPart.fullBlack)
        {
            ani_fullBlack.SetBool("enable", false);
            ani_fullBlack.Play("idle");
        }
        else
        {
            ani_default.SetBool("enable", false);
            ani_default.Play("idle", 0);
            // The default animator is reset on two layers, so the next load starts both from idle.
            ani_default.Play("idle", 1);
        }
        Destroy(cPart.gameObject);
        img_backGround.color = new Color(1, 1, 1, 0);
        img_backGround.sprite = null;
        for (int j = 0; j < 3; j++)
        {
            img_front[j].color = new Color(1, 1, 1, 0);
            img_front[j].sprite = null;
        }
        for (int j = 0; j < handle_customGameObject.Count; j++) { Destroy(handle_customGameObject[j]); }
        // The objects are destroyed first, then the list is emptied so stale references are not
        // destroyed again.
        handle_customGameObject.RemoveRange(0, handle_customGameObject.Count);
    }

    public void Click()
    {
        if (cPart.fullBlack)
        {
            // A normalizedTime below 1 means the show animation is still playing. The first click
            // jumps it to its end, for example at time 0.4, and a later click advances the text.
            if (ani_fullBlack.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
            { ani_fullBlack.Play("show", 0, 1); }
            else
            { TxtNext(); }
        }
        else
        {
            if (ani_default.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
            { ani_default.Play("show", 0, 1); }
            else
            { TxtNext(); }
        }
    }

    public void ClickSkip()
    {
        // localeId indexes str_skip, so str_skip needs one entry for each locale.
        Instantiate(prefab_dlg_user_yesNo, transform).GetComponent<Dlg_User_YesNo>().Set(str_skip[main.MenuMgr.globalSaveData.localeId], AVGUnload, true, null);
    }

    public void AVGPartRun()
    {
        // If the matching animator is disabled, such as when an end callback fires after
        // AVGUnload, the part is not run.
        if (cPart.fullBlack)
        { if (!ani_fullBlack.GetBool("enable")) { return; } }
        else
        { if (!ani_default.GetBool("enable")) { return; } }
        cPart.RunUntilStop();
        if (cPart.fullBlack)
        { txt_fullBlack.text = cPart.resBuffer; }
        else
        { txt_default.text = cPart.resBuffer; }
    }

    public void Text(System.Object args)
    {
        AIQSGEng_AVGPart.Args_Text cArgs = (AIQSGEng_AVGPart.Args_Text)args;
        if (!cPart.fullBlack)
        {
            // Ids 0, 1 and 2 set Blend to 0, 0.5 and 1. Any other id leaves Blend unchanged but
            // still fires the arrow trigger.
            switch (cArgs.id)
            {
                case 0:
                    ani_default.SetFloat("Blend", 0);
                    break;
                case 1:
                    ani_default.SetFloat("Blend", 0.5f);
                    break;
                case 2:
                    ani_default.SetFloat("Blend", 1);
                    break;
            }
            ani_default.SetTrigger("arrow");
        }

        // A vocal clip buffered by the part is played through a new instance of the shared sound
        // prefab.
        if (cPart.res_vocalBuffer != null)
        { Instantiate(main.prefab_se, main.snds).GetComponent<Se>().Set(main,true, cPart.res_vocalBuffer); }
    }
    public void BackGround(System.Object args)
    {
        img_backGround.sprite = ((AIQSGEng_AVGPart.ArgsEx_Res_Img)args).res;
        // A null sprite is made fully transparent instead of showing a blank white image.
        if (img_backGround.sprite == null)
        { img_backGround.color = new Color(1, 1, 1, 0); }
        else
        { img_backGround.color = new Color(1, 1, 1, 1); }
    }
    public void Front(System.Object args)
    {
        AIQSGEng_AVGPart.ArgsEx_IdAndImg cArgs = (AIQSGEng_AVGPart.ArgsEx_IdAndImg)args;
        img_front[cArgs.id].sprite = cArgs.res;
        if (img_front[cArgs.id].sprite == null)
        { img_front[cArgs.id].color = new Color(1, 1, 1, 0); }
        else
        { img_front[cArgs.id].color = new Color(1, 1, 1, 1); }
    }
    public void CustomGameObjectLoad(System.Object args)
    { handle_customGameObject.Add(Instantiate(((AIQSGEng_AVGPart.ArgsEx_GameObject)args).gameObject, transform)); }
    public void CustomGameObjectUnload(System.Object args)
    {
        // Must follow at least one CustomGameObjectLoad, because with an empty list the index -1
        // throws.
        Destroy(handle_customGameObject[handle_customGameObject.Count - 1]);
        handle_customGameObject.RemoveAt(handle_customGameObject.Count - 1);
    }
    public void Bgm(System.Object args)
    {
        // Repackages the part's id as the event argument type that RoomMgr.Bgm expects.
        main.RoomMgr.Bgm(new AIQSGEng_Event.Args_Id { id = ((AIQSGEng_AVGPart.Args_Id)args).id });
    }
    public void Se(System.Object args)
    {
        Instantiate(main.prefab_se, main.snds).GetComponent<Se>().Set(main, false, ((AIQSGEng_AVGPart.ArgsEx_Res_Snd)args).res);
    }
    public void FullBlack(System.Object args)
    {
        // Toggles the mode, resets the animator being left to idle and enables the other one.
        cPart.fullBlack = !cPart.fullBlack;

        if (cPart.fullBlack)
        {
            ani_default.SetBool("enable", false);
            ani_default.Play("idle", 0);
            ani_default.Play("idle", 1);
            ani_fullBlack.SetBool("enable", true);
        }
        else
        {
            ani_fullBlack.SetBool("enable", false);
            ani_fullBlack.Play("idle");
            ani_default.SetBool("enable", true);
        }
    }

    void Start()
    {
        //command
        AVGPartCommands = new AVGPartCommand[]
        {
            Text,
            BackGround,
            Front,
            CustomGameObjectLoad,
            CustomGameObjectUnload,
            Bgm,
            Se,
            FullBlack,
        };

        //event
        ani_default.GetBehaviour<Ani_End>().OnAniEnd = AVGPartRun;
        // Both animators share one callback, so the end of either animation starts the next run of
        // the part.
        ani_fullBlack.GetBehaviour<Ani_End>().OnAniEnd = AVGPartRun;
    }

    private void TxtNext()
    {
        // The button is active only between AVGLoad and AVGUnload, so clicks outside a segment are
        // ignored.
        if (handle_btn.activeSelf)
        {
            if (cPart.fullBlack)
            { ani_fullBlack.SetTrigger("hide"); }
            else
            { ani_default.SetTrigger("hide"); }
        }
    }
}
