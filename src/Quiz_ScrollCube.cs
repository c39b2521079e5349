using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// [组件]环境谜题-磁铁谜题的控制器。
/// </summary>
public class Quiz_ScrollCube : MonoBehaviour
{
    /// <summary>
    /// 背景图组的变换信息。
    /// </summary>
    public Transform backGround;    //背景图组的变换信息
    /// <summary>
    /// 背景图模板的预制物。
    /// </summary>
    public GameObject template_backGround; //背景图模板的预制物
    /// <summary>
    /// 背景图数量。
    /// </summary>
    public int backGroundCount;     //背景图数量
    /// <summary>
    /// 完成时的背景图。
    /// </summary>
    public GameObject finish;      //完成时的背景图
    /// <summary>
    /// 停用交互的组件。
    /// </summary>
    public CanvasGroup canvasGroup; //停用交互的组件
    /// <summary>
    /// 事件。
    /// </summary>
    public UnityEvent triggerEvent; //事件

    /// <summary>
    /// 该关卡已完成。
    /// </summary>
    public void Finish()
    {
        // Turning off raycasts stops any further dragging.
        canvasGroup.blocksRaycasts = false;
        // The finish object is untagged before the event runs.
        finish.tag = "Untagged";
        triggerEvent.Invoke();
    } 

    /// <summary>
    /// 谜题创建时。
    /// </summary>
    private void Awake()
    {
        for (int i = 0; i < backGroundCount; i++)
        {
            // Copies are activated explicitly because the template may be inactive.
            Instantiate(template_backGround, backGround).SetActive(true);
        }
    }
}
