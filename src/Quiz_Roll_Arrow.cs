using UnityEngine;

/// <summary>
/// [组件]环境谜题-旋转谜题-引导箭头。
/// </summary>
public class Quiz_Roll_Arrow : MonoBehaviour
{
    /// <summary>
    /// 核心物体。
    /// </summary>
    public Quiz_Roll main;        //核心物体
    /// <summary>
    /// 箭头本身的变换信息。
    /// </summary>
    public RectTransform arrow;   //箭头本身的变换信息
    /// <summary>
    /// 各个检测点的坐标。
    /// </summary>
    public Vector2[] arrowPos;    //各个检测点的坐标
    /// <summary>
    /// 检测点切换的间距时间。
    /// </summary>
    public float arrowDelay;      //检测点切换的间距时间

    /// <summary>
    /// 间距时间计时器。
    /// </summary>
    private float time;     //间距时间计时器
    /// <summary>
    /// 当前检测点序号。
    /// </summary>
    private int index;      //当前检测点序号

    /// <summary>
    /// 点击按钮时。
    /// </summary>
    public void Click()
    {
        // The click raises whichever element the arrow points at now. The arrow position index
        // doubles as the element index.
        main.SetLevelUp(index);
        main.ClickBtn();
    }

    /// <summary>
    /// 创建时。
    /// </summary>
    private void Awake()
    {
        time = 0;
        index = 0;
    }
    /// <summary>
    /// 开始。
    /// </summary>
    private void Start()
    {
        arrow.localPosition = arrowPos[index];
    }
    /// <summary>
    /// 每帧刷新。
    /// </summary>
    private void Update()
    {
        time += Time.deltaTime;
        if (time >= arrowDelay)
        {
            time = 0;
            // The arrow cycles back to the first point after the last.
            index++;
            if (index >= arrowPos.Length)
            {
                index = 0;
            }

            arrow.localPosition = arrowPos[index];
        }
    }
}
