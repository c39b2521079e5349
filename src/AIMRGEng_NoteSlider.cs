using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 【游戏】の音节-下落条。
/// </summary>
public class AIMRGEng_NoteSlider : MonoBehaviour
{
    /// <summary>
    /// 此游戏的全局文件。
    /// </summary>
    public AIMRGEng main;  //此游戏的全局文件
    /// <summary>
    /// 音符组变换。
    /// </summary>
    public Transform notes;  //音符组变换
    /// <summary>
    /// 高亮。
    /// </summary>
    public Image highLight;  //高亮
    /// <summary>
    /// 与此下落条绑定的按键。
    /// </summary>
    public string downKey;   //与此下落条绑定的按键
    /// <summary>
    /// 高亮淡入速度。
    /// </summary>
    public float highLightSpeed; //高亮淡入速度
    /// <summary>
    /// 指针按下。
    /// </summary>
    public bool is_pointerDown;  //指针按下
    /// <summary>
    /// 调试功能-添加音符。
    /// </summary>
    public bool addNote;         //调试功能-添加音符
    /// <summary>
    /// 调试功能-添加长音符。
    /// </summary>
    public float addLongNote;    //调试功能-添加长音符

    /// <summary>
    /// 活动中的音符们。
    /// </summary>
    private List<RectTransform> activeNotes;  //活动中的音符们
    /// <summary>
    /// 此下落条的高亮颜色。
    /// </summary>
    private Color highLightColor;               //此下落条的高亮颜色
    /// <summary>
    /// 此下落条绑定的按键是否按下？
    /// </summary>
    private bool is_keyDown;                    //此下落条绑定的按键是否按下？
    /// <summary>
    /// 此下落条是否已开始处理长音符。
    /// </summary>
    private bool is_longNote;                   //此下落条是否已开始处理长音符
    /// <summary>
    /// 上一次的增加音符状态。
    /// </summary>
    private bool prev_addNote;                  //上一次的增加音符状态
    /// <summary>
    /// 上一次的增加长音符状态。
    /// </summary>
    private float prev_addLongNote;             //上一次的增加长音符状态

    /// <summary>
    /// 添加音符。
    /// </summary>
    public void AddNote()
    {
        activeNotes.Add(
            Instantiate(main.prefab_note, notes).GetComponent<RectTransform>()
            );
    }
    /// <summary>
    /// 添加长音符。
    /// </summary>
    public void AddLongNote(float length)
    {
        RectTransform _obj = Instantiate(main.prefab_longNote, notes).GetComponent<RectTransform>();
        _obj.sizeDelta =
            _obj.sizeDelta + new Vector2(0, length);
        activeNotes.Add(_obj);
    }

    /// <summary>
    /// 当指针落下时。
    /// </summary>
    public void PointerDown()
    {
        // Only the oldest note in the list is judged. A tap with no notes does nothing.
        if (activeNotes.Count == 0) { return; }
        // This is the distance from the judge line shifted by judgeDelay. For example, y -20 with
        // judgeDelay 20 gives 0, which is Perfect.
        float _abs = Mathf.Abs(activeNotes[0].anchoredPosition.y + main.judgeDelay);
        // A tap farther than badRange is ignored and costs nothing.
        if (_abs < main.badRange)
        {
            if (_abs < main.goodRange)
            {
                // Notes taller than 200 count as long. They stay in the list and are judged again
                // on release.
                if (activeNotes[0].sizeDelta.y > 200) { is_longNote = true; }
                if (_abs < main.perfectRange)
                {
                    if (!is_longNote) { Destroy(activeNotes[0].gameObject); activeNotes.RemoveAt(0); }
                    main.NoteHit(AIMRGEng.Type_NoteJudge.Perfect);
                }
                else
                {
                    if (!is_longNote) { Destroy(activeNotes[0].gameObject); activeNotes.RemoveAt(0); }
                    main.NoteHit(AIMRGEng.Type_NoteJudge.Good);
                }
            }
            else
            {
                // Bad consumes the note, long or not.
                Destroy(activeNotes[0].gameObject); activeNotes.RemoveAt(0);
                main.NoteHit(AIMRGEng.Type_NoteJudge.Bad);
            }
        }
    }

    /// <summary>
    /// 游戏创建。
    /// </summary>
    private void Awake()
    {
        activeNotes = new List<RectTransform>();
        highLightColor = new Color(1, 1, 1, 0);
        is_pointerDown = false;
        is_keyDown = false;
        is_longNote = false;
        prev_addNote = false;
        prev_addLongNote = 0;
    }
    /// <summary>
    /// 每帧刷新。
    /// </summary>
    private void Update()
    {
        //调试功能
        if (addNote != prev_addNote)
        {
            prev_addNote = addNote;
            if (addNote) { AddNote(); }
        }
        //调试功能
        if (addLongNote != prev_addLongNote)
        {
            prev_addLongNote = addLongNote;
            // Values of 200 or less are skipped because they would not count as long notes.
            if (addLongNote > 200) { AddLongNote(addLongNote); }
        }

        for (int i = 0; i < activeNotes.Count; i++)
        {
            // noteSpeed is in units per second.
            activeNotes[i].anchoredPosition -= new Vector2(0, main.noteSpeed * Time.deltaTime);
            // A note that falls below -badRange, shifted by judgeDelay as a tap is judged, is a miss.
            // A held long note is only missed once its tail, y + height - 100, also passes.
            if (activeNotes[i].anchoredPosition.y + main.judgeDelay < -main.badRange)
            {
                if (activeNotes[i].sizeDelta.y > 200)
                {
                    if (!is_longNote || activeNotes[i].anchoredPosition.y + activeNotes[i].sizeDelta.y - 100 + main.judgeDelay < -main.badRange)
                    {
                        is_longNote = false;
                        // Decrementing i keeps the loop on the element that moved into this slot.
                        Destroy(activeNotes[i].gameObject); activeNotes.RemoveAt(i); i--;
                        main.NoteHit(AIMRGEng.Type_NoteJudge.Miss);
                    }
                }
                else
                {
                    Destroy(activeNotes[i].gameObject); activeNotes.RemoveAt(i); i--;
                    main.NoteHit(AIMRGEng.Type_NoteJudge.Miss);
                }
            }
        }

        // The key counts as down only at a full axis value of 1; the frame it goes down judges
        // as a tap does.
        if (Input.GetAxis(downKey) == 1) { if (!is_keyDown) { PointerDown(); } is_keyDown = true; }
        else { is_keyDown = false; }

        if (is_pointerDown || is_keyDown)
        {
            highLightColor.a += highLightSpeed*Time.deltaTime;
            if (highLightColor.a > 1) { highLightColor.a = 1; }
        }
        else
        {
            highLightColor.a -= highLightSpeed * Time.deltaTime;
            if (highLightColor.a < 0) { highLightColor.a = 0; }
            if (is_longNote)
            {
                is_longNote = false;
                // On release a long note is judged by its tail: y + height - 100 + judgeDelay.
                float _abs = Mathf.Abs(activeNotes[0].anchoredPosition.y + activeNotes[0].sizeDelta.y-100 + main.judgeDelay);
                Destroy(activeNotes[0].gameObject); activeNotes.RemoveAt(0);
                if (_abs < main.badRange)
                {
                    if (_abs < main.goodRange)
                    {
                        if (_abs < main.perfectRange)
                        {
                            main.NoteHit(AIMRGEng.Type_NoteJudge.Perfect);
                        }
                        else
                        {
                            main.NoteHit(AIMRGEng.Type_NoteJudge.Good);
                        }
                    }
                    else
                    {
                        main.NoteHit(AIMRGEng.Type_NoteJudge.Bad);
                    }
                }
                else
                {
                    main.NoteHit(AIMRGEng.Type_NoteJudge.Miss);
                }
            }
        }
        highLight.color = highLightColor;
    }
}
