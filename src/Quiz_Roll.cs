using UnityEngine;

/// <summary>
/// [组件]环境谜题-旋转谜题的控制器。
/// </summary>
public class Quiz_Roll : MonoBehaviour
{
    /// <summary>
    /// 控制卷动的按钮组。
    /// </summary>
    [Tooltip("控制卷动的按钮组。")]
    public GameObject handle_btns_ctrl; //控制卷动的按钮组
    /// <summary>
    /// 子成员。
    /// </summary>
    [Tooltip("子成员。")]
    public QuizPart_Roll[] elements; //子成员
    /// <summary>
    /// 初始是第几块。
    /// </summary>
    [Tooltip("初始是第几块。")]
    public int[] initLevel;         //初始是第几块
    /// <summary>
    /// 正确答案是第几块。
    /// </summary>
    [Tooltip("正确答案是第几块。")]
    public int[] correctLevel;      //正确答案是第几块
    /// <summary>
    /// 正确时所启动的事件。
    /// </summary>
    [Tooltip("正确时所启动的事件。")]
    public AIQSGEng_Event triggerEvent;    //正确时所启动的事件

    /// <summary>
    /// 【资源】点击按钮时音效。
    /// </summary>
    public AudioClip res_click;     //【资源】点击按钮时音效

    /// <summary>
    /// 是否已通过谜题？
    /// </summary>
    [HideInInspector]
    public bool is_correct;   //是否已通过谜题？

    /// <summary>
    /// 设置指定 element 的 level 增加。
    /// </summary>
    public void SetLevelUp(int index)
    {
        elements[index].ChangeLevelUp();
    }
    /// <summary>
    /// 设置指定 element 的 level 减少。
    /// </summary>
    public void SetLevelDown(int index)
    {
        elements[index].ChangeLevelDown();
    }

    /// <summary>
    /// 检验是否已通关。
    /// </summary>
    public void CheckCorrect()
    {
        // Once solved, further checks return early so the event runs only once.
        if (is_correct) { return; }
        int cCorrect = 0;
        for (int i = 0; i < elements.Length; i++)
        {
            // correctLevel is parallel to elements.
            if (elements[i].cLevel == correctLevel[i])
            {
                cCorrect++;
                continue;
            }
        }
        if (cCorrect >= elements.Length)
        {
            is_correct = true;
            // QuizPart_Roll does not show the buttons again while is_correct is set.
            handle_btns_ctrl.SetActive(false);
            triggerEvent.Run();
        }
    }

    /// <summary>
    /// 点击时。
    /// </summary>
    public void ClickBtn()
    {
        // The sound object is parented under snds.
        Instantiate(
                     AIQSGEng.globalRoom.main.main.prefab_se,
                     AIQSGEng.globalRoom.main.main.snds
                     ).GetComponent<Se>().Set(AIQSGEng.globalRoom.main.main, false, res_click);
    }
    /// <summary>
    /// 击中取消按钮时的方法。
    /// </summary>
    public void ClickCancel()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// 谜题创建时。
    /// </summary>
    private void Awake()
    {
        is_correct = false;
    }
    /// <summary>
    /// 开始。
    /// </summary>
    private void Start()
    {
        for (int i = 0; i < elements.Length; i++)
        {
            // initLevel is parallel to elements. Set relies on each element's Awake having run.
            elements[i].Set(this, initLevel[i]);
        }
    }
}
