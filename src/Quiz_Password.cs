/*
 * Runs a combination lock with one cycling symbol per text box. cCodes holds each position's index
 * into codeUnit. The up and down buttons step that index with wraparound and redraw the box. Apply
 * compares every position with correctCodes and, on a full match, runs the event and closes the
 * puzzle.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// [组件]环境谜题-密码谜题的控制器。
/// </summary>
public class Quiz_Password : MonoBehaviour
{
    /// <summary>
    /// 与密码输入器绑定的文本框。会决定密码输入位数。
    /// </summary>
    [Tooltip("与密码输入器绑定的文本框。会决定密码输入位数。")]
    public Text[] txts;                 //与密码输入器绑定的文本框
    /// <summary>
    /// 密码位可能出现的所有位。
    /// </summary>
    [Tooltip("密码位可能出现的所有位。")]
    public string[] codeUnit;           //密码位可能出现的所有位
    /// <summary>
    /// 正确的密码（第几个密码位）。
    /// </summary>
    [Tooltip("正确的密码（第几个密码位）。")]
    public int[] correctCodes;          //正确的密码（第几个密码位）
    /// <summary>
    /// 启动谜题时初始化的密码（第几个密码位）。
    /// </summary>
    [Tooltip("启动谜题时初始化的密码（第几个密码位）。")]
    public int[] initCodes;             //启动谜题时初始化的密码（第几个密码位）
    /// <summary>
    /// 正确并应用时所启动的事件。
    /// </summary>
    [Tooltip("正确并应用时所启动的事件。")]
    public AIQSGEng_Event triggerEvent;    //正确并应用时所启动的事件
    [Tooltip("按下确认时的音效。")]
    public AudioClip res_apply;        //按下确认时的音效

    /// <summary>
    /// 当前密码配置。
    /// </summary>
    private int[] cCodes;               //当前密码配置

    /// <summary>
    /// 按下向上按钮时（绑定向上操作到指定密码位）。
    /// </summary>
    public void ClickUp(int index)
    {
        // Wraps forward: with 10 symbols, index 9 goes to 0.
        cCodes[index]++;
        if (cCodes[index] >= codeUnit.Length)
        {
            cCodes[index] = 0;
        }
        txts[index].text = codeUnit[cCodes[index]];
    }
    /// <summary>
    /// 按下向下按钮时（绑定向下操作到指定密码位）。
    /// </summary>
    public void ClickDown(int index)
    {
        // Wraps backward: index 0 goes to the last symbol, which is 9 when there are 10.
        cCodes[index]--;
        if (cCodes[index] < 0)
        {
            cCodes[index] = codeUnit.Length - 1;
        }
        txts[index].text = codeUnit[cCodes[index]];
    }
    /// <summary>
    /// 按下应用时。
    /// </summary>
    public void ClickApply()
    {
        bool _correct = true;
        // The number of text boxes sets how many positions are checked, so correctCodes needs at
        // least that many entries.
        for (int i = 0; i < txts.Length; i++)
        {
            if (cCodes[i] != correctCodes[i])
            {
                _correct = false;
                break;
            }
        }
        if (_correct)
        {
            triggerEvent.Run();
            // Destroy takes effect after the current frame's update, so the sound below is still
            // created on a correct answer, just as on a wrong one.
            Destroy(gameObject);
        }

        Instantiate(
          AIQSGEng.globalRoom.main.main.prefab_se,
          AIQSGEng.globalRoom.transform
          ).GetComponent<Se>().Set(AIQSGEng.globalRoom.main.main, false, res_apply);
    }
    /// <summary>
    /// 按下取消时。
    /// </summary>
    public void ClickCancel()
    {
        // Closes the puzzle without running the event.
        Destroy(gameObject);
    }

    /// <summary>
    /// 谜题创建时。
    /// </summary>
    private void Awake()
    {
        // Sized from txts here so Start can fill it from initCodes, which also needs at least
        // txts.Length entries, each a valid index into codeUnit.
        cCodes = new int[txts.Length];
    }
    /// <summary>
    /// 开始。
    /// </summary>
    private void Start()
    {
        for (int i = 0; i < txts.Length; i++)
        {
            cCodes[i] = initCodes[i];
            txts[i].text = codeUnit[cCodes[i]];
        }
    }
}
