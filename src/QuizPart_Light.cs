using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 【组件】の环境谜题-电路谜题的组成部分-灯泡。
/// </summary>
public class QuizPart_Light : MonoBehaviour
{
    /// <summary>
    /// 核心物体。
    /// </summary>
    public Quiz_Circuit main;      //核心物体
    /// <summary>
    /// 状态图片。
    /// </summary>
    public Image img;              //状态图片
    /// <summary>
    /// 【资源】关闭时的灯泡贴图。
    /// </summary>
    public Sprite res_off;         //【资源】关闭时的灯泡贴图
    /// <summary>
    /// 【资源】开启时的灯泡贴图。
    /// </summary>
    public Sprite res_on;          //【资源】开启时的灯泡贴图

    /// <summary>
    /// 我在第几个？
    /// </summary>
    public int index;              //我在第几个？
    /// <summary>
    /// 是否点亮？
    /// </summary>
    public bool is_on;             //是否点亮？

    /// <summary>
    /// 初始化。
    /// </summary>
    public void Set(Quiz_Circuit main, int index, bool is_on)
    {
        // index is what Click sends back to the controller, so it must equal this light's slot in
        // the controller's array.
        this.main = main;
        this.index = index;
        SetOn(is_on);
    }
    /// <summary>
    /// 点亮/熄灭。
    /// </summary>
    public void SetOn(bool is_on)
    {
        // is_on is stored before the sprite changes because the controller reads it right after a
        // toggle to compare with the target pattern.
        this.is_on = is_on;
        img.sprite = is_on ? res_on : res_off;
    }

    /// <summary>
    /// 点击。
    /// </summary>
    public void Click()
    {
        // Only the index is forwarded. The controller does the toggling, including the neighbours
        // in cross mode.
        main.Click(index);
    }
}
